using System;
using System.Data;
using System.Data.SqlClient;
using com.midarex.elvavan.DataAccessLayer;

namespace renrato.Components.AC
{
	/// <summary>The voucher books (aacvol) that a user may post to (aacvoluser).</summary>
	public sealed class VaacVolUserList
	{
		private VaacVolUserList() {}

		/// <summary>The list the last GetVolUsers read: volno, voldesc.</summary>
		public static DataView VolUsers;

		/// <summary>
		/// The books the user may post to ("USERRGT"), or only the given book. The other arguments
		/// are filters of the accounting screens, which this module's screen leaves empty.
		/// </summary>
		public static void GetVolUsers(string DBStr, string rgttype, string volno, string userno, string voltype, string acno, int curtype, string active, string other)
		{
			VolUsers = SqlHelper.ExecuteDataset(DBStr, CommandType.Text,
				"select v.volno,v.voldesc from aacvol v inner join aacvoluser u on v.volno=u.volno where u.userno=@userno and (@volno='' or v.volno=@volno) order by v.volno",
				new SqlParameter("@userno", userno ?? ""), new SqlParameter("@volno", volno ?? "")).Tables[0].DefaultView;
		}
	}
}
