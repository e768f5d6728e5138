using System;
using System.Data.SqlClient;

namespace renrato.Components.common
{
	/// <summary>
	/// The workflow's to-do list (asyalert): which step a document waits for next.
	/// </summary>
	public class VasyAlert
	{
		private string dbStr = "";

		public string setDBStr
		{
			set { dbStr = value; }
		}

		/// <summary>
		/// The first step of the function's flow (asyflowstep), which a new or edited document waits
		/// for; "" when the function has no flow. Runs inside the caller's transaction.
		/// </summary>
		public string GetNextFlow(SqlCommand cmd, string funcno, string flowkind)
		{
			SqlCommand q = new SqlCommand("select top 1 dotype from asyflowstep where funcno=@funcno order by stepno", cmd.Connection, cmd.Transaction);
			q.Parameters.AddWithValue("@funcno", funcno);
			object step = q.ExecuteScalar();
			return step == null || step == DBNull.Value ? "" : step.ToString();
		}
	}
}
