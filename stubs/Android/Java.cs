// Stand-in for Xamarin's Java.Lang and Java.IO bindings (no Java VM runs here): see README.
namespace Java.Lang
{
	public class Object
	{
		readonly object value;

		public Object ( ) { }

		Object ( object value ) { this.value = value; }

		public static implicit operator Object ( int value ) => new Object ( value );
		public static implicit operator Object ( string value ) => value == null ? null : new Object ( value );
		public static explicit operator string ( Object value ) => value?.ToString ( );

		/// <summary>
		/// An object made without a value gives its .NET type's full name, not Java's class@hash
		/// form.
		/// </summary>
		public override string ToString ( ) => value != null ? value.ToString ( ) : GetType ( ).FullName;
	}

	public class String : Object
	{
		readonly string value;

		public String ( string value ) { this.value = value; }

		public override string ToString ( ) => value;
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		readonly string path;

		public File ( string path ) { this.path = path; }

		public override string ToString ( ) => path;
	}
}
