/*
 * Shows the about screen as an untitled dialog fragment: OnCreate applies the dialog style,
 * OnCreateView inflates the AboutDialog layout, and OnViewCreated wires the OK button to dismiss
 * it.
 */
using System;
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

namespace CalculateIt
{
	public class AboutDialog : Android.Support.V4.App.DialogFragment
	{
		public static AboutDialog newInstance()
		{
			return new AboutDialog();
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetStyle(StyleNoTitle, Android.Resource.Style.ThemeDialog);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Passing false leaves attaching the view to the fragment machinery, which places it
			// in the dialog.
			return inflater.Inflate(Resource.Layout.AboutDialog, container, false);
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			return new Dialog(this.Activity);
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			// The button is found only once the inflated view exists.
			Button btnExit = (Button)view.FindViewById(Resource.Id.btnAboutOk);
			btnExit.Click += (object o, EventArgs e) =>
			{ this.Dialog.Dismiss(); };
		}
	}
}
