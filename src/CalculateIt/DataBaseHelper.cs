/*
 * Installs and checks the bundled SQLite formula database under the Personal special folder.
 * CreateDataBase first calls CheckDataBase; it creates the file only when the file is missing or
 * older than the required version, then fills it by decompressing gzip assets into it. RemoveOldDB
 * deletes a Formulas.db left in the external files directory.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;

using Mono.Data.Sqlite;

using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Webkit;

namespace CalculateIt
{
	public class DataBaseHelper
	{
		public DataBaseHelper ( Context context )
		{
		}

		/// <summary>
		/// Returns true when a current database already exists or was just written, and false if
		/// creation or copying fails.
		/// </summary>
		public static bool	CreateDataBase ( Context ctx )
		{
			// Check if already exists...
			bool	dbExist				= CheckDataBase ( ctx );
			if ( dbExist == true ) {
				return true;
			}

			try
			{
				string		dbPath		= DBPath ( ctx );
				
				// The file must exist before CopyDataBase runs, because it opens the path with
				// FileMode.Truncate.
				Mono.Data.Sqlite.SqliteConnection.CreateFile ( dbPath );
				string					connString		= "Data Source=" + dbPath;
				Mono.Data.Sqlite.SqliteConnection		conn			= new Mono.Data.Sqlite.SqliteConnection ( connString );
				conn.Open ( );
				conn.Close ( );

				if ( CopyDataBase ( ctx ) == false ) {
					return false;
				}
			}
			catch ( Exception )
			{
				return false;
			}
			return true;
		}

		public static bool	RemoveOldDB ( Context ctx )
		{
			string	sAppFilesDir	= "";
			var		aDir			= ctx.GetExternalFilesDir ( null );
			if	( aDir != null ) {
				sAppFilesDir	= aDir.ToString ( );
			} else {
				// Without an external files directory there is nothing to delete, so the method
				// reports false.
				return false;
			}

			string		oldDBPath		= System.IO.Path.Combine ( sAppFilesDir, DB_NAME );
			if ( System.IO.File.Exists ( oldDBPath ) == false ) {
				return false;
			}

			System.IO.File.Delete ( oldDBPath );
			return true;
		}

		public static string	DBPath ( Context ctx )
		{
            string aFilesDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string dbpath = System.IO.Path.Combine(aFilesDir, DB_NAME);

			return dbpath;
		}

		public static bool	CheckDataBase ( Context ctx )
		{
			string					dbPath			= DBPath ( ctx );
			string					connString		= "Data Source=" + dbPath;

			// Check for database file existence ofst.
			if ( File.Exists ( dbPath ) == false ) {
				return false;
			}

			// Make sure the version is correct...
			Mono.Data.Sqlite.SqliteConnection		conn			= new Mono.Data.Sqlite.SqliteConnection ( connString );
			DataTable		dtVersion		= null;
			bool			exists			= true;
			try
			{
				conn.Open ( );

				dtVersion					= FormulaDB.ExecQuery ( conn, "select Version from DBVersion" );
				string		strVersion		= dtVersion.Rows [ 0 ][ "Version" ].ToString ( );
				Version		version			= new Version ( strVersion );
				
				const string	minVersion			= "1.0.6.0";
				if ( version < new Version ( minVersion ) ) {
					exists						= false;
				}

				conn.Close ( );
			}
			catch ( Exception )
			{
				if ( conn.State == ConnectionState.Open ) {
					conn.Close ( );
				}
				exists			= false;
			}

			return exists;
		}

		private static bool	CopyDataBase ( Context ctx )
		{
			try
			{
				string			databasePath			= DBPath ( ctx );
				using ( FileStream		dbFileWriter			= File.Open ( databasePath, FileMode.Truncate ) )
				{
					const int		numFiles				= 1;
					const string	assetFileFormat			= "Formulas.db.{0}";

					// The assets Formulas.db.1 up to Formulas.db.{numFiles} are each decompressed
					// and appended in order into one file; there is one asset at present.
					for ( int i = 1; i <= numFiles; ++i )
					{
						using ( Stream				dbAssetInput		= ctx.Assets.Open ( string.Format ( assetFileFormat, i ) ) )
						using ( GZipStream			dbFileInput			= new GZipStream ( dbAssetInput, CompressionMode.Decompress ) )
						{
							dbFileInput.CopyTo ( dbFileWriter );
						}
					}

					dbFileWriter.Flush ( );
				}
			}
			catch ( Exception )
			{
				return false;
			}
			return true;
		}
		
		private static string		DB_NAME				= "Formulas.db";
	}
}
