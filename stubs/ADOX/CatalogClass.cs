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
            foreach (string part in ConnectString.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(0, eq).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                {
                    string file = part.Substring(eq + 1).Trim();
                    if (File.Exists(file)) throw new IOException("Database already exists.");
                    new FileStream(file, FileMode.CreateNew).Dispose();
                    return;
                }
            }
            throw new ArgumentException("The connection string names no Data Source.");
        }
    }
}
