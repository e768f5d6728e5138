/*
 * Turns an already parsed recordset document into a new purchase order. The header row becomes an
 * apupurh row and each nested z:row an apupuri line, all under one number from VasySeqNo. One
 * command carries the number step and every insert. Without a caller's command the method opens
 * its own transaction, commits on success, and rolls back when the save throws, answering the
 * message instead.
 */
using System;
using System.Data.SqlClient;
using System.Xml;
using com.midarex.elvavan.DataAccessLayer;
using renrato.Components.common;
using renrato.Components.SY;

namespace renrato.Components.PU
{
	/// <summary>Purchase orders (apupurh with its lines apupuri).</summary>
	public sealed class VApupur
	{
		private VApupur() {}

		/// <summary>
		/// Saves a new order (editmode 1): the header z:row with its line z:rows nested in it. It
		/// is numbered by the key PUPUR_NO and the order date. Answers "ok:" and the number, or
		/// the error. Given tranCmd, the order is saved in its transaction, which the caller ends.
		/// </summary>
		public static string SaveItem(XmlDocument doc, string DBStr, SqlCommand tranCmd = null)
		{
			XmlNamespaceManager ns = ConvertXml.getNamespaceManager_rsz(doc.NameTable);
			// Only the first rs:data z:row is the header. If there is none, the editmode check
			// throws inside the try and the failure is answered as a message.
			XmlElement h = (XmlElement)doc.SelectSingleNode("//rs:data/z:row", ns);
			SqlCommand cmd = tranCmd ?? SqlHelper.GetTranCommand1(DBStr);
			try
			{
				cmd.Parameters.Clear();
				// Any editmode other than "1" ends the save here, before a number is taken.
				if (h.GetAttribute("editmode") != "1") throw new ArgumentException("Only new purchase orders are saved here.");
				DateTime dodt = TypeCheck.IsDate(h.GetAttribute("dodt")) ? Convert.ToDateTime(h.GetAttribute("dodt")) : DateTime.Today;
				// The number is taken in the same transaction, so a rollback also undoes the
				// counter step. The third order of a day gets yyyyMMdd followed by 003.
				string puno = new VasySeqNo().NextSeqno("PUPUR_NO", dodt, cmd);
				cmd.CommandText = "insert into apupurh(puno,puref,dodt,duedt,vendno,curcode,excrate,osum,psum,otot,ptot,putype,pufrom,createby,lasteditby) " +
					"values(@puno,@puref,@dodt,@duedt,@vendno,@curcode,@excrate,@osum,@psum,@otot,@ptot,@putype,@pufrom,@createby,@createby)";
				cmd.Parameters.AddWithValue("@puno", puno);
				cmd.Parameters.AddWithValue("@dodt", dodt);
				cmd.Parameters.AddWithValue("@duedt", Convert.ToDateTime(h.GetAttribute("duedt")));
				foreach (string f in new string[] { "puref", "vendno", "curcode", "putype", "pufrom", "createby" })
					cmd.Parameters.AddWithValue("@" + f, h.GetAttribute(f));
				foreach (string f in new string[] { "excrate", "osum", "psum", "otot", "ptot" })
					cmd.Parameters.AddWithValue("@" + f, TypeCheck.ToDouble(h.GetAttribute(f)));
				cmd.ExecuteNonQuery();
				foreach (XmlElement m in h.SelectNodes("z:row", ns))
				{
					// Clears and re-adds every parameter for each line, so header parameters do
					// not linger on the command.
					cmd.Parameters.Clear();
					cmd.CommandText = "insert into apupuri(puno,sortno,partno,partdesc,qty,unit,unitrate,oprice,osum,psum,duedate,tovendno,orefno,oreftype,reqmatseqno,createby) " +
						"values(@puno,@sortno,@partno,@partdesc,@qty,@unit,@unitrate,@oprice,@osum,@psum,@duedate,@tovendno,@orefno,@oreftype,@reqmatseqno,@createby)";
					cmd.Parameters.AddWithValue("@puno", puno);
					cmd.Parameters.AddWithValue("@sortno", Convert.ToInt32(m.GetAttribute("sortno")));
					foreach (string f in new string[] { "partno", "partdesc", "unit", "tovendno", "orefno", "oreftype", "reqmatseqno", "createby" })
						cmd.Parameters.AddWithValue("@" + f, m.GetAttribute(f));
					foreach (string f in new string[] { "qty", "unitrate", "oprice", "osum", "psum" })
						cmd.Parameters.AddWithValue("@" + f, TypeCheck.ToDouble(m.GetAttribute(f)));
					// Unlike the production order, the line's duedate is converted whole; an empty
					// or unreadable value throws and fails the order.
					cmd.Parameters.AddWithValue("@duedate", Convert.ToDateTime(m.GetAttribute("duedate")));
					cmd.ExecuteNonQuery();
				}
				// Only a command this method opened is committed here.
				if (tranCmd == null) SqlHelper.SqlCommit(cmd);
				return "ok:" + puno;
			}
			catch (Exception ex)
			{
				if (tranCmd == null) SqlHelper.SqlRollback(cmd);
				// Answers the error text instead of throwing, so callers tell success by the "ok:"
				// prefix.
				return ex.Message;
			}
		}
	}
}
