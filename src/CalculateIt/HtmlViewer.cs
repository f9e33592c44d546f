/*
 * Shows an HTML file from the app assets in a full-screen WebView. ShowHtmlViewer starts this
 * activity with the asset name stored under the Args_FileName extra. OnCreate reads that name,
 * loads the whole file as text through GetHtml, and passes it to the WebView as UTF-8 HTML.
 */
using System;
using System.IO;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Net;
using Android.Webkit;

namespace CalculateIt
{
	[ Activity ( Label = "Calculate It!" )]
	class HtmlViewer : Activity
	{
		protected override void OnCreate ( Bundle bundle )
		{
			base.OnCreate ( bundle );

			WebView		viewer		= new WebView ( this );
			SetContentView ( viewer );

			string		htmlFile	= Intent.GetStringExtra ( Resources.GetString ( Resource.String.Args_FileName ) );
			string		htmlText	= string.Empty;
			GetHtml ( htmlFile, ref htmlText );

			viewer.LoadData ( htmlText, "text/html", "UTF-8" );
		}

		/// <summary>
		/// Reads the entire asset into sData through the ref parameter; closing the reader also
		/// closes the asset stream.
		/// </summary>
		protected void GetHtml ( string sFileName, ref string sData )
		{
			Stream			htmlStream	= Assets.Open ( sFileName );
			StreamReader	reader		= new StreamReader ( htmlStream );
			sData						= reader.ReadToEnd ( );
			reader.Close ( );
		}

		public static void ShowHtmlViewer ( Activity activity, string sFile )
		{
			var intent = new Intent ( );			
			intent.SetClass ( activity, typeof ( HtmlViewer ) );
			intent.SetFlags ( ActivityFlags.ClearTop );
			intent.PutExtra ( activity.Resources.GetString ( Resource.String.Args_FileName ), sFile );
			activity.StartActivityForResult ( intent, 0 );
		}
	}
}
