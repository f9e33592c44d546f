// Stand-in for Xamarin's Android.App: activities, dialogs and the platform's activity stack, which
// the console phone (stubs/Device) drives. See README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;

[assembly: InternalsVisibleTo ( "Device" )]

namespace Android
{
	public static class Resource
	{
		public static class Drawable
		{
			public const int IcDialogInfo = 17301659;
			public const int IcMenuHelp = 17301568;
			public const int IcMenuInfoDetails = 17301569;
			public const int IcMenuMyplaces = 17301570;
			public const int IcMenuPreferences = 17301577;
		}

		public static class Style
		{
			public const int ThemeDialog = 16973835;
		}
	}
}

namespace Android.App
{
	[AttributeUsage ( AttributeTargets.Class )]
	public class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
	}

	public class Activity : Context
	{
		View content;
		internal Dialog ShownDialog;
		internal bool Resumed;
		internal string Title;

		public Intent Intent { get; set; }
		public Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; }
		public IWindowManager WindowManager => new DisplayWindowManager ( );
		public LayoutInflater LayoutInflater => new LayoutInflater ( this );

		/// <summary>
		/// savedInstanceState is always null here, because this stub never saves or restores
		/// activity state.
		/// </summary>
		protected virtual void OnCreate ( Bundle savedInstanceState ) { }
		protected virtual void OnResume ( ) { }
		protected virtual void OnPause ( ) { }
		public virtual bool OnCreateOptionsMenu ( IMenu menu ) => false;
		public virtual bool OnOptionsItemSelected ( IMenuItem item ) => false;

		internal void PerformCreate ( ) => OnCreate ( null );
		internal void PerformResume ( ) { Resumed = true; OnResume ( ); }
		internal void PerformPause ( ) { Resumed = false; OnPause ( ); }
		internal View Content => content;

		public void SetContentView ( int layoutResID ) => SetContentView ( LayoutInflater.Inflate ( layoutResID, null, false ) );
		public void SetContentView ( View view ) { content = view; }

		public View FindViewById ( int id ) => content?.FindViewById ( id );
		public T FindViewById<T> ( int id ) where T : View => ( T ) FindViewById ( id );

		public void SetTitle ( int titleId ) { Title = Resources.GetString ( titleId ); }

		/// <summary>
		/// The request code is ignored, and the intent only waits in the platform's queue until
		/// that queue is run. Android starts the activity and calls OnActivityResult with the
		/// request code when it finishes; that never happens here.
		/// </summary>
		public void StartActivityForResult ( Intent intent, int requestCode ) => Platform.Pending.Enqueue ( intent );

		class DisplayWindowManager : IWindowManager
		{
			public Display DefaultDisplay => new Display ( );
		}
	}

	public class Dialog : Java.Lang.Object
	{
		readonly Activity owner;
		internal View Content;

		public Dialog ( Context context ) { owner = context as Activity; }

		internal void Show ( ) { owner.ShownDialog = this; }

		public void Dismiss ( )
		{
			if ( owner.ShownDialog == this ) {
				owner.ShownDialog = null;
			}
		}
	}

	/// <summary>The platform's side: the app's resource table, the activity stack and the device's events.</summary>
	internal static class Platform
	{
		internal static Assembly App;
		internal static string AppFolder;
		internal static int DisplayWidth, DisplayHeight;
		internal static Resources Resources;
		internal static readonly Context Application = new Context ( );
		internal static readonly List<Activity> Stack = new List<Activity> ( );
		internal static readonly Queue<Intent> Pending = new Queue<Intent> ( );
		internal static readonly List<string> Events = new List<string> ( );

		internal static Activity Top => Stack.LastOrDefault ( );

		/// <summary>Installs the app: its resource table is the class that its ResourceDesigner line names.</summary>
		internal static void Boot ( Assembly app, int width, int height )
		{
			App = app;
			AppFolder = Path.GetDirectoryName ( new Uri ( app.CodeBase ).LocalPath );
			DisplayWidth = width;
			DisplayHeight = height;
			Stack.Clear ( );
			Pending.Clear ( );
			Events.Clear ( );
			var designer = app.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute> ( );
			Resources = new Resources ( app.GetType ( designer.FullName, true ) );
			Android.Preferences.PreferenceManager.Shared = null;
		}

		/// <summary>Starts the activity that the app marks as its launcher.</summary>
		internal static void Launch ( )
		{
			Type launcher = App.GetTypes ( ).First ( t => t.GetCustomAttribute<ActivityAttribute> ( )?.MainLauncher == true );
			Pending.Enqueue ( new Intent ( ).SetClass ( Application, launcher ) );
			RunPending ( );
		}

		/// <summary>Carries out the starts that the app requested, in order.</summary>
		internal static void RunPending ( )
		{
			while ( Pending.Count > 0 ) {
				Intent intent = Pending.Dequeue ( );
				if ( ( intent.Flags & ActivityFlags.ClearTop ) != 0 ) {
					int index = Stack.FindIndex ( a => a.GetType ( ) == intent.Component );
					if ( index >= 0 ) {
						Pause ( Top );
						Stack.RemoveRange ( index, Stack.Count - index );
					}
				}
				Pause ( Top );
				var activity = ( Activity ) Activator.CreateInstance ( intent.Component, true );
				activity.Intent = intent;
				activity.Title = intent.Component.GetCustomAttribute<ActivityAttribute> ( )?.Label;
				Stack.Add ( activity );
				activity.PerformCreate ( );
				activity.PerformResume ( );
			}
		}

		/// <summary>Back: closes an open dialog, else finishes the top activity and resumes the one below.</summary>
		internal static void Back ( )
		{
			if ( Top.ShownDialog != null ) {
				Top.ShownDialog.Dismiss ( );
				return;
			}
			Pause ( Top );
			Stack.RemoveAt ( Stack.Count - 1 );
			Top?.PerformResume ( );
		}

		static void Pause ( Activity activity )
		{
			if ( activity != null && activity.Resumed ) {
				activity.PerformPause ( );
			}
		}
	}
}
