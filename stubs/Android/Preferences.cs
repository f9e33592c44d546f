// Stand-in for Xamarin's Android.Preferences: default shared preferences kept in a file in the
// personal folder, and the preference screen read from the app's Resources/xml file. See README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;

namespace Android.Preferences
{
	public static class PreferenceManager
	{
		internal static SharedPreferences Shared;

		/// <summary>
		/// The context is ignored, and one instance serves every caller until Boot clears it.
		/// </summary>
		public static ISharedPreferences GetDefaultSharedPreferences ( Context context ) => Shared ?? ( Shared = new SharedPreferences ( ) );
	}

	/// <summary>Values by key (string, int or boolean), read from and committed to a file.</summary>
	internal class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		static string FilePath => Path.Combine ( Environment.GetFolderPath ( Environment.SpecialFolder.Personal ), ".shared_prefs" );
		readonly Dictionary<string, object> values = new Dictionary<string, object> ( );

		internal SharedPreferences ( )
		{
			if ( File.Exists ( FilePath ) ) {
				foreach ( string [] line in File.ReadAllLines ( FilePath ).Select ( l => l.Split ( '\t' ) ) ) {
					values [ line [ 0 ] ] = Convert.ChangeType ( line [ 2 ], Type.GetType ( "System." + line [ 1 ] ) );
				}
			}
		}

		T Get<T> ( string key, T defValue ) => values.TryGetValue ( key, out object v ) ? ( T ) v : defValue;

		public string GetString ( string key, string defValue ) => Get ( key, defValue );
		public int GetInt ( string key, int defValue ) => Get ( key, defValue );
		public bool GetBoolean ( string key, bool defValue ) => Get ( key, defValue );
		public ISharedPreferencesEditor Edit ( ) => new Editor ( this );

		class Editor : ISharedPreferencesEditor
		{
			readonly SharedPreferences prefs;
			readonly Dictionary<string, object> changes = new Dictionary<string, object> ( );

			internal Editor ( SharedPreferences prefs ) { this.prefs = prefs; }

			public ISharedPreferencesEditor PutString ( string key, string value ) { changes [ key ] = value; return this; }
			public ISharedPreferencesEditor PutInt ( string key, int value ) { changes [ key ] = value; return this; }
			public ISharedPreferencesEditor PutBoolean ( string key, bool value ) { changes [ key ] = value; return this; }

			/// <summary>
			/// This always returns true. A failed write throws from File.WriteAllLines instead of
			/// returning false as Android does.
			/// </summary>
			public bool Commit ( )
			{
				foreach ( var change in changes ) {
					prefs.values [ change.Key ] = change.Value;
				}
				File.WriteAllLines ( FilePath, prefs.values.Select ( v => v.Key + "\t" + v.Value.GetType ( ).Name + "\t" + v.Value ) );
				return true;
			}
		}
	}

	public class PreferenceActivity : Activity
	{
		internal readonly List<Preference> Preferences = new List<Preference> ( );

		/// <summary>Shows the list and checkbox preferences of the xml resource.</summary>
		public void AddPreferencesFromResource ( int preferencesResId )
		{
			foreach ( XElement e in XDocument.Load ( Resources.FileOf ( preferencesResId, "xml" ) ).Root.Descendants ( ).Where ( e => e.Name.LocalName.EndsWith ( "Preference" ) ) ) {
				Preferences.Add ( new Preference {
					IsList = e.Name.LocalName == "ListPreference",
					Key = Resources.Attr ( e, "key" ),
					Title = Resources.Attr ( e, "title" ),
					Default = Resources.Attr ( e, "defaultValue" ),
					Entries = Resources.ArrayAttr ( e, "entries" ),
					EntryValues = Resources.ArrayAttr ( e, "entryValues" ),
				} );
			}
		}
	}

	internal class Preference
	{
		internal bool IsList;
		internal string Key, Title, Default;
		internal string [] Entries, EntryValues;

		ISharedPreferences Prefs => PreferenceManager.GetDefaultSharedPreferences ( null );

		internal string Value => IsList ? Prefs.GetString ( Key, Default ) : Prefs.GetBoolean ( Key, Default == "true" ).ToString ( ).ToLower ( );

		/// <summary>A list takes one of its entry values, stored as a string; a checkbox takes true or false.</summary>
		internal bool Set ( string value )
		{
			if ( IsList ? !EntryValues.Contains ( value ) : value != "true" && value != "false" ) {
				return false;
			}
			ISharedPreferencesEditor editor = Prefs.Edit ( );
			if ( IsList ) {
				editor.PutString ( Key, value );
			} else {
				editor.PutBoolean ( Key, value == "true" );
			}
			return editor.Commit ( );
		}
	}
}
