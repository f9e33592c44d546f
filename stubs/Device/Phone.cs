// The console phone: stands in for the device and the host that runs the app on the Android
// stand-in. It starts the app's launcher activity, carries out one command at a time and prints the
// screen. See README for the commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Preferences;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Device
{
	/// <summary>A command that the phone can't carry out (not an error of the app).</summary>
	public class DeviceException : Exception
	{
		public DeviceException ( string message ) : base ( message ) { }
	}

	public class Phone
	{
		readonly int width, height;

		public Phone ( int width = 480, int height = 800 )
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>False once the last activity has finished or quit was given.</summary>
		public bool Running => Platform.Top != null;

		/// <summary>Installs the app and starts its launcher activity.</summary>
		public string Start ( )
		{
			Platform.Boot ( Assembly.Load ( "CalculateIt" ), width, height );
			Platform.Launch ( );
			return Screen ( );
		}

		/// <summary>Carries out one command; an exception of the app's code escapes, as a crash.</summary>
		public string Run ( string command )
		{
			string [] words = command.Trim ( ).Split ( new [] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries );
			string note;
			try {
				note = Execute ( words );
			} catch ( DeviceException e ) {
				note = "? " + e.Message + "\n";
			}
			Platform.RunPending ( );
			return note + ( Running ? Screen ( ) : "(no activity)\n" );
		}

		/// <summary>Carries out a command; returns what it has to say beside the screen, if anything.</summary>
		string Execute ( string [] w )
		{
			Activity top = Platform.Top;
			switch ( w.Length > 0 ? w [ 0 ] : "" ) {
				case "tap":
					View view = Find ( Arg ( w, 1 ) );
					if ( !view.Enabled ) {
						throw new DeviceException ( w [ 1 ] + " is disabled" );
					}
					view.PerformClick ( );
					break;
				case "type":
					( Find ( Arg ( w, 1 ) ) as TextView ?? throw new DeviceException ( w [ 1 ] + " takes no text" ) ).Text = w.Length > 2 ? w [ 2 ] : "";
					break;
				case "item":
					var list = Find<ListView> ( w );
					int n = Number ( w, 2, list.ChildCount );
					list.PerformItemClick ( list.GetChildAt ( n ), n, list.Adapter.GetItemId ( n ) );
					break;
				case "group":
					var groups = Find<ExpandableListView> ( w );
					groups.PerformGroupClick ( Number ( w, 2, groups.Rows.Count ( r => r.Value < 0 ) ) );
					break;
				case "child":
					var tree = Find<ExpandableListView> ( w );
					string [] gc = Arg ( w, 2 ).Split ( ' ' );
					if ( gc.Length != 2 || !int.TryParse ( gc [ 0 ], out int g ) || !int.TryParse ( gc [ 1 ], out int c ) || tree.RowView ( g, c ) == null ) {
						throw new DeviceException ( "no such child on screen: " + w [ 2 ] );
					}
					tree.PerformChildClick ( g, c );
					break;
				case "menu":
					var menu = new Menu ( );
					top.OnCreateOptionsMenu ( menu );
					if ( w.Length == 1 ) {
						return "menu: " + string.Join ( ", ", menu.Items.Select ( i => i.ItemId + " " + i.Title ) ) + "\n";
					}
					top.OnOptionsItemSelected ( menu.Items.FirstOrDefault ( i => i.ItemId.ToString ( ) == w [ 1 ] ) ?? throw new DeviceException ( "no menu item " + w [ 1 ] ) );
					break;
				case "set":
					var prefs = top as PreferenceActivity ?? throw new DeviceException ( "not on a preferences screen" );
					Preference pref = prefs.Preferences.FirstOrDefault ( p => p.Key == Arg ( w, 1 ) ) ?? throw new DeviceException ( "no preference " + w [ 1 ] );
					if ( !pref.Set ( Arg ( w, 2 ) ) ) {
						throw new DeviceException ( w [ 2 ] + " is not a value of " + w [ 1 ] );
					}
					break;
				case "back":
					Platform.Back ( );
					break;
				case "quit":
					Platform.Stack.Clear ( );
					break;
				default:
					throw new DeviceException ( "commands: tap NAME, type NAME TEXT, item LIST N, group LIST N, child LIST G C, menu [N], set KEY VALUE, back, quit" );
			}
			return null;
		}

		static string Arg ( string [] w, int i ) => w.Length > i ? w [ i ] : throw new DeviceException ( "missing argument after " + w [ i - 1 ] );

		static int Number ( string [] w, int i, int count ) =>
			int.TryParse ( Arg ( w, i ), out int n ) && n >= 0 && n < count ? n : throw new DeviceException ( "no row " + w [ i ] + " on screen" );

		T Find<T> ( string [] w ) where T : View => Find ( Arg ( w, 1 ) ) as T ?? throw new DeviceException ( w [ 1 ] + " is not a " + typeof ( T ).Name );

		/// <summary>The view of that name (NAME:K, the K-th of that name) on screen; an open dialog takes the taps.</summary>
		View Find ( string name )
		{
			string [] parts = name.Split ( ':' );
			int k = parts.Length > 1 && int.TryParse ( parts [ 1 ], out int v ) ? v : 1;
			Activity top = Platform.Top;
			var found = new List<View> ( );
			Collect ( top.ShownDialog != null ? top.ShownDialog.Content : top.Content, parts [ 0 ], found );
			return found.Count >= k && k > 0 ? found [ k - 1 ] : throw new DeviceException ( "no " + name + " on screen" );
		}

		static void Collect ( View view, string name, List<View> found )
		{
			if ( view == null || view.Visibility != ViewStates.Visible ) {
				return;
			}
			if ( NameOf ( view ) == name ) {
				found.Add ( view );
			}
			if ( view is ViewGroup group ) {
				for ( int i = 0; i < group.ChildCount; i++ ) {
					Collect ( group.GetChildAt ( i ), name, found );
				}
			}
		}

		/// <summary>A view's resource id name, or, for views made in code, its tag.</summary>
		static string NameOf ( View view )
		{
			string name = Platform.Resources.NameOf ( view.Id );
			return name != null && name.StartsWith ( "Id/" ) ? name.Substring ( 3 ) : view.Tag?.ToString ( );
		}

		/// <summary>The activity, each view in layout order, list rows numbered, an open dialog, and the events.</summary>
		public string Screen ( )
		{
			Activity top = Platform.Top;
			var sb = new StringBuilder ( );
			sb.AppendLine ( "== " + top.GetType ( ).Name + ": " + top.Title + " ==" );
			if ( top is PreferenceActivity prefs ) {
				foreach ( Preference p in prefs.Preferences ) {
					sb.AppendLine ( p.Key + " \"" + p.Title + "\" = " + p.Value + ( p.IsList ? " [" + string.Join ( "|", p.EntryValues.Select ( ( v, i ) => v + " " + p.Entries [ i ] ) ) + "]" : "" ) );
				}
			}
			Render ( top.Content, sb, "" );
			if ( top.ShownDialog != null ) {
				sb.AppendLine ( "-- dialog --" );
				Render ( top.ShownDialog.Content, sb, "" );
			}
			if ( Platform.Events.Count > 0 ) {
				sb.AppendLine ( "events: " + string.Join ( ", ", Platform.Events ) );
				Platform.Events.Clear ( );
			}
			return sb.ToString ( );
		}

		static void Render ( View view, StringBuilder sb, string indent )
		{
			if ( view == null || view.Visibility != ViewStates.Visible ) {
				return;
			}
			var group = view as ViewGroup;
			string line = Describe ( view );
			if ( line != null ) {
				sb.AppendLine ( indent + line );
			}
			if ( view is ExpandableListView tree ) {
				for ( int i = 0; i < tree.ChildCount; i++ ) {
					var row = tree.Rows [ i ];
					sb.AppendLine ( indent + ( row.Value < 0 ? "  #" + row.Key : "    #" + row.Key + " " + row.Value ) + " " + Row ( tree.GetChildAt ( i ) ) );
				}
			} else if ( view is ListView list ) {
				for ( int i = 0; i < list.ChildCount; i++ ) {
					sb.AppendLine ( indent + "  #" + i + " " + Row ( list.GetChildAt ( i ) ) );
				}
			} else if ( group != null && line == null && Enumerable.Range ( 0, group.ChildCount ).All ( i => !( group.GetChildAt ( i ) is ViewGroup ) ) ) {
				string row = Row ( group );
				if ( row.Length > 0 ) {
					sb.AppendLine ( indent + row );
				}
			} else if ( group != null ) {
				for ( int i = 0; i < group.ChildCount; i++ ) {
					Render ( group.GetChildAt ( i ), sb, indent );
				}
			}
		}

		/// <summary>The named views inside a row, on one line.</summary>
		static string Row ( View row )
		{
			var parts = new List<string> ( );
			Flatten ( row, parts );
			return string.Join ( "  ", parts );
		}

		static void Flatten ( View view, List<string> parts )
		{
			if ( view.Visibility != ViewStates.Visible ) {
				return;
			}
			string line = Describe ( view );
			if ( line != null ) {
				parts.Add ( line );
			}
			if ( view is ViewGroup group ) {
				for ( int i = 0; i < group.ChildCount; i++ ) {
					Flatten ( group.GetChildAt ( i ), parts );
				}
			}
		}

		/// <summary>"name Type state" for a named view, else null.</summary>
		static string Describe ( View view )
		{
			string name = NameOf ( view );
			if ( string.IsNullOrEmpty ( name ) && !( view is WebView ) ) {
				return null;
			}
			string state = "";
			switch ( view ) {
				case CompoundButton b: state = b.Checked ? " on" : " off"; break;
				case TextView t: state = " \"" + t.Text + "\""; break;
				case ImageView i: state = " " + Platform.Resources.NameOf ( i.ImageResource )?.Substring ( 9 ); break;
				case WebView web: state = " page: " + Regex.Replace ( Regex.Replace ( web.Data ?? "", "<[^>]*>", " " ), @"\s+", " " ).Trim ( ); break;
			}
			return ( name + " " + view.GetType ( ).Name + state + ( view.ShowsAd ? " [ad]" : "" ) + ( view.Enabled ? "" : " (disabled)" ) ).TrimStart ( );
		}
	}
}
