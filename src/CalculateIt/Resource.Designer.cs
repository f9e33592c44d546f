#pragma warning disable 1591

[assembly: Android.Runtime.ResourceDesigner("CalculateIt.Resource", IsApplication=true)]

namespace CalculateIt {
	
	
	public class Resource {
		
		public class Array {
			
			public const int KeyFeedbackStrings = 2131034114;
			
			public const int KeyFeedbackValues = 2131034115;
			
			public const int decimalPlace = 2131034112;
			
			public const int decimalPlaceValues = 2131034113;
			
			private Array() {
			}
		}
		
		public class Attribute {
			
			private Attribute() {
			}
		}
		
		public class Color {
			
			public const int GridView = 2131099666;
			
			public const int solid_black = 2131099654;
			
			public const int solid_blue = 2131099649;
			
			public const int solid_green = 2131099650;
			
			public const int solid_grey = 2131099660;
			
			public const int solid_grey_dark = 2131099664;
			
			public const int solid_grey_light = 2131099661;
			
			public const int solid_grey_xdark = 2131099665;
			
			public const int solid_grey_xlight = 2131099662;
			
			public const int solid_grey_xxlight = 2131099663;
			
			public const int solid_orange = 2131099652;
			
			public const int solid_red = 2131099648;
			
			public const int solid_steel_blue = 2131099655;
			
			public const int solid_steel_blue_dark = 2131099659;
			
			public const int solid_steel_blue_light = 2131099658;
			
			public const int solid_steel_blue_xlight = 2131099657;
			
			public const int solid_steel_blue_xxlight = 2131099656;
			
			public const int solid_white = 2131099653;
			
			public const int solid_yellow = 2131099651;
			
			private Color() {
			}
		}
		
		public class Drawable {
			
			public const int a_DummyDrawable = 2130837504;
			
			public const int CustomButton1 = 2130837505;
			
			public const int CustomButton2 = 2130837506;
			
			public const int CustomText1 = 2130837507;
			
			public const int CustomText2 = 2130837508;
			
			public const int Fx_320x320 = 2130837509;
			
			public const int Fx_72x72 = 2130837510;
			
			public const int Orange_Collapsed = 2130837511;
			
			public const int Orange_Expanded = 2130837512;
			
			public const int Orange_Solid = 2130837513;
			
			public const int steel_blue = 2130837516;
			
			public const int steel_blue_dark = 2130837518;
			
			public const int steel_blue_light = 2130837517;
			
			public const int steel_grey = 2130837519;
			
			public const int TabButton = 2130837514;
			
			public const int TabButtonText = 2130837515;
			
			public const int translucent_black = 2130837521;
			
			public const int translucent_orange = 2130837522;
			
			public const int translucent_white = 2130837520;
			
			public const int transparent = 2130837523;
			
			private Drawable() {
			}
		}
		
		public class Id {
			
			public const int CategoryList = 2131230761;
			
			public const int ImgPrimaryCat = 2131230766;
			
			public const int ImgSecondCat = 2131230769;
			
			public const int ParamItemId = 2131230765;
			
			public const int ParamItemName = 2131230764;
			
			public const int ParamItemValue = 2131230763;
			
			public const int TextPrimaryCat = 2131230767;
			
			public const int TextPrimaryCatId = 2131230768;
			
			public const int TextSecondCat = 2131230770;
			
			public const int TextSecondCatId = 2131230771;
			
			public const int adView = 2131230738;
			
			public const int adViewHolder = 2131230737;
			
			public const int btnAboutOk = 2131230724;
			
			public const int btnCalc = 2131230741;
			
			public const int bufferView = 2131230749;
			
			public const int buttonView = 2131230755;
			
			public const int formulaItemId = 2131230758;
			
			public const int formulaItemText = 2131230757;
			
			public const int image = 2131230720;
			
			public const int labelCategory = 2131230760;
			
			public const int labelFormula = 2131230728;
			
			public const int labelFormulaDesc = 2131230730;
			
			public const int labelParams = 2131230732;
			
			public const int layoutDetails = 2131230744;
			
			public const int layoutResult = 2131230740;
			
			public const int paramListScrollView = 2131230734;
			
			public const int paramListView = 2131230735;
			
			public const int sep1 = 2131230729;
			
			public const int sep11 = 2131230745;
			
			public const int sep12 = 2131230746;
			
			public const int sep2 = 2131230731;
			
			public const int sep20 = 2131230747;
			
			public const int sep21 = 2131230753;
			
			public const int sep22 = 2131230754;
			
			public const int sep3 = 2131230733;
			
			public const int sep4 = 2131230736;
			
			public const int sep5 = 2131230739;
			
			public const int sep6 = 2131230743;
			
			public const int tabButtons = 2131230756;
			
			public const int tabView = 2131230725;
			
			public const int tabbtnCalc = 2131230726;
			
			public const int tabbtnForm = 2131230727;
			
			public const int textCopy = 2131230722;
			
			public const int textName = 2131230721;
			
			public const int textRights = 2131230723;
			
			public const int txtBuffer = 2131230752;
			
			public const int txtError = 2131230750;
			
			public const int txtFormula = 2131230748;
			
			public const int txtMemory = 2131230751;
			
			public const int txtResult = 2131230742;
			
			public const int viewer = 2131230759;
			
			public const int wordListView = 2131230762;
			
			private Id() {
			}
		}
		
		public class Layout {
			
			public const int AboutDialog = 2130903040;
			
			public const int Calculate = 2130903041;
			
			public const int Calculator = 2130903042;
			
			public const int FormulaListItem = 2130903043;
			
			public const int HtmlViewer = 2130903044;
			
			public const int Main = 2130903045;
			
			public const int ParamListItem = 2130903046;
			
			public const int PrimaryCat = 2130903047;
			
			public const int SecondaryCat = 2130903048;
			
			public const int SplashScreen = 2130903049;
			
			private Layout() {
			}
		}
		
		public class String {
			
			public const int ApplicationName = 2131165184;
			
			public const int Args_FileName = 2131165208;
			
			public const int Args_FormulaId = 2131165207;
			
			public const int Prefs_Commas = 2131165212;
			
			public const int Prefs_CurFormula = 2131165210;
			
			public const int Prefs_Decimals = 2131165211;
			
			public const int Prefs_IsTablet = 2131165214;
			
			public const int Prefs_KeyFeedback = 2131165213;
			
			public const int Prefs_LastFormulaView = 2131165209;
			
			public const int Txt_About = 2131165191;
			
			public const int Txt_AllRights = 2131165190;
			
			public const int Txt_Calculate = 2131165187;
			
			public const int Txt_Copyright = 2131165189;
			
			public const int Txt_DecimalPlaceSummary = 2131165198;
			
			public const int Txt_DecimalPlaces = 2131165197;
			
			public const int Txt_DisplayCommas = 2131165199;
			
			public const int Txt_DisplayCommasSummary = 2131165200;
			
			public const int Txt_EnableHapticKeys = 2131165203;
			
			public const int Txt_EnableHapticKeysSummary = 2131165204;
			
			public const int Txt_EnableKeyClick = 2131165205;
			
			public const int Txt_EnableKeyClickSummary = 2131165206;
			
			public const int Txt_KeyFeedback = 2131165201;
			
			public const int Txt_KeyFeedbackSummary = 2131165202;
			
			public const int Txt_OK = 2131165192;
			
			public const int Txt_Parameters = 2131165188;
			
			public const int Txt_Preferences = 2131165194;
			
			public const int Txt_PrivacyPolicy = 2131165196;
			
			public const int Txt_SelectCat = 2131165185;
			
			public const int Txt_SelectForm = 2131165186;
			
			public const int Txt_TermsOfService = 2131165195;
			
			public const int Txt_UIInitFail = 2131165193;
			
			private String() {
			}
		}
		
		public class Xml {
			
			public const int Preferences = 2130968576;
			
			private Xml() {
			}
		}
	}
}
#pragma warning restore 1591
