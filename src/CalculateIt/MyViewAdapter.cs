/*
 * Extends SimpleExpandableListAdapter so each group row's ImgPrimaryCat icon reflects that group's
 * state: a solid icon when the group has no children, and otherwise an expanded or collapsed icon
 * according to isExpanded. Text binding and child rows come entirely from the base adapter.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;

namespace CalculateIt
{
    class MyViewAdapter : SimpleExpandableListAdapter
    {
        public MyViewAdapter(Context context, IList<IDictionary<string, object>> groupData, int groupLayout, string [] groupFrom, int[] groupTo, IList<IList<IDictionary<string, object>>> childData, int childLayout, string[] childFrom, int[] childTo)
    		: base (context, groupData, groupLayout, groupFrom, groupTo, childData, childLayout, childFrom, childTo)
        {

        }
        /// <summary>
        /// The icon is set again on every call because the base can reuse convertView from another
        /// group; without this, a recycled row could keep the icon of the group it showed before.
        /// </summary>
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View cv = base.GetGroupView(groupPosition, isExpanded, convertView, parent);

            ImageView cIcon = cv.FindViewById<ImageView>(Resource.Id.ImgPrimaryCat);
            if (cIcon != null)
            {
                if (this.GetChildrenCount(groupPosition) == 0)
                {
                    cIcon.SetImageResource(Resource.Drawable.Orange_Solid);
                }
                else
                {
                    if (isExpanded == true)
                    {
                        cIcon.SetImageResource(Resource.Drawable.Orange_Expanded);
                    }
                    else
                    {
                        cIcon.SetImageResource(Resource.Drawable.Orange_Collapsed);
                    }
                }
                cIcon.Invalidate();
            }

            cv.Invalidate();

            return cv;
        }
    }
}
