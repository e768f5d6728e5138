using System;
using System.Data.SqlClient;

namespace renrato.Components.SY
{
	/// <summary>
	/// After a document is saved and committed, keeps its flow record in the document's history
	/// table (the header table's name with "ist": arepapph, arepapphist), which the edit screens
	/// show.
	/// </summary>
	public class VasyDoFlow
	{
		private string funcno, dbStr, table, keyField, keyValue, flowkind, editmode;

		public VasyDoFlow(string funcno, string DBStr, string table, string keyField, string keyValue, string flowkind, string editmode)
		{
			this.funcno = funcno;
			this.dbStr = DBStr;
			this.table = table;
			this.keyField = keyField;
			this.keyValue = keyValue;
			this.flowkind = flowkind;
			this.editmode = editmode;
		}

		/// <summary>
		/// Records the step: the document's state (dook) and the step it waits for. A deleted
		/// document keeps no history. The document is committed by then, so a failure is answered,
		/// not thrown, as the module's components answer theirs.
		/// </summary>
		public string DoWithFlow()
		{
			if (editmode == "3") return "ok";
			try
			{
				using (SqlConnection cn = new SqlConnection(dbStr))
				{
					cn.Open();
					SqlCommand cmd = new SqlCommand("select dook from " + table + " where " + keyField + "=@keyvalue", cn);
					cmd.Parameters.AddWithValue("@keyvalue", keyValue);
					object dook = cmd.ExecuteScalar();
					cmd.CommandText = "select top 1 dotype from asyalert where funcno=@funcno and refno=@keyvalue";
					cmd.Parameters.AddWithValue("@funcno", funcno);
					object next = cmd.ExecuteScalar();
					cmd.CommandText = "insert into " + table + "ist(" + keyField + ",funcno,editmode,dook,dotype) values(@keyvalue,@funcno,@editmode,@dook,@dotype)";
					cmd.Parameters.AddWithValue("@editmode", editmode);
					cmd.Parameters.AddWithValue("@dook", dook != null && Convert.ToBoolean(dook) ? 1 : 0);
					cmd.Parameters.AddWithValue("@dotype", next == null ? "" : next.ToString());
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
			return "ok";
		}
	}
}
