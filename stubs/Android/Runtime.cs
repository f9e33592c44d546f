// Stand-in for Xamarin's Android.Runtime. JNIEnv plays the Java VM here: it holds the app's Java ad
// helper, calculateIt/admob/AdMobHelper, and the ad service behind it (loadAd marks the view as
// showing an ad, destroy clears it; no real ads, no network). See README.
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
	[AttributeUsage ( AttributeTargets.Assembly )]
	public class ResourceDesignerAttribute : Attribute
	{
		public ResourceDesignerAttribute ( string fullName ) { FullName = fullName; }

		public string FullName { get; }
		public bool IsApplication { get; set; }
	}

	public class JavaList<T> : List<T> { }

	public class JavaDictionary<K, V> : Dictionary<K, V> { }

	public struct JValue
	{
		internal readonly Java.Lang.Object Value;

		public JValue ( Java.Lang.Object value ) { Value = value; }
	}

	public static class JNIEnv
	{
		// The classes of the Java side: name -> method name and signature -> static method.
		static readonly Dictionary<string, Dictionary<string, Action<JValue []>>> classes = new Dictionary<string, Dictionary<string, Action<JValue []>>>
		{
			[ "calculateIt/admob/AdMobHelper" ] = new Dictionary<string, Action<JValue []>>
			{
				[ "loadAd(Landroid/view/View;)V" ] = args => LoadAd ( args [ 0 ] ),
				[ "loadAd(Landroid/view/View;Ljava/lang/String;)V" ] = args => LoadAd ( args [ 0 ] ),
				[ "destroy(Landroid/view/View;)V" ] = args => AdView ( args [ 0 ] ).ShowsAd = false,
			},
		};

		// A handle is an index into this list, plus one: a class's methods or one method.
		static readonly List<object> handles = new List<object> ( );

		static IntPtr Handle ( object o )
		{
			handles.Add ( o );
			return new IntPtr ( handles.Count );
		}

		static Android.Views.View AdView ( JValue arg ) =>
			arg.Value as Android.Views.View ?? throw new NullReferenceException ( "java.lang.NullPointerException: the ad view is null" );

		static void LoadAd ( JValue view )
		{
			AdView ( view ).ShowsAd = true;
			Android.App.Platform.Events.Add ( "ad" );
		}

		public static IntPtr FindClass ( string classname )
		{
			if ( !classes.TryGetValue ( classname, out var methods ) ) {
				throw new InvalidOperationException ( "java.lang.NoClassDefFoundError: " + classname );
			}
			return Handle ( methods );
		}

		public static IntPtr GetStaticMethodID ( IntPtr jclass, string name, string sig )
		{
			var methods = ( Dictionary<string, Action<JValue []>> ) handles [ ( int ) jclass - 1 ];
			if ( !methods.TryGetValue ( name + sig, out var method ) ) {
				throw new InvalidOperationException ( "java.lang.NoSuchMethodError: " + name + sig );
			}
			return Handle ( method );
		}

		public static void CallStaticVoidMethod ( IntPtr jclass, IntPtr jmethod, params JValue [] parms )
		{
			( ( Action<JValue []> ) handles [ ( int ) jmethod - 1 ] ) ( parms );
		}
	}
}
