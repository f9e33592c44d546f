/*
 * Tests the data layer against SQLite files under Phones.Home: the shipped database's version
 * check and replacement, removal of an old copy, FormulaDB edits and Formula.Evaluate. Editing
 * tests work on a copy and compare the process's open descriptors on it before and after, so the
 * calls must leave no handle open. OpenHandles reads /proc/self/fd through libc readlink, which
 * ties these tests to Linux.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Device;
using EquationEvaluator;
using Mono.Data.Sqlite;
using Xunit;

namespace CalculateIt.Tests
{
	/// <summary>Jobs 11-13 below the screens: DataBaseHelper, FormulaDB for a caller, Formula.Evaluate.</summary>
	public class DataTests
	{
		static string Db => Path.Combine ( Phones.Home, "Formulas.db" );

		static void Execute ( string sql, string value )
		{
			using ( var conn = new SqliteConnection ( "Data Source=" + Db ) ) {
				conn.Open ( );
				var cmd = new SqliteCommand ( sql, conn );
				cmd.Parameters.AddWithValue ( "@v", value );
				cmd.ExecuteNonQuery ( );
			}
		}

		static string Copy => Path.Combine ( Phones.Home, "Copy.db" );

		static FormulaDB CopyOfTheShippedDatabase ( )
		{
			Phones.FirstStart ( out _ );
			// Overwrites a copy left by an earlier test, so each test starts from the shipped
			// data.
			File.Copy ( Db, Copy, true );
			return new FormulaDB ( Copy );
		}

		[DllImport ( "libc" )]
		static extern int readlink ( string path, byte [] buffer, int size );

		/// <summary>The process's open file descriptors on that file.</summary>
		static int OpenHandles ( string file ) => Directory.GetFiles ( "/proc/self/fd" ).Count ( fd => {
			var buffer = new byte [ 4096 ];
			// readlink returns an unterminated path, or -1 on failure, which the length check
			// skips; the path must match the file exactly as given.
			int length = readlink ( fd, buffer, buffer.Length );
			return length > 0 && Encoding.UTF8.GetString ( buffer, 0, length ) == file;
		} );

		static string [] Names ( DataTable table, string column ) => table.Rows.Cast<DataRow> ( ).Select ( r => r [ column ].ToString ( ) ).ToArray ( );

		[Fact]
		public void TheDatabaseIsKeptWhenCurrentAndReplacedWhenOlder ( )
		{
			Phones.FirstStart ( out _ );
			// A marker in the current database survives a restart; once the stored version is
			// older, CheckDataBase returns false and the next start replaces the file, dropping
			// the marker.
			new FormulaDB ( Db ).AddXCategory ( "Marker", "", 0, false );
			Assert.Contains ( "\"Marker\"", new Phone ( ).Start ( ) );

			Execute ( "UPDATE DBVersion SET Version = @v", "1.0.5.9" );
			Assert.False ( DataBaseHelper.CheckDataBase ( null ) );
			Assert.DoesNotContain ( "\"Marker\"", new Phone ( ).Start ( ) );
			Assert.True ( DataBaseHelper.CheckDataBase ( null ) );
		}

		[Fact]
		public void RemoveOldDbDeletesTheCopyInTheExternalFilesFolder ( )
		{
			Phones.FirstStart ( out _ );
			var context = new Android.Content.Context ( );
			string old = Path.Combine ( context.GetExternalFilesDir ( null ).ToString ( ), "Formulas.db" );
			File.WriteAllText ( old, "" );
			// True when an old file was deleted, false when nothing is left to delete.
			Assert.True ( DataBaseHelper.RemoveOldDB ( context ) );
			Assert.False ( File.Exists ( old ) );
			Assert.False ( DataBaseHelper.RemoveOldDB ( context ) );
		}

		[Fact]
		public void FormulaDbKeepsCategoriesFormulasAndTheirLinks ( )
		{
			FormulaDB db = CopyOfTheShippedDatabase ( );
			int handles = OpenHandles ( Copy );
			db.LoadDB ( );
			// LoadDB fills four tables in this order; the shipped file holds 15 formulas.
			Assert.Equal ( new [] { "XCategory", "Formulas", "Parameters", "FormulaXCategory" }, db.Formulas.Tables.Cast<DataTable> ( ).Select ( t => t.TableName ) );
			Assert.Equal ( 15, db.Formulas.Tables [ "Formulas" ].Rows.Count );

			int cat = db.AddXCategory ( "Physics", "Motion", 0, false );
			db.UpdateXCategory ( cat, "Mechanics", "Motion" );
			Assert.Contains ( "Mechanics", Names ( db.GetXCategories ( ), "C_Name" ) );

			int form = db.AddFormula ( cat, "Speed", "v = d / t", "({0})/({1})", false );
			db.UpdateFormula ( form, "Average Speed", "v = d / t", "({0})/({1})" );
			Assert.Equal ( new [] { "Average Speed" }, Names ( db.GetFormulas ( cat ), "F_Name" ) );
			// GetOutsideFormulas lists formulas not linked to that category, so the new one counts
			// as outside category 1 until linked.
			Assert.DoesNotContain ( "Average Speed", Names ( db.GetOutsideFormulas ( cat ), "F_Name" ) );
			Assert.Contains ( "Average Speed", Names ( db.GetOutsideFormulas ( 1 ), "F_Name" ) );

			db.AddFormulaToCategory ( form, 1 );
			Assert.Contains ( "Average Speed", Names ( db.GetFormulas ( 1 ), "F_Name" ) );
			db.RemoveFormulaFromCategory ( form, 1 );
			Assert.DoesNotContain ( "Average Speed", Names ( db.GetFormulas ( 1 ), "F_Name" ) );

			db.DeletedFormula ( form );
			Assert.Empty ( db.GetFormula ( form ).Rows );
			db.DeleteXCategory ( cat );
			Assert.DoesNotContain ( "Mechanics", Names ( db.GetXCategories ( ), "C_Name" ) );
			Assert.Equal ( handles, OpenHandles ( Copy ) );
		}

		[Fact]
		public void FormulaDbAddsUpdatesMovesAndDeletesParameters ( )
		{
			FormulaDB db = CopyOfTheShippedDatabase ( );
			int handles = OpenHandles ( Copy );
			int depth = db.AddParameter ( 3, "Depth", "", "NUMERIC" );
			db.UpdateParameter ( depth, "Height", "", "NUMERIC" );
			Assert.Equal ( new [] { "Length", "Width", "Height" }, Names ( db.GetParameters ( 3 ), "P_Name" ) );

			// MoveParam returns the new index: Height at 3 moved up goes to 2, past Width; index 1
			// moved up and index 3 moved down stay 1 and 3.
			Assert.Equal ( 2, db.MoveParam ( 3, depth, 3, true ) );
			Assert.Equal ( new [] { "Length", "Height", "Width" }, Names ( db.GetParameters ( 3 ), "P_Name" ) );
			Assert.Equal ( 1, db.MoveParam ( 3, 4, 1, true ) );
			Assert.Equal ( 3, db.MoveParam ( 3, 5, 3, false ) );

			db.DeleteParameter ( depth );
			Assert.Equal ( new [] { "Length", "Width" }, Names ( db.GetParameters ( 3 ), "P_Name" ) );
			db.AddParameter ( 3, "Depth", "", "NUMERIC" );
			// Indices are not renumbered: after Height at 2 is deleted, Length 1 and Width 3
			// remain and the new Depth takes 4.
			Assert.Equal ( new [] { "1", "3", "4" }, Names ( db.GetParameters ( 3 ), "P_Index" ) );
			db.DeletedFormula ( 3 );
			Assert.Empty ( db.GetParameters ( 3 ).Rows );
			Assert.Equal ( handles, OpenHandles ( Copy ) );
		}

		[Fact]
		public void FormulaEvaluateFillsItsSpecWithTheValues ( )
		{
			var trapezoid = new Formula ( "Trapezoid Area", "(({0})+({1}))*({2})/2" );
			// The values fill {0}, {1}, {2}: ((3)+(5))*(4)/2 = 16; under German culture 1.5 must
			// still give ((1.5)+(5))*(4)/2 = 13.
			Assert.Equal ( 16d, trapezoid.Evaluate ( new List<object> { 3, 5, 4 } ) );
			Assert.Equal ( 13d, Phones.InGerman ( ( ) => trapezoid.Evaluate ( new List<object> { 1.5, 5, 4 } ) ) );
		}
	}
}
