/*
 * Reads and edits a SQLite formula database given by a file path: categories, formulas, their
 * parameters and the links between formulas and categories. Each method builds its own connection
 * string from the stored path, opens a connection, runs its statements in order and closes it.
 * LoadDB fills the shared DataSet exposed by Formulas. The Get methods return new DataTables built
 * by ExecQuery instead. Edits go straight to the file and never touch the DataSet, so callers must
 * call LoadDB again to see them there.
 */
using System;
using System.Data;

using Mono.Data.Sqlite;

namespace CalculateIt
{
	public class FormulaDB
	{
		// Tables.
		public const string TAB_XCATEGORY = "XCategory";
		public const string TAB_SUBCATEGORY = "SubCategory";
		public const string TAB_FORMULAS = "Formulas";
		public const string TAB_PARAMS = "Parameters";
		public const string TAB_FORMXCAT = "FormulaXCategory";
		public const string TAB_FORMPARAM = "FormulaParameters";

		// Relations.
		public const string REL_FORMCAT = "FormCat";
		public const string REL_CATFORM = "CatForm";
				
		// Variables
		string m_sFormulaDB;
		/// <summary>
		/// Filled only by LoadDB; every other method reads or writes the database file directly.
		/// </summary>
		DataSet m_AllData;
		
		public DataSet Formulas
		{
			get
			{
				return m_AllData;
			}
		}

		/// <summary>
		/// sDB is used verbatim after "Data Source=" in every method; nothing is opened until a
		/// method runs.
		/// </summary>
		public FormulaDB (string sDB)
		{
			m_sFormulaDB = sDB;
			m_AllData = new DataSet();
		}
			
		public void LoadDB()
		{
			string conStr = "Data Source=" + m_sFormulaDB;

			// Load the data from the DB.
			SqliteConnection conn = new SqliteConnection(conStr);
			conn.Open();

			// Parameters come back sorted by P_Index, so rows for one formula appear in display
			// order within the loaded table.
			DataTable dtCats = ExecQuery(conn, TAB_XCATEGORY, "Select C_Id, C_Name, C_Description, C_ParentId, C_System From XCategory");

			DataTable dtForms = ExecQuery(conn, TAB_FORMULAS, "Select F_Id, F_Name, F_Formula, F_Description, F_System From Formulas");

			DataTable dtParams = ExecQuery(conn, TAB_PARAMS, "Select P_Id, P_Name, P_Type, P_Description, P_Index, F_Id From Parameters Order By p_Index");

			DataTable dtFormXCat = ExecQuery(conn, TAB_FORMXCAT, "Select F_Id, C_Id From FormulaXCategory");

			conn.Close();

			// Tables are replaced only after all four queries have succeeded, so an exception from
			// a query leaves the previous tables in the DataSet.
			m_AllData.Tables.Clear();
			m_AllData.Tables.Add(dtCats);
			m_AllData.Tables.Add(dtForms);
			m_AllData.Tables.Add(dtParams);
			m_AllData.Tables.Add(dtFormXCat);
		}
		
		public int AddXCategory(string sName, string sDesc, int parentId, bool bSys)
		{
			string conStr = "Data Source=" + m_sFormulaDB;
			
			string sInsert = "Insert into XCategory (C_Name, C_Description, C_ParentId, C_System) Values (@name, @desc, {0}, {1})";
			// Only the integer parent id and the system flag, written as 1 or 0, are formatted
			// into the SQL text; name and description are bound as parameters, with null sent as
			// an empty string.
			string sQuery = string.Format(sInsert, parentId, bSys ? 1 : 0);
			
			SqliteConnection conn = new SqliteConnection(conStr);
			conn.Open();
			
			// Execute the command.
			SqliteCommand cmd = new SqliteCommand(sQuery, conn);
			cmd.Parameters.AddWithValue("@name", sName ?? string.Empty);
			cmd.Parameters.AddWithValue("@desc", sDesc ?? string.Empty);
			cmd.ExecuteNonQuery();
			cmd.Dispose();
			
			// Get the last inserted id.
			sQuery = "Select max(C_Id) From XCategory";
			cmd = new SqliteCommand(sQuery, conn);
			// The largest C_Id is taken as the new row's id, read on the same connection right
			// after the insert; with existing ids 1 to 6 the new category returns 7.
			int catId = Convert.ToInt32(cmd.ExecuteScalar());
			cmd.Dispose();

			conn.Close();
			
			return catId;			
		}
		
		public int UpdateXCategory(int catId, string sName, string sDesc)
		{
			string conStr = "Data Source=" + m_sFormulaDB;
			
			string sUpdate = "Update XCategory Set C_Name = @name, C_Description = @desc Where C_Id = '{0}'";
			string sQuery = string.Format(sUpdate, catId);
			
			SqliteConnection conn = new SqliteConnection(conStr);
			conn.Open();
			
			// Execute the command.
			SqliteCommand cmd = new SqliteCommand(sQuery, conn);
			cmd.Parameters.AddWithValue("@name", sName ?? string.Empty);
			cmd.Parameters.AddWithValue("@desc", sDesc ?? string.Empty);
			cmd.ExecuteNonQuery();
			cmd.Dispose();
			
			conn.Close();
			
			// Returns the passed id whatever happened, because the affected-row count from
			// ExecuteNonQuery is discarded.
			return catId;			
		}
		
		public void DeleteXCategory(int catId)
		{
			string conStr = "Data Source=" + m_sFormulaDB;
			
			SqliteConnection conn = new SqliteConnection(conStr);
			conn.Open();

			// Only the XCategory row with this id is deleted; no other table is changed here.
			string sDelete = "DELETE FROM XCategory WHERE C_Id = {0}";
			string sQuery = string.Format(sDelete, catId);
			
			// Execute the command.
			SqliteCommand cmd = new SqliteCommand(sQuery, conn);
			cmd.ExecuteNonQuery();
			cmd.Dispose();
			
			conn.Close();
		}
		
		public DataTable GetXCategories()
		{
			string conStr = "Data Source=" + m_sFormulaDB;
			
			// Same columns as the category table LoadDB builds, but read fresh from the file
			// instead of from the DataSet.
			string sQuery = "Select C_Id, C_Name, C_Description, C_ParentId, C_System From XCategory";
			
			SqliteConnection conn = new SqliteConnection(conStr);
			conn.Open();
			
			DataTable dt = ExecQuery(conn, TAB_XCATEGORY, sQuery);

			conn.Close();

			return dt;
		}
		
		public int AddFormulaToCategory(int formId, int catId)
		{
			string conStr = "Data Source=" + m_sFormulaDB;
			
			// Adds a single link row; the method returns 0 in every case, so its result carries no
			// id or status.
			string sInsert = "Insert into FormulaXCategory (F_Id, C_Id) Values ({0}, {1})";
			string sQuery = string.Format(sInsert, formId, catId);
			
			SqliteConnection conn = new SqliteConnection(conStr);
			conn.Open();
			
			// Execute the command.
			SqliteCommand cmd = new SqliteCommand(sQuery, conn);

			cmd.ExecuteNonQuery();
			cmd.Dispose();
			
			conn.Close();

			return 0;
		}
		
		public int RemoveFormulaFromCategory(int formId, int catId)
		{
			string conStr = "Data Source=" + m_sFormulaDB;
			
			// Removes only the link row matching both ids; the formula itself stays. It returns 0
			// in every case.
			string sDelete = "Delete From FormulaXCategory Where F_Id = {0} And C_Id = {1}";
			string sQuery = string.Format(sDelete, formId, catId);
			
			SqliteConnection conn = new SqliteConnection(conStr);
			conn.Open();
			
			// Execute the command.
			SqliteCommand cmd = new SqliteCommand(sQuery, conn);

			cmd.ExecuteNonQuery();
			cmd.Dispose();
			
			conn.Close();

			return 0;
		}
				
		public int AddFormula(int catId, string sName, string sDesc, string sFormula, bool bSys)
		{
			string conStr = "Data Source=" + m_sFormulaDB;

			// The formula is inserted first, its id is read back as the maximum F_Id, then a link
			// row ties it to catId. All three steps share one open connection, and the new formula
			// id is returned.
			string sInsert = "Insert into Formulas (F_Name, F_Formula, F_Description, F_System) Values (@name, @formula, @desc, {0})";
			string sQuery = string.Format(sInsert, bSys ? 1 : 0);

			SqliteConnection conn = new SqliteConnection(conStr);
			conn.Open();

			// Execute the command.
			SqliteCommand cmd = new SqliteCommand(sQuery, conn);
			cmd.Parameters.AddWithValue("@name", sName ?? string.Empty);
			cmd.Parameters.AddWithValue("@formula", sFormula ?? string.Empty);
			cmd.Parameters.AddWithValue("@desc", sDesc ?? string.Empty);
			cmd.ExecuteNonQuery();
			cmd.Dispose();

			// Get the last inserted id.
			sQuery = "Select max(F_Id) From Formulas";
			cmd = new SqliteCommand(sQuery, conn);
			int formId = Convert.ToInt32(cmd.ExecuteScalar());
			cmd.Dispose();

			// Which category was the formula added to?.
			sInsert = "Insert into FormulaXCategory (F_Id, C_Id) Values ({0}, {1})";
			sQuery = string.Format(sInsert, formId, catId);

			cmd = new SqliteCommand(sQuery, conn);
			cmd.ExecuteNonQuery();
			cmd.Dispose();

			conn.Close();

			return formId;
		}
		
		public int UpdateFormula(int formId, string sName, string sDesc, string sFormula)
		{
			string conStr = "Data Source=" + m_sFormulaDB;
			
			string sUpdate = "Update Formulas Set F_Name = @name,F_Description = @desc, F_Formula = @formula Where F_Id = '{0}'";
			string sQuery = string.Format(sUpdate, formId);
			
			SqliteConnection conn = new SqliteConnection(conStr);
			conn.Open();
			
			// Execute the command.
			SqliteCommand cmd = new SqliteCommand(sQuery, conn);
			cmd.Parameters.AddWithValue("@name", sName ?? string.Empty);
			cmd.Parameters.AddWithValue("@desc", sDesc ?? string.Empty);
			cmd.Parameters.AddWithValue("@formula", sFormula ?? string.Empty);
			cmd.ExecuteNonQuery();
			cmd.Dispose();
			
			conn.Close();
			
			return formId;
		}
		
		/// <summary>
		/// The order of the three statements matters. The first finds parameters through
		/// FormulaParameters, which the second empties, so swapping them would lose that path to
		/// the parameters.
		/// </summary>
		public void DeletedFormula(int formId)
		{
			string conStr = "Data Source=" + m_sFormulaDB;
			
			SqliteConnection conn = new SqliteConnection(conStr);
			conn.Open();

			// Delete the formula parameters.
			string sDelete = "DELETE From Parameters Where P_Id in(Select P.P_Id From Formulas F, FormulaParameters FP, Parameters P Where F.F_Id = FP.F_Id And FP.P_Id = P.P_Id And F.F_Id = {0}) Or F_Id = {0}";
			// This matches parameters reached through FormulaParameters as well as parameters
			// whose own F_Id is the formula; both placeholders receive formId.
			string sQuery = string.Format(sDelete, formId);

			SqliteCommand cmd = new SqliteCommand(sQuery, conn);
			cmd.ExecuteNonQuery();
			cmd.Dispose();

			// Delete the formula.
			// FormulaParameters.
			sDelete = "DELETE FROM FormulaParameters Where F_Id = {0}";
			sQuery = string.Format(sDelete, formId);

			cmd = new SqliteCommand(sQuery, conn);
			cmd.ExecuteNonQuery();
			cmd.Dispose();

			// Formulas.
			sDelete = "DELETE FROM Formulas Where F_Id = {0}";
			sQuery = string.Format(sDelete, formId);
			
			cmd = new SqliteCommand(sQuery, conn);
			cmd.ExecuteNonQuery();
			cmd.Dispose();
			
			conn.Close();
		}
		
		public DataTable GetFormula(int f_Id)
		{
			string conStr = "Data Source=" + m_sFormulaDB;

			// Get the formula.
			string sQuery = "Select F.F_Id, F_Name, F_Formula, F_Description, F_System From Formulas F Where F_Id = {0}";
			sQuery = string.Format(sQuery, f_Id);
			
			SqliteConnection conn = new SqliteConnection(conStr);
			conn.Open();
			
			// Returns an empty table when no formula has this id.
			DataTable dt = ExecQuery(conn, TAB_FORMULAS, sQuery);
			
			conn.Close();
			
			return dt;
		}
		
		public DataTable GetFormulas(int c_Id)
		{
			string conStr = "Data Source=" + m_sFormulaDB;

			// Get the formulas of the category.
			string sQuery = "Select F.F_Id, F_Name, F_Formula, F_Description, F_System From XCategory C, FormulaXCategory FC, Formulas F Where C.C_Id = FC.C_Id And FC.F_Id = F.F_Id And FC.C_Id = {0} Order By F_Name";
			// Lists the formulas linked to category c_Id, sorted by name. The inner join with
			// XCategory also drops link rows whose category no longer exists.
			sQuery = string.Format(sQuery, c_Id);
			
			SqliteConnection conn = new SqliteConnection(conStr);
			conn.Open();
			
			DataTable dt = ExecQuery(conn, TAB_FORMULAS, sQuery);
			
			conn.Close();
			
			return dt;
		}
		
		public DataTable GetOutsideFormulas(int c_Id)
		{
			string conStr = "Data Source=" + m_sFormulaDB;

			// Get the formulas outside the category.
			string sQuery = "Select F.F_Id, F_Name, F_Formula, F_Description, F_System From Formulas F Where F.F_Id Not In ( Select F_Id From FormulaXCategory FC Where FC.C_Id = {0} ) Order By F_Name";
			// This is the complement of GetFormulas: every formula with no link row for c_Id,
			// including formulas that are in no category at all.
			sQuery = string.Format(sQuery, c_Id);
			
			SqliteConnection conn = new SqliteConnection(conStr);
			conn.Open();
			
			DataTable dt = ExecQuery(conn, TAB_FORMULAS, sQuery);
			
			conn.Close();
			
			return dt;
		}
		
		public DataTable GetParameters(int f_Id)
		{
			string conStr = "Data Source=" + m_sFormulaDB;
			
			// Get the parameters.
			string sQuery = "Select P_Id, P_Name, P_Type, P_Description, P_Index, F_Id, ' ' as P_Val From Parameters  Where F_Id = {0} Order By P_Index";
			// Besides the stored fields, each row gets a constant P_Val string column holding a
			// single space. Parameters come back in P_Index order.
			sQuery = string.Format(sQuery, f_Id);
			
			SqliteConnection conn = new SqliteConnection(conStr);
			conn.Open();
			
			DataTable dt = ExecQuery(conn, TAB_PARAMS, sQuery);
			
			conn.Close();
			
			return dt;
		}
		
		public int AddParameter(int formId, string sName, string sDesc, string sType)
		{
			string conStr = "Data Source=" + m_sFormulaDB;
			
			SqliteConnection conn = new SqliteConnection(conStr);
			conn.Open();
			
			// Get the highest parameter index; deleting a parameter leaves a gap in the indexes.
			SqliteCommand cmd = new SqliteCommand("Select ifnull(max(P_Index), 0) From Parameters Where F_Id = " + formId, conn);
			// The next index is max plus one, not count plus one. With indexes 1, 2 and 4 the new
			// parameter gets 5, and for a formula with no parameters ifnull yields 0, so the first
			// one gets 1.
			int lastIndex = Convert.ToInt32(cmd.ExecuteScalar());
			cmd.Dispose();
			
			string sInsert = "Insert into Parameters (P_Name, P_Type, P_Description, F_Id, P_Index) Values (@name, @type, @desc, {0}, {1})";
			string sQuery = string.Format(sInsert, formId, lastIndex + 1);
			
			cmd = new SqliteCommand(sQuery, conn);
			cmd.Parameters.AddWithValue("@name", sName ?? string.Empty);
			cmd.Parameters.AddWithValue("@type", sType ?? string.Empty);
			cmd.Parameters.AddWithValue("@desc", sDesc ?? string.Empty);
			cmd.ExecuteNonQuery();
			cmd.Dispose();
			
			// Get the last inserted id.
			cmd = new SqliteCommand("Select max(P_Id) From Parameters", conn);
			int paramId = Convert.ToInt32(cmd.ExecuteScalar());
			cmd.Dispose();

			conn.Close();
			
			// Like the other inserts, the id is read back as the largest P_Id in the table.
			return paramId;	
		}
		
		public int UpdateParameter(int parmId, string sName, string sDesc, string sType)
		{
			string conStr = "Data Source=" + m_sFormulaDB;
			
			string sUpdate = "Update Parameters Set P_Name = @name,P_Description = @desc, P_Type = @type Where P_Id = '{0}'";
			string sQuery = string.Format(sUpdate, parmId);
			
			SqliteConnection conn = new SqliteConnection(conStr);
			conn.Open();
			
			// Execute the command.
			SqliteCommand cmd = new SqliteCommand(sQuery, conn);
			cmd.Parameters.AddWithValue("@name", sName ?? string.Empty);
			cmd.Parameters.AddWithValue("@desc", sDesc ?? string.Empty);
			cmd.Parameters.AddWithValue("@type", sType ?? string.Empty);
			cmd.ExecuteNonQuery();
			cmd.Dispose();
			
			conn.Close();
			
			// Returns the passed id; the affected-row count is not checked.
			return parmId;
		}
		
		public void DeleteParameter(int paramId)
		{
			string conStr = "Data Source=" + m_sFormulaDB;
			
			SqliteConnection conn = new SqliteConnection(conStr);
			conn.Open();

			// Link rows go first, then the parameter row. The other parameters keep their indexes,
			// so a gap is left in the sequence.
			string sDelete = "DELETE FROM FormulaParameters Where P_Id = {0}";
			string sQuery = string.Format(sDelete, paramId);

			// Execute the command.
			SqliteCommand cmd = new SqliteCommand(sQuery, conn);
			cmd.ExecuteNonQuery();
			cmd.Dispose();

			// Delete the parameter.
			sDelete = "DELETE FROM Parameters Where P_Id = {0}";
			sQuery = string.Format(sDelete, paramId);
			
			// Execute the command.
			cmd = new SqliteCommand(sQuery, conn);
			cmd.ExecuteNonQuery();
			cmd.Dispose();
			
			conn.Close();
		}
				
		/// <summary>
		/// Swaps a parameter's P_Index with its neighbour: the one above when moveUp is true,
		/// otherwise the one below. It returns the index the parameter ends up at.
		/// </summary>
		public int MoveParam(int formId, int parmId, int curIdx, bool moveUp)
		{				
			string conStr = "Data Source=" + m_sFormulaDB;
			SqliteConnection conn = new SqliteConnection(conStr);
			conn.Open();

			// Get the parameter count.
			SqliteCommand cmd = new SqliteCommand("Select count(P_Id) From Parameters Where F_Id = " + formId, conn);
			// The count serves as the last valid index, so both range checks assume the indexes
			// run from 1 to count without gaps.
			int paramCount = Convert.ToInt32(cmd.ExecuteScalar());
			cmd.Dispose();
			
			// If we are going to move out of the array, just return.
			if (moveUp && curIdx == 1)
			{
				conn.Close();
				return curIdx;
			}

			// If we are going to move out of the array, just return.
			if (!moveUp && curIdx == paramCount)
			{
				conn.Close();
				return curIdx;
			}
			
			// If everything is kosher, then do it.
			int oldIdx = moveUp ? curIdx - 1 : curIdx + 1;

			// This one has to happen first, because of the unique index constraint.
			string sQuery = "Select P_Id From Parameters Where F_Id = {0} And P_Index = {1}";
			// The neighbour's id must be found before the moved parameter takes its index, since
			// afterwards two rows would share oldIdx. For example, with curIdx 3 and moveUp true,
			// oldIdx is 2: the parameter at 2 is found, the moved one is set to 2 and the
			// neighbour to 3.
			sQuery = string.Format(sQuery, formId, oldIdx);
			
			cmd = new SqliteCommand(sQuery, conn);
			int parmId2 = Convert.ToInt32(cmd.ExecuteScalar());
			cmd.Dispose();
			
			// Move the index of the selected parameter
			string sUpdate = "Update Parameters Set P_Index = {1} Where P_Id = {0}";
			sQuery = string.Format(sUpdate, parmId, oldIdx);
			
			cmd = new SqliteCommand(sQuery, conn);
			cmd.ExecuteNonQuery();
			cmd.Dispose();
			
			sUpdate = "Update Parameters Set P_Index = {1} Where P_Id = {0}";
			// Giving the neighbour curIdx completes the swap; 2 is then returned as the new
			// position.
			sQuery = string.Format(sUpdate, parmId2, curIdx);
			
			cmd = new SqliteCommand(sQuery, conn);
			cmd.ExecuteNonQuery();
			cmd.Dispose();
			
			conn.Close();
			
			return oldIdx;
		}
		
		// Static function to read data.
		public static DataTable ExecQuery(SqliteConnection conn, string sQuery)
		{
			// Same as the three-argument form, with an empty table name.
			return ExecQuery(conn, string.Empty, sQuery);
		}
		
		// Static function to read data.
		public static DataTable ExecQuery(SqliteConnection conn, string sTableName, string sQuery)
		{
			// Columns are created from the reader's field names and types, then each row is copied
			// value by value with the getter matching that type. The reader is closed before
			// returning, but the connection stays open for the caller to close.
			DataTable newTable = new DataTable(sTableName);
			SqliteCommand cmd = new SqliteCommand(sQuery, conn);
			SqliteDataReader rdr = cmd.ExecuteReader();

			for (int i=0; i<rdr.FieldCount; i++)
			{
				DataColumn col = new DataColumn();
				col.DataType = rdr.GetFieldType(i);
				col.ColumnName = rdr.GetName(i);
				newTable.Columns.Add(col);
			}
			while (rdr.Read())
			{
				DataRow row = newTable.NewRow();
				for (int i=0; i<rdr.FieldCount; i++)
				{
					// NULL fields, and fields of any type not listed below, are left unassigned,
					// so those cells keep DBNull.
					if (!rdr.IsDBNull(i))
					{
						if (rdr.GetFieldType(i) == typeof(System.String))
						{
							row[newTable.Columns[i].ColumnName] = rdr.GetString(i);
						}
						else if (rdr.GetFieldType(i) == typeof(System.Int16))
						{
							row[newTable.Columns[i].ColumnName] = rdr.GetInt16(i);
						}
						else if (rdr.GetFieldType(i) == typeof(System.Int32))
						{
							row[newTable.Columns[i].ColumnName] = rdr.GetInt32(i);
						}
						else if (rdr.GetFieldType(i) == typeof(System.Int64))
						{
							row[newTable.Columns[i].ColumnName] = rdr.GetInt64(i);
						}
						else if (rdr.GetFieldType(i) == typeof(System.Boolean))
						{
							row[newTable.Columns[i].ColumnName] = rdr.GetBoolean(i);
						}
						else if (rdr.GetFieldType(i) == typeof(System.Byte))
						{
							row[newTable.Columns[i].ColumnName] = rdr.GetByte(i);
						}
						else if (rdr.GetFieldType(i) == typeof(System.Char))
						{
							row[newTable.Columns[i].ColumnName] = rdr.GetChar(i);
						}
						else if (rdr.GetFieldType(i) == typeof(System.DateTime))
						{
							row[newTable.Columns[i].ColumnName] = rdr.GetDateTime(i);
						}
						else if (rdr.GetFieldType(i) == typeof(System.Decimal))
						{
							row[newTable.Columns[i].ColumnName] = rdr.GetDecimal(i);
						}
						else if (rdr.GetFieldType(i) == typeof(System.Double))
						{
							row[newTable.Columns[i].ColumnName] = rdr.GetDouble(i);
						}
						else if (rdr.GetFieldType(i) == typeof(System.Single))
						{
							row[newTable.Columns[i].ColumnName] = rdr.GetFloat(i);
						}
						else if (rdr.GetFieldType(i) == typeof(System.Guid))
						{
							row[newTable.Columns[i].ColumnName] = rdr.GetGuid(i);
						}
					}
				}
				newTable.Rows.Add(row);
			}
			
			rdr.Close();
			cmd.Dispose();
			
			return newTable;
		}
	}	
}
