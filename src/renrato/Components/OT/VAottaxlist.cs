using System;
using System.Data;
using com.midarex.elvavan.DataAccessLayer;

namespace renrato.Components.OT
{
	/// <summary>The tax kinds (aottax), for the screens' tax pickers.</summary>
	public sealed class VAottaxlist
	{
		private VAottaxlist() {}

		/// <summary>The list the last GetVAotTaxS read: taxtype, taxdesc, taxrate.</summary>
		public static DataView otTaxs;

		public static void GetVAotTaxS(string DBStr)
		{
			otTaxs = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, "select taxtype,taxdesc,taxrate from aottax order by taxtype").Tables[0].DefaultView;
		}
	}
}
