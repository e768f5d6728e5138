// Stand-in for the Ace calibration report printer (CaliReport.ExportFun in CaliReport.dll), which
// this repository does not hold. It "prints" the report of a .cali file as text on standard output:
// the file's calibration info and the values of one table, or of every table that it holds.
// The .cali files are the SQLite databases that the Jet stand-in in stubs/JetOleDb writes.
using System;
using System.Data;
using Mono.Data.Sqlite;

namespace CaliReport
{
    public class ExportFun
    {
        static readonly string[] Tables = { "Calibrate", "Verify", "Before", "After" };

        public void PrintCaliReport(string FileName, int ReportIndex, bool AllPrint)
        {
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + FileName + ";Version=3;FailIfMissing=True"))
            {
                conn.Open();
                DataTable info = Query(conn, "SELECT * FROM CaliInfo");
                Console.WriteLine("Calibration report: " + FileName);
                for (int i = 0; i < Tables.Length; i++)
                {
                    if (!AllPrint && i != ReportIndex) continue;
                    DataRow[] head = info.Select("Label = '" + Tables[i] + "'");
                    if (head.Length == 0) continue;
                    Console.WriteLine("[" + Tables[i] + "] tool " + head[0]["ToolSN"] + " (" + head[0]["ToolName"] + "), source "
                        + head[0]["SourceSN"] + ", operator " + head[0]["Operator"] + ", " + head[0]["CaliTime"]);
                    foreach (DataRow row in Query(conn, "SELECT * FROM " + Tables[i]).Rows)
                    {
                        Console.WriteLine("  " + row["Label"] + " " + row["CurveName"] + " (" + row["CurveUnit"] + "): background "
                            + row["LOW_CALI"] + ", jig " + row["HIGH_CALI"] + " " + row["Orig1Unit"] + ", standard " + row["HIGH_STD"]
                            + ", projected " + row["LOW_PROJ"] + " / " + row["HIGH_PROJ"] + ", error " + row["HIGH_ERROR"] + " %");
                    }
                    if (i == 0)
                    {
                        foreach (DataRow row in Query(conn, "SELECT * FROM Coef").Rows)
                            Console.WriteLine("  " + row["Label"] + " K " + row["K"] + ", B " + row["B"]);
                    }
                }
            }
        }

        static DataTable Query(SqliteConnection conn, string sql)
        {
            DataTable table = new DataTable();
            new SqliteDataAdapter(sql, conn).Fill(table);
            return table;
        }
    }
}
