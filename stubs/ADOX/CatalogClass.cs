// Stand-in for ADOX (Microsoft ADO Ext. for DDL and Security), a COM library that exists only on
// Windows. Create makes the empty database file named by "Data Source=" of the connection string,
// which the Jet stand-in in stubs/JetOleDb keeps in SQLite; like ADOX it fails when the file exists.
using System;
using System.IO;

namespace ADOX
{
    public class CatalogClass
    {
        public void Create(string ConnectString)
        {
            string file = System.Data.OleDb.OleDbConnection.DataSource(ConnectString);
            if (file == null) throw new ArgumentException("The connection string names no Data Source.");
            if (File.Exists(file)) throw new IOException("Database already exists.");
            new FileStream(file, FileMode.CreateNew).Dispose();
        }
    }
}
