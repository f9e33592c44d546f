// Stand-in for the Android Support v4 library's fragments (Android.Support.V4.App). See README.
using Android.App;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
	public class FragmentActivity : Activity
	{
		public FragmentManager SupportFragmentManager => new FragmentManager ( this );
	}

	public class FragmentManager : Java.Lang.Object
	{
		internal readonly FragmentActivity Activity;

		internal FragmentManager ( FragmentActivity activity ) { Activity = activity; }
	}

	public class Fragment : Java.Lang.Object
	{
		public FragmentActivity Activity { get; internal set; }

		public virtual void OnCreate ( Bundle savedInstanceState ) { }
		public virtual Android.Views.View OnCreateView ( LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState ) => null;
		public virtual void OnViewCreated ( Android.Views.View view, Bundle savedInstanceState ) { }
	}

	public class DialogFragment : Fragment
	{
		public const int StyleNoTitle = 1;

		public Dialog Dialog { get; private set; }

		/// <summary>
		/// Both arguments are ignored here, while the support library applies the style and theme
		/// to the dialog.
		/// </summary>
		public void SetStyle ( int style, int theme ) { }

		public virtual Dialog OnCreateDialog ( Bundle savedInstanceState ) => new Dialog ( Activity );

		/// <summary>OnCreate, OnCreateDialog, OnCreateView, OnViewCreated; the dialog then shows the view until dismissed.</summary>
		public void Show ( FragmentManager manager, string tag )
		{
			Activity = manager.Activity;
			OnCreate ( null );
			Dialog = OnCreateDialog ( null );
			Android.Views.View view = OnCreateView ( Activity.LayoutInflater, null, null );
			Dialog.Content = view;
			OnViewCreated ( view, null );
			Dialog.Show ( );
		}
	}
}
