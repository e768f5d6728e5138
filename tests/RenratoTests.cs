/*
 * Runs the GR module's data components against a live database reached through DBStr. The tests
 * cover saving an approval from rowset XML and reading it back, turning DataSets into nested
 * rowset XML, the TypeCheck helpers, per-key daily document numbers, and commit or rollback
 * through SqlHelper commands. Each test makes its own keys with Unique so runs never reuse a row,
 * and Scalar reads results back through its own connection after each commit or rollback.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using com.midarex.elvavan.DataAccessLayer;
using renrato.Components.common;
using renrato.Components.GR;
using renrato.Components.SY;
using Xunit;

namespace Tests
{
    /// <summary>The GR module's components against its database on the SQL Server stand-in (test.sh starts it).</summary>
    [Collection("renrato")]
    public class RenratoTests
    {
        /// <summary>
        /// Taken from the RENRATO_DB environment variable when it is set; otherwise the built-in
        /// connection string is used.
        /// </summary>
        public static readonly string DBStr = Environment.GetEnvironmentVariable("RENRATO_DB")
            ?? "Data Source=127.0.0.1,14330;Initial Catalog=renrato;User ID=sa;Password=sa";

        /// <summary>
        /// Opens a fresh connection for each call and closes it on return. ExecuteScalar yields the
        /// first column of the first row, or null when the query returns no rows, which the
        /// rollback checks rely on.
        /// </summary>
        public static object Scalar(string sql)
        {
            using (SqlConnection cn = new SqlConnection(DBStr))
            {
                cn.Open();
                return new SqlCommand(sql, cn).ExecuteScalar();
            }
        }

        /// <summary>
        /// Appends the first 8 hex digits of a new GUID, so prefix C gives a 9-character key such
        /// as C plus 8 hex characters, and customer, unit and sequence keys differ between runs.
        /// </summary>
        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        [Fact]
        public void ApprovalIsSavedWithNumbersAndReadBack()
        {
            // Inserts the customer that the header row's custno attribute names.
            string cust = Unique("C");
            Scalar("insert aaccust(custno,custname) values('" + cust + "',N'客户')");
            // A header row with editmode 1 and an empty repapprino, holding two detail rows whose
            // batno is blank. The header totals of 35 match the items: 2 times 5 is 10, and 5
            // times 5 is 25.
            string xml = "<xml xmlns:rs='urn:schemas-microsoft-com:rowset' xmlns:z='#RowsetSchema'><rs:data>" +
                "<z:row editmode='1' repapprino='' repappriref='R-1' dodt='2026-12-14' doby='u1' custno='" + cust + "' createby='u1' lasteditby='u1' curcode='RMB' taxrate='0' psum='35' ptax='0' ptot='35' osum='35' otax='0' otot='35' otaxchg='0' taxtype='1' excrate='1'>" +
                "<z:row editmode='1' partno='P1' sortno='1' qty='2' unit='PCS' unitrate='1' oprice='5' salerate='100' osum='10' psum='10' batno='' zhuan='0' finished='0' excrate='1' duedate='2026-12-31' taxprice='5' createby='u1' lasteditby='u1'/>" +
                "<z:row editmode='1' partno='P2' sortno='2' qty='5' unit='PCS' unitrate='1' oprice='5' salerate='100' osum='25' psum='25' batno='' zhuan='0' finished='0' excrate='1' duedate='2026-12-31' taxprice='5' createby='u1' lasteditby='u1'/>" +
                "</z:row></rs:data></xml>";
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            string reply = VAgrprieditXML.SaveagrXML(doc, DBStr);
            // A successful save answers ok: followed by the new number, which starts with the
            // document date written as yyyyMMdd.
            Assert.StartsWith("ok:20261214", reply);
            // Drops the three-character ok: prefix, leaving the bare document number.
            string no = reply.Substring(3);

            XmlDocument back = new XmlDocument();
            back.LoadXml(VAgrprieditXML.GetItem(no, DBStr));
            XmlNamespaceManager ns = ConvertXml.getNamespaceManager_rsz(back.NameTable);
            XmlElement head = (XmlElement)back.SelectSingleNode("//rs:data/z:row", ns);
            // The saved header reads back with dook set to True.
            Assert.Equal("True", head.GetAttribute("dook"));
            XmlNodeList items = back.SelectNodes("//rs:data/z:row/z:row", ns);
            Assert.Equal(2, items.Count);
            // The blank batch number of the first detail row comes back as the document number
            // plus -001.
            Assert.Equal(no + "-001", ((XmlElement)items[0]).GetAttribute("batno"));
        }

        [Fact]
        public void RecordsetXmlNestsDetailRowsAndLeavesOutNulls()
        {
            // A master set of one row whose remark is DBNull, and a detail set of two rows, the
            // first with a known GUID.
            DataSet master = new DataSet();
            DataTable h = master.Tables.Add();
            h.Columns.Add("no");
            h.Columns.Add("dodt", typeof(DateTime));
            h.Columns.Add("remark");
            h.Rows.Add("A1", new DateTime(2026, 12, 14), DBNull.Value);
            DataSet detail = new DataSet();
            DataTable d = detail.Tables.Add();
            d.Columns.Add("seqno", typeof(Guid));
            d.Columns.Add("qty", typeof(double));
            Guid g = Guid.NewGuid();
            d.Rows.Add(g, 2.5);
            d.Rows.Add(Guid.NewGuid(), 3.0);

            XmlDocument doc = new XmlDocument();
            // The rowset XML is reloaded from its InnerXml so the XPath queries below run on a
            // standalone document.
            doc.LoadXml(ConvertXml.AddChildNodes(master, detail).InnerXml);
            XmlNamespaceManager ns = ConvertXml.getNamespaceManager_rsz(doc.NameTable);
            XmlElement row = (XmlElement)doc.SelectSingleNode("/xml/rs:data/z:row", ns);
            // Dates are written in ISO 8601 form without a zone, and the DBNull column produces no
            // attribute at all.
            Assert.Equal("2026-12-14T00:00:00", row.GetAttribute("dodt"));
            Assert.False(row.HasAttribute("remark"));
            // Both detail rows sit as z:row children of the single master z:row.
            XmlNodeList items = doc.SelectNodes("//rs:data/z:row/z:row", ns);
            Assert.Equal(2, items.Count);
            // GUIDs are written braced and in upper case, and the double 2.5 is written as 2.5.
            Assert.Equal("{" + g.ToString().ToUpper() + "}", ((XmlElement)items[0]).GetAttribute("seqno"));
            Assert.Equal("2.5", ((XmlElement)items[0]).GetAttribute("qty"));
        }

        [Fact]
        public void TypeCheckNormalisesGuidsClampsSubstringsAndReadsBlankAsZero()
        {
            Guid g = Guid.NewGuid();
            // ChkSeqno trims its input and turns a GUID in bare or braced form into the braced
            // upper-case form. Text that isn't a GUID comes back only trimmed.
            Assert.Equal("{" + g.ToString().ToUpper() + "}", TypeCheck.ChkSeqno(g.ToString()));
            Assert.Equal("{" + g.ToString().ToUpper() + "}", TypeCheck.ChkSeqno(" {" + g + "} "));
            Assert.Equal("abc", TypeCheck.ChkSeqno(" abc "));
            // SubString clamps to the string. Start 8 with length 10 on a 10-character string
            // yields the last 2 characters, a start past the end yields the empty string, and null
            // stays null.
            Assert.Equal("2026-12-14", TypeCheck.SubString("2026-12-14T08:00:00", 0, 10));
            Assert.Equal("14", TypeCheck.SubString("2026-12-14", 8, 10));
            Assert.Equal("", TypeCheck.SubString("2026", 8, 2));
            Assert.Null(TypeCheck.SubString(null, 0, 2));
            // A blank string reads as 0 instead of failing.
            Assert.Equal(0, TypeCheck.ToDouble(""));
            Assert.Equal(1.5, TypeCheck.ToDouble("1.5"));
        }

        [Fact]
        public void DocumentNumbersRunPerKeyAndDayInsideTheTransaction()
        {
            // A fresh key, so the counter starts at 001.
            string key = Unique("K");
            SqlCommand cmd = SqlHelper.GetTranCommand1(DBStr);
            VasySeqNo seq = new VasySeqNo();
            // Numbers are the date as yyyyMMdd plus a three-digit counter kept per key and day. A
            // second call on the same day gives 002, the next day restarts at 001, and another key
            // has its own counter.
            Assert.Equal("20261214001", seq.NextSeqno(key, new DateTime(2026, 12, 14), cmd));
            Assert.Equal("20261214002", seq.NextSeqno(key, new DateTime(2026, 12, 14), cmd));
            Assert.Equal("20261215001", seq.NextSeqno(key, new DateTime(2026, 12, 15), cmd));
            Assert.Equal("20261214001", seq.NextSeqno(key + "x", new DateTime(2026, 12, 14), cmd));
            // Rolling back discards the counters taken in that transaction, so the next
            // transaction again gets 001 for the same key and day.
            SqlHelper.SqlRollback(cmd);
            cmd = SqlHelper.GetTranCommand1(DBStr);
            Assert.Equal("20261214001", seq.NextSeqno(key, new DateTime(2026, 12, 14), cmd));
            SqlHelper.SqlCommit(cmd);
            cmd = SqlHelper.GetTranCommand1(DBStr);
            // Once a transaction commits its counter stays, so the following transaction gets 002.
            Assert.Equal("20261214002", seq.NextSeqno(key, new DateTime(2026, 12, 14), cmd));
            SqlHelper.SqlCommit(cmd);
        }

        [Fact]
        public void CommitAndRollbackWorkOnBothKindsOfCommand()
        {
            string unit = Unique("U");
            // On a transaction command, rollback removes the uncommitted insert, so Scalar finds
            // no row.
            SqlCommand cmd = SqlHelper.GetTranCommand1(DBStr);
            cmd.CommandText = "insert abaunit(unitno,unitdesc) values('" + unit + "','x')";
            cmd.ExecuteNonQuery();
            SqlHelper.SqlRollback(cmd);
            Assert.Null(Scalar("select unitno from abaunit where unitno='" + unit + "'"));

            cmd = SqlHelper.GetTranCommand1(DBStr);
            cmd.CommandText = "insert abaunit(unitno,unitdesc) values('" + unit + "','x')";
            cmd.ExecuteNonQuery();
            SqlHelper.SqlCommit(cmd);
            // A rollback after a commit is tolerated and leaves the committed row in place.
            SqlHelper.SqlRollback(cmd);
            Assert.Equal(unit, Scalar("select unitno from abaunit where unitno='" + unit + "'"));

            // GetCommand1 has no transaction. The update takes effect at once, SqlRollback cannot
            // undo it, and afterwards the command's connection is either closed or gone.
            cmd = SqlHelper.GetCommand1(DBStr);
            cmd.CommandText = "update abaunit set unitdesc='y' where unitno='" + unit + "'";
            cmd.ExecuteNonQuery();
            SqlHelper.SqlRollback(cmd);
            Assert.Equal("y", Scalar("select unitdesc from abaunit where unitno='" + unit + "'"));
            Assert.Equal(ConnectionState.Closed, cmd.Connection == null ? ConnectionState.Closed : cmd.Connection.State);
        }
    }
}
