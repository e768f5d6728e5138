using System;
using System.Data.SqlClient;

namespace renrato.Components.GM
{
	/// <summary>
	/// What the portal shows of the documents (abieip): a GR shipment is recorded when it is made,
	/// and its state when it is confirmed.
	/// </summary>
	public class VAbiEIPXML
	{
		public static string SetGRotsend(string repapposno, string remark, string DBStr)
		{
			using (SqlConnection cn = new SqlConnection(DBStr))
			{
				cn.Open();
				SqlCommand cmd = new SqlCommand("insert into abieip(refno,funcno,status,remark) values(@refno,'GR_GR_OT','new',@remark)", cn);
				cmd.Parameters.AddWithValue("@refno", repapposno);
				cmd.Parameters.AddWithValue("@remark", remark ?? "");
				cmd.ExecuteNonQuery();
			}
			return "ok";
		}

		/// <summary>Sets the shipment's state inside the caller's transaction.</summary>
		public static string SetGRotsendOK(string repapposno, string status, string remark, SqlCommand command)
		{
			SqlCommand cmd = new SqlCommand("update abieip set status=@status,remark=@remark,lasteditdt=getdate() where refno=@refno and funcno='GR_GR_OT'", command.Connection, command.Transaction);
			cmd.Parameters.AddWithValue("@status", status);
			cmd.Parameters.AddWithValue("@remark", remark ?? "");
			cmd.Parameters.AddWithValue("@refno", repapposno);
			cmd.ExecuteNonQuery();
			return "ok";
		}
	}
}
