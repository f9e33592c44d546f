// Stand-in for Xamarin's Android.Graphics and Android.Graphics.Drawables. Drawing is not rebuilt:
// Canvas and Paint are plain stand-ins that draw nothing. See README.
namespace Android.Graphics
{
	public struct Color
	{
		readonly int argb;

		public Color ( int argb ) { this.argb = argb; }

		public static Color Transparent => new Color ( 0 );
		public static Color Black => new Color ( unchecked ( ( int ) 0xFF000000 ) );
		public static Color Red => new Color ( unchecked ( ( int ) 0xFFFF0000 ) );
		public static Color Orange => new Color ( unchecked ( ( int ) 0xFFFFA500 ) );
	}

	public enum TypefaceStyle
	{
		Bold = 1,
	}

	public class Typeface : Java.Lang.Object
	{
		public static Typeface SansSerif { get; } = new Typeface ( );
	}

	public class Rect : Java.Lang.Object { }

	public class RectF : Java.Lang.Object
	{
		public void Set ( Rect src ) { }
	}

	public class Paint : Java.Lang.Object
	{
		public Color Color { get; set; }
		public float StrokeWidth { get; set; }
		public void SetStyle ( Style style ) { }

		public class Style : Java.Lang.Object
		{
			public static Style Fill { get; } = new Style ( );
			public static Style Stroke { get; } = new Style ( );
		}
	}

	public class Canvas : Java.Lang.Object
	{
		public void DrawRoundRect ( RectF rect, float rx, float ry, Paint paint ) { }
	}
}

namespace Android.Graphics.Drawables
{
	/// <summary>A drawable resource: here only the file that it was read from (placeholders are blank).</summary>
	public class Drawable : Java.Lang.Object
	{
		internal readonly string File;

		internal Drawable ( string file ) { File = file; }
	}
}
