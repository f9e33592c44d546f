/*
 * Runs a button-driven calculator screen. DisplayButtons builds a table of 35 buttons (one
 * invisible) in code, and every click goes by the button's tag into HandleButton. HandleButton
 * keeps the expression as a stack of Element values plus one pending buffer element. Bracketed
 * groups and unary functions collapse into text fragments, and = sends the formula box text to
 * EquationEvaluator.Evaluator. UpdateBoxes runs after each state change, because the formula box
 * it writes is also what = reads. The screen also has memory keys, click or vibration feedback
 * taken from preferences, and an options menu for about, preferences and HTML pages.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Preferences;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Media;
using Android.Graphics;
using Android.Support.V4.App;

namespace CalculateIt
{
	[Activity (Label = "Calculate It!")]			
	internal class ActivityCalculator : FragmentActivity
	{
		/// <summary>
		/// Added to the 1-based button counter in DisplayButtons, giving button ids 2001 to 2035.
		/// Rows use TAB_ROW_BASE_ID the same way and get 3001 to 3007.
		/// </summary>
		private const int STD_BTN_BASE_ID = 2000;
		private const int TAB_ROW_BASE_ID = 3000;
		private int DisplayWidth;
		private int DisplayHeight;
		private int Col1Width;
		private int Col2Width;
		private int Col3Width;
		private int CalcWidth;
		private EquationEvaluator.Evaluator m_eval;
		/// <summary>
		/// Entered elements in input order, with the first entry at the bottom. Display and bracket
		/// counting enumerate it reversed so they read left to right.
		/// </summary>
		private Stack<Element> m_ElementStack;
		/// <summary>
		/// Scratch stack used only by the ) handler to turn popped elements back into input order.
		/// </summary>
		private Stack<Element> m_WorkStack;
		/// <summary>
		/// Pending value: a number being typed or recalled, or a Group holding function or bracket
		/// text. Element is a struct, so a push stores a copy, and later edits to the buffer leave
		/// pushed entries unchanged.
		/// </summary>
		private Element m_BufferElement;
		/// <summary>
		/// True when the next digit must replace the buffer instead of appending to it.
		/// </summary>
		private bool m_ClearBuffer;
		/// <summary>
		/// True when the buffer holds nothing an operator may push; ClearE and a pushed operator
		/// set it.
		/// </summary>
		private bool m_BufferEmpty;
		private bool m_Error;
		private double m_Memory;
		/// <summary>
		/// Decides whether M+ and M- add to the stored value or start it afresh.
		/// </summary>
		private bool m_MemSet;
		private int m_keyFeedback;
		ToggleButton tabbtnCalculator;
		ToggleButton tabbtnFormulas;
		EditText txt_Buffer;
		EditText txt_formula;
		TextView txt_Memory;
		TextView txt_Error;
		TableLayout tab_Buttons;
		Vibrator SysVibrator;
		AudioManager SysAudio;
		protected override void OnCreate (Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this);
			ISharedPreferencesEditor editor = prefs.Edit ();
			try
			{
				DisplayWidth = this.WindowManager.DefaultDisplay.Width;
				DisplayHeight = this.WindowManager.DefaultDisplay.Height;
				// Screens at least 700 in both dimensions get a landscape layout with a fixed
				// 740-pixel first column less 6 on each side. For example, 1280 wide gives
				// Col1Width 728 and Col2Width 528.
				if (this.WindowManager.DefaultDisplay.Width >= 700
				&& this.WindowManager.DefaultDisplay.Height >= 700)
				{
					// Two column display.
					int col1 = 740;
					int ColLeftRight = 6;
					Col1Width = col1 - (2 * ColLeftRight);
					Col2Width = (DisplayWidth - col1) - (2 * ColLeftRight);
					RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
					SetContentView (Resource.Layout.Calculator);
				}
				else
				{
					// Single column display.
					Col1Width = WindowManager.DefaultDisplay.Width;
					Col2Width = WindowManager.DefaultDisplay.Width;
					Col3Width = WindowManager.DefaultDisplay.Width;
					CalcWidth = Col3Width;
					RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
					SetContentView (Resource.Layout.Calculator);
				}
			}
			catch(System.Exception)
			{
			}
			// Views are looked up before ClearAll and UpdateBoxes, because the Error setter and
			// UpdateBoxes write into them.
			txt_Buffer = FindViewById<EditText>(Resource.Id.txtBuffer);
			txt_formula = FindViewById<EditText>(Resource.Id.txtFormula);
			txt_Memory = FindViewById<TextView>(Resource.Id.txtMemory);
			txt_Error= FindViewById<TextView>(Resource.Id.txtError);
			tab_Buttons = FindViewById<TableLayout>(Resource.Id.tabButtons);

			m_eval = new EquationEvaluator.Evaluator ();
			m_ElementStack = new Stack<Element> ();
			m_WorkStack = new Stack<Element> ();
			m_Memory = 0.0;
			m_MemSet = false;
			// Restore saved string values.
			m_keyFeedback = FormulaPrefs.ValidInt (prefs.GetString (Resources.GetString (Resource.String.Prefs_KeyFeedback), "0"), FormulaPrefs.KEY_NONE);
			// ClearAll needs the stacks created above. It leaves the buffer as an empty "0", so
			// the first UpdateBoxes shows 0 and an empty formula.
			ClearAll ();
			UpdateBoxes ();
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			// Main tab buttons
			tabbtnCalculator = FindViewById<ToggleButton> (Resource.Id.tabbtnCalc); 
			tabbtnFormulas = FindViewById<ToggleButton> (Resource.Id.tabbtnForm); 
			tabbtnCalculator.Checked = true;
			tabbtnFormulas.Checked = false;

			// Removing each handler before adding it keeps a single subscription however many
			// times the activity resumes.
			tabbtnCalculator.CheckedChange -= tabbtnCalculator_CheckedChange;
			tabbtnCalculator.CheckedChange += tabbtnCalculator_CheckedChange;
			tabbtnFormulas.CheckedChange -= tabbtnFormulas_CheckedChange;
			tabbtnFormulas.CheckedChange += tabbtnFormulas_CheckedChange;
			// System services.
			SysVibrator = (Vibrator)GetSystemService (VibratorService);
			SysAudio = (AudioManager)GetSystemService (AudioService);
			ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences (this);
			// Read again on every resume, so a change made in the FormulaPrefs screen takes effect
			// on return.
			m_keyFeedback = FormulaPrefs.ValidInt (prefs.GetString (Resources.GetString (Resource.String.Prefs_KeyFeedback), "0"), FormulaPrefs.KEY_NONE);
			DisplayButtons ();
		}

		void tabbtnFormulas_CheckedChange (object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			ToggleButton btn = sender as ToggleButton;
			// Keeps this toggle checked, then opens the formula screen last recorded in
			// preferences. "FormCalc" opens ActivityCalculate; anything else, including the
			// "FormSel" default, opens ActivityMain.
			btn.Checked = true;
			ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this);
			string mainForm = prefs.GetString (Resources.GetString (Resource.String.Prefs_LastFormulaView), "FormSel");
			Intent intent = new Intent();
			if(mainForm == "FormCalc")
			{
				intent.SetClass (this, typeof (ActivityCalculate));
			}
			else
			{
				intent.SetClass (this, typeof(ActivityMain));
			}
			intent.SetFlags(ActivityFlags.ClearTop);
			StartActivityForResult(intent, 0);
		}

		void tabbtnCalculator_CheckedChange (object sender, CompoundButton.CheckedChangeEventArgs e)
		{
		}

		/// <summary>
		/// Item ids 1 to 4 given here must match the case labels in OnOptionsItemSelected.
		/// </summary>
		public override bool OnCreateOptionsMenu (Android.Views.IMenu menu)
		{
			// Add menu items in the order the submenus are to appear - important to read order as str filled in.
			Android.Views.IMenuItem item = menu.Add(0, 1, 1 , Resource.String.Txt_About);
			item.SetIcon (Android.Resource.Drawable.IcMenuMyplaces);
			item = menu.Add(0, 2, 2, Resource.String.Txt_Preferences);
			item.SetIcon(Android.Resource.Drawable.IcMenuPreferences);
			item = menu.Add(0, 3, 3, Resource.String.Txt_TermsOfService);
			item.SetIcon (Android.Resource.Drawable.IcMenuMyplaces);
			item = menu.Add(0, 4, 4, Resource.String.Txt_PrivacyPolicy);
			item.SetIcon (Android.Resource.Drawable.IcMenuMyplaces);
			return true;
		}
		public override bool OnOptionsItemSelected (Android.Views.IMenuItem item)
		{
			// The four handled ids return true so no further handling happens; any other id goes
			// to the base class.
			switch(item.ItemId)
			{
			case 1:
				try
				{
					Android.Support.V4.App.DialogFragment newFragment = AboutDialog.newInstance();
					newFragment.Show(SupportFragmentManager, "dialog");
				}
				catch(System.Exception)
				{
				}
				return true;

			case 2:
				Intent intent = new Intent();
				intent.SetClass(this, typeof (FormulaPrefs));
				intent.SetFlags(ActivityFlags.ClearTop);
				StartActivityForResult(intent, 0);
				return true;

			case 3:
				HtmlViewer.ShowHtmlViewer (this, "TermsOfService.html");
				return true;
			case 4:
				HtmlViewer.ShowHtmlViewer (this, "PrivacyPolicy.html");
				return true;
			}
			return base.OnOptionsItemSelected (item);
		}

		protected void DisplayButtons()
		{
			// Clears rows from an earlier resume, so the table is rebuilt instead of growing.
			tab_Buttons.RemoveAllViewsInLayout ();
			// Calculate screen size and suitable scaling info for button display.
			double dTemp;
			dTemp = Convert.ToDouble(Col1Width);
			dTemp = Math.Round (dTemp / 5.0, 0);
			int Cols = Convert.ToInt32 (dTemp);
			dTemp = Convert.ToDouble (DisplayHeight);
			// Row height is (DisplayHeight - 340) / 8 with a floor of 50. A 1280-high screen gives
			// 117.5, which Convert.ToInt32 rounds to even as 118. A 600-high screen gives 32.5 and
			// therefore 50.
			int BtnRowHeight = Convert.ToInt32(Math.Max((dTemp - 340) / 8, 50));
			// Both counters are pre-incremented, so the first row and the first button get 1.
			int baseButtonId = 0;
			int baseRowId = 0;

			// Row 1
			TableRow row = CreateRow(++baseRowId);
			tab_Buttons.AddView(row);
			// HandleButton switches on the tag, not the caption. The caption matters only where
			// HandleButton copies it into the buffer or the stack.
			row.AddView (CreateStandardButton (++baseButtonId, "X\x00b2", "btn_Sqr", BtnRowHeight, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "X\x00b3", "btn_Cube", BtnRowHeight, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "x\x207f", "btn_Pow", BtnRowHeight, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "\x221a", "btn_Sqrt", BtnRowHeight, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "\x207f\x221a", "btn_NRoot", BtnRowHeight, StandardButton_Click));
			// Row 2
			row = CreateRow(++baseRowId);
			tab_Buttons.AddView(row);
			row.AddView (CreateStandardButton (++baseButtonId, "MC", "btn_MemClear", BtnRowHeight, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "MR", "btn_MemRecall", BtnRowHeight, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "MS", "btn_MemSet", BtnRowHeight, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "M+", "btn_MemPlus", BtnRowHeight, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "M-", "btn_MemMinus", BtnRowHeight, StandardButton_Click));
			// Row 3
			row = CreateRow(++baseRowId);
			tab_Buttons.AddView(row);
			// From here on, each button passes text size 24 and a colour; the rows above use the
			// shorter overload's 22 and black.
			row.AddView (CreateStandardButton (++baseButtonId, "10\x207f", "btn_Pow10", BtnRowHeight, 24f, Color.Black, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "(", "btn_LP", BtnRowHeight, 24f, Color.Black, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, ")", "btn_RP", BtnRowHeight, 24f, Color.Black, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "C", "btn_Clear", BtnRowHeight, 24f, Color.Red, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "CE", "btn_ClearE", BtnRowHeight, 24f, Color.Orange, StandardButton_Click));
			// Row 4
			row = CreateRow(++baseRowId);
			tab_Buttons.AddView(row);
			row.AddView (CreateStandardButton (++baseButtonId, "7", "btn_7", BtnRowHeight, 24f, Color.Black, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "8", "btn_8", BtnRowHeight, 24f, Color.Black, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "9", "btn_9", BtnRowHeight, 24f, Color.Black, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "+", "btn_Plus", BtnRowHeight, 24f, Color.Black, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "\x00b1", "btn_PlusMinus", BtnRowHeight, 24f, Color.Black, StandardButton_Click));
			// Row 5
			row = CreateRow(++baseRowId);
			tab_Buttons.AddView(row);
			row.AddView (CreateStandardButton (++baseButtonId, "4", "btn_4", BtnRowHeight, 24f, Color.Black, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "5", "btn_5", BtnRowHeight, 24f, Color.Black, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "6", "btn_6", BtnRowHeight, 24f, Color.Black, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "\x2212", "btn_Minus", BtnRowHeight, 24f, Color.Black, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "e\x207f", "btn_e", BtnRowHeight, 24f, Color.Black,  StandardButton_Click));
			// Row 6
			row = CreateRow(++baseRowId);
			tab_Buttons.AddView(row);
			row.AddView (CreateStandardButton (++baseButtonId, "1", "btn_1", BtnRowHeight, 24f, Color.Black, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "2", "btn_2", BtnRowHeight, 24f, Color.Black, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "3", "btn_3", BtnRowHeight, 24f, Color.Black, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "*", "btn_Mult", BtnRowHeight, 24f, Color.Black, StandardButton_Click));
			// The empty title makes CreateStandardButton hide this button, and an invisible view
			// keeps its slot, so the row still has five equal columns.
			row.AddView(CreateStandardButton(++baseButtonId, "", "", BtnRowHeight, StandardButton_Click));
			// Row 7
			row = CreateRow(++baseRowId);
			tab_Buttons.AddView(row);
			row.AddView (CreateStandardButton (++baseButtonId, "1/x", "btn_Reciprocal", BtnRowHeight, 24f, Color.Black, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "0", "btn_0", BtnRowHeight, 24f, Color.Black, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, ".", "btn_Decimal", BtnRowHeight, 24f, Color.Black, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "\x00f7", "btn_Div", BtnRowHeight, 24f, Color.Black, StandardButton_Click));
			row.AddView(CreateStandardButton(++baseButtonId, "=", "btn_Equal", BtnRowHeight, 24f, Color.Black, StandardButton_Click));
		}
		private TableRow CreateRow(int rowId)
		{
			TableRow.LayoutParams rowParams = new TableRow.LayoutParams(
				ViewGroup.LayoutParams.FillParent,
				ViewGroup.LayoutParams.WrapContent);
			TableRow row = new TableRow(this);
			row.Id = TAB_ROW_BASE_ID + rowId;
			row.LayoutParameters = rowParams;      
			return row;
		}
		private Button CreateStandardButton(int id, string sTitle, string sTag, int height, System.EventHandler clickHandler)
		{
			return CreateStandardButton(id, sTitle, sTag, height, 22f, Color.Black, clickHandler);
		}
		private Button CreateStandardButton(int id, string sTitle, string sTag, int height, float textSize, Color textColor, System.EventHandler clickHandler)
		{
			Button btn = new Button (this);
			btn.Id = STD_BTN_BASE_ID + id;
			btn.Text = sTitle;
			btn.Tag = sTag;
			btn.TextSize = textSize;
			btn.SetTypeface(Typeface.SansSerif, TypefaceStyle.Bold);
			btn.SetTextColor (textColor);
			btn.SetBackgroundResource (Resource.Drawable.CustomButton1);
			// Width 1 with weight 1 makes the buttons in a row share its width equally. The -1
			// margins make neighbouring buttons overlap by one pixel.
			TableRow.LayoutParams btnparms = new TableRow.LayoutParams(1, height);
			btnparms.Weight = 1;
			btnparms.TopMargin = -1;
			btnparms.BottomMargin = -1;
			btnparms.LeftMargin = -1;
			btnparms.RightMargin = -1;
			btn.LayoutParameters = btnparms;
			btn.Click += clickHandler;
			if(sTitle == string.Empty)
			{
				btn.Visibility = Android.Views.ViewStates.Invisible;
			}
			return btn;
		}
		private void StandardButton_Click(object sender, EventArgs e)
		{
			Button clk = sender as Button;
			string tag = (string)clk.Tag;
			// The preference read in OnCreate and OnResume picks the feedback; any other value
			// gives none.
			if(m_keyFeedback == FormulaPrefs.KEY_CLICK)
			{
				SysAudio.PlaySoundEffect(SoundEffect.Click, 0.05f);
			}
			else if(m_keyFeedback == FormulaPrefs.KEY_VIBRATE)
			{
				// Vibrates for 40 milliseconds.
				SysVibrator.Vibrate(40);
			}
			HandleButton (tag, clk.Text);
		}
		/// <summary>
		/// Applies one key press to the stack and buffer, then refreshes the display. Each case,
		/// including the early breaks that ignore a key or raise the error flag, leaves the switch
		/// and reaches UpdateBoxes.
		/// </summary>
		private void HandleButton(string btnName, string btnText)
		{
			string function = string.Empty;
			Element element;

			switch(btnName)
			{
			// Numeric buttons.
			case "btn_1":
			case "btn_2":
			case "btn_3":
			case "btn_4":
			case "btn_5":
			case "btn_6":
			case "btn_7":
			case "btn_8":
			case "btn_9":
			case "btn_0":
				// A fresh number starts when the buffer is due for clearing, empty, or holding a
				// group. For example, after C the buffer is "0" with both flags set, so 7 gives
				// "7" and a following 5 gives "75".
				if(m_ClearBuffer || m_BufferEmpty || m_BufferElement.ElementType != Element.ElementTypes.Num)
				{
					m_BufferElement.ElementType = Element.ElementTypes.Num;
					m_BufferElement.Item = btnText;
					m_ClearBuffer = false;
					m_BufferEmpty = false;
				}
				else
				{
					m_BufferElement.ElementType = Element.ElementTypes.Num;
					m_BufferElement.Item = m_BufferElement.Item + btnText;
					m_ClearBuffer = false;
					m_BufferEmpty = false;
				}
				break;
			case "btn_Decimal":
				// ClearE resets the buffer to "0", so a point pressed at the start of a number
				// gives "0.". A second point in the same number is ignored.
				if(m_ClearBuffer || m_BufferEmpty || m_BufferElement.ElementType != Element.ElementTypes.Num)
				{
					ClearE();
				}
				if(!m_BufferElement.Item.Contains('.'))
				{
					m_BufferElement.ElementType = Element.ElementTypes.Num;
					m_BufferElement.Item = m_BufferElement.Item + btnText;
					m_ClearBuffer = false;
					m_BufferEmpty = false;
				}
				break;

			// Binary operators.
			case "btn_Plus":
			case "btn_Minus":
			case "btn_Mult":
			case "btn_Div":
			case "btn_Pow":
			case "btn_NRoot":
				if(m_ElementStack.Count > 0)
				{
					// An operator pressed straight after another operator, with nothing entered
					// between, is dropped. Otherwise the pending value and then the operator are
					// pushed; for example, 12 then + leaves the stack as 12, +.
					Element top = m_ElementStack.Peek ();
					if (top.ElementType == Element.ElementTypes.OP && m_BufferEmpty)
					{
						break;      // Two operators were pressed.  Ignore.
					}
					// Push the buffer
					m_ElementStack.Push (m_BufferElement);
					// Push the binary operator.
					element.ElementType = Element.ElementTypes.OP;
					// The stored operator text can differ from the caption: power, root, divide
					// and minus map to fixed symbols, while + and * keep their captions.
					if(btnName == "btn_Pow")
					{
						element.Item = "^";
					}
					else if(btnName == "btn_NRoot")
					{
						element.Item = "\x207f";
					}
					else if(btnName == "btn_Div")
					{
						element.Item = "/";
					}
					else if(btnName == "btn_Minus")
					{
						element.Item = "-";
					}
					else
					{
						element.Item = btnText;
					}
					m_ElementStack.Push (element);

					// The next digit starts a new number, and another operator is ignored until a
					// value is entered.
					m_ClearBuffer = true;
					m_BufferEmpty = true;
				}
				else
				{
					// On an empty stack, only a pending value lets the operator through, so an
					// operator pressed right after C does nothing.
					if(m_BufferEmpty)
					{
						break;
					}
					// Push the buffer
					m_ElementStack.Push (m_BufferElement);
					// Push the binary operator.
					element.ElementType = Element.ElementTypes.OP;
					if(btnName == "btn_Pow")
					{
						element.Item = "^";
					}
					else if(btnName == "btn_NRoot")
					{
						element.Item = "\x207f";
					}
					else if(btnName == "btn_Div")
					{
						element.Item = "/";
					}
					else if(btnName == "btn_Minus")
					{
						element.Item = "-";
					}
					else
					{
						element.Item = btnText;
					}
					m_ElementStack.Push (element);

					m_ClearBuffer = true;
					m_BufferEmpty = true;
				}
				break;

				// Parntheses.
			case "btn_LP":
				// After C, an operator, a group, = or a recall, the bracket is pushed directly.
				// While digits are being typed, it is accepted only when the stack top is an
				// operator.
				if(m_ClearBuffer)
				{
					element.ElementType = Element.ElementTypes.LP;
					element.Item = btnText;
					m_ElementStack.Push (element);
				}
				else
				{
					// If the LP is preceded by a number, we can't use it.
					if(m_ElementStack.Count == 0 || m_ElementStack.Peek().ElementType != Element.ElementTypes.OP)
					{
						break;
					}
					// The LP can be preceded by an OP to start a new section.
					element.ElementType = Element.ElementTypes.LP;
					element.Item = btnText;
					m_ElementStack.Push(element);
				}
				break;
			case  "btn_RP":
				// How many more LPs than RPs do we have in the stack so far?
				IEnumerable <Element> rpCountEnum = m_ElementStack.AsEnumerable ();
				int rpCount = 0;
				// Every LP adds one and every RP subtracts one; a positive total means an open
				// bracket remains.
				foreach (Element item in rpCountEnum.Reverse ()) 
				{
					if (item.ElementType == Element.ElementTypes.LP)
					{
						rpCount++;
					}
					else if (item.ElementType == Element.ElementTypes.RP)
					{
						rpCount--;
					}
				}
				// Any extra LPs, and a pending value (typed, recalled or a function) to close them with?
				if (rpCount > 0 && !m_BufferEmpty)
				{
					m_ElementStack.Push (m_BufferElement);   // Save pending value.
					// Pop all items following the LP.
					element.ElementType = Element.ElementTypes.RP;
					element.Item = btnText;
					m_WorkStack.Push (element);
					rpCount = -1;      // Start count at -1 to account for the RP just added.
					// Pops elements onto the work stack until the matching LP. rpCount rises at
					// each LP and falls at each RP, reaching 0 at the match. The two reversals
					// restore input order: a stack holding (, 2, +, 3 becomes the group text "( 2
					// + 3 ) ".
					while (true)
					{
						try
						{
							element = m_ElementStack.Pop ();
						}
						catch(System.Exception)
						{
							// Running out of elements before the match raises the error flag and
							// leaves the loop.
							Error = true;
							break;
						}
						m_WorkStack.Push (element);
						if (element.ElementType == Element.ElementTypes.LP)
						{
							rpCount++;
							if (rpCount == 0)
							{
								// The Parenthetical group is complete.  Assemble the items into an equation to delegate to the evaluator.
								// Since the items come off in reverse, store them here in reverse order.
								StringBuilder sb = new StringBuilder();
								while (m_WorkStack.Count > 0)
								{
									element = m_WorkStack.Pop ();
									sb.Append(element.Item);
									sb.Append(' ');      // Make sure items are seperated.
								}
								// The collapsed group becomes the buffer. UpdateBoxes evaluates it
								// for the buffer box and appends its text to the formula box.
								m_BufferElement.ElementType = Element.ElementTypes.Group;
								m_BufferElement.Item = sb.ToString ();
								break;
							}
						}
						else if (element.ElementType == Element.ElementTypes.RP)
						{
							rpCount--;
						}
					}
					// The group counts as a pending value, so a following operator can push it.
					m_ClearBuffer = true;
					m_BufferEmpty = false;
				}
				break;

			case "btn_Equal":
				double result = 0.0;
				try
				{
					// The formula box already holds the stack and any Group buffer, but
					// UpdateBoxes leaves out a numeric buffer, so it is appended here. For
					// example, stack 12, + with buffer 3 sends "12 +3" to the evaluator.
					string text = txt_formula.Text;
					if(!m_BufferEmpty && m_BufferElement.ElementType == Element.ElementTypes.Num)
					{
						// Add the current pending number, typed or recalled.
						text += m_BufferElement.Item;
					}
					result = m_eval.Evaluate (text);
				}
				catch(System.Exception)
				{
					// On failure, the stack and buffer stay as they were and only the error flag
					// is raised.
					Error = true;
					break;
				}
				// Store the equals result in a group element and clear the stack.
				ClearE ();
				m_ElementStack.Clear();
				m_BufferElement.ElementType = Element.ElementTypes.Num;
				// Invariant culture gives a '.' decimal point, the same character the decimal key
				// types.
				m_BufferElement.Item = result.ToString (CultureInfo.InvariantCulture);
				// The result can be pushed by a following operator, while a digit replaces it.
				m_ClearBuffer = true;
				m_BufferEmpty = false;
				break;

			// Unary operators.
			case "btn_Sqr":
			case "btn_Cube":
			case "btn_Sqrt":
			case "btn_Pow10":
			case "btn_e":
			case "btn_Reciprocal":
			case "btn_PlusMinus":
				// The operand is the buffer text, whether a typed number or an earlier group, so
				// functions nest. For example, 9 then square root gives "sqrt(9)", and square
				// after that gives "sqr(sqrt(9))".
				string operand = m_BufferElement.Item;
				if(btnName == "btn_Sqr")
				{
					function = "sqr({0})";
				}
				else if(btnName == "btn_Cube")
				{
					function = "pow({0},3)";
				}
				else if(btnName == "btn_Sqrt")
				{
					function = "sqrt({0})";
				}
				else if(btnName == "btn_Pow10")
				{
					function = "pow(10,{0})";
				}
				else if(btnName == "btn_e")
				{
					function = "pow(" + Math.E.ToString (CultureInfo.InvariantCulture) + ",{0})";
				}
				else if(btnName == "btn_PlusMinus")
				{
					function = "neg({0})";
				}
				else if(btnName == "btn_Reciprocal")
				{
					// Only the reciprocal key evaluates its operand first. A zero raises the error
					// flag and leaves the buffer unchanged.
					double value = m_eval.Evaluate (m_BufferElement.Item);
					if(value == 0)
					{
						Error = true;
						break;
					}
					function = "(1/{0})";
				}
				// The buffer becomes a Group, so the buffer box shows its value and the formula
				// box shows the function text.
				m_BufferElement.ElementType = Element.ElementTypes.Group;
				m_BufferElement.Item = string.Format (function, operand);
				m_ClearBuffer = true;
				m_BufferEmpty = false;
				break;

			case "btn_MemSet":
				// The memory keys evaluate the buffer, so a group stores its value rather than its
				// text.
				SetMemory (m_eval.Evaluate (m_BufferElement.Item));
				break;
			case "btn_MemPlus":
				MemoryPlus (m_eval.Evaluate (m_BufferElement.Item));
				break;
			case "btn_MemMinus":
				MemoryMinus (m_eval.Evaluate (m_BufferElement.Item));
				break;
			case "btn_MemClear":
				ClearMemory ();
				break;
			case "btn_MemRecall":
				m_BufferElement.ElementType = Element.ElementTypes.Num;
				m_BufferElement.Item = GetMemory ().ToString (CultureInfo.InvariantCulture);
				// MR replaces the buffer, and the next digit starts a new number.
				m_ClearBuffer = true;
				m_BufferEmpty = false;
				break;

			case "btn_Clear":
				ClearAll ();
				break;
			case "btn_ClearE":
				ClearE ();
				break;
			}
			UpdateBoxes ();
		}

		/// <summary>
		/// Besides storing the flag, the setter writes "E" or nothing into the error box. Only
		/// ClearAll sets it back to false.
		/// </summary>
		bool Error
		{
			get 
			{ 
				return m_Error;
			}
			set 
			{ 
				m_Error = value;
				if(m_Error)
				{
					txt_Error.Text = "E";
				}
				else
				{
					txt_Error.Text = string.Empty;
				}
			}
		}
		private double GetMemory()
		{
			return(m_Memory);
		}
		private void SetMemory(double val)
		{
			m_Memory = val;
			m_MemSet = true;
			txt_Memory.Text = "M";
		}
		/// <summary>
		/// Before any memory set, M+ stores the pressed value itself.
		/// </summary>
		private void MemoryPlus(double val)
		{
			if (m_MemSet)
			{
				m_Memory += val;
			}
			else
			{
				SetMemory (val);
			}
			txt_Memory.Text = "M";
		}
		/// <summary>
		/// Before any memory set, M- stores the negated value; for example, M- on 4 after MC leaves
		/// -4.
		/// </summary>
		private void MemoryMinus(double val)
		{
			if (m_MemSet)
			{
				m_Memory -= val;
			}
			else
			{
				SetMemory (0.0 - val);
			}
			txt_Memory.Text = "M";
		}
		/// <summary>
		/// Only the flag and the indicator are reset, so the next M+ or M- starts from the pressed
		/// value.
		/// </summary>
		private void ClearMemory()
		{
			m_MemSet = false;
			txt_Memory.Text = string.Empty;
		}
		/// <summary>
		/// Clears the error flag, the pending value and the whole stack.
		/// </summary>
		private void ClearAll()
		{
			Error = false;
			ClearE ();
			m_ElementStack.Clear();
		}
		/// <summary>
		/// Resets only the pending value to "0", marked empty and due for replacement, and leaves
		/// the stack as it is.
		/// </summary>
		private void ClearE()
		{
			m_BufferElement.ElementType = Element.ElementTypes.Num;
			m_BufferElement.Item = "0";
			m_ClearBuffer = true;
			m_BufferEmpty = true;
		}

		/// <summary>
		/// Rebuilds both boxes from the current state after every key press and at startup.
		/// </summary>
		private void UpdateBoxes()
		{
			// Display the buffer.
			if (m_BufferElement.ElementType == Element.ElementTypes.Num)
			{
				// A numeric buffer is shown as typed, so an unfinished entry such as "0." stays
				// visible.
				txt_Buffer.Text = m_BufferElement.Item;
			}
			else
			{
				// Evaluate the group to a numeric value and display the result in the buffer.
				double value = m_eval.Evaluate (m_BufferElement.Item);
				// This ToString uses the current culture, unlike the invariant text kept in the
				// buffer.
				txt_Buffer.Text = value.ToString ();
			}
			// Display the stack.
			StringBuilder sbStack = new StringBuilder ();
			IEnumerable<Element> elementsEnum = m_ElementStack.AsEnumerable ();
			// Do output in reverse order because the stack is LIFO.
			foreach (Element item in elementsEnum.Reverse()) 
			{
				sbStack.Append (item.Item);
				sbStack.Append (' ');      // Make sure items are seperated.
			}
			// Only a Group buffer joins the formula text. A numeric buffer shows in the buffer box
			// alone, and = appends it instead.
			if(!m_BufferEmpty)
			{
				if(m_BufferElement.ElementType == Element.ElementTypes.Group)
				{
					sbStack.Append (m_BufferElement.Item);
				}
			}
			// TrimEnd drops the separator left after the last item.
			txt_formula.Text = sbStack.ToString ().TrimEnd();
		}
	}

	/// <summary>
	/// One entry of the expression: a kind and its text. As a struct it is copied on every push and
	/// assignment, and the buffer handling depends on that.
	/// </summary>
	internal struct Element
	{
		public enum ElementTypes { Num = 0, LP, RP, COM, OP, Func, Group }
		public ElementTypes ElementType;
		public string Item;
	}
}
