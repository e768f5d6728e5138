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
        public static readonly string DBStr = Environment.GetEnvironmentVariable("RENRATO_DB")
            ?? "Data Source=127.0.0.1,14330;Initial Catalog=renrato;User ID=sa;Password=sa";

        public static object Scalar(string sql)
        {
            using (SqlConnection cn = new SqlConnection(DBStr))
            {
                cn.Open();
                return new SqlCommand(sql, cn).ExecuteScalar();
            }
        }

        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        [Fact]
        public void ApprovalIsSavedWithNumbersAndReadBack()
        {
            string cust = Unique("C");
            Scalar("insert aaccust(custno,custname) values('" + cust + "',N'客户')");
            string xml = "<xml xmlns:rs='urn:schemas-microsoft-com:rowset' xmlns:z='#RowsetSchema'><rs:data>" +
                "<z:row editmode='1' repapprino='' repappriref='R-1' dodt='2026-12-14' doby='u1' custno='" + cust + "' createby='u1' lasteditby='u1' curcode='RMB' taxrate='0' psum='35' ptax='0' ptot='35' osum='35' otax='0' otot='35' otaxchg='0' taxtype='1' excrate='1'>" +
                "<z:row editmode='1' partno='P1' sortno='1' qty='2' unit='PCS' unitrate='1' oprice='5' salerate='100' osum='10' psum='10' batno='' zhuan='0' finished='0' excrate='1' duedate='2026-12-31' taxprice='5' createby='u1' lasteditby='u1'/>" +
                "<z:row editmode='1' partno='P2' sortno='2' qty='5' unit='PCS' unitrate='1' oprice='5' salerate='100' osum='25' psum='25' batno='' zhuan='0' finished='0' excrate='1' duedate='2026-12-31' taxprice='5' createby='u1' lasteditby='u1'/>" +
                "</z:row></rs:data></xml>";
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            string reply = VAgrprieditXML.SaveagrXML(doc, DBStr);
            Assert.StartsWith("ok:20261214", reply);
            string no = reply.Substring(3);

            XmlDocument back = new XmlDocument();
            back.LoadXml(VAgrprieditXML.GetItem(no, DBStr));
            XmlNamespaceManager ns = ConvertXml.getNamespaceManager_rsz(back.NameTable);
            XmlElement head = (XmlElement)back.SelectSingleNode("//rs:data/z:row", ns);
            Assert.Equal("True", head.GetAttribute("dook"));
            XmlNodeList items = back.SelectNodes("//rs:data/z:row/z:row", ns);
            Assert.Equal(2, items.Count);
            Assert.Equal(no + "-001", ((XmlElement)items[0]).GetAttribute("batno"));
        }
    }
}
