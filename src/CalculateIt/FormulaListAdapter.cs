/*
 * Shows the rows of a formula DataTable in an Android list. Count is the table's row count, and
 * GetItem and GetItemId both just return the position. GetView reuses or inflates a
 * FormulaListItem view, then fills its two text views with the row's F_Name and F_Id.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using System.Data;

namespace CalculateIt
{
	public class FormulaListAdapter : BaseAdapter 
	{
		Activity context;
		bool Reserved;
		public DataTable dtItems;
		
		public FormulaListAdapter(Activity context, DataTable dt, bool bReserved)
		{
			this.context = context;
			this.Reserved = bReserved;
			this.dtItems = dt;
		}
 
		public override int Count
		{
			get { return dtItems.Rows.Count; }
		}

		public override Java.Lang.Object GetItem (int position)
		{
			// The int position is returned wrapped as a Java object; callers read the actual row
			// from dtItems.
			return position;
		}
 
		public override long GetItemId(int position)
		{			
			return position;
		}
 
		public override View GetView (int position, View convertView, ViewGroup parent)
		{ 
			DataRow srcRow = dtItems.Rows[position];
			
			View itemView = null;
			
			// A recycled view is reused only when its Id equals the layout resource id; otherwise
			// a new item view is inflated without attaching it to the parent.
			if (convertView != null && convertView.Id == Resource.Layout.FormulaListItem)
			{
				itemView = convertView;
			}
			else
			{
				itemView = context.LayoutInflater.Inflate(Resource.Layout.FormulaListItem, parent, false);
			}
					
			TextView itemTitle = itemView.FindViewById(Resource.Id.formulaItemText) as TextView;
			itemTitle.Text = srcRow["F_Name"].ToString();
				
			TextView itemId = itemView.FindViewById(Resource.Id.formulaItemId) as TextView;
			itemId.Text = srcRow["F_Id"].ToString();

			return itemView;
		}
	}
}
