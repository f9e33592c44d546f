/*
 * Describes a named formula whose specification is a composite format string, along with an
 * ordered list of its parameters. Evaluate fills the placeholders with the values given and hands
 * the resulting text to Evaluator.
 */
using System;
using System.Collections.Generic;

namespace EquationEvaluator
{
	public class Parameter
	{
		public enum ParamType { NUMERIC, STRING };

		public	string		Name			{ get; private set; }
		public	ParamType	Type			{ get; set; }
	
		public Parameter ( string s, ParamType p )
		{
			Name	= s;
			Type	= p;
		}
	}
	
	public class Formula
	{
		public	string						Name				{ get; private set; }
		public	string						FormulaSpec			{ get; private set; }
		/// <summary>
		/// Exposes a read-only view of the list, so parameters can only be added through
		/// AddParameter.
		/// </summary>
		public	IList<Parameter>			Parameters			{ get { return paramList.AsReadOnly ( ); } private set { } }

		List<Parameter>						paramList;
			
		private Formula ( )
		{
		}

		public Formula ( string	sName, string sFormula )
		{
			Name					= sName;
			FormulaSpec				= sFormula;
			paramList				= new List<Parameter> ( );
		}

		public void AddParameter ( Parameter p )
		{
			paramList.Add ( p );
		}

		public object Evaluate ( List<object> paramValueList )
		{
			object []		arParams			= new object [ paramValueList.Count ];
			paramValueList.CopyTo ( arParams );
			// Uses the invariant culture, so a value such as 1.5 formats as "1.5" on any device
			// locale, and the evaluator gets a dot as the decimal separator. Fewer values than
			// placeholders make string.Format throw.
			string			sEql				= string.Format ( System.Globalization.CultureInfo.InvariantCulture, FormulaSpec, arParams );

			Evaluator		eval				= new Evaluator ( );
			return ( eval.Evaluate ( sEql ) );
		}
	}
}
