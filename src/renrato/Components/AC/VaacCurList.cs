using System;
using System.Data;
using com.midarex.elvavan.DataAccessLayer;

namespace renrato.Components.AC
{
	/// <summary>The currencies (aaccur), for the screens' currency pickers.</summary>
	public sealed class VaacCurList
	{
		private VaacCurList() {}

		/// <summary>The list the last GetVaacCurs read: curcode, curdesc, excrate, isbase.</summary>
		public static DataView AcCurs;

		public static void GetVaacCurs(string DBStr, string mode)
		{
			AcCurs = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, "select curcode,curdesc,excrate,isbase from aaccur order by curcode").Tables[0].DefaultView;
		}
	}
}
