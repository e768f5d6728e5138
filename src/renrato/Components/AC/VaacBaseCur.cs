/*
 * Reads the company's base currency code with LoadData; setDBStr must be set first. With no base
 * row Curcode stays empty, and with several the lowest code wins.
 */
using System;
using System.Data;
using com.midarex.elvavan.DataAccessLayer;

namespace renrato.Components.AC
{
	/// <summary>The company's base currency (aaccur.isbase).</summary>
	public class VaacBaseCur
	{
		private string dbStr = "";
		private string curcode = "";

		public string setDBStr
		{
			set { dbStr = value; }
		}

		public string Curcode
		{
			get { return curcode; }
		}

		public void LoadData()
		{
			DataSet ds = SqlHelper.ExecuteDataset(dbStr, CommandType.Text, "select curcode from aaccur where isbase=1 order by curcode");
			curcode = ds.Tables[0].Rows.Count > 0 ? ds.Tables[0].Rows[0]["curcode"].ToString() : "";
		}
	}
}
