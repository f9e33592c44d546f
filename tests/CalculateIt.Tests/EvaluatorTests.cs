using System;
using EquationEvaluator;
using Xunit;

namespace CalculateIt.Tests
{
	/// <summary>Job 13: the evaluator's rules and errors.</summary>
	public class EvaluatorTests
	{
		[Theory]
		// precedence, and equal operators from the left
		[InlineData ( "1+2*3", 7 )]
		[InlineData ( "12/2*3", 18 )]
		[InlineData ( "8/4/2", 1 )]
		[InlineData ( "2-3-4", -5 )]
		[InlineData ( "10-2*3", 4 )]
		// powers and roots bind to the latest operand, also after a minus
		[InlineData ( "2*3^2", 18 )]
		[InlineData ( "5-2^2", 1 )]
		[InlineData ( "8ⁿ3", 2 )]
		[InlineData ( "5ⁿ0", 1 )]
		// unary minus and brackets
		[InlineData ( "--3", 3 )]
		[InlineData ( "-2^2", 4 )]
		[InlineData ( "(1+2)*(3-1)", 6 )]
		[InlineData ( " 1 + 2 ", 3 )]
		[InlineData ( ".5*4", 2 )]
		// constants and each function family
		[InlineData ( "2*pi/pi+e-E", 2 )]
		[InlineData ( "neg 3+sqr 2+sqrt(9)+abs(-1)", 5 )]
		[InlineData ( "sin 0+cos 0+tan 0+asin 0+acos 1+atan 0", 1 )]
		[InlineData ( "ln e+log e+logt 100", 4 )]
		[InlineData ( "max(2,3)+min(2,3)+pow(2,3)+logn(8,2)+rnd(2.567,1)", 18.6 )]
		public void EvaluatesByItsRules ( string expression, double value )
		{
			Assert.Equal ( value, new Evaluator ( ).Evaluate ( expression ), 10 );
		}

		[Theory]
		[InlineData ( "", "Error at position 0" )]
		[InlineData ( "2*", "Error at position 2" )]
		[InlineData ( "(1+2", "Error at position 4" )]
		[InlineData ( "foo(1)", "Error at position 0" )]
		[InlineData ( "max(1)", "Error at position 6. Incorrect number of parameters." )]
		[InlineData ( "1+4/(2-2)", "Error at position 9. Divide by zero" )]
		public void ReportsWhereReadingStopped ( string expression, string message )
		{
			Assert.Equal ( message, Assert.Throws<ApplicationException> ( ( ) => new Evaluator ( ).Evaluate ( expression ) ).Message );
		}
	}
}
