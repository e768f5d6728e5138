/*
 * Keeps one calibration record in a Jet (Access) database file through OleDb, mirroring it between
 * public fields and the shared DataSet DS. NewFile creates the file, OpenConnect opens
 * thisConnection, and every later create, load and save call runs on that connection. CreateTable
 * builds the CaliInfo and Coef tables, and CreateCaliTypeTable builds the table for one CaliType.
 * LoadTable and SaveTable first refill DS and then copy between the fields and the "ch1" row of
 * each table. Calibrate, Input and Default share the Calibrate table. Saving one of those types
 * drops the Verify, Before and After tables and their CaliInfo rows.
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Data;
using ADOX;

namespace Calibration
{
	/// <summary>
	/// Selects which data table a load or save uses; TypeToTableName maps Input and Default onto
	/// the same table as Calibrate.
	/// </summary>
	enum CaliType {
		Calibrate =0,
		Verify = 1,
		Before =2,
		After = 3,
		Input = 4,
		Default = 5
	}

	class CaliData
	{
		/// <summary>
		/// These names serve both as database table names and as DataSet table names, because
		/// LoadCaliData fills DS under the database name.
		/// </summary>
		const string CaliTab     = "CaliInfo";
		const string CoefTab     = "Coef";
		const string PrimaryTab  = "Calibrate";
		const string VerifyTab   = "Verify";
		const string BeforeTab   = "Before";
		const string AfterTab    = "After";
				
		/// <summary>
		/// The file path is appended as-is, so the same string works for ADOX file creation and for
		/// the OleDb connection.
		/// </summary>
		const string dataBaseString = "Provider=Microsoft.Jet.OLEDB.4.0;Jet OLEDB:Engine Type=5;Data Source=";
		
		/// <summary>
		/// Holds one DataTable per loaded database table, looked up by table name; LoadBaseTable
		/// empties its rows before each load or save.
		/// </summary>
		public DataSet DS = new DataSet();
		public CaliType type; //标定类型

		public string ToolNum;
		public string ToolName;
		public string FormatFile;
		public string SourceNum;
		public string Operator;
		public string CaliDate;
		public string CaliTime;
		public int SampleTime;

		public string CurveName;
		public string CurveUnit;

		public string Orig1Name;
		public string Orig1Unit;

		public string Orig2Name;
		public string Orig2Unit;

		public float LOW_CALI;
		public float LOW_PROJ;

		public float HIGH_CALI;
		public float HIGH_PROJ;

		public float LOW_STD;
		public float HIGH_STD;

		/// <summary>
		/// The coefficient pair stored in the Coef row labelled "ch1".
		/// </summary>
		public float K;
		public float B;

		public float LOW_ERROR;
		public float HIGH_ERROR;

		public float RecordDot;

        /// <summary>
        /// Must be open (OpenConnect) before any table is created, loaded or saved.
        /// </summary>
        public OleDbConnection thisConnection;

		/// <summary>
		/// Fails with a message box and false if ADOX cannot create the file, for example when it
		/// already exists.
		/// </summary>
		public bool NewFile(string filename)
		{
			bool bResult = false;
			string connectionString = dataBaseString + filename;
			
			try
			{				
				ADOX.CatalogClass cat = new CatalogClass();
                cat.Create(connectionString);				
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message);
				return bResult;
			}
			
			bResult = true;
			return bResult;
		}
		/// <summary>
		/// If Open throws, thisConnection keeps the unopened connection object rather than null,
		/// and false is returned.
		/// </summary>
		public bool OpenConnect(string filename) {
			bool bResult = false;
			thisConnection = null;
			
            string connectionString = dataBaseString + filename;
			
			try
			{
				thisConnection = new OleDbConnection();
				thisConnection.ConnectionString = connectionString ;
				thisConnection.Open();
				bResult = true;
			}
			catch (Exception ex)
			{
				bResult = false;
				MessageBox.Show(ex.Message);
			}
		 
			return bResult;
		}

		/// <summary>
		/// Requires an earlier OpenConnect; otherwise thisConnection is null.
		/// </summary>
		public void CloseConnect() {
			thisConnection.Close();
		}
		/// <summary>
		/// Exceptions are not caught here; TableExist relies on that to detect a missing table.
		/// </summary>
		private void ExeSQLCmd(string SQLCmd)
		{
			OleDbCommand thisCmd = new OleDbCommand();			
			thisCmd.Connection  = thisConnection;
			
			thisCmd.CommandText = SQLCmd;
			thisCmd.ExecuteNonQuery();
		}
		/// <summary>
		/// Only the shared tables are built here; each per-type table comes from
		/// CreateCaliTypeTable.
		/// </summary>
		public void CreateTable() {
			CreateBaseTable();
			CreateCoefTable(CoefTab);
		}
		public void CreateCaliTypeTable(CaliType type)
		{			
			string  tabLabel = TypeToTableName(type);

			// Both branches produce the same column list; only the table name differs.
			if (tabLabel == PrimaryTab)
				CreatePrimaryTable(tabLabel);
			else
				CreateVerifyTable(tabLabel);
		}

		private void CreateBaseTable() {
			// SaveCaliTable keeps one row per data table, with Label and TableName both set to
			// that table's name.
			string sqlCmd = "Create Table CaliInfo(" +
				"Label NVARCHAR(50) PRIMARY KEY ," +
				"ToolSN NVARCHAR(50)," +
				"ToolName NVARCHAR(50)," +
				"FormatFile NVARCHAR(50)," +
				"SourceSN NVARCHAR(50)," +
				"Operator NVARCHAR(50)," +
				"CaliTime DateTime," +
				"SampleTime INTEGER,"+
				"TableName NVARCHAR(50))";
			ExeSQLCmd(sqlCmd);
		}
		//只有一个系数值
		private void CreateCoefTable(string tabLabel)
		{
			string sqlCmd = "Create Table " + tabLabel + 
				"(Label NVARCHAR(50) PRIMARY KEY ," +
				"K Real,B Real)";
			ExeSQLCmd(sqlCmd);
		}
		private void CreatePrimaryTable(string tabLabel)
		{
            // Low_STD and High_STD are accessed as LOW_STD and HIGH_STD; DataRow column lookup
            // falls back to a case-insensitive match, so both spellings resolve.
            string sqlCmd = "Create Table " + tabLabel +
                "(Label NVARCHAR(50) PRIMARY KEY ," +
                "CurveName NVARCHAR(50)," +
                "CurveUnit NVARCHAR(50)," +
                "Orig1Name NVARCHAR(50)," +
                "Orig1Unit NVARCHAR(50)," +
                "Orig2Name NVARCHAR(50)," +
                "Orig2Unit NVARCHAR(50)," +
                "Low_STD Real," +
                "High_STD Real," +
                "LOW_CALI Real," +
                "HIGH_CALI Real," +
                "LOW_PROJ Real," +
                "HIGH_PROJ Real," +
                "LOW_ERROR Real," +
                "HIGH_ERROR Real," +
                "RecordDot Real)";
			ExeSQLCmd(sqlCmd);
		}

		private void CreateVerifyTable(string tabLabel)
		{
            string sqlCmd = "Create Table " + tabLabel +
                "(Label NVARCHAR(50) PRIMARY KEY ," +
                "CurveName NVARCHAR(50)," +
                "CurveUnit NVARCHAR(50)," +
                "Orig1Name NVARCHAR(50)," +
                "Orig1Unit NVARCHAR(50)," +
                "Orig2Name NVARCHAR(50)," +
                "Orig2Unit NVARCHAR(50)," +
                "Low_STD Real," +
                "High_STD Real," +
                "LOW_CALI Real," +
                "HIGH_CALI Real," +
                "LOW_PROJ Real," +
                "HIGH_PROJ Real," +
                "LOW_ERROR Real," +
                "HIGH_ERROR Real," +
                "RecordDot Real)";
			ExeSQLCmd(sqlCmd);
		}

		/// <summary>
		/// Callers check TableExist first, since a DROP of a missing table throws out of ExeSQLCmd.
		/// </summary>
		private void DeleteTable(string tabLabel) {
			string sqlCmd = "DROP TABLE " + tabLabel;
			ExeSQLCmd(sqlCmd);
		}
		// Set the Base info for Primary and Coef Tables
		public void LoadBaseTable()
		{	
			// Clearing empties every table already in DS, including a previously loaded type
			// table, so the following Fill calls do not append duplicate rows.
			DS.Clear();		
			LoadCaliData(CoefTab);
			LoadCaliData(CaliTab);
		}
		private string TypeToTableName(CaliType type) {
			// The PrimaryTab default also covers any numeric value outside the enum.
			string tabLabel = PrimaryTab;
			switch(type) {
				case CaliType.Calibrate:
				case CaliType.Input:
				case CaliType.Default:
					tabLabel = PrimaryTab;
					break;
				case CaliType.Verify:
					tabLabel = VerifyTab;
					break;
				case CaliType.Before:
					tabLabel = BeforeTab;
					break;
				case CaliType.After:
					tabLabel = AfterTab;
					break;
			}
			return tabLabel;
		}
		/// <summary>
		/// Probes by running a SELECT; any exception, whether a missing table or a closed
		/// connection, is reported as false.
		/// </summary>
		public bool TableExist(CaliType type) {
			bool bResult = false;	
			string tabLabel = TypeToTableName(type);

			try {
				string SQLString = "SELECT * FROM "+tabLabel;
				ExeSQLCmd(SQLString);
				bResult = true;
			}
			catch(Exception) {
				bResult = false;
			}
			return bResult;
		}

		/// <summary>
		/// Names are joined with two spaces and a trailing separator, e.g. "Coef  CaliInfo  ".
		/// </summary>
		public string ShowTableName() {
			string strLname = "";
			foreach(DataTable table in DS.Tables) {
				strLname += table.TableName+"  ";
			}
			return strLname;
		}

		public void LoadData(CaliType type) {
			string tabLabel = TypeToTableName(type);
			LoadCaliData(tabLabel);
		}


		/// <summary>
		/// Requires Coef to be in DS; if there are no rows, K and B keep their values. A blank cell
		/// becomes "" and makes float.Parse throw.
		/// </summary>
		private void LoadCoefTable() {	
			foreach (DataRow row in DS.Tables[CoefTab].Rows)
			{	
				string strLabel;
				strLabel = row["Label"].ToString().ToLower();	
				// The label compare ignores case, and the loop stops at the first row not labelled
				// "ch1".
				if(strLabel != "ch1") break;
				strLabel = row["K"].ToString();	
				K = float.Parse(strLabel);
				strLabel = row["B"].ToString();
				B = float.Parse(strLabel);
			}
		}

		/// <summary>
		/// When the type table is missing, only Calibrate-table types pick up K and B; every other
		/// field keeps its current value.
		/// </summary>
		public void LoadTable(CaliType type) {
			string tabLabel = PrimaryTab;
			LoadBaseTable();			
			if(TableExist(type) ==  false) {
				if(type == CaliType.Calibrate ||
				   type ==CaliType.Input ||type== CaliType.Default){
				   LoadCoefTable();
				}			  
			}
			else {
				LoadData(type);

				if(type == CaliType.Calibrate ||
				   type ==CaliType.Input ||type== CaliType.Default){

						tabLabel = PrimaryTab;
						LoadCalibrateVerifyTable(tabLabel);					
						LoadCoefTable();					
				}
				else {
					if(type == CaliType.Verify) tabLabel =VerifyTab;
					else if(type == CaliType.Before) tabLabel = BeforeTab;
					else if(type == CaliType.After) tabLabel = AfterTab;
					LoadCalibrateVerifyTable(tabLabel);
				}
			}
		}		
		/// <summary>
		/// Names are defaulted only when null, while the other values are reset unconditionally,
		/// with K=1 and B=0.
		/// </summary>
		private void InitCaliData()
		{
			if (CurveName == null) CurveName = "GR";
			if (CurveUnit == null) CurveUnit = "GAPI";
			if (Orig1Name == null) Orig1Name = "GR";
			if (Orig1Unit == null) Orig1Unit = "CPS";

			Orig2Name = "0";
			Orig2Unit = "0";
			LOW_CALI = 0;
			LOW_PROJ = 0;
			HIGH_STD = 0;
			HIGH_CALI = 0;
			HIGH_PROJ = 0;
			K = 1;
			B = 0;

		}

		/// <summary>
		/// Copies each row in turn regardless of label, so with several rows the last one wins.
		/// Parsing uses the current culture.
		/// </summary>
		private void LoadCalibrateVerifyTable(string TabLabel)
		{
			foreach (DataRow row in DS.Tables[TabLabel].Rows)
			{	
				string str;

				CurveName = row["CurveName"].ToString();
				CurveUnit = row["CurveUnit"].ToString();
				Orig1Name = row["Orig1Name"].ToString();
				Orig1Unit = row["Orig1Unit"].ToString();
				Orig2Name = row["Orig2Name"].ToString();
				Orig2Unit = row["Orig2Unit"].ToString();

				str = row["LOW_STD"].ToString();				
				LOW_STD = float.Parse(str);

				str = row["HIGH_STD"].ToString();				
				HIGH_STD = float.Parse(str);
				
				str = row["LOW_CALI"].ToString();				
			    LOW_CALI = float.Parse(str);
				
				str = row["HIGH_CALI"].ToString();				
				HIGH_CALI = float.Parse(str);
				
				str = row["LOW_PROJ"].ToString();
				LOW_PROJ = float.Parse(str);
				

				
				str = row["HIGH_PROJ"].ToString();				
				HIGH_PROJ = float.Parse(str);
				
				str = row["LOW_ERROR"].ToString();				
				LOW_ERROR = float.Parse(str);
				
				str = row["HIGH_ERROR"].ToString();
				HIGH_ERROR = float.Parse(str);
				
				str = row["RecordDot"].ToString();				
				RecordDot = float.Parse(str);

			}
		}
		private void LoadCaliData(string TabLabel)
		{	
			try
			{	
				// Fill creates or fills the DS table named after the database table. On error only
				// a message is shown, so DS.Tables[name] can later be null.
				OleDbDataAdapter da = new OleDbDataAdapter("SELECT * FROM " + TabLabel, thisConnection);
				da.Fill(DS, TabLabel);
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
		private void UpdateCoefTable()
		{
			// The Label column is made the primary key so Rows.Find can locate "ch1"; if it is
			// absent, a row is added (upsert).
			string RowLabel = "ch1";
			DataColumn[] keys= new DataColumn[1];
			keys[0] = DS.Tables[CoefTab].Columns["Label"];
			DS.Tables[CoefTab].PrimaryKey = keys;
			DataRow row = DS.Tables[CoefTab].Rows.Find(RowLabel);
			if(row ==null)
			{	
				row = DS.Tables[CoefTab].NewRow();
				row["Label"]= RowLabel;
				DS.Tables[CoefTab].Rows.Add(row);
			}				
			row["K"] =K;
			row["B"] =B;
			SaveCaliData(CoefTab);
		}
		public void SaveTable(CaliType type) {
			// DS is resynced from the file first, so the updates below apply to current rows.
			// LoadData needs the type table to exist already.
			LoadBaseTable();

			string tabLabel = PrimaryTab;
			SaveCaliTable(type);
			LoadData(type);
			
			if(type == CaliType.Calibrate ||
			   type ==CaliType.Input ||type== CaliType.Default){
				UpdateCoefTable();
				UpdateCalibrateVerifyTable(PrimaryTab);
			}
			else {
				if(type == CaliType.Verify) tabLabel =VerifyTab;
				else if(type == CaliType.Before) tabLabel = BeforeTab;
				else if(type == CaliType.After) tabLabel = AfterTab;
				UpdateCalibrateVerifyTable(tabLabel);
			}
		}
		/// <summary>
		/// Same upsert on "ch1" as UpdateCoefTable. Floats are assigned as strings, which DataRow
		/// converts back to the Real column type.
		/// </summary>
		private void UpdateCalibrateVerifyTable(string TabLabel)
		{			
			DataRow  row;
			DataColumn[] keys= new DataColumn[1];
			string   RowLabel = "ch1";
			keys[0] = DS.Tables[TabLabel].Columns["Label"];
			DS.Tables[TabLabel].PrimaryKey = keys;
			row = DS.Tables[TabLabel].Rows.Find(RowLabel);
			if(row ==null)
			{	
				row = DS.Tables[TabLabel].NewRow();
				row["Label"]= RowLabel;
				DS.Tables[TabLabel].Rows.Add(row);
			}
			row["CurveName"] = CurveName;
			row["CurveUnit"] = CurveUnit;
			
			row["Orig1Name"] = Orig1Name;
			row["Orig1Unit"] = Orig1Unit;
			
			row["Orig2Name"] = Orig2Name;
			row["Orig2Unit"] = Orig2Unit;
						
			row["LOW_STD"] = LOW_STD.ToString();			
			row["LOW_CALI"] = LOW_CALI.ToString();			
			row["LOW_PROJ"] = LOW_PROJ.ToString();
			row["LOW_ERROR"] = LOW_ERROR.ToString();
			
			row["HIGH_STD"] = HIGH_STD.ToString();
			row["HIGH_CALI"] = HIGH_CALI.ToString();								
			row["HIGH_PROJ"] = HIGH_PROJ.ToString();												
			row["HIGH_ERROR"] = HIGH_ERROR.ToString();
			
			row["RecordDot"] = RecordDot;
			
			SaveCaliData(TabLabel);
		}
		private static byte[] RawSerialize(object anything)
		{
			int rawsize = System.Runtime.InteropServices.Marshal.SizeOf(anything);
			System.IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(rawsize);
			System.Runtime.InteropServices.Marshal.StructureToPtr(anything,buffer, false);
			byte [] rawdatas = new byte[rawsize];
			System.Runtime.InteropServices.Marshal.Copy(buffer,rawdatas,0,rawsize);
			System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
			return rawdatas;
		}
		// Save the Base info for Primary and Coef Tables
		public void SaveCaliTable(CaliType type) {
			if(type == CaliType.Input ||
					   type ==CaliType.Calibrate || type== CaliType.Default) {
				if(TableExist(CaliType.Verify) != false) DeleteTable(VerifyTab);
				if(TableExist(CaliType.Before) != false) DeleteTable(BeforeTab);
				if(TableExist(CaliType.After) != false) DeleteTable(AfterTab);
				// Delete on rows fetched from the database only marks them Deleted, so the
				// collection keeps its length and index i stays valid.
				for(int i=0; i<DS.Tables[CaliTab].Rows.Count; i++) {
					if(DS.Tables[CaliTab].Rows[i]["Label"].ToString() != PrimaryTab) 
						DS.Tables[CaliTab].Rows[i].Delete();
				}
				OleDbDataAdapter orig = new OleDbDataAdapter("SELECT *  FROM CaliInfo", thisConnection);
				// The command builder derives the DELETE command from this SELECT and the Label
				// primary key.
				OleDbCommandBuilder origCB = new OleDbCommandBuilder(orig);

				orig.Update(DS, CaliTab);
			}
			string tabLabel;
			tabLabel = TypeToTableName(type);
			DataColumn[] keys= new DataColumn[1];
			keys[0] = DS.Tables[CaliTab].Columns["Label"];
			DS.Tables[CaliTab].PrimaryKey = keys;
			DataRow dataRow = DS.Tables[CaliTab].Rows.Find(tabLabel);
			if(dataRow ==null)
			{	
				dataRow = DS.Tables[CaliTab].NewRow();
				dataRow["Label"]= tabLabel;
				DS.Tables[CaliTab].Rows.Add(dataRow);
			}

			dataRow["ToolSN"] = ToolNum;
			dataRow["ToolName"] = ToolName;

			dataRow["FormatFile"] = FormatFile;
			dataRow["SourceSN"] = SourceNum;
			dataRow["Operator"] = Operator;
			// The time is written as text in the current culture, and the DateTime column converts
			// it.
			dataRow["CaliTime"] = System.DateTime.Now.ToString();
			dataRow["SampleTime"] = SampleTime;
			dataRow["TableName"] = tabLabel;

			SaveCaliData(CaliTab);
		}
		/// <summary>
		/// A new adapter and command builder are built per call; Update writes added, modified and
		/// deleted rows, and errors only show a message.
		/// </summary>
		private void SaveCaliData(string TabLabel)
		{
			try
			{
				OleDbDataAdapter da = new OleDbDataAdapter("SELECT * FROM " + TabLabel, thisConnection);

				OleDbCommandBuilder custCB = new OleDbCommandBuilder(da);

				da.Update(DS, TabLabel);
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
	}
}
