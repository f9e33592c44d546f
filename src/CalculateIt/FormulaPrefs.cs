/*
 * Settings screen built from the XML preferences resource. It also holds the key feedback codes
 * and a lenient integer parser that ActivityCalculate uses on stored preference strings.
 */
using System;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Net;
using Android.Preferences;

namespace CalculateIt
{
	[ Activity ( Label = "Calculate It!" )]
	class FormulaPrefs : PreferenceActivity
	{
		/// <summary>
		/// Integer codes for the key feedback preference, compared against the parsed stored value.
		/// </summary>
		public const int		KEY_NONE		= 0;
		public const int		KEY_CLICK		= 1;
		public const int		KEY_VIBRATE		= 2;

		protected override void OnCreate ( Bundle savedInstanceState )
		{
			base.OnCreate ( savedInstanceState );

			// Sets Preference data from XML resource (located at /res/xml/preferences.xml)
			AddPreferencesFromResource ( Resource.Xml.Preferences );
		}

		/// <summary>
		/// Returns defaultValue when conversion throws. For example, "2" gives 2 and "abc" gives
		/// the default, while a null object converts to 0 rather than to the default.
		/// </summary>
		public static int ValidInt ( Object oVal, int defaultValue )
		{
			try
			{
				return Convert.ToInt32 ( oVal );
			}
			catch
			{
				return defaultValue;
			}
		}
	}
}
