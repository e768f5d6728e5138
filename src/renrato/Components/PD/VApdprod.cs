/*
 * Turns a recordset XML document into a new production order. The header row becomes an apdprodh
 * row and each nested z:row an apdprodi line, all under one number from VasySeqNo. One command
 * carries the number step and every insert, so they share a transaction. Without a caller's
 * command the method opens its own, commits on success, rolls back when the save throws, and
 * answers the message.
 */
using System;
using System.Data.SqlClient;
using System.Xml;
using com.midarex.elvavan.DataAccessLayer;
using renrato.Components.common;
using renrato.Components.SY;

namespace renrato.Components.PD
{
	/// <summary>Production orders (apdprodh with its lines apdprodi).</summary>
	public sealed class VApdprod
	{
		private VApdprod() {}

		/// <summary>
		/// Saves a new order (editmode 1): the header z:row with its line z:rows nested in it. It
		/// is numbered by the key PDPROD_NO and the order date. Answers "ok:" and the number, or
		/// the error. Given tranCmd, the order is saved in its transaction, which the caller ends.
		/// </summary>
		public static string SaveItem(string DBStr, string xml, SqlCommand tranCmd = null)
		{
			XmlDocument doc = new XmlDocument();
			// Malformed XML throws from here, before the try, so it is neither caught nor rolled
			// back.
			doc.LoadXml(xml);
			XmlNamespaceManager ns = ConvertXml.getNamespaceManager_rsz(doc.NameTable);
			XmlElement h = (XmlElement)doc.SelectSingleNode("//rs:data/z:row", ns);
			SqlCommand cmd = tranCmd ?? SqlHelper.GetTranCommand1(DBStr);
			try
			{
				// Clears parameters a caller's command may still hold, since every insert adds its
				// own by name.
				cmd.Parameters.Clear();
				if (h.GetAttribute("editmode") != "1") throw new ArgumentException("Only new production orders are saved here.");
				// A missing or unreadable dodt falls back to today, which also picks the day
				// counter that numbers the order.
				DateTime dodt = TypeCheck.IsDate(h.GetAttribute("dodt")) ? Convert.ToDateTime(h.GetAttribute("dodt")) : DateTime.Today;
				// The number is taken in the same transaction, so a rollback also undoes the
				// counter step. For example, the third order of a day gets that day's yyyyMMdd
				// followed by 003.
				string pdno = new VasySeqNo().NextSeqno("PDPROD_NO", dodt, cmd);
				cmd.CommandText = "insert into apdprodh(pdno,pdref,dodt,duedt,vendno,curcode,excrate,osum,psum,otot,ptot,createby,lasteditby) " +
					"values(@pdno,@pdref,@dodt,@duedt,@vendno,@curcode,@excrate,@osum,@psum,@otot,@ptot,@createby,@createby)";
				cmd.Parameters.AddWithValue("@pdno", pdno);
				cmd.Parameters.AddWithValue("@pdref", h.GetAttribute("pdref"));
				cmd.Parameters.AddWithValue("@dodt", dodt);
				cmd.Parameters.AddWithValue("@duedt", Convert.ToDateTime(h.GetAttribute("duedt")));
				cmd.Parameters.AddWithValue("@vendno", h.GetAttribute("vendno"));
				cmd.Parameters.AddWithValue("@curcode", h.GetAttribute("curcode"));
				foreach (string f in new string[] { "excrate", "osum", "psum", "otot", "ptot" })
					cmd.Parameters.AddWithValue("@" + f, TypeCheck.ToDouble(h.GetAttribute(f)));
				cmd.Parameters.AddWithValue("@createby", h.GetAttribute("createby"));
				cmd.ExecuteNonQuery();
				// Only z:row children of the header count as lines. With none, the order is saved
				// with no lines.
				foreach (XmlElement m in h.SelectNodes("z:row", ns))
				{
					// Clears and re-adds every parameter for each line; otherwise header
					// parameters such as @dodt would stay on the command.
					cmd.Parameters.Clear();
					cmd.CommandText = "insert into apdprodi(pdno,sortno,partno,partdesc,pdqty,unit,unitrate,oprice,osum,psum,duedt,orefno,oreftype,reqmatseqno,createby) " +
						"values(@pdno,@sortno,@partno,@partdesc,@pdqty,@unit,@unitrate,@oprice,@osum,@psum,@duedt,@orefno,@oreftype,@reqmatseqno,@createby)";
					cmd.Parameters.AddWithValue("@pdno", pdno);
					cmd.Parameters.AddWithValue("@sortno", Convert.ToInt32(m.GetAttribute("sortno")));
					foreach (string f in new string[] { "partno", "partdesc", "unit", "orefno", "oreftype", "reqmatseqno", "createby" })
						cmd.Parameters.AddWithValue("@" + f, m.GetAttribute(f));
					foreach (string f in new string[] { "pdqty", "unitrate", "oprice", "osum", "psum" })
						cmd.Parameters.AddWithValue("@" + f, TypeCheck.ToDouble(m.GetAttribute(f)));
					// The line's duedt goes through TypeCheck.SubString(0, 10) before conversion,
					// while the header's duedt is converted whole.
					cmd.Parameters.AddWithValue("@duedt", Convert.ToDateTime(TypeCheck.SubString(m.GetAttribute("duedt"), 0, 10)));
					cmd.ExecuteNonQuery();
				}
				// Commits only a command this method opened; a caller's transaction is left for
				// the caller to end.
				if (tranCmd == null) SqlHelper.SqlCommit(cmd);
				return "ok:" + pdno;
			}
			catch (Exception ex)
			{
				if (tranCmd == null) SqlHelper.SqlRollback(cmd);
				return ex.Message;
			}
		}
	}
}
