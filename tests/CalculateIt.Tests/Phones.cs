using System;
using System.Globalization;
using System.IO;
using Device;
using Xunit;

[assembly: CollectionBehavior ( DisableTestParallelization = true )]

namespace CalculateIt.Tests
{
	/// <summary>Starts the app on the device as a first start: no database, no preferences in the test's personal folder.</summary>
	static class Phones
	{
		internal static string Home => Environment.GetFolderPath ( Environment.SpecialFolder.Personal );

		internal static Phone FirstStart ( out string screen )
		{
			Directory.CreateDirectory ( Home );
			File.Delete ( Path.Combine ( Home, "Formulas.db" ) );
			File.Delete ( Path.Combine ( Home, ".shared_prefs" ) );
			var phone = new Phone ( );
			screen = phone.Start ( );
			return phone;
		}

		/// <summary>Runs the action where the decimal separator is a comma.</summary>
		internal static T InGerman<T> ( Func<T> action )
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo ( "de-DE" );
			try {
				return action ( );
			} finally {
				CultureInfo.CurrentCulture = culture;
			}
		}

		/// <summary>Runs the commands in turn and returns the last screen.</summary>
		internal static string Run ( this Phone phone, params string [] commands )
		{
			string screen = null;
			foreach ( string command in commands ) {
				screen = phone.Run ( command );
			}
			return screen;
		}
	}
}
