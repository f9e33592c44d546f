/*
 * Shows a two-level tree of categories read from the formula database and, when a category is
 * tapped, lists that category's formulas; tapping a formula starts ActivityCalculate with that
 * formula's id. OnCreate picks tablet or phone sizing, stores the choice in shared preferences,
 * and creates the database file if the check finds none. OnResume rebuilds the category tree and
 * reloads the key-feedback setting and the ad view every time the activity returns to the
 * foreground. The click handlers share m_db, wordListView and m_keyFeedback, so they rely on
 * InitializeUI having run first. The options menu opens an about dialog, the preferences screen or
 * one of two HTML pages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using Android.Media;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.Graphics;

namespace CalculateIt
{
    [Activity (Label = "Calculate It!", MainLauncher = true)]
    public class ActivityMain : FragmentActivity
    {
        /// <summary>
        /// Dictionary keys for each category row; the adapter's from-arrays use the same keys, so
        /// the name and id land in the matching TextViews.
        /// </summary>
        const string CAT_NAME    = "NAME";
        const string CAT_ID      = "ID";

        MyViewAdapter catListAdapter;
        ExpandableListView catList;
        ListView wordListView;
        
        private Vibrator SysVibrator;
        private AudioManager SysAudio;
        
        private ToggleButton tabbtnCalculator, tabbtnFormulas;

        private View adView;
        /// <summary>
        /// Compared against FormulaPrefs.KEY_CLICK and KEY_VIBRATE in every click handler; any
        /// other value gives no feedback.
        /// </summary>
        private int m_keyFeedback;
        private int DisplayWidth;

        private int Col1Width;
        private int Col2Width;

        /// <summary>
        /// Opened lazily in InitializeUI and then kept for the activity's lifetime, so the group
        /// and child click handlers reuse the same connection.
        /// </summary>
        FormulaDB m_db = null;
        
        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);
            ISharedPreferences preferences = PreferenceManager.GetDefaultSharedPreferences(this);
            ISharedPreferencesEditor prefEdit = preferences.Edit();
            
            try
            {
                // A display counts as a tablet only when both sides are at least 700 pixels; for
                // example, 800x1280 qualifies, while 480x800 fails on width.
                if (WindowManager.DefaultDisplay.Width >= 700 && WindowManager.DefaultDisplay.Height >= 700)
                {
                    int tabletCol1Width = 740;
                    int buffer = 6;
                    
                    prefEdit.PutBoolean(Resources.GetString(Resource.String.Prefs_IsTablet), true);
                    DisplayWidth = WindowManager.DefaultDisplay.Width;
                    // Worked example for a 1280-pixel-wide display: Col1Width = 740 - 12 = 728,
                    // and Col2Width = 1280 - 740 - 12 = 528.
                    Col1Width = tabletCol1Width - (buffer * 2);
                    Col2Width = DisplayWidth - tabletCol1Width - (buffer * 2);
                    RequestedOrientation = ScreenOrientation.Landscape;
                    SetContentView (Resource.Layout.Main);
                }
                else
                {
                    prefEdit.PutBoolean(Resources.GetString(Resource.String.Prefs_IsTablet), false);
                    Col1Width = WindowManager.DefaultDisplay.Width;
                    Col2Width = WindowManager.DefaultDisplay.Width;
                    RequestedOrientation = ScreenOrientation.Portrait;
                    SetContentView (Resource.Layout.Main);
                }
            }
            catch(Exception)
            {
            }
            // Commit writes the tablet flag synchronously. It runs after the try block, so it also
            // runs when an exception inside the try was swallowed.
            prefEdit.Commit();
            
            SysVibrator = (Vibrator)GetSystemService(Android.Content.Context.VibratorService);
            SysAudio = (AudioManager)GetSystemService(Context.AudioService);
            // The feedback setting is stored as a string with a default of "0" and is turned into
            // an int here, with KEY_NONE passed as the fallback.
            m_keyFeedback = FormulaPrefs.ValidInt(preferences.GetString(Resources.GetString(Resource.String.Prefs_KeyFeedback), "0"), FormulaPrefs.KEY_NONE);
			
            // The database is created here on first run, before OnResume opens it through
            // InitializeUI.
            if (!DataBaseHelper.CheckDataBase(this.ApplicationContext))
            {
                DataBaseHelper.CreateDataBase(this.ApplicationContext);
            }
        }

        /// <summary>
        /// Runs after OnCreate and again on every return from the calculator, the formula screen or
        /// the preferences screen. Reloading m_keyFeedback here is what applies a changed
        /// preference without restarting the activity.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            SetTitle(Resource.String.ApplicationName);
            // A new adapter is built on every resume, so any groups the user had expanded are
            // collapsed again.
            InitializeUI();
            SysVibrator = (Vibrator)GetSystemService(Android.Content.Context.VibratorService);
            SysAudio = (AudioManager)GetSystemService(Context.AudioService);
            ISharedPreferences preferences = PreferenceManager.GetDefaultSharedPreferences(this);
            m_keyFeedback = FormulaPrefs.ValidInt(preferences.GetString(Resources.GetString(Resource.String.Prefs_KeyFeedback), "0"), FormulaPrefs.KEY_NONE);

            adView = FindViewById(Resource.Id.adView);
            AdMobHelper.LoadAd(adView);
        }
        
        /// <summary>
        /// Each time this activity leaves the foreground, the last-view preference is set to
        /// "FormSel".
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            ISharedPreferences preferences = PreferenceManager.GetDefaultSharedPreferences(this);
            ISharedPreferencesEditor prefEdit = preferences.Edit();
            prefEdit.PutString(Resources.GetString(Resource.String.Prefs_LastFormulaView), "FormSel");
            prefEdit.Commit();
        }

        /// <summary>
        /// Builds the group list from top-level categories and one child list per group, both
        /// sorted by C_Name. Any failure is rethrown as an ApplicationException carrying a
        /// localized message, and the original exception is not kept.
        /// </summary>
        protected void InitializeUI()
        {
            try
            {
                IList<IDictionary<string, object>> catGroupData = new JavaList<IDictionary<string, object>>();
                IList<IList<IDictionary<string, object>>> catChildData = new JavaList<IList<IDictionary<string, object>>>();

                tabbtnCalculator = FindViewById<ToggleButton>(Resource.Id.tabbtnCalc);
                tabbtnFormulas = FindViewById<ToggleButton>(Resource.Id.tabbtnForm);

                // This activity is the formulas screen, so its tab is the checked one. Setting
                // this before the handlers are attached means the change fires no handler on the
                // first call.
                tabbtnCalculator.Checked = false;
                tabbtnFormulas.Checked = true;

                // The views outlive each resume because SetContentView runs only in OnCreate.
                // Removing each handler before adding it means repeated calls leave one
                // subscription instead of stacking duplicates.
                tabbtnCalculator.CheckedChange -= new EventHandler<CompoundButton.CheckedChangeEventArgs>(tabbtnCalculator_CheckedChange);
                tabbtnCalculator.CheckedChange += new EventHandler<CompoundButton.CheckedChangeEventArgs>(tabbtnCalculator_CheckedChange);
                tabbtnFormulas.CheckedChange -= new EventHandler<CompoundButton.CheckedChangeEventArgs>(tabbtnFormulas_CheckedChange);
                tabbtnFormulas.CheckedChange += new EventHandler<CompoundButton.CheckedChangeEventArgs>(tabbtnFormulas_CheckedChange);

                if (m_db == null)
                {
					m_db = new FormulaDB(DataBaseHelper.DBPath(this.ApplicationContext));
				}
				
                DataTable allCat = m_db.GetXCategories();
                DataView catView = new DataView(allCat);
                catView.Sort = "C_Name";
                // Top-level categories are the rows whose parent id is 0.
                catView.RowFilter = "C_ParentId = 0";

                // A second table is loaded for the child view, whose RowFilter is rewritten for
                // each group in the loop below.
                DataTable childCats = m_db.GetXCategories();
                DataView childCatView = new DataView(childCats);
                childCatView.Sort = "C_Name";

                foreach (DataRowView cRow in catView)
                {
                    IDictionary<string, object> item = new JavaDictionary<string, object>();
                    item.Add(CAT_NAME, cRow["C_Name"].ToString());
                    item.Add(CAT_ID, cRow["C_Id"].ToString());
                    catGroupData.Add(item);

                    // For a group with C_Id 5 the filter becomes "C_ParentId = 5", which lists
                    // only its direct children; deeper levels are not shown. A group with no
                    // children gets an empty list, and MyViewAdapter draws it with the solid icon.
                    childCatView.RowFilter = "C_ParentId = " + cRow["C_Id"].ToString();

                    IList<IDictionary<string, object>> catChild = new JavaList<IDictionary<string, object>>();
                    foreach (DataRowView childCatRow in childCatView)
                    {
                        IDictionary<string, object> childItem = new JavaDictionary<string, object>();
                        childItem.Add(CAT_NAME, childCatRow["C_Name"].ToString());
                        childItem.Add(CAT_ID, childCatRow["C_Id"].ToString());
                        catChild.Add(childItem);
                    }

                    // The child lists must stay in the same order as catGroupData, because the
                    // adapter pairs group i with catChildData[i].
                    catChildData.Add(catChild);
                }

                // Each row's name goes to a visible TextView, and its id goes to TextPrimaryCatId
                // or TextSecondCatId, which the click handlers later read back and parse.
                catListAdapter = new MyViewAdapter(this, catGroupData, Resource.Layout.PrimaryCat, new string[] { CAT_NAME, CAT_ID }, new int[] { Resource.Id.TextPrimaryCat, Resource.Id.TextPrimaryCatId }, catChildData, Resource.Layout.SecondaryCat, new string[] { CAT_NAME, CAT_ID }, new int[] { Resource.Id.TextSecondCat, Resource.Id.TextSecondCatId });

                catList = FindViewById<ExpandableListView>(Resource.Id.CategoryList);
                catList.SetAdapter(catListAdapter);
                // The default indicators are made transparent; MyViewAdapter sets the expand and
                // collapse icon itself.
                catList.SetChildIndicator(Resources.GetDrawable(Resource.Drawable.transparent));
                catList.SetGroupIndicator(Resources.GetDrawable(Resource.Drawable.transparent));

                catList.ChoiceMode = ChoiceMode.Single;
                catList.CacheColorHint = Android.Graphics.Color.Transparent;
                catList.ChildClick -= new EventHandler<Android.Widget.ExpandableListView.ChildClickEventArgs>(catList_ChildClick);
                catList.ChildClick += new EventHandler<Android.Widget.ExpandableListView.ChildClickEventArgs>(catList_ChildClick);
                catList.GroupClick -= new EventHandler<Android.Widget.ExpandableListView.GroupClickEventArgs>(catList_GroupClick);
                catList.GroupClick += new EventHandler<Android.Widget.ExpandableListView.GroupClickEventArgs>(catList_GroupClick);
                catList.GroupExpand -= new EventHandler<Android.Widget.ExpandableListView.GroupExpandEventArgs>(catList_GroupExpand);
                catList.GroupExpand += new EventHandler<Android.Widget.ExpandableListView.GroupExpandEventArgs>(catList_GroupExpand);
                catList.GroupCollapse -= new EventHandler<Android.Widget.ExpandableListView.GroupCollapseEventArgs>(catList_GroupCollapse);
                catList.GroupCollapse += new EventHandler<Android.Widget.ExpandableListView.GroupCollapseEventArgs>(catList_GroupCollapse);
                

                wordListView = FindViewById<ListView>(Resource.Id.wordListView);
                wordListView.CacheColorHint = Resources.GetColor(Resource.Color.GridView);
                wordListView.ItemClick -= new EventHandler<AdapterView.ItemClickEventArgs>(wordListView_ItemClick);
                wordListView.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(wordListView_ItemClick);
            }
            catch (Exception)
            {
                throw new ApplicationException(Resources.GetString(Resource.String.Txt_UIInitFail));
            }
        }

        void tabbtnFormulas_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
        }

        /// <summary>
        /// Only a change to checked does anything. Setting Checked back to false fires this handler
        /// again, and that second call returns at the check above, so the tab looks unselected when
        /// the user comes back.
        /// </summary>
        void tabbtnCalculator_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            ToggleButton tgl = sender as ToggleButton;
            if (!tgl.Checked)
                return;
            tgl.Checked = false;

            Intent intent = new Intent();
            intent.SetClass(this, typeof(ActivityCalculator));
            intent.SetFlags(ActivityFlags.ClearTop);

            StartActivityForResult(intent, 0);
        }

        void catList_GroupCollapse(object sender, ExpandableListView.GroupCollapseEventArgs e)
        {
            // GetChildAt returns null when no row view sits at that index; in that case the icon
            // is left for MyViewAdapter to set on the next redraw.
            View newView = catList.GetChildAt(e.GroupPosition);

            if (newView == null)
                return;

            ImageView cIcon = newView.FindViewById<ImageView>(Resource.Id.ImgPrimaryCat);
            if (cIcon != null)
            {
                cIcon.SetImageResource(Resource.Drawable.Orange_Collapsed);
            }
        }

        void catList_GroupExpand(object sender, ExpandableListView.GroupExpandEventArgs e)
        {
            View newView = catList.GetChildAt(e.GroupPosition);

            if (newView == null)
                return;

            ImageView cIcon = newView.FindViewById<ImageView>(Resource.Id.ImgPrimaryCat);
            if (cIcon != null)
            {
                cIcon.SetImageResource(Resource.Drawable.Orange_Expanded);
            }
        }

        /// <summary>
        /// The category id is parsed from the hidden id TextView; Convert.ToInt32 throws
        /// FormatException if that text is not numeric. When no id view is found, the formula list
        /// is cleared.
        /// </summary>
        void catList_GroupClick (object sender, ExpandableListView.GroupClickEventArgs e)
        {
            TextView groupId = e.ClickedView.FindViewById<TextView> (Resource.Id.TextPrimaryCatId);
            if (groupId != null)
            {
                int catID = System.Convert.ToInt32(groupId.Text);
                DataTable xformulas = m_db.GetFormulas(catID);
                wordListView.Adapter = new FormulaListAdapter(this, xformulas, true);
                wordListView.TextFilterEnabled = true;
            }
            else
            {
                wordListView.Adapter = null;
            }

            // The feedback is either a click sound at volume 0.05 or a 40 ms vibration.
            if (m_keyFeedback == FormulaPrefs.KEY_CLICK)
            {
                SysAudio.PlaySoundEffect(SoundEffect.Click, 0.05f);
            }
            else if (m_keyFeedback == FormulaPrefs.KEY_VIBRATE)
            {
                SysVibrator.Vibrate(40);
            }
            
            // Leaving Handled false lets the ExpandableListView still expand or collapse the group
            // after this handler loads its formulas.
            e.Handled = false;
        }

        /// <summary>
        /// Works the same way as the group click, but reads the subcategory id view; it leaves
        /// Handled unset.
        /// </summary>
        protected void catList_ChildClick(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            TextView childId = e.ClickedView.FindViewById<TextView>(Resource.Id.TextSecondCatId);
            if (childId != null)
            {
                int catID = System.Convert.ToInt32(childId.Text);
                DataTable xformulas = m_db.GetFormulas(catID);
                wordListView.Adapter = new FormulaListAdapter(this, xformulas, true);
                wordListView.TextFilterEnabled = true;
            }
            else
            {
                wordListView.Adapter = null;
            }

            if (m_keyFeedback == FormulaPrefs.KEY_CLICK)
            {
                SysAudio.PlaySoundEffect(SoundEffect.Click, 0.05f);
            }
            else if (m_keyFeedback == FormulaPrefs.KEY_VIBRATE)
            {
                SysVibrator.Vibrate(40);
            }
        }

        private void wordListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // FormulaListAdapter rows carry the formula id in a hidden TextView, and it is parsed
            // to an int for the intent extra below.
            TextView wordRowId = e.View.FindViewById<TextView>(Resource.Id.formulaItemId);

            if (m_keyFeedback == FormulaPrefs.KEY_CLICK)
            {
                SysAudio.PlaySoundEffect(SoundEffect.Click, 0.05f);
            }
            else if (m_keyFeedback == FormulaPrefs.KEY_VIBRATE)
            {
                SysVibrator.Vibrate(40);
            }

            Intent intent = new Intent();
            intent.SetClass(this, typeof(ActivityCalculate));
            intent.SetFlags(ActivityFlags.ClearTop);
            intent.PutExtra(Resources.GetString(Resource.String.Args_FormulaId), System.Convert.ToInt32(wordRowId.Text));

            StartActivityForResult(intent, 0);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {

            IMenuItem item;
            // The item ids 1 to 4 are the ones OnOptionsItemSelected switches on; the fourth
            // argument sets the display order.
            item = menu.Add(0, 1, 1, Resource.String.Txt_About);
            item.SetIcon(Android.Resource.Drawable.IcDialogInfo);

            item = menu.Add(0, 2, 2, Resource.String.Txt_Preferences);
            item.SetIcon(Android.Resource.Drawable.IcMenuHelp);

            item = menu.Add(0, 3, 3, Resource.String.Txt_TermsOfService);
            item.SetIcon(Android.Resource.Drawable.IcDialogInfo);

            item = menu.Add(0, 4, 4, Resource.String.Txt_PrivacyPolicy);
            item.SetIcon(Android.Resource.Drawable.IcDialogInfo);

            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case 1:
                    {
                        // Any exception while showing the about dialog is swallowed, and the item
                        // is still reported as handled.
                        try
                        {
                            DialogFragment newFragment = AboutDialog.newInstance();
                            newFragment.Show(this.SupportFragmentManager, "dialog");
                        }
                        catch (Exception)
                        {
                        }
                        return true;
                    }
                case 2:
                    {
                        Intent prefIntent = new Intent();
                        prefIntent.SetClass(this, typeof(FormulaPrefs));
                        prefIntent.SetFlags(ActivityFlags.ClearTop);

                        StartActivityForResult(prefIntent, 0);
                        return true;
                    }
                case 3:
                    {
                        // CalculateIt Terms of Service
                        HtmlViewer.ShowHtmlViewer(this, "TermsOfService.html");
                        return true;
                    }
                case 4:
                    {
                        // CalculateIt Privacy Policy
                        HtmlViewer.ShowHtmlViewer(this, "PrivacyPolicy.html");
                        return true;
                    }
            }
            // Ids not matched by any case above go to the base class.
            return base.OnOptionsItemSelected(item);
        }
    }
}
