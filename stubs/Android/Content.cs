// Stand-in for Xamarin's Android.Content (contexts, intents, shared preferences), Android.Content.Res
// (the app's resource files and assets) and Android.Content.PM. See README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;

namespace Android.Content
{
	public class Context : Java.Lang.Object
	{
		public const string AudioService = "audio";
		public const string VibratorService = "vibrator";

		public Resources Resources => Platform.Resources;
		public AssetManager Assets => new AssetManager ( );
		public Context ApplicationContext => Platform.Application;

		public Java.Lang.Object GetSystemService ( string name )
		{
			switch ( name ) {
				case VibratorService: return new Vibrator ( );
				case AudioService: return new AudioManager ( );
				default: return null;
			}
		}

		/// <summary>The external storage of the stand-in is a folder under the personal folder.</summary>
		public Java.IO.File GetExternalFilesDir ( string type )
		{
			string dir = Path.Combine ( Environment.GetFolderPath ( Environment.SpecialFolder.Personal ), "external", "files" );
			Directory.CreateDirectory ( dir );
			return new Java.IO.File ( dir );
		}
	}

	[Flags]
	public enum ActivityFlags
	{
		ClearTop = 0x04000000,
	}

	public class Intent : Java.Lang.Object
	{
		readonly Dictionary<string, object> extras = new Dictionary<string, object> ( );
		internal Type Component;
		internal ActivityFlags Flags;

		public Intent SetClass ( Context packageContext, Type type ) { Component = type; return this; }
		public Intent SetFlags ( ActivityFlags flags ) { Flags = flags; return this; }
		public Intent PutExtra ( string name, int value ) { extras [ name ] = value; return this; }
		public Intent PutExtra ( string name, string value ) { extras [ name ] = value; return this; }

		public int GetIntExtra ( string name, int defaultValue ) => extras.TryGetValue ( name, out object v ) && v is int i ? i : defaultValue;
		public string GetStringExtra ( string name ) => extras.TryGetValue ( name, out object v ) ? v as string : null;
	}

	public interface ISharedPreferences
	{
		string GetString ( string key, string defValue );
		int GetInt ( string key, int defValue );
		bool GetBoolean ( string key, bool defValue );
		ISharedPreferencesEditor Edit ( );
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutString ( string key, string value );
		ISharedPreferencesEditor PutInt ( string key, int value );
		ISharedPreferencesEditor PutBoolean ( string key, bool value );
		bool Commit ( );
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation
	{
		Landscape = 0,
		Portrait = 1,
	}
}

namespace Android.Content.Res
{
	/// <summary>The app's resources: ids from its Resource class, values and files under Resources/ beside it.</summary>
	public class Resources : Java.Lang.Object
	{
		const string AndroidNs = "{http://schemas.android.com/apk/res/android}";
		readonly Dictionary<int, string> names = new Dictionary<int, string> ( );
		readonly Dictionary<string, XElement> values = new Dictionary<string, XElement> ( );

		internal Resources ( Type table )
		{
			foreach ( Type kind in table.GetNestedTypes ( ) ) {
				foreach ( FieldInfo f in kind.GetFields ( BindingFlags.Public | BindingFlags.Static ).Where ( f => f.IsLiteral ) ) {
					names [ ( int ) f.GetRawConstantValue ( ) ] = kind.Name + "/" + f.Name;
				}
			}
			foreach ( string file in Directory.GetFiles ( Folder ( "values" ), "*.xml" ) ) {
				foreach ( XElement e in XDocument.Load ( file ).Root.Elements ( ) ) {
					string kind = e.Name.LocalName == "string-array" ? "Array" : char.ToUpper ( e.Name.LocalName [ 0 ] ) + e.Name.LocalName.Substring ( 1 );
					values [ kind + "/" + ( string ) e.Attribute ( "name" ) ] = e;
				}
			}
		}

		public class NotFoundException : Exception
		{
			public NotFoundException ( string message ) : base ( message ) { }
		}

		static string Folder ( string name ) => System.IO.Path.Combine ( Platform.AppFolder, "Resources", name );

		/// <summary>"Kind/Name" of an id of the app's table, or null.</summary>
		internal string NameOf ( int id ) => names.TryGetValue ( id, out string name ) ? name : null;

		internal int IdOf ( string kind, string name ) =>
			names.FirstOrDefault ( n => n.Value == kind + "/" + name ).Key is int id && id != 0 ? id : throw new NotFoundException ( kind + "/" + name );

		XElement Value ( int id ) =>
			NameOf ( id ) is string name && values.TryGetValue ( name, out XElement e ) ? e : throw new NotFoundException ( "Resource ID #0x" + id.ToString ( "x" ) );

		/// <summary>The file of a layout, xml or drawable resource.</summary>
		internal string FileOf ( int id, string folder )
		{
			string name = NameOf ( id )?.Split ( '/' ) [ 1 ];
			string file = name == null ? null : Directory.GetFiles ( Folder ( folder ), name + ".*" ).FirstOrDefault ( );
			return file ?? throw new NotFoundException ( "Resource ID #0x" + id.ToString ( "x" ) );
		}

		/// <summary>Reads an attribute of a resource file: a literal, or a reference such as @string/Name.</summary>
		internal string Attr ( XElement e, string name )
		{
			string value = ( string ) e.Attribute ( AndroidNs + name );
			return value != null && value.StartsWith ( "@string/" ) ? GetString ( IdOf ( "String", value.Substring ( 8 ) ) ) : value;
		}

		internal string [] ArrayAttr ( XElement e, string name ) =>
			( ( string ) e.Attribute ( AndroidNs + name ) ) is string v ? Value ( IdOf ( "Array", v.Substring ( v.IndexOf ( '/' ) + 1 ) ) ).Elements ( ).Select ( i => i.Value ).ToArray ( ) : null;

		/// <summary>
		/// The element's raw text is returned without the quote and backslash-escape handling that
		/// Android applies to string resources.
		/// </summary>
		public string GetString ( int id ) => Value ( id ).Value;

		/// <summary>
		/// Only the #RRGGBB and #AARRGGBB forms read as Android reads them. For a short form,
		/// "#F00" is padded to FFFFFF00 here, where Android expands it to opaque red.
		/// </summary>
		public Color GetColor ( int id ) => new Color ( ( int ) Convert.ToUInt32 ( Value ( id ).Value.Trim ( ).TrimStart ( '#' ).PadLeft ( 8, 'F' ), 16 ) );

		public Drawable GetDrawable ( int id ) => new Drawable ( FileOf ( id, "drawable" ) );
	}

	/// <summary>The app's assets: the files under Assets/ beside it.</summary>
	public class AssetManager : Java.Lang.Object
	{
		/// <summary>
		/// A missing asset throws System.IO.FileNotFoundException here, where Xamarin throws
		/// Java.IO.FileNotFoundException.
		/// </summary>
		public Stream Open ( string fileName ) => File.OpenRead ( System.IO.Path.Combine ( Platform.AppFolder, "Assets", fileName ) );
	}
}
