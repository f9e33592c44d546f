// Stand-in for Xamarin's Android.OS, Android.Media, Android.Util, Android.Text and Android.Webkit,
// and for the namespaces of the Android Support v4 library that the app imports. Vibrator and
// AudioManager report their events on the device. See README.
using System;
using Android.App;
using Android.Content;
using Android.Views;

namespace Android.OS
{
	public class Bundle : Java.Lang.Object { }

	public class Vibrator : Java.Lang.Object
	{
		internal Vibrator ( ) { }

		public void Vibrate ( long milliseconds ) => Platform.Events.Add ( "vibrate " + milliseconds + " ms" );
	}
}

namespace Android.Media
{
	public enum SoundEffect
	{
		Click = 0,
	}

	public class AudioManager : Java.Lang.Object
	{
		internal AudioManager ( ) { }

		public void PlaySoundEffect ( SoundEffect effectType, float volume ) => Platform.Events.Add ( "click" );
	}
}

namespace Android.Util
{
	public interface IAttributeSet { }
}

namespace Android.Text
{
	public class TextChangedEventArgs : EventArgs { }
}

namespace Android.Webkit
{
	public class WebView : ViewGroup
	{
		internal string Data;

		public WebView ( Context context ) : base ( context ) { }

		public void LoadData ( string data, string mimeType, string encoding ) { Data = data; }
	}
}

namespace Android.Net { class Namespace { } }
namespace Android.Support.V4.View { class Namespace { } }
namespace Android.Support.V4.Widget { class Namespace { } }
namespace Android.Support.V4.Content { class Namespace { } }
