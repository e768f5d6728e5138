using System;
using System.Data.SqlClient;

namespace renrato.Components.SY
{
	public sealed class DataTools
	{
		private DataTools() {}

		/// <summary>
		/// True when the function has no flow steps (asyflowstep), so the document is confirmed at
		/// once. The document's table and condition are the caller's; a step applies to every
		/// document of its function. Runs inside the caller's transaction.
		/// </summary>
		public static bool IsNoByFlow(string funcno, string DBStr, string where, string table, SqlCommand cmd)
		{
			SqlCommand q = new SqlCommand("select count(*) from asyflowstep where funcno=@funcno", cmd.Connection, cmd.Transaction);
			q.Parameters.AddWithValue("@funcno", funcno);
			return Convert.ToInt32(q.ExecuteScalar()) == 0;
		}
	}
}
