/*
 * Drives the calculator screen through the console phone: each test opens it by tapping tabbtnCalc
 * after a first start, taps keys through Keys and checks the rendered txtBuffer, txtFormula,
 * txtMemory and txtError lines. The expected strings follow the phone's "name Type state"
 * rendering.
 */
using System.Linq;
using Device;
using Xunit;

namespace CalculateIt.Tests
{
	/// <summary>Jobs 5 and 6: the calculator's keys and the tabs.</summary>
	public class CalculatorTests
	{
		/// <summary>
		/// Each space-separated key becomes a tap on btn_ plus that name, so "2 Plus 3" taps btn_2,
		/// btn_Plus, btn_3.
		/// </summary>
		static string Keys ( Phone phone, string keys ) => phone.Run ( keys.Split ( ' ' ).Select ( k => "tap btn_" + k ).ToArray ( ) );

		static Phone Calculator ( )
		{
			var phone = Phones.FirstStart ( out _ );
			Assert.StartsWith ( "== ActivityCalculator:", phone.Run ( "tap tabbtnCalc" ) );
			return phone;
		}

		[Fact]
		public void KeysShowTheValueThePendingExpressionMemoryAndErrors ( )
		{
			var phone = Calculator ( );
			// Multiply binds tighter: 2 + 3 * 4 waits with 4 in the buffer and Equal gives 14,
			// while the bracketed (2 + 3) * 4 gives 20.
			string screen = Keys ( phone, "2 Plus 3 Mult 4" );
			Assert.Contains ( "txtFormula EditText \"2 + 3 *\"", screen );
			Assert.Contains ( "txtBuffer EditText \"4\"", screen );
			Assert.Contains ( "txtBuffer EditText \"14\"", Keys ( phone, "Equal" ) );
			Assert.Contains ( "txtBuffer EditText \"20\"", Keys ( phone, "Clear LP 2 Plus 3 RP Mult 4 Equal" ) );
			Assert.Contains ( "txtBuffer EditText \"3\"", Keys ( phone, "Clear 2 7 NRoot 3 Equal" ) );

			// Clear keeps memory: two MemPlus of 5 store 10, MemRecall brings it back, and
			// txtMemory shows M until MemClear.
			screen = Keys ( phone, "Clear 5 MemPlus MemPlus Clear MemRecall" );
			Assert.Contains ( "txtBuffer EditText \"10\"", screen );
			Assert.Contains ( "txtMemory TextView \"M\"", screen );
			Assert.Contains ( "txtMemory TextView \"\"", Keys ( phone, "MemClear" ) );

			screen = Keys ( phone, "0 Reciprocal" );
			Assert.Contains ( "txtError TextView \"E\"", screen );
			Assert.Contains ( "txtError TextView \"\"", Keys ( phone, "Clear" ) );
		}

		/// <summary>
		/// 12 Div 2 Mult 3 runs left to right to 18; ClearE drops only the 9, so 1.5 + 2 = 3.5; Sqr
		/// squares just the 3 for 2 + 9 = 11; a digit after MemRecall starts a new number.
		/// </summary>
		[Theory]
		[InlineData ( "3 Sqr", "9" )]
		[InlineData ( "2 Cube", "8" )]
		[InlineData ( "9 Sqrt", "3" )]
		[InlineData ( "2 Pow10", "100" )]
		[InlineData ( "0 e", "1" )]
		[InlineData ( "4 Reciprocal", "0.25" )]
		[InlineData ( "5 PlusMinus", "-5" )]
		[InlineData ( "1 2 Div 2 Mult 3 Equal", "18" )]
		[InlineData ( "1 Decimal 5 Plus 9 ClearE 2 Equal", "3.5" )]
		[InlineData ( "5 LP", "5" )]
		[InlineData ( "LP 2 Plus 3 Sqr RP", "11" )]
		[InlineData ( "LP RP", "0" )]
		[InlineData ( "3 Sqr MemSet Clear MemRecall", "9" )]
		[InlineData ( "5 MemSet Clear MemRecall Plus 2 Equal", "7" )]
		[InlineData ( "5 MemSet Clear 2 Plus MemRecall Equal", "7" )]
		[InlineData ( "5 MemSet MemRecall 3", "3" )]
		[InlineData ( "5 MemMinus MemRecall", "-5" )]
		public void EachKeyGivesItsValue ( string keys, string buffer )
		{
			Assert.Contains ( "txtBuffer EditText \"" + buffer + "\"", Keys ( Calculator ( ), keys ) );
		}

		[Fact]
		public void KeysWorkWhereTheDecimalSeparatorIsAComma ( )
		{
			var phone = Calculator ( );
			// Under German culture e + 1.5 must still read with a point.
			Assert.Contains ( "txtBuffer EditText \"4.218281828459", Phones.InGerman ( ( ) => Keys ( phone, "1 e Plus 1 Decimal 5 Equal" ) ) );
		}

		[Fact]
		public void EqualsOnNothingIsAnError ( )
		{
			Assert.Contains ( "txtError TextView \"E\"", Keys ( Calculator ( ), "Equal" ) );
		}

		[Fact]
		public void TheTabsMoveBetweenTheFormulaScreensAndTheCalculator ( )
		{
			// Form returns to ActivityMain before any formula is opened; once an item opens one,
			// Form opens ActivityCalculate.
			var phone = Calculator ( );
			Assert.StartsWith ( "== ActivityMain:", phone.Run ( "tap tabbtnForm" ) );
			phone.Run ( "group CategoryList 0", "item wordListView 0" );
			Assert.StartsWith ( "== ActivityCalculator:", phone.Run ( "tap tabbtnCalc" ) );
			Assert.StartsWith ( "== ActivityCalculate:", phone.Run ( "tap tabbtnForm" ) );
		}
	}
}
