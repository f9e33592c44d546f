/*
 * List adapter that shows the rows of a DataTable with their P_Id and P_Name columns. Count
 * follows the table's row count, and GetView binds the row at the given position. It reuses
 * convertView only when that view's id equals the chosen layout id; otherwise it inflates a new
 * item.
 */
using System;
using System.Data;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;

namespace CalculateIt
{
	public class ParamListAdapter : BaseAdapter
	{
		Activity		context;
		bool			IsTablet		= false;

		/// <summary>
		/// Public, so a caller can replace the table; Count and GetView read it on every call.
		/// </summary>
		public DataTable					dtItems;

		public ParamListAdapter ( Activity context, DataTable dt, bool bTablet ) : base ( )
		{
			this.context		= context;
			IsTablet			= bTablet;
			dtItems				= dt;
		}

		public override int Count
		{
			get { return dtItems.Rows.Count; }
		}

		public override Java.Lang.Object GetItem ( int position )
		{
			// Returns the position itself rather than the row; callers index dtItems with it.
			return position;
		}

		public override long GetItemId ( int position )
		{
			return position;
		}

		public override View GetView ( int position, View convertView, ViewGroup parent )
		{
			DataRow		aRow			= dtItems.Rows [ position ];
			View		item			= null;
			int			layout			= ( IsTablet ) ? Resource.Layout.ParamListItem : Resource.Layout.ParamListItem;
			if ( convertView != null && convertView.Id == layout ) {
				item						= convertView;
			} else {
				item						= context.LayoutInflater.Inflate ( layout, parent, false );
			}

			TextView	textId				= item.FindViewById ( ( IsTablet ) ? Resource.Id.ParamItemId : Resource.Id.ParamItemId ) as TextView;
			textId.Text						= aRow [ "P_Id" ].ToString ( );
			TextView	text				= item.FindViewById ( ( IsTablet ) ? Resource.Id.ParamItemName : Resource.Id.ParamItemName ) as TextView;
			text.Text						= aRow [ "P_Name" ].ToString ( );

			return	item;
		}
	}
}
