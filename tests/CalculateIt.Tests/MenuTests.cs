/*
 * Drives the app through text commands and checks the returned screen text for the menu,
 * preferences, key feedback, the About dialog, the two pages and ads. Each test begins with
 * Phones.FirstStart, which deletes the database and preferences file, so a preference set in one
 * test cannot reach another. A multi-command Run returns only the last screen, so each assertion
 * sees the state after its final command.
 */
using Xunit;

namespace CalculateIt.Tests
{
	/// <summary>Jobs 7-10: preferences and key feedback, About, the two pages, ads.</summary>
	public class MenuTests
	{
		/// <summary>
		/// Picked after opening child 0 of CategoryList group 2; on that screen the tests fill
		/// ParamItemValue:1 and ParamItemValue:2 and tap btnCalc.
		/// </summary>
		const string RectangleArea = "item wordListView 1";

		[Fact]
		public void TheMenuHasItsFourItemsOnEachScreen ( )
		{
			var phone = Phones.FirstStart ( out _ );
			const string items = "menu: 1 About, 2 Preferences, 3 Terms of Service, 4 Privacy Policy";
			Assert.StartsWith ( items, phone.Run ( "menu" ) );
			// The same four items must appear on the start screen, on a formula screen and on the
			// calculator tab.
			Assert.StartsWith ( items, phone.Run ( "group CategoryList 2", "child CategoryList 2 0", RectangleArea, "menu" ) );
			Assert.StartsWith ( items, phone.Run ( "tap tabbtnCalc", "menu" ) );
		}

		[Fact]
		public void PreferencesSetTheResultsPlacesAndSeparators ( )
		{
			var phone = Phones.FirstStart ( out _ );
			string screen = phone.Run ( "menu 2" );
			Assert.Contains ( "prefDecimals \"Decimal places\" = 2", screen );
			Assert.Contains ( "prefCommas \"Display commas\" = false", screen );
			screen = phone.Run ( "set prefDecimals 4", "set prefCommas true", "back", "group CategoryList 2", "child CategoryList 2 0", RectangleArea,
				"type ParamItemValue:1 1000", "type ParamItemValue:2 1.23456", "tap btnCalc" );
			// The inputs 1000 and 1.23456 give 1234.56, which shows as 1,234.5600 with four places
			// and commas on.
			Assert.Contains ( "txtResult EditText \"1,234.5600\"", screen );
			// A value outside the allowed choices is reported as a line starting with a question
			// mark.
			Assert.StartsWith ( "? 7 is not a value of prefDecimals", phone.Run ( "menu 2", "set prefDecimals 7" ) );
		}

		[Fact]
		public void KeyFeedbackClicksOrVibratesOnTaps ( )
		{
			var phone = Phones.FirstStart ( out _ );
			Assert.DoesNotContain ( "events", phone.Run ( "group CategoryList 1" ) );
			// Setting 1 yields a click event and setting 2 a 40 ms vibration, while before either
			// is set a tap emits no events line.
			Assert.EndsWith ( "events: click\n", phone.Run ( "menu 2", "set prefKeyFeedback 1", "back", "group CategoryList 1" ) );
			Assert.EndsWith ( "events: vibrate 40 ms\n", phone.Run ( "menu 2", "set prefKeyFeedback 2", "back", "group CategoryList 2" ) );
			Assert.EndsWith ( "events: vibrate 40 ms\n", phone.Run ( "child CategoryList 2 0" ) );
			Assert.Contains ( "events: vibrate 40 ms", phone.Run ( RectangleArea ) );
			Assert.Contains ( "events: vibrate 40 ms", phone.Run ( "tap btnCalc" ) );
			Assert.EndsWith ( "events: vibrate 40 ms\n", phone.Run ( "tap tabbtnCalc", "tap btn_7" ) );
		}

		[Fact]
		public void AboutOpensTheDialogAndOkClosesIt ( )
		{
			var phone = Phones.FirstStart ( out _ );
			string screen = phone.Run ( "menu 1" );
			Assert.Contains ( "-- dialog --\ntextName TextView \"Calculate It!\"", screen );
			Assert.Contains ( "btnAboutOk Button \"OK\"", screen );
			Assert.DoesNotContain ( "-- dialog --", phone.Run ( "tap btnAboutOk" ) );
		}

		[Fact]
		public void TermsAndPrivacyShowTheirPages ( )
		{
			var phone = Phones.FirstStart ( out _ );
			string screen = phone.Run ( "menu 3" );
			Assert.StartsWith ( "== HtmlViewer:", screen );
			Assert.Contains ( "page: Calculate It! Terms of Service", screen );
			Assert.StartsWith ( "== ActivityMain:", phone.Run ( "back" ) );
			Assert.Contains ( "page: Calculate It! Privacy Policy", phone.Run ( "menu 4" ) );
		}

		[Fact]
		public void BothFormulaScreensLoadAnAdIntoAdView ( )
		{
			var phone = Phones.FirstStart ( out string screen );
			Assert.Contains ( "adView LinearLayout [ad]", screen );
			Assert.EndsWith ( "events: ad\n", screen );
			// A formula opened from group 0 must also show the ad and end with an ad event.
			screen = phone.Run ( "group CategoryList 0", "item wordListView 0" );
			Assert.Contains ( "adView LinearLayout [ad]", screen );
			Assert.EndsWith ( "events: ad\n", screen );
		}
	}
}
