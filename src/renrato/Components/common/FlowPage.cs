using System;
using System.Data;
using System.Data.SqlClient;
using com.midarex.elvavan.DataAccessLayer;

namespace renrato.Components.common
{
	/// <summary>
	/// The base of the screens that edit a document with a workflow: besides the user, the
	/// document's state and its flow history.
	/// </summary>
	public class FlowPage : NoFlowPage
	{
		public string flowtype = "";
		/// <summary>The document's confirmation (dook: "True" or "False"), "" for a new one.</summary>
		protected string dook = "";
		/// <summary>The flow step the document waits for (asyalert.dotype).</summary>
		protected string nextflow = "";
		/// <summary>The document's flow history, oldest first.</summary>
		protected DataView FlowHist;

		public void Page_Load(string table, string histTable, string keyField, string keyValue, string funcno)
		{
			base.Page_Load();
			string DBStr = (string)Session["DBStr"];
			DataSet ds = SqlHelper.ExecuteDataset(DBStr, CommandType.Text,
				"select dook from " + table + " where " + keyField + "=@key;" +
				"select * from " + histTable + " where " + keyField + "=@key order by histdt;" +
				"select dotype from asyalert where funcno=@funcno and refno=@key",
				new SqlParameter("@key", keyValue ?? ""), new SqlParameter("@funcno", funcno));
			if (ds.Tables[0].Rows.Count > 0) dook = ds.Tables[0].Rows[0][0].ToString();
			FlowHist = ds.Tables[1].DefaultView;
			if (ds.Tables[2].Rows.Count > 0) nextflow = ds.Tables[2].Rows[0][0].ToString();
		}
	}
}
