/*
 * Runs single actions on order and line records, reporting the outcome as a short string instead
 * of throwing. DoFinish and DoOpenBOM use a transaction command and roll back on failure;
 * DoCopyPack ends its plain command in finally; FlowConfirm works on a command its caller owns.
 */
using System;
using System.Collections.Generic;
using renrato.Components.common;
using System.Data;
using com.midarex.elvavan.DataAccessLayer;
using System.Data.SqlClient;
namespace renrato.Components.GR
{
	public class VAgrprido
	{
		public static string DoFinish(string seqno,string Finished,string DBStr)
		{
			SqlCommand cmd = SqlHelper.GetTranCommand1(DBStr);
			try
			{
				cmd.CommandText="update arepapprii set finished=@finished where seqno=@seqno";
				cmd.Parameters.AddWithValue("@finished", (object)Finished ?? DBNull.Value);
				cmd.Parameters.AddWithValue("@seqno", (object)seqno ?? DBNull.Value);
				cmd.ExecuteNonQuery();
				SqlHelper.SqlCommit(cmd);
				return "ok";
			}
			catch
			{
				SqlHelper.SqlRollback(cmd);
				return "false";
			}
		}

		/// <summary>
		/// Rebuilds arepappribom for every line of gpno in one transaction: old rows go, openbom is
		/// reset, then ArepappriBom_sp runs for each line whose partno has an ababomh record.
		/// </summary>
		public static string DoOpenBOM(string gpno,string openbom,string UserNo,string DBStr)
		{
			string opartno="";
			string oseqno="";
			string custno="";
			DataSet ds;
			int i;
			object o;
			SqlDataAdapter da=null;
			SqlCommand cmd = SqlHelper.GetTranCommand1(DBStr);
			try
			{
				cmd.CommandText="delete from arepappribom where repapprino=@gpno ;update arepapprii set openbom=0 where repapprino=@gpno";
				cmd.Parameters.AddWithValue("@gpno", (object)gpno ?? DBNull.Value);
				cmd.ExecuteNonQuery();
				cmd.CommandText="select custno from arepapprih where repapprino=@gpno";
				o=cmd.ExecuteScalar();
				if(o!=null)custno=(string)o;
				// Runs after the reset, so every line of gpno has openbom 0 and passes the filter;
				// seqno is wrapped in braces, the form FlowConfirm also matches against oseqno.
				cmd.CommandText = "select seqno=N'{'+convert(varchar(38),seqno)+'}',partno from arepapprii where repapprino=@gpno and openbom<>1";
				cmd.CommandType=CommandType.Text;
				da = new SqlDataAdapter(cmd);
				ds = new DataSet();
				da.Fill(ds);
				// @gpno stays on until the adapter has filled the lines, then is dropped so each
				// part lookup starts empty.
				cmd.Parameters.Clear();
				for(i=0;i<ds.Tables[0].Rows.Count;i++)
				{
					opartno=(string)ds.Tables[0].Rows[i]["partno"];
					oseqno=(string)ds.Tables[0].Rows[i]["seqno"];
					cmd.CommandText="select * from ababomh where partno=@partno";
					cmd.Parameters.AddWithValue("@partno", opartno);
					o=cmd.ExecuteScalar();
					cmd.Parameters.Clear();
					if(o!=null)
					{
						cmd.CommandType=CommandType.StoredProcedure;
						cmd.CommandText="ArepappriBom_sp";
						cmd.Parameters.Add("@odno",SqlDbType.NVarChar,20).Value=gpno;
						cmd.Parameters.Add("@oseqno",SqlDbType.NVarChar,38).Value=oseqno;
						cmd.Parameters.Add("@userno",SqlDbType.NVarChar,20).Value=UserNo;
						cmd.Parameters.Add("@opartno",SqlDbType.NVarChar,20).Value=opartno;
						cmd.ExecuteNonQuery();
						// The next iteration's ababomh lookup reuses this command, so it must be
						// text again.
						cmd.CommandType=CommandType.Text;
						cmd.Parameters.Clear();
					}
				}
				SqlHelper.SqlCommit(cmd);
				return "ok";
			}
			catch
			{
				SqlHelper.SqlRollback(cmd);
				return "false";
			}

		}

		public static string doReqBox(string odno,int startno,string boxType, string DBStr)
        {
			try
			{
				SqlHelper.ExecuteNonQuery(DBStr, "aodorderBox_SP", odno,startno,boxType);
				return "True";
			}
			catch
			{
				return "False";
			}
		}
		public static string DoCopyPack(string odno,string DBStr)
		{
			string custno="";
			string odno2="";
			object o;
			SqlCommand cmd = SqlHelper.GetCommand1(DBStr);
			try
			{
				cmd.CommandText="select custno from aodorderh where odno=@odno";
				cmd.Parameters.AddWithValue("@odno", (object)odno ?? DBNull.Value);
				o=cmd.ExecuteScalar();
				if(o!=null)custno=(string)o;
				// @odno from the first query stays on the command and excludes the order itself;
				// with no customer found, custno stays empty.
				cmd.CommandText="select top 1 odno from aodorderh where custno=@custno and odno<>@odno order by lasteditdt desc";
				cmd.Parameters.AddWithValue("@custno", custno);
				o=cmd.ExecuteScalar();
				if(o!=null)
				{
					odno2=(string)o;
			
					return "yes";
				}
				else
					return "no";
			}
			catch
			{
				return "err";
			}
			finally
			{
				SqlHelper.EndCommand(cmd);
			}
		}

		/// <summary>
		/// Neither commits nor rolls back; doType 1 runs the procedure via the command's connection
		/// string, any other value deletes abxjhpartno rows tied to odno's lines through the
		/// caller's command.
		/// </summary>
		public static string FlowConfirm(string odno, int doType,SqlCommand command)
		{
            try
            {
                if (doType == 1)
                    SqlHelper.ExecuteNonQuery(command.Connection.ConnectionString, "arepapprires2jhpartno_sp", 0, odno, odno, "", "", "", "0");
                else
                {
                    command.CommandText = "delete from abxjhpartno where oseqno in (select '{'+convert(varchar(38),seqno)+'}' from arepapprii where repapprino=@odno)";
                    SqlParameter odnoParam = command.Parameters.AddWithValue("@odno", (object)odno ?? DBNull.Value);
                    command.ExecuteNonQuery();
                    // An exception skips this removal, leaving @odno on the caller's command.
                    command.Parameters.Remove(odnoParam);
                }
                return "Ture";
            }
            catch
            {
                return "err";
            }
		}
	}
}
