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
			AboutDialog dlgInstance = new AboutDialog();
			return dlgInstance;
		}

		public override void OnCreate(Bundle p0)
		{
			base.OnCreate(p0);
			SetStyle(StyleNoTitle, Android.Resource.Style.ThemeDialog);
		}

		public override View OnCreateView(LayoutInflater p0, ViewGroup p1, Bundle p2)
		{
			View view = p0.Inflate(Resource.Layout.AboutDialog, p1, false);
			return view;
		}

		public override Dialog OnCreateDialog(Bundle p0)
		{
			Dialog dlg = new Dialog(this.Activity);
			return dlg;
		}

		public override void OnViewCreated(View p0, Bundle p1)
		{
			base.OnViewCreated(p0, p1);
			Button btnExit = (Button)p0.FindViewById(Resource.Id.btnAboutOk);
			btnExit.Click += (object o, EventArgs e) =>
			{ this.Dialog.Dismiss(); };
		}
	}
}
