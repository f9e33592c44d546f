/*
 * Shows one stored formula with an input box per parameter and computes its result. OnResume finds
 * the formula id from the launching intent, falling back to the id saved by OnPause, then
 * InitializeUI loads the formula and its parameters from FormulaDB. LoadParameters builds one row
 * per parameter, and editValue_TextChanged copies each typed value into the extra P_Val2 column of
 * dtParameters. btnCalc_Click reads P_Val2 in row order to fill the formula's placeholders,
 * evaluates the text and writes the formatted number, or the error message, to txtResult.
 */
using System;
using System.Data;
using System.Text;
using System.Security;

using EquationEvaluator;

using Android.OS;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Net;
using Android.Media;
using Android.Preferences;
using Android.Content.PM;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V4.Content;

namespace CalculateIt
{
    [Android.App.Activity(Label = "Calculate It!")]
	public class ActivityCalculate : FragmentActivity
	{
		#region class Constructors

		public ActivityCalculate ()
		{
		}

		#endregion

		#region private class data members

		TextView		txtTitle;
		TextView		txtDesc;
		LinearLayout	paramListView;
		Button			btnCalc;
		EditText		txtResult;
		ToggleButton	tabbtnCalculator;
		ToggleButton	tabbtnFormulas;

		View			adView;

		private Vibrator		SysVibrator;
		private AudioManager	SysAudio;

		/// <summary>
		/// Formula id, or -1 when neither the intent nor the saved preferences supply one;
		/// InitializeUI then disables calculation.
		/// </summary>
		private int			m_FId;
		private String		m_FName;
		private String		m_FDesc;
		private String		m_Formula;
		private int			m_Decimals;
		/// <summary>
		/// One of FormulaPrefs.KEY_NONE, KEY_CLICK or KEY_VIBRATE, chosen in btnCalc_Click.
		/// </summary>
		private int			m_keyFeedback;

		private FormulaDB	m_db;

		DataTable			dtFormula;
		/// <summary>
		/// Parameter rows for the formula plus an added P_Val2 column that holds the text the user
		/// typed for each parameter.
		/// </summary>
		DataTable			dtParameters;

		#endregion

		protected override void OnCreate ( Bundle bundle )
		{
			base.OnCreate ( bundle );

			// Set our view from the "Calculate" layout resource
			SetContentView ( Resource.Layout.Calculate );
		}

		protected override void OnResume ( )
		{
			base.OnResume ( );

			// Set our title
			SetTitle ( Resource.String.ApplicationName );

			SysVibrator = ( Vibrator ) GetSystemService ( Context.VibratorService );
			SysAudio = ( AudioManager ) GetSystemService ( Context.AudioService );
			
			ISharedPreferences	prefs		= PreferenceManager.GetDefaultSharedPreferences ( this );

			// Intent Data, saved preferences etc.
			m_FId = Intent.GetIntExtra ( Resources.GetString ( Resource.String.Args_FormulaId ), -1 );
			// An intent extra takes priority, so opening a formula from elsewhere replaces the one
			// remembered from the last session.
			if ( m_FId == -1 ) {
				m_FId = prefs.GetInt ( Resources.GetString ( Resource.String.Prefs_CurFormula ), -1 );
			}
			// The preference is stored as text, so a value that is not a number falls back to no
			// feedback.
			m_keyFeedback = FormulaPrefs.ValidInt ( prefs.GetString ( Resources.GetString ( Resource.String.Prefs_KeyFeedback ), "0" ), FormulaPrefs.KEY_NONE );

			// UI setup runs on every resume rather than once in OnCreate, so the formula is
			// reloaded when the preferences or the id change while the activity is paused.
			InitializeUI ( );

			adView = FindViewById<View> ( Resource.Id.adView );			
			AdMobHelper.LoadAd ( adView );
		}

		protected override void OnPause ( )
		{
			base.OnPause ( );

			ISharedPreferences			prefs		= PreferenceManager.GetDefaultSharedPreferences ( this );
			ISharedPreferencesEditor	editor		= prefs.Edit ( );

            // Saving the id here lets OnResume reopen the same formula when it is launched without
            // an id extra.
            editor.PutInt(Resources.GetString(Resource.String.Prefs_CurFormula), m_FId);
            editor.PutString(Resources.GetString(Resource.String.Prefs_LastFormulaView), "FormCalc"); 
			editor.Commit ( );
		}

		#region UI

		/*======================*/
		/* UI Initialize/Load	*/
		/*======================*/

		protected void InitializeUI ( )
		{
			try
			{
				// Tabs
				tabbtnCalculator						= FindViewById<ToggleButton> ( Resource.Id.tabbtnCalc );
				tabbtnFormulas							= FindViewById<ToggleButton> ( Resource.Id.tabbtnForm );
				tabbtnCalculator.Checked				= false;
				tabbtnFormulas.Checked					= true;

				// Removing each handler before adding it keeps repeated OnResume calls from
				// attaching the same handler several times.
				tabbtnCalculator.CheckedChange			-= tabbtnCalculator_CheckedChange;
				tabbtnCalculator.CheckedChange			+= tabbtnCalculator_CheckedChange;
				tabbtnFormulas.CheckedChange			-= tabbtnFormulas_CheckedChange;
				tabbtnFormulas.CheckedChange			+= tabbtnFormulas_CheckedChange;

				// Controls
				btnCalc									= FindViewById <Button> ( Resource.Id.btnCalc );
				btnCalc.Click							-= btnCalc_Click;
				btnCalc.Click							+= btnCalc_Click;

				txtTitle								= FindViewById <TextView> ( Resource.Id.labelFormula );
				txtDesc									= FindViewById <TextView> ( Resource.Id.labelFormulaDesc );
				txtResult								= FindViewById <EditText> ( Resource.Id.txtResult );

				// Get Formula Data
				if ( m_db == null ) {
					// Created once and reused on later resumes.
					m_db								= new FormulaDB ( DataBaseHelper.DBPath ( ApplicationContext ) );
				}

				if ( m_FId == -1 ) {
					btnCalc.Enabled						= false;
					txtDesc.Text						= "Formula not defined.";
					return;
				}

				dtFormula								= m_db.GetFormula ( m_FId );
				if ( dtFormula == null || dtFormula.Rows.Count == 0 ) {
					btnCalc.Enabled						= false;
					txtDesc.Text						= "Failed to load formula.";
					return;
				}

				DataRow		aRow						= dtFormula.Rows [ 0 ];

				m_FName									= aRow [ "F_Name" ].ToString ( );
				m_FDesc									= aRow [ "F_Description" ].ToString ( );
				m_Formula								= aRow [ "F_Formula" ].ToString ( );

				txtTitle.Text							= m_FName;
				txtDesc.Text							= m_FDesc;

				// Load Parameters
				dtParameters							= m_db.GetParameters ( m_FId );
				// Each resume fetches a fresh parameter table, so adding the column here does not
				// clash with an earlier call; its values start as DBNull, which prints as an empty
				// string.
				dtParameters.Columns.Add ( "P_Val2", typeof ( String ) );

				paramListView							= FindViewById <LinearLayout> ( Resource.Id.paramListView );
				LoadParameters ( );
			}
			catch ( Exception xcpt )
			{
             	// Only the message of the inner exception is kept, not the exception itself.
             	throw new ApplicationException ( "UI Initialzation failed. " + xcpt.Message );
			}
		}

		private void tabbtnFormulas_CheckedChange ( object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e ) { }

		private void tabbtnCalculator_CheckedChange ( object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e )
		{
			ToggleButton	btnSender	= sender as ToggleButton;
			if ( !btnSender.Checked ) {
				return;
			}
			// Unchecking raises CheckedChange again, and the early return above ends that second
			// call. This keeps the Formulas tab looking selected while the calculator activity
			// opens.
			btnSender.Checked			= false;

			var intent = new Intent ( );			
			intent.SetClass ( this, typeof ( ActivityCalculator ) );
			intent.SetFlags ( ActivityFlags.ClearTop );
			StartActivityForResult ( intent, 0 );
		}

		private void btnCalc_Click ( object sender, System.EventArgs e )
		{
			Evaluator	eval			= new Evaluator ( );
			try
			{
				// Keypad Feedback...
				if	( m_keyFeedback == FormulaPrefs.KEY_CLICK ) {
					SysAudio.PlaySoundEffect ( SoundEffect.Click, 0.05F );
				}	else if ( m_keyFeedback == FormulaPrefs.KEY_VIBRATE ) {
					SysVibrator.Vibrate ( 40 );
				}

				// Preferences
				ISharedPreferences		preferences		= PreferenceManager.GetDefaultSharedPreferences ( this );
				// Preferences are read on every click, so changes made in FormulaPrefs apply
				// without reloading the formula.
				string					value			= preferences.GetString ( Resources.GetString ( Resource.String.Prefs_Decimals ), "2" );
				m_Decimals								= Convert.ToInt32 ( value );
				bool					commas			= preferences.GetBoolean ( Resources.GetString ( Resource.String.Prefs_Commas ), false );

				// Formatted Parameters
				string []	paramStrings	= new string [ dtParameters.Rows.Count ];
				for ( int i = 0; i < dtParameters.Rows.Count; i++ ) {
					paramStrings [ i ]		= dtParameters.Rows [ i ][ "P_Val2" ].ToString ( );
				}
				// Placeholders {0}, {1}, ... take the parameter texts in table row order. For
				// example, with "{0}*{1}" and inputs "3" and "4" the evaluator receives "3*4". An
				// empty input leaves its placeholder empty.
				string		sEql			= string.Format ( m_Formula, paramStrings );

				// Evaluate
				double	res					= eval.Evaluate ( sEql );
				// "N" adds group separators and "F" does not. For example, 1234.5 with 2 decimals
				// gives "1,234.50" or "1234.50" under an English culture.
				txtResult.Text				= ( commas ) ? res.ToString ( "N" + m_Decimals ) : res.ToString ( "F" + m_Decimals );
				
			}
			catch ( Exception xcpt )
			{
				// Any failure, whether a bad decimals preference, a format mismatch or an
				// evaluation error, is shown in place of the result.
				txtResult.Text	= xcpt.Message;
			}
		}

		protected void LoadParameters ( )
		{
			// Clears rows left from an earlier resume before adding one row per parameter.
			paramListView.RemoveAllViewsInLayout  ( );

			foreach ( DataRow aRow in dtParameters.Rows ) {
				View			item		= this.LayoutInflater.Inflate ( Resource.Layout.ParamListItem, null, false );
				TextView		textId		= item.FindViewById ( Resource.Id.ParamItemId ) as TextView;
				textId.Text					= aRow [ "P_Id" ].ToString ( );
				TextView		text			= item.FindViewById ( Resource.Id.ParamItemName ) as TextView;
				text.Text					= aRow [ "P_Name" ].ToString ( );

				EditText		editValue	= item.FindViewById ( Resource.Id.ParamItemValue ) as EditText;
				// The tag holds the parameter id, which the TextChanged handler uses to find the
				// matching row.
				editValue.Tag				= aRow [ "P_Id" ].ToString ( );
				editValue.TextChanged		+= editValue_TextChanged;

				paramListView.AddView ( item );
			}
		}

		private void editValue_TextChanged ( object sender, Android.Text.TextChangedEventArgs e )
		{
			EditText		editValue		= sender as EditText;
			// Builds a filter such as "P_Id = 7" from the tag and writes the typed text into
			// P_Val2 of the first matching row.
			DataRow []		rows			= dtParameters.Select  ( "P_Id = " + editValue.Tag.ToString ( ) );
			if ( rows == null || rows.Length == 0 || editValue == null ) {
				return;
			}
			rows [ 0 ][ "P_Val2" ]			= editValue.Text;
		}

		#endregion

		#region Option Menu

		public override bool OnCreateOptionsMenu ( IMenu menu )
		{
			// The item ids 1 to 4 set here are the cases handled in OnOptionsItemSelected.
			IMenuItem		menuItem		= menu.Add ( 0, 1, 1, Resource.String.Txt_About );
			menuItem.SetIcon ( Android.Resource.Drawable.IcMenuInfoDetails );
			
			menuItem						= menu.Add ( 0, 2, 2, Resource.String.Txt_Preferences );
			menuItem.SetIcon ( Android.Resource.Drawable.IcMenuPreferences );
			
			menuItem						= menu.Add ( 0, 3, 3, Resource.String.Txt_TermsOfService );
			menuItem.SetIcon ( Android.Resource.Drawable.IcMenuInfoDetails );
			
			menuItem						= menu.Add ( 0, 4, 4, Resource.String.Txt_PrivacyPolicy );
			menuItem.SetIcon ( Android.Resource.Drawable.IcMenuInfoDetails );
		  return true;
		}

		public override bool OnOptionsItemSelected ( IMenuItem item )
		{
			switch ( item.ItemId )
			{
				case 1:
				{
					try {
						DialogFragment		dlgFragment		= AboutDialog.newInstance ( );
						// Any failure while showing the About dialog is ignored, and the menu item
						// still counts as handled.
						dlgFragment.Show ( SupportFragmentManager, "dialog" );
					} catch ( Exception ) {
					}
					return true;
				}
				
				case 2:
				{
					// Preferences
					var intent = new Intent ( );
					intent.SetClass ( this, typeof ( FormulaPrefs ) );
					intent.SetFlags ( ActivityFlags.ClearTop );
					StartActivityForResult ( intent, 0 );
					return true;
				}
				
				case 3:
				{
					// Terms of Service
					HtmlViewer.ShowHtmlViewer ( this, "TermsOfService.html" );
					return true;
				}
				
				case 4:
				{
					// Privacy Policy
					HtmlViewer.ShowHtmlViewer ( this, "PrivacyPolicy.html" );
					return true;
				}
			}
			// Ids other than 1 to 4 go to the base handling.
			return base.OnOptionsItemSelected ( item );
		}

		#endregion
	}
}
