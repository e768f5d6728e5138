using System;
using System.Data.SqlClient;

namespace renrato.Components.SY
{
	/// <summary>
	/// Document numbers: per key and day, the date (yyyyMMdd) and a running number of three
	/// digits, kept in asyseqno.
	/// </summary>
	public class VasySeqNo
	{
		private string dbStr = "";

		public string setDBStr
		{
			set { dbStr = value; }
		}

		/// <summary>The next number of the key for the day, taken inside the caller's transaction.</summary>
		public string NextSeqno(string seqkey, DateTime docdate, SqlCommand tranCmd)
		{
			string day = docdate.ToString("yyyyMMdd");
			SqlCommand cmd = new SqlCommand("update asyseqno set lastno=lastno+1 where seqkey=@seqkey and seqdate=@seqdate", tranCmd.Connection, tranCmd.Transaction);
			cmd.Parameters.AddWithValue("@seqkey", seqkey);
			cmd.Parameters.AddWithValue("@seqdate", day);
			if (cmd.ExecuteNonQuery() == 0)
			{
				cmd.CommandText = "insert into asyseqno(seqkey,seqdate,lastno) values(@seqkey,@seqdate,1)";
				cmd.ExecuteNonQuery();
			}
			cmd.CommandText = "select lastno from asyseqno where seqkey=@seqkey and seqdate=@seqdate";
			int no = Convert.ToInt32(cmd.ExecuteScalar());
			return day + no.ToString("000");
		}
	}
}
