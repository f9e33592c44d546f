// Stand-in for Xamarin's Android.Widget: text views, buttons, layouts, and the list views with
// their adapters. See README.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class TextView : View
	{
		string text = string.Empty;

		public TextView ( Context context ) : base ( context ) { }
		public TextView ( Context context, IAttributeSet attrs ) : base ( context, attrs ) { }
		public TextView ( Context context, IAttributeSet attrs, int defStyle ) : base ( context, attrs, defStyle ) { }

		public event EventHandler<TextChangedEventArgs> TextChanged;

		public string Text
		{
			get { return text; }
			set {
				text = value ?? string.Empty;
				TextChanged?.Invoke ( this, new TextChangedEventArgs ( ) );
			}
		}

		public float TextSize { get; set; }
		public void SetTypeface ( Typeface tf, TypefaceStyle style ) { }
		public void SetTextColor ( Color color ) { }
	}

	public class EditText : TextView
	{
		public EditText ( Context context ) : base ( context ) { }
	}

	public class Button : TextView
	{
		public Button ( Context context ) : base ( context ) { }
	}

	public class CompoundButton : Button
	{
		bool isChecked;

		public CompoundButton ( Context context ) : base ( context ) { }

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		/// <summary>CheckedChange fires only when the value changes, also when code sets it.</summary>
		public bool Checked
		{
			get { return isChecked; }
			set {
				if ( isChecked != value ) {
					isChecked = value;
					CheckedChange?.Invoke ( this, new CheckedChangeEventArgs ( ) );
				}
			}
		}

		/// <summary>A click toggles the button, then reaches the click listeners.</summary>
		public override bool PerformClick ( )
		{
			Checked = !Checked;
			return base.PerformClick ( );
		}

		public class CheckedChangeEventArgs : EventArgs { }
	}

	public class ToggleButton : CompoundButton
	{
		public ToggleButton ( Context context ) : base ( context ) { }
	}

	public class ImageView : View
	{
		internal int ImageResource;

		public ImageView ( Context context ) : base ( context ) { }

		public void SetImageResource ( int resId )
		{
			Platform.Resources.GetDrawable ( resId );
			ImageResource = resId;
		}
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout ( Context context ) : base ( context ) { }

		public new class LayoutParams : MarginLayoutParams
		{
			public float Weight;

			public LayoutParams ( int width, int height ) : base ( width, height ) { }
		}
	}

	public class TableLayout : LinearLayout
	{
		public TableLayout ( Context context ) : base ( context ) { }
	}

	public class TableRow : LinearLayout
	{
		public TableRow ( Context context ) : base ( context ) { }

		public new class LayoutParams : LinearLayout.LayoutParams
		{
			public LayoutParams ( int width, int height ) : base ( width, height ) { }
		}
	}

	public class ScrollView : ViewGroup
	{
		public ScrollView ( Context context ) : base ( context ) { }
	}

	public enum ChoiceMode
	{
		Single = 1,
	}

	public interface IListAdapter
	{
		int Count { get; }
		long GetItemId ( int position );
		View GetView ( int position, View convertView, ViewGroup parent );
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
	{
		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem ( int position );
		public abstract long GetItemId ( int position );
		public abstract View GetView ( int position, View convertView, ViewGroup parent );
	}

	public abstract class AdapterView : ViewGroup
	{
		protected AdapterView ( Context context ) : base ( context ) { }

		public event EventHandler<ItemClickEventArgs> ItemClick;

		/// <summary>
		/// The position and id arguments are not passed on. Xamarin's ItemClickEventArgs also
		/// carries them together with the parent.
		/// </summary>
		public bool PerformItemClick ( View view, int position, long id )
		{
			ItemClick?.Invoke ( this, new ItemClickEventArgs ( view ) );
			return ItemClick != null;
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs ( View view ) { View = view; }

			public View View { get; }
		}
	}

	/// <summary>Its children are its rows, made by the adapter's GetView when the adapter is set.</summary>
	public class ListView : AdapterView
	{
		IListAdapter adapter;

		public ListView ( Context context ) : base ( context ) { }

		public IListAdapter Adapter
		{
			get { return adapter; }
			// Every row is made at once, with one GetView per position and a null convertView.
			// Android makes only the visible rows, as they are needed, and recycles old ones.
			set {
				adapter = value;
				RemoveAllViewsInLayout ( );
				for ( int i = 0; value != null && i < value.Count; i++ ) {
					AddView ( value.GetView ( i, null, this ) );
				}
			}
		}

		/// <summary>
		/// These three are only stored, so no text filtering, cache hint or checked-item tracking
		/// follows from them here.
		/// </summary>
		public bool TextFilterEnabled { get; set; }
		public Color CacheColorHint { get; set; }
		public ChoiceMode ChoiceMode { get; set; }
	}

	public interface IExpandableListAdapter
	{
		int GroupCount { get; }
		int GetChildrenCount ( int groupPosition );
		View GetGroupView ( int groupPosition, bool isExpanded, View convertView, ViewGroup parent );
		View GetChildView ( int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent );
	}

	/// <summary>Binds each from-key's value to the TextView of the matching to-id in a row made from the layout.</summary>
	public class SimpleExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
	{
		readonly Context context;
		readonly IList<IDictionary<string, object>> groupData;
		readonly IList<IList<IDictionary<string, object>>> childData;
		readonly int groupLayout, childLayout;
		readonly string [] groupFrom, childFrom;
		readonly int [] groupTo, childTo;

		public SimpleExpandableListAdapter ( Context context, IList<IDictionary<string, object>> groupData, int groupLayout, string [] groupFrom, int [] groupTo,
			IList<IList<IDictionary<string, object>>> childData, int childLayout, string [] childFrom, int [] childTo )
		{
			this.context = context;
			this.groupData = groupData;
			this.groupLayout = groupLayout;
			this.groupFrom = groupFrom;
			this.groupTo = groupTo;
			this.childData = childData;
			this.childLayout = childLayout;
			this.childFrom = childFrom;
			this.childTo = childTo;
		}

		public virtual int GroupCount => groupData.Count;
		public virtual int GetChildrenCount ( int groupPosition ) => childData [ groupPosition ].Count;

		public virtual View GetGroupView ( int groupPosition, bool isExpanded, View convertView, ViewGroup parent ) =>
			Bind ( convertView, groupLayout, groupData [ groupPosition ], groupFrom, groupTo, parent );

		public virtual View GetChildView ( int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent ) =>
			Bind ( convertView, childLayout, childData [ groupPosition ] [ childPosition ], childFrom, childTo, parent );

		/// <summary>
		/// Android's adapter sets the text to empty when a from-key has no value. Here the lookup
		/// uses the IDictionary indexer, which throws for a missing key with a .NET Dictionary.
		/// </summary>
		View Bind ( View convertView, int layout, IDictionary<string, object> data, string [] from, int [] to, ViewGroup parent )
		{
			View row = convertView ?? new LayoutInflater ( context ).Inflate ( layout, parent, false );
			for ( int i = 0; i < to.Length; i++ ) {
				if ( row.FindViewById ( to [ i ] ) is TextView text ) {
					text.Text = data [ from [ i ] ]?.ToString ( );
				}
			}
			return row;
		}
	}

	/// <summary>Its children are its rows: each group, followed by its children while it is expanded.</summary>
	public class ExpandableListView : ListView
	{
		IExpandableListAdapter adapter;
		readonly HashSet<int> expanded = new HashSet<int> ( );
		internal readonly List<KeyValuePair<int, int>> Rows = new List<KeyValuePair<int, int>> ( );

		public ExpandableListView ( Context context ) : base ( context ) { }

		public event EventHandler<GroupClickEventArgs> GroupClick;
		public event EventHandler<ChildClickEventArgs> ChildClick;
		public event EventHandler<GroupExpandEventArgs> GroupExpand;
		public event EventHandler<GroupCollapseEventArgs> GroupCollapse;

		public void SetAdapter ( IExpandableListAdapter adapter )
		{
			this.adapter = adapter;
			expanded.Clear ( );
			Layout ( );
		}

		public void SetChildIndicator ( Drawable childIndicator ) { }
		public void SetGroupIndicator ( Drawable groupIndicator ) { }

		/// <summary>
		/// Each expand or collapse rebuilds every row from the adapter with a null convertView,
		/// instead of recycling rows as Android does.
		/// </summary>
		void Layout ( )
		{
			RemoveAllViewsInLayout ( );
			Rows.Clear ( );
			for ( int g = 0; g < adapter.GroupCount; g++ ) {
				Rows.Add ( new KeyValuePair<int, int> ( g, -1 ) );
				AddView ( adapter.GetGroupView ( g, expanded.Contains ( g ), null, this ) );
				int count = expanded.Contains ( g ) ? adapter.GetChildrenCount ( g ) : 0;
				for ( int c = 0; c < count; c++ ) {
					Rows.Add ( new KeyValuePair<int, int> ( g, c ) );
					AddView ( adapter.GetChildView ( g, c, c == count - 1, null, this ) );
				}
			}
		}

		internal View RowView ( int group, int child ) => GetChildAt ( Rows.IndexOf ( new KeyValuePair<int, int> ( group, child ) ) );

		/// <summary>A tap on a group: GroupClick, then, unless handled, expand or collapse it.</summary>
		internal void PerformGroupClick ( int group )
		{
			// These arguments carry only the clicked row. Xamarin's also give the parent, the
			// group position and the id.
			var e = new GroupClickEventArgs ( RowView ( group, -1 ) );
			GroupClick?.Invoke ( this, e );
			if ( GroupClick != null && e.Handled ) {
				return;
			}
			if ( expanded.Remove ( group ) ) {
				GroupCollapse?.Invoke ( this, new GroupCollapseEventArgs ( group ) );
			} else {
				expanded.Add ( group );
				GroupExpand?.Invoke ( this, new GroupExpandEventArgs ( group ) );
			}
			Layout ( );
		}

		/// <summary>
		/// Xamarin's arguments here also carry the group and child positions, the id and Handled.
		/// These carry only the clicked row.
		/// </summary>
		internal void PerformChildClick ( int group, int child ) =>
			ChildClick?.Invoke ( this, new ChildClickEventArgs ( RowView ( group, child ) ) );

		// As Xamarin's do, these arguments start out handled; a handler sets Handled = false to let the list act.
		public class GroupClickEventArgs : EventArgs
		{
			public GroupClickEventArgs ( View clickedView ) { ClickedView = clickedView; }

			public bool Handled { get; set; } = true;
			public View ClickedView { get; }
		}

		public class ChildClickEventArgs : EventArgs
		{
			public ChildClickEventArgs ( View clickedView ) { ClickedView = clickedView; }

			public View ClickedView { get; }
		}

		public class GroupExpandEventArgs : EventArgs
		{
			public GroupExpandEventArgs ( int groupPosition ) { GroupPosition = groupPosition; }

			public int GroupPosition { get; }
		}

		public class GroupCollapseEventArgs : EventArgs
		{
			public GroupCollapseEventArgs ( int groupPosition ) { GroupPosition = groupPosition; }

			public int GroupPosition { get; }
		}
	}
}
