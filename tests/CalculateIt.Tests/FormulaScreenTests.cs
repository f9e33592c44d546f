/*
 * Walks the formula screens from a first start: the category tree on ActivityMain, the formulas
 * listed under it, a formula's parameter rows on ActivityCalculate and btnCalc's result. Group
 * rows render as "#G", child rows as "#G C" and list rows as "#N", so the numbers in commands and
 * expected text are row positions on screen.
 */
using System.IO;
using Xunit;

namespace CalculateIt.Tests
{
	/// <summary>Jobs 1-4: start, browse, open a formula, calculate it.</summary>
	public class FormulaScreenTests
	{
		[Fact]
		public void StartMakesTheDatabaseAndListsTheTopLevelCategories ( )
		{
			Phones.FirstStart ( out string screen );
			Assert.StartsWith ( "== ActivityMain: Calculate It! ==", screen );
			Assert.Contains ( "tabbtnCalc ToggleButton off  tabbtnForm ToggleButton on", screen );
			// Conversions shows Orange_Solid and Geometry Orange_Collapsed; Geometry's
			// subcategories stay hidden until it is expanded.
			Assert.Contains ( "#0 ImgPrimaryCat ImageView Orange_Solid  TextPrimaryCat TextView \"Conversions\"", screen );
			Assert.Contains ( "#2 ImgPrimaryCat ImageView Orange_Collapsed  TextPrimaryCat TextView \"Geometry\"", screen );
			Assert.DoesNotContain ( "\"Areas\"", screen );
			Assert.True ( File.Exists ( Path.Combine ( Phones.Home, "Formulas.db" ) ) );
		}

		[Fact]
		public void AGroupListsItsFormulasAndExpandsAChildListsItsOwn ( )
		{
			var phone = Phones.FirstStart ( out _ );
			// Expanding group 2 sets Orange_Expanded, shows child rows 2 0 and 2 1, and lists
			// Geometry's own formulas; tapping it again collapses it.
			string screen = phone.Run ( "group CategoryList 2" );
			Assert.Contains ( "#2 ImgPrimaryCat ImageView Orange_Expanded  TextPrimaryCat TextView \"Geometry\"", screen );
			Assert.Contains ( "#2 0 TextSecondCat TextView \"Areas\"", screen );
			Assert.Contains ( "#2 1 TextSecondCat TextView \"Volumes\"", screen );
			Assert.Contains ( "#0 formulaItemText TextView \"Hypotenuse\"", screen );

			screen = phone.Run ( "child CategoryList 2 0" );
			Assert.Contains ( "#0 formulaItemText TextView \"Circle Area\"", screen );
			Assert.Contains ( "#3 formulaItemText TextView \"Triangle Area\"", screen );

			screen = phone.Run ( "group CategoryList 2" );
			Assert.Contains ( "#2 ImgPrimaryCat ImageView Orange_Collapsed", screen );
			Assert.DoesNotContain ( "\"Areas\"", screen );
		}

		[Fact]
		public void AnItemOpensItsFormulaWithOneRowPerParameterInOrder ( )
		{
			string screen = Phones.FirstStart ( out _ ).Run ( "group CategoryList 2", "child CategoryList 2 0", "item wordListView 2" );
			Assert.StartsWith ( "== ActivityCalculate: Calculate It! ==", screen );
			Assert.Contains ( "labelFormula TextView \"Trapezoid Area\"", screen );
			Assert.Contains ( "labelFormulaDesc TextView \"A = (a + b) h / 2\"", screen );
			// Parameter rows must appear in stored order: Side A, Side B, Height.
			Assert.Matches ( "\"Side A\".*\\n.*\"Side B\".*\\n.*\"Height\"", screen );
		}

		[Fact]
		public void CalculateShowsTheResultOrTheEvaluatorsMessage ( )
		{
			var phone = Phones.FirstStart ( out _ );
			// ParamItemValue:K is the K-th view of that name; 3, 5 and 4 give 16, shown with two
			// decimals.
			string screen = phone.Run ( "group CategoryList 2", "child CategoryList 2 0", "item wordListView 2",
				"type ParamItemValue:1 3", "type ParamItemValue:2 5", "type ParamItemValue:3 4", "tap btnCalc" );
			Assert.Contains ( "txtResult EditText \"16.00\"", screen );

			// type with no text empties the second value, so txtResult shows the evaluator's
			// message.
			screen = phone.Run ( "type ParamItemValue:2", "tap btnCalc" );
			Assert.Contains ( "txtResult EditText \"Error at position ", screen );
		}

		[Fact]
		public void TheLastFormulaShownOpensWhenTheScreenOpensWithoutOne ( )
		{
			// Simple Interest, once opened, reopens after a trip to the calculator.
			string screen = Phones.FirstStart ( out _ ).Run ( "group CategoryList 1", "item wordListView 2", "tap tabbtnCalc", "tap tabbtnForm" );
			Assert.StartsWith ( "== ActivityCalculate: Calculate It! ==", screen );
			Assert.Contains ( "labelFormula TextView \"Simple Interest\"", screen );
		}
	}
}
