/*
 * Holds one item of a parsed expression: its kind, value and order.
 */
using System;

namespace EquationEvaluator
{
	public class Element
	{
		public enum ElementTypes { Num, OP, Func };

		public	ElementTypes			ElementType;
		public	object					oItem;
		public	int						Order;

		public Element ( )
		{
		}
	}
}
