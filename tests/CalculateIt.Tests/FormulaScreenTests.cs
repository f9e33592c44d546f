using Xunit;

namespace CalculateIt.Tests
{
	public class FormulaScreenTests
	{
		[Fact]
		public void StartMakesTheDatabaseAndListsTheTopLevelCategories ( )
		{
			Phones.FirstStart ( out string screen );
			Assert.StartsWith ( "== ActivityMain: Calculate It! ==", screen );
			Assert.Contains ( "tabbtnCalc ToggleButton off  tabbtnForm ToggleButton on", screen );
			Assert.Contains ( "#0 ImgPrimaryCat ImageView Orange_Solid  TextPrimaryCat TextView \"Conversions\"", screen );
			Assert.Contains ( "#2 ImgPrimaryCat ImageView Orange_Collapsed  TextPrimaryCat TextView \"Geometry\"", screen );
			Assert.DoesNotContain ( "\"Areas\"", screen );
			Assert.True ( System.IO.File.Exists ( System.IO.Path.Combine ( Phones.Home, "Formulas.db" ) ) );
		}
	}
}
