// Stand-in for Xamarin's Android.Views: the view tree, the layout inflater that reads the app's
// Resources/layout files, the options menu and the display. See README.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
	}

	public class View : Java.Lang.Object
	{
		internal bool ShowsAd;

		public View ( Context context ) { }
		public View ( Context context, IAttributeSet attrs ) : this ( context ) { }
		public View ( Context context, IAttributeSet attrs, int defStyle ) : this ( context ) { }

		public bool Enabled { get; set; } = true;
		public int Id { get; set; } = -1;
		public Java.Lang.Object Tag { get; set; }
		public ViewStates Visibility { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }

		public event EventHandler Click;

		public virtual bool PerformClick ( )
		{
			Click?.Invoke ( this, EventArgs.Empty );
			return Click != null;
		}

		public View FindViewById ( int id ) => FindView ( id );
		public T FindViewById<T> ( int id ) where T : View => ( T ) FindView ( id );
		internal virtual View FindView ( int id ) => Id == id ? this : null;

		public void Invalidate ( ) { }
		/// <summary>
		/// This only checks that the drawable resource exists, throwing if not, and keeps nothing,
		/// so no background is ever set.
		/// </summary>
		public void SetBackgroundResource ( int resid ) => Platform.Resources.GetDrawable ( resid );

		// Drawing is not rebuilt: nothing is ever drawn here.
		public bool GetLocalVisibleRect ( Rect r ) => false;
		protected virtual void OnDraw ( Canvas canvas ) { }
	}

	public class ViewGroup : View
	{
		readonly List<View> children = new List<View> ( );

		public ViewGroup ( Context context ) : base ( context ) { }

		public int ChildCount => children.Count;
		public View GetChildAt ( int index ) => index >= 0 && index < children.Count ? children [ index ] : null;
		public void AddView ( View child ) => children.Add ( child );
		public void RemoveAllViewsInLayout ( ) => children.Clear ( );

		internal override View FindView ( int id )
		{
			if ( Id == id ) {
				return this;
			}
			foreach ( View child in children ) {
				View found = child.FindView ( id );
				if ( found != null ) {
					return found;
				}
			}
			return null;
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int FillParent = -1;
			public const int WrapContent = -2;

			public LayoutParams ( int width, int height ) { }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public int LeftMargin, TopMargin, RightMargin, BottomMargin;

			public MarginLayoutParams ( int width, int height ) : base ( width, height ) { }
		}
	}

	/// <summary>Builds a view tree from Resources/layout/Name.axml: element name -> view class, id, text, children.</summary>
	public class LayoutInflater : Java.Lang.Object
	{
		readonly Context context;

		internal LayoutInflater ( Context context ) { this.context = context; }

		public View Inflate ( int resource, ViewGroup root, bool attachToRoot )
		{
			View view = Build ( XDocument.Load ( Platform.Resources.FileOf ( resource, "layout" ) ).Root );
			if ( attachToRoot && root != null ) {
				root.AddView ( view );
				return root;
			}
			return view;
		}

		View Build ( XElement e )
		{
			string name = e.Name.LocalName;
			Type type = typeof ( View ).Assembly.GetType ( "Android.Widget." + name ) ?? typeof ( View ).Assembly.GetType ( "Android.Views." + name )
				?? typeof ( View ).Assembly.GetType ( "Android.Webkit." + name ) ?? Platform.App.GetType ( name )
				?? throw new InvalidOperationException ( "Android.Views.InflateException: Error inflating class " + name );
			var view = ( View ) Activator.CreateInstance ( type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object [] { context }, null );
			// Only the id and text attributes are read. Every other layout attribute, such as
			// sizes, margins or gravity, is ignored.
			string id = Platform.Resources.Attr ( e, "id" );
			if ( id != null ) {
				view.Id = Platform.Resources.IdOf ( "Id", id.Substring ( id.IndexOf ( '/' ) + 1 ) );
			}
			string text = Platform.Resources.Attr ( e, "text" );
			if ( text != null ) {
				( ( TextView ) view ).Text = text;
			}
			foreach ( XElement child in e.Elements ( ) ) {
				( ( ViewGroup ) view ).AddView ( Build ( child ) );
			}
			return view;
		}
	}

	public interface IMenu
	{
		IMenuItem Add ( int groupId, int itemId, int order, int titleRes );
	}

	public interface IMenuItem
	{
		int ItemId { get; }
		IMenuItem SetIcon ( int iconRes );
	}

	internal class Menu : IMenu
	{
		internal readonly List<MenuItem> Items = new List<MenuItem> ( );

		public IMenuItem Add ( int groupId, int itemId, int order, int titleRes )
		{
			var item = new MenuItem { ItemId = itemId, Order = order, Title = Platform.Resources.GetString ( titleRes ) };
			Items.Add ( item );
			Items.Sort ( ( a, b ) => a.Order.CompareTo ( b.Order ) );
			return item;
		}
	}

	internal class MenuItem : IMenuItem
	{
		internal int Order;
		internal string Title;

		public int ItemId { get; set; }
		/// <summary>
		/// The icon is ignored, where Android shows it on the item.
		/// </summary>
		public IMenuItem SetIcon ( int iconRes ) => this;
	}

	public interface IWindowManager
	{
		Display DefaultDisplay { get; }
	}

	public class Display : Java.Lang.Object
	{
		public int Width => Platform.DisplayWidth;
		public int Height => Platform.DisplayHeight;
	}
}
