/*
 * Drives the GR module's pages end to end. Each test posts rowset XML, shaped the way the module's
 * screens post it, to pages under /alroto/GR/ of a running application with a signed-in cookie
 * session, then checks the rows left behind using direct SQL through Scalar. The constructor adds
 * a customer and two parts for every test. Items, approvals, materials and routing steps are
 * chained by the braced seqno values that Seqno reads back. Documents move from form to approval,
 * then to materials, routing, requirements, production and purchase, and to shipment. Some
 * component methods are called directly with DBStr.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using renrato.Components.common;
using renrato.Components.GR;
using Xunit;
using static Tests.RenratoTests;
using static Tests.WebTests;

namespace Tests
{
    /// <summary>
    /// The jobs of the GR module, run as its screens' scripts run them: recordset XML posted to
    /// the service pages of the started application, with the rows they leave checked.
    /// </summary>
    [Collection("renrato")]
    public class GrJobsTests
    {
        /// <summary>
        /// Declares the rs and z prefixes that every posted document uses for its rows.
        /// </summary>
        const string Ns = "xmlns:rs='urn:schemas-microsoft-com:rowset' xmlns:z='#RowsetSchema'";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test signs in again and gets its own
        /// customer and parts.
        /// </summary>
        readonly CookieContainer web = SignIn("job");
        readonly string cust = Unique("C");
        readonly string partA = Unique("PA");
        readonly string partB = Unique("PB");

        public GrJobsTests()
        {
            Scalar("insert aaccust(custno,custname,taxtype,tax,monthtran,acno) values('" + cust + "',N'客户','1',13,0,'" + cust + "')");
            // The unit PCS is shared with other tests and runs, so it is added only when missing.
            Scalar("insert abaunit(unitno,unitdesc) select 'PCS',N'个' where not exists(select * from abaunit where unitno='PCS')");
            foreach (string p in new[] { partA, partB })
            {
                // Each part gets a PCS unit rate of 1, which matches the unitrate='1' that Item
                // posts.
                Scalar("insert abaproddocu(partno,partdesc,unit,mattpno,acno) values('" + p + "',N'零件','PCS','T1','01')");
                Scalar("insert abaprodunit(partno,unit,unitrate) values('" + p + "','PCS',1)");
            }
        }

        /// <summary>A header row with its item rows nested, as the edit screens post them.</summary>
        static string Doc(string head, params string[] items)
        {
            // Example: Doc("a='1'", "b='2'") gives <xml …><rs:data><z:row a='1'><z:row
            // b='2'/></z:row></rs:data></xml>. With no items the header is an empty start and end
            // pair, which the delete posts use.
            return "<xml " + Ns + "><rs:data><z:row " + head + ">" + string.Concat(items.Select(i => "<z:row " + i + "/>")) + "</z:row></rs:data></xml>";
        }

        static string Rows(params string[] rows)
        {
            // The rows sit side by side under rs:data, for pages that take a flat list.
            return "<xml " + Ns + "><rs:data>" + string.Concat(rows.Select(r => "<z:row " + r + "/>")) + "</rs:data></xml>";
        }

        static XmlNodeList Select(string xml, string xpath)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // XPath expressions must use the rs and z prefixes, which resolve through the
            // namespace manager built by ConvertXml.
            return doc.SelectNodes(xpath, ConvertXml.getNamespaceManager_rsz(doc.NameTable));
        }

        string Post(string page, string body)
        {
            // Posts with this test's cookies, so the pages see the signed-in user.
            return Open(web, "/alroto/GR/" + page, body);
        }

        string Item(string part, int sort, double qty, string more = "")
        {
            // The price is fixed at 5, so osum and psum are qty·5: qty 2 gives '10' and qty 3
            // gives '15'. editmode 1 marks a new row. more appends attributes such as seqno, and
            // callers switch editmode by replacing its text.
            return "editmode='1' partno='" + part + "' sortno='" + sort + "' qty='" + qty + "' unit='PCS' unitrate='1' oprice='5' salerate='100' osum='" + qty * 5 +
                "' psum='" + qty * 5 + "' excrate='1' duedate='' taxprice='5' zhuan='0' finished='0' batno='' boxtype='A' createby='job' lasteditby='job' " + more;
        }

        string Approval(params string[] items)
        {
            // Posts a new approval, with an empty number and editmode 1. Its header totals are
            // fixed at 35, whatever the items sum to.
            string reply = Post("RepappriEditsave.aspx", Doc("editmode='1' repapprino='' repappriref='R' dodt='2026-12-14' doby='job' custno='" + cust +
                "' createby='job' lasteditby='job' curcode='RMB' taxrate='0' psum='35' ptax='0' ptot='35' osum='35' otax='0' otot='35' otaxchg='0' taxtype='1' excrate='1'", items));
            // A successful save answers "ok:" followed by the new number. The three-character
            // prefix is cut off.
            Assert.StartsWith("ok:", reply);
            return reply.Substring(3);
        }

        string Seqno(string table, string where)
        {
            // The braces are added because the pages take and store seqno in that form; the oseqno
            // comparison in the form test shows this. With no matching row, Scalar gives null here
            // and ToString throws.
            return "{" + Scalar("select convert(varchar(38),seqno) from " + table + " where " + where).ToString() + "}";
        }

        [Fact]
        public void EnterTheModuleSetsTheContextAndOpensTheMainPage()
        {
            // The query string selects the system and the module, and the title confirms the
            // module's main page.
            Assert.Contains("<title>维修管理</title>", Open(web, "/alroto/GR/default.aspx?pcursys=ERP&pcurmodu=GR"));
        }

        [Fact]
        public void FormIsSavedUpdatedConvertedAndDeleted()
        {
            Assert.Contains("<h1>", Open(web, "/alroto/GR/pickrepappf.aspx?custno=" + cust + "&curcode=RMB"));
            string head = "repappfref='F' dodt='2026-12-14' doby='job' custno='" + cust + "' createby='job' lasteditby='job' curcode='RMB' remark=''";
            // A new form with two items. With no flow step set up, the form is marked done (dook)
            // at once.
            string reply = Post("repappfeditsave.aspx", Doc("editmode='1' repappfno='' " + head, Item(partA, 1, 2), Item(partB, 2, 3)));
            Assert.StartsWith("ok:", reply);
            string no = reply.Substring(3);
            Assert.Equal(2, Convert.ToInt32(Scalar("select count(*) from arepappi where repappfno='" + no + "'")));
            Assert.Equal(true, Scalar("select dook from arepapph where repappfno='" + no + "'"));

            string first = Seqno("arepappi", "repappfno='" + no + "' and sortno=1");
            // An edit sends the header with editmode 2 and only the changed item, identified by
            // its seqno. The reply repeats the same number.
            Assert.Equal("ok:" + no, Post("repappfeditsave.aspx", Doc("editmode='2' repappfno='" + no + "' " + head,
                Item(partA, 1, 4, "seqno='" + first + "'").Replace("editmode='1'", "editmode='2'"))));
            Assert.Equal(4.0, Scalar("select qty from arepappi where repappfno='" + no + "' and sortno=1"));

            // GetItem rebuilds the saved form as a header with both items nested inside, which is
            // the body that repappfdo takes.
            string item = VAgrfeditXML.GetItem(no, DBStr);
            Assert.Equal(2, Select(item, "//rs:data/z:row/z:row").Count);
            // Conversion answers "ok:" with the new approval's number. The form keeps that number
            // in zhuanno, and each approval item's oseqno points back to its form item.
            reply = Post("repappfdo.aspx", item);
            Assert.StartsWith("ok:", reply);
            string approval = reply.Substring(3);
            Assert.Equal(approval, Scalar("select zhuanno from arepapph where repappfno='" + no + "'"));
            Assert.Equal(first, Scalar("select oseqno from arepapprii where repapprino='" + approval + "' and partno='" + partA + "'"));

            // A delete needs only the header with editmode 3, and it removes the items too.
            Assert.Equal("ok:" + no, Post("repappfeditsave.aspx", Doc("editmode='3' repappfno='" + no + "' " + head)));
            Assert.Equal(0, Convert.ToInt32(Scalar("select count(*) from arepappi where repappfno='" + no + "'")));
        }

        [Fact]
        public void FormWithAFlowWaitsInTheToDoList()
        {
            // A flow step for this function makes new forms wait for a check instead of being done
            // at once.
            Scalar("insert asyflowstep(funcno,stepno,dotype) values('GR_GR_GET',1,'CHECK')");
            try
            {
                string reply = Post("repappfeditsave.aspx", Doc("editmode='1' repappfno='' dodt='2026-12-14' custno='" + cust + "' createby='job' lasteditby='job'", Item(partA, 1, 1)));
                string no = reply.Substring(3);
                // The form stays not done, a CHECK alert with the new-document remark waits in the
                // to-do table, and its edit page shows the step.
                Assert.Equal(false, Scalar("select dook from arepapph where repappfno='" + no + "'"));
                Assert.Equal("CHECK", Scalar("select dotype from asyalert where funcno='GR_GR_GET' and refno='" + no + "'"));
                Assert.Equal("新增单据", Scalar("select remark from asyalert where funcno='GR_GR_GET' and refno='" + no + "'"));
                Assert.Contains("<td>CHECK</td>", Open(web, "/alroto/GR/repappfedit.aspx?editmode=2&repappfno=" + no));
            }
            finally
            {
                // Removed in finally because the other tests expect forms to be done as soon as
                // they are saved.
                Scalar("delete asyflowstep where funcno='GR_GR_GET'");
            }
        }

        [Fact]
        public void ApprovalNumbersBatchesAndItsActionsWork()
        {
            // Gives part A a one-line BOM with child B, two per unit, which the bom action below
            // copies.
            Scalar("insert ababomh(partno) values('" + partA + "');insert ababomi(partno,sortno,cpartno,qty,unit) values('" + partA + "',1,'" + partB + "',2,'PCS')");
            string no = Approval(Item(partA, 1, 2), Item(partB, 2, 3));
            // The first item's batch is the approval number followed by -001.
            Assert.Equal(no + "-001", Scalar("select batno from arepapprii where repapprino='" + no + "' and sortno=1"));
            // A new approval that reuses that batch number is refused with "brep:1" instead of
            // "ok:".
            Assert.Equal("brep:1", Post("RepappriEditsave.aspx", Doc("editmode='1' repapprino='' dodt='2026-12-14' custno='" + cust + "' psum='0' ptax='0' ptot='0' osum='0' otax='0' otot='0' otaxchg='0'",
                Item(partA, 1, 1).Replace("batno=''", "batno='" + no + "-001'"))));

            string line = Seqno("arepapprii", "repapprino='" + no + "' and sortno=1");
            // The seqno is escaped for the query string because of its braces.
            Assert.Equal("ok", Open(web, "/alroto/GR/Repapprido.aspx?style=finish&seqno=" + Uri.EscapeDataString(line) + "&finished=1").Trim());
            Assert.Equal(true, Scalar("select finished from arepapprii where repapprino='" + no + "' and sortno=1"));

            Assert.Equal("ok", Open(web, "/alroto/GR/Repapprido.aspx?style=bom&repapprino=" + no).Trim());
            Assert.Equal(partB, Scalar("select cpartno from arepappribom where oseqno='" + line + "'"));

            Assert.Equal("True", Open(web, "/alroto/GR/Repapprido.aspx?style=box&repapprino=" + no + "&startno=11&boxtype=A").Trim());
            Assert.Equal("13", Scalar("select sboxno from arepapprii where repapprino='" + no + "' and sortno=2"));
            Assert.Equal("15", Scalar("select eboxno from arepapprii where repapprino='" + no + "' and sortno=2"));

            // pack answers "no" until a sales order exists with the approval's number. A second,
            // unrelated order is added as well, and then pack answers "yes".
            Assert.Equal("no", Open(web, "/alroto/GR/Repapprido.aspx?style=pack&repapprino=" + no).Trim());
            Scalar("insert aodorderh(odno,custno) values('" + no + "','" + cust + "');insert aodorderh(odno,custno) values('" + Unique("O") + "','" + cust + "')");
            Assert.Equal("yes", Open(web, "/alroto/GR/Repapprido.aspx?style=pack&repapprino=" + no).Trim());
        }

        [Fact]
        public void MaterialsCostsAndRoutingAreSavedAndReadBack()
        {
            string no = Approval(Item(partA, 1, 2));
            string line = Seqno("arepapprii", "repapprino='" + no + "'");
            Assert.Contains("<h1>", Open(web, "/alroto/GR/pickres.aspx?repapprino=" + no + "&seqno=" + Uri.EscapeDataString(line)));
            string material = "oseqno='" + line + "' repapprino='" + no + "' partno='" + partA + "' unit='PCS' qty='2' price='3' routetype='' createby='job' lasteditby='job'";
            Assert.Equal("ok", Post("pickressave.aspx", Rows("editmode='1' sortno='1' cpartno='" + partB + "' " + material, "editmode='1' sortno='2' cpartno='" + partA + "' " + material)));
            Assert.Equal(true, Scalar("select openbom from arepapprii where repapprino='" + no + "'"));
            Assert.Equal(2, Select(VAgrresXML.GetBomXML(line, DBStr), "//rs:data/z:row[@oseqno]").Count);

            // The cost totals are saved on the line, whose oprice becomes ttot, which is 12.
            Assert.Equal("ok", Post("pickresprice.aspx", Rows("seqno='" + line + "' ttot='12' utot='6' mtot='4' etot='2'")));
            Assert.Equal(12.0, Scalar("select oprice from arepapprii where repapprino='" + no + "'"));

            string mat = Seqno("arepapprires", "oseqno='" + line + "' and sortno=1");
            // Machine M1 is shared, so it is added only when missing.
            Scalar("insert apsmachine(macno,macdesc) select 'M1',N'车床' where not exists(select * from apsmachine where macno='M1')");
            // Routing for the first material: the header updates the material (editmode 2) and
            // nests two new steps, one of them with the non-numeric sortno 'x'.
            Assert.Equal("True", Post("pickresapssave.aspx", Doc("editmode='2' seqno='" + mat + "' cpartno='" + partB + "' partno='" + partA + "'",
                "editmode='1' sortno='1' macno='M1' psnum='2.5' oseqno='" + mat + "' createby='job' lasteditby='job' odno='" + no + "'",
                "editmode='1' sortno='x' macno='M1' psnum='1' oseqno='" + mat + "' createby='job' lasteditby='job' odno='" + no + "'")));
            // Saving steps sets the material's ifapsset flag.
            Assert.Equal(1, Convert.ToInt32(Scalar("select ifapsset from arepapprires where seqno='" + mat + "'")));
            string steps = Post("pickresapsitem.aspx", "<r><SEARCH KEYFIELDVALUE='" + partB + "' seqno='" + mat + "'/></r>");
            XmlNodeList rows = Select(steps, "//rs:data/z:row/z:row");
            // Both steps come back, and the first carries sortno 0 although 1 and 'x' were posted.
            Assert.Equal(2, rows.Count);
            Assert.Equal("0", ((XmlElement)rows[0]).GetAttribute("sortno"));
            // An empty KEYFIELDVALUE is answered with a fixed message instead of the steps.
            Assert.EndsWith("無主鍵字段值", Post("pickresapsitem.aspx", "<r><SEARCH KEYFIELDVALUE='' seqno='" + mat + "'/></r>"));
        }

        [Fact]
        public void RequirementsAreGeneratedEditedConvertedAndTransferred()
        {
            string no = Approval(Item(partA, 1, 2), Item(partB, 2, 1));
            string line1 = Seqno("arepapprii", "repapprino='" + no + "' and sortno=1");
            string line2 = Seqno("arepapprii", "repapprino='" + no + "' and sortno=2");
            // Every material row below has qty 3 and price 2, from vendor V1.
            string mat = "repapprino='" + no + "' qty='3' price='2' unit='PCS' createby='job' lasteditby='job' vendno='V1' curcode='RMB' exrate='1'";
            Post("pickressave.aspx", Rows("editmode='1' sortno='1' cpartno='" + partB + "' partno='" + partA + "' routetype='' oseqno='" + line1 + "' " + mat,
                "editmode='1' sortno='2' cpartno='" + partA + "' partno='" + partA + "' routetype='#' oseqno='" + line1 + "' " + mat));
            Post("pickressave.aspx", Rows("editmode='1' sortno='1' cpartno='" + partA + "' partno='" + partB + "' routetype='' oseqno='" + line2 + "' " + mat));

            string routed = Seqno("arepapprires", "oseqno='" + line1 + "' and routetype='#'");
            // Only the made row gets a routing step, on machine M2.
            Assert.Equal("True", Post("pickresapssave.aspx", Doc("editmode='2' seqno='" + routed + "' cpartno='" + partA + "' partno='" + partA + "'",
                "editmode='1' sortno='1' macno='M2' psnum='4' oseqno='" + routed + "' createby='job' lasteditby='job' odno='" + no + "'")));

            // Requirements are generated for store S1 over the approval range no..no with open
            // part bounds. The work list then holds one row per material row, which is 3.
            Assert.Equal("True", Open(web, "/alroto/GR/Repapprireqst.aspx?sto=S1&sodno=" + no + "&eodno=" + no + "&spartno=&epartno=").Trim());
            XmlNodeList work = Select(Open(web, "/alroto/GR/Repapprireqitem.aspx"), "//z:row");
            Assert.Equal(3, work.Count);
            XmlElement step = work.Cast<XmlElement>().First(r => r.GetAttribute("routetype") == "#");
            Assert.Contains("<h1>", Open(web, "/alroto/GR/Repapprireqaps.aspx?partno=" + partA + "&seqno=" + Uri.EscapeDataString(step.GetAttribute("seqno"))));
            XmlNodeList steps = Select(Post("Repapprireqapsitem.aspx", "<r><SEARCH KEYFIELDVALUE='" + partA + "' seqno='" + step.GetAttribute("seqno") + "'/></r>"), "//rs:data/z:row/z:row");
            // The routed requirement carries the step saved for its material, on machine M2.
            Assert.Equal("M2", ((XmlElement)steps[0]).GetAttribute("macno"));
            // Before any conversion, the check answers False.
            Assert.Equal("False", Open(web, "/alroto/GR/Repapprireqchk.aspx?repapprino=" + no).Trim());
            XmlElement bought = work.Cast<XmlElement>().First(r => r.GetAttribute("routetype") == "" && r.GetAttribute("oseqno") == line1);
            // A requirement is the material qty times the line qty: 3·2 = 6.
            Assert.Equal("6", bought.GetAttribute("reqqty"));
            // Edits that requirement to 8, which the purchase item later takes.
            Assert.Equal("True", Post("Repapprireqsave_REXML.aspx", Rows("editmode='2' seqno='" + bought.GetAttribute("seqno") + "' duedt='2026-12-20' reqqty='8' oprice='2' curcode='RMB' exrate='1' vendno='V1' shiptono='' remark='r'")));

            string first = "", failing = "";
            foreach (XmlElement r in Select(Open(web, "/alroto/GR/Repapprireqitem.aspx"), "//z:row"))
                if (r.GetAttribute("oseqno") == line1)
                {
                    r.SetAttribute("partdesc", "O'Ring");
                    first += r.OuterXml;
                    if (r.GetAttribute("routetype") == "") r.SetAttribute("vendno", new string('V', 30));
                    failing += r.OuterXml;
                }
            // The purchase group fails (its vendor is longer than the column): the production order is not kept either.
            Assert.Equal("False", Post("Repapprireqzhuan.aspx?dodate=2026-12-14&refno=RF&lstyle=1", "<xml " + Ns + "><rs:data>" + failing + "</rs:data></xml>"));
            Assert.Equal(0, Convert.ToInt32(Scalar("select count(*) from apdprodi where orefno='" + no + "'")));
            // The same rows, without the long vendor, convert.
            Assert.Equal("True", Post("Repapprireqzhuan.aspx?dodate=2026-12-14&refno=RF&lstyle=1", "<xml " + Ns + "><rs:data>" + first + "</rs:data></xml>"));
            Assert.Equal(6.0, Scalar("select pdqty from apdprodi where orefno='" + no + "'"));
            Assert.Equal("O'Ring", Scalar("select partdesc from apdprodi where orefno='" + no + "'"));
            Assert.Equal(8.0, Scalar("select qty from apupuri where orefno='" + no + "'"));
            Assert.Equal(true, Scalar("select zhuan from arepapprii where repapprino='" + no + "' and sortno=1"));

            // With these date and style arguments the page makes a material requisition, whose
            // item for this approval is part A.
            Assert.Equal("True", Open(web, "/alroto/GR/Repapprireqsave.aspx?pdate=2026-12-14&pstyle=1&lstyle=0").Trim());
            Assert.Equal(partA, Scalar("select i.partno from apdreqmati i inner join apdreqmath h on i.reqmat_no=h.reqmat_no where i.odno='" + no + "'"));
            // After the conversions, the check answers True.
            Assert.Equal("True", Open(web, "/alroto/GR/Repapprireqchk.aspx?repapprino=" + no).Trim());
        }

        [Fact]
        public void ShipmentPicksOpenLinesConfirmsWithAVoucherAndIsUndone()
        {
            // A form with A qty 4 and B qty 2, converted at once to an approval.
            string form = Post("repappfeditsave.aspx", Doc("editmode='1' repappfno='' dodt='2026-12-14' custno='" + cust + "' createby='job' lasteditby='job'", Item(partA, 1, 4), Item(partB, 2, 2))).Substring(3);
            string approval = Post("repappfdo.aspx", VAgrfeditXML.GetItem(form, DBStr)).Substring(3);
            // Prices are set to 5, so the lines total 4·5 + 2·5 = 30, the psum and ptot of the
            // header below.
            Scalar("update arepapprii set oprice=5,osum=qty*5,psum=qty*5 where repapprino='" + approval + "'");
            // A voucher book coded like the customer and granted to user job appears as an option
            // on the shipment page.
            Scalar("insert aacvol(volno,voldesc) values('" + cust + "','V');insert aacvoluser(volno,userno) values('" + cust + "','job')");
            Assert.Contains("<option value=\"" + cust + "\">", Open(web, "/alroto/GR/Repappsendh_edit.aspx?editmode=1&repapposno="));

            // pickgpReXML lists the customer's open approval lines, and both are open.
            string open = Post("pickgpReXML.aspx", "<r><SEARCH fcustno='" + cust + "' tcustno='" + cust + "' style='1' orderby='sortno'/></r>");
            XmlNodeList lines = Select(open, "//rs:data/z:row[@repapprino]");
            Assert.Equal(2, lines.Count);
            string items = "";
            foreach (XmlElement l in lines)
            {
                // Each open line is shipped whole: oseqno and osortno point back to it, and osum
                // and psum are qty·5.
                items += "<z:row editmode='1' oseqno='" + l.GetAttribute("seqno") + "' osortno='" + l.GetAttribute("sortno") + "' partno='" + l.GetAttribute("partno") +
                    "' partdesc='零件' sortno='" + l.GetAttribute("sortno") + "' qty='" + l.GetAttribute("qty") + "' unit='PCS' unitrate='1' oprice='5' salerate='100' osum='" +
                    Convert.ToDouble(l.GetAttribute("qty")) * 5 + "' psum='" + Convert.ToDouble(l.GetAttribute("qty")) * 5 + "' orefno='" + approval +
                    "' oreftype='repappos' fmvendno='' createby='job' lasteditby='job' taxprice='5'/>";
            }
            string head = "repapposno='' dodt='2026-12-14' duedt='2026-12-14' custno='" + cust + "' curcode='RMB' excrate='1' taxtype='1' taxrate='0' psum='30' ptax='0' ptot='30' osum='30' otax='0' otot='30' otaxchg='0' " +
                "ftran='0' fsecure='0' fcust='0' fpostal='0' fproc='' fshiptime='' createby='job' lasteditby='job' volno='" + cust + "' ptaxchg='0' tranfrom=''";
            string reply = Post("Repappsendh_edit_save.aspx", "<xml " + Ns + "><rs:data><z:row editmode='1' " + head + ">" + items + "</z:row></rs:data></xml>");
            Assert.StartsWith("ok:", reply);
            string no = reply.Substring(3);
            // Shipping raises finqty to 4 for part A on both the approval line and the form line.
            Assert.Equal(4.0, Scalar("select finqty from arepapprii where repapprino='" + approval + "' and partno='" + partA + "'"));
            Assert.Equal(4.0, Scalar("select finqty from arepappi where repappfno='" + form + "' and partno='" + partA + "'"));
            // The confirmation also writes a voucher with a debit of 30 and the item description
            // as remark, plus an interface row with status new.
            object cpno = Scalar("select cpno from arepappsendh where repapposno='" + no + "'");
            Assert.Equal(30.0, Scalar("select pdebit from aaccpp where cpno='" + cpno + "'"));
            Assert.Equal("零件", Scalar("select remark from aaccpi where cpno='" + cpno + "' and partno='" + partA + "'"));
            Assert.Equal("new", Scalar("select status from abieip where refno='" + no + "'"));
            Assert.Equal(2, Select(VAgrsendXML.GetItem(no, DBStr), "//rs:data/z:row/z:row[@oseqno]").Count);
            // Fully shipped lines no longer show as open.
            Assert.Equal(0, Select(Post("pickgpReXML.aspx", "<r><SEARCH fcustno='" + cust + "' tcustno='" + cust + "' style='1'/></r>"), "//rs:data/z:row[@repapprino]").Count);

            // A voucher already processed can't be undone: editing or deleting the shipment is refused whole.
            Scalar("update aaccpp set brec=1 where cpno='" + cpno + "'");
            // edit is the header alone, with ptot changed to 31. Reused with editmode 3 below, it
            // becomes the delete.
            string edit = "<xml " + Ns + "><rs:data><z:row editmode='2' " + head.Replace("repapposno=''", "repapposno='" + no + "'").Replace("ptot='30'", "ptot='31'") + "/></rs:data></xml>";
            Assert.Equal("er:10", Post("Repappsendh_edit_save.aspx", edit));
            Assert.Equal("er:10", Post("Repappsendh_edit_save.aspx", edit.Replace("editmode='2'", "editmode='3'")));
            // Neither the header total nor the shipped quantity has changed.
            Assert.Equal(30.0, Scalar("select ptot from arepappsendh where repapposno='" + no + "'"));
            Assert.Equal(4.0, Scalar("select finqty from arepapprii where repapprino='" + approval + "' and partno='" + partA + "'"));
            Scalar("update aaccpp set brec=0 where cpno='" + cpno + "'");
            string line = Seqno("arepappsendi", "repapposno='" + no + "' and partno='" + partA + "'");
            // With the voucher open again, the header is saved with one item row of editmode 0 and
            // an empty sortno, which is stored as 0.
            Assert.Equal("ok:" + no, Post("Repappsendh_edit_save.aspx", edit.Replace("/></rs:data>", "><z:row editmode='0' seqno='" + line + "' sortno=''/></z:row></rs:data>")));
            Assert.Equal(0, Convert.ToInt32(Scalar("select sortno from arepappsendi where repapposno='" + no + "' and partno='" + partA + "'")));

            // Deleting the shipment puts finqty back to 0 and removes its voucher.
            Assert.Equal("ok:" + no, Post("Repappsendh_edit_save.aspx", "<xml " + Ns + "><rs:data><z:row editmode='3' deldoby='job' custname='x' " + head.Replace("repapposno=''", "repapposno='" + no + "'") + "/></rs:data></xml>"));
            Assert.Equal(0.0, Scalar("select finqty from arepapprii where repapprino='" + approval + "' and partno='" + partA + "'"));
            Assert.Null(Scalar("select cpno from aaccpp where cpno='" + cpno + "'"));

            // A customer unknown to accounting stops the confirmation, and nothing of the shipment stays.
            string stranger = Unique("X");
            // Replace swaps every occurrence of the customer code, so volno moves to the unknown
            // code as well. The save answers "err".
            Assert.Equal("err", Post("Repappsendh_edit_save.aspx", "<xml " + Ns + "><rs:data><z:row editmode='1' " + head.Replace(cust, stranger) + ">" + items + "</z:row></rs:data></xml>"));
            Assert.Equal(0, Convert.ToInt32(Scalar("select count(*) from arepappsendh where custno='" + stranger + "'")));
        }

        [Fact]
        public void ReportsByCustomerDateAndPartAreWritten()
        {
            string no = Approval(Item(partA, 1, 2), Item(partB, 2, 3));
            string file = Path.GetTempFileName();
            // Each report's list page renders.
            foreach (string page in new[] { "Repapprisumlist.aspx", "Repapptransumlist.aspx", "repappoutsumlist.aspx" })
                Assert.Contains("<h1>", Open(web, "/alroto/GR/" + page));
            // The summary methods write their XML to the given file and answer "ok", and the file
            // is read back after every call.
            Assert.Equal("ok", VAgrsumXML.GetcustXML(cust, cust, "", "", "", "", "", "", "", "", "0", "1", file, DBStr));
            Assert.Contains("custno=\"" + cust + "\"", File.ReadAllText(file));
            Assert.Equal("ok", VAgrsumXML.GetDateXML(cust, cust, "", "", "2026-12-14", "2026-12-14", "", "", "", "", "0", "1", file, DBStr));
            Assert.Contains("psum=\"", File.ReadAllText(file));
            // A second approval on the same day, stamped in the middle of the day.
            Scalar("update arepapprih set dodt='2026-12-14 10:30' where repapprino='" + Approval(Item(partA, 1, 1)) + "'");
            // With the last flag 0 instead of 1, the same single-day range yields one row.
            Assert.Equal("ok", VAgrsumXML.GetDateXML(cust, cust, "", "", "2026-12-14", "2026-12-14", "", "", "", "", "0", "0", file, DBStr));
            Assert.Equal(1, Select(File.ReadAllText(file), "//z:row").Count);
            // Limiting the parts to A..A yields one row, for part A.
            Assert.Equal("ok", VAgrsumXML.GetpdXML(cust, cust, "", "", "", "", "", "", partA, partA, "0", "0", file, DBStr));
            XmlNodeList rows = Select(File.ReadAllText(file), "//z:row");
            Assert.Equal(1, rows.Count);
            Assert.Equal(partA, ((XmlElement)rows[0]).GetAttribute("partno"));
            File.Delete(file);
        }

        [Fact]
        public void ComponentCallsThatNoPageReachesWork()
        {
            string no = Approval(Item(partA, 1, 2));
            string line = Seqno("arepapprii", "repapprino='" + no + "'");
            string bom = "oseqno='" + line + "' repapprino='" + no + "' partno='" + partA + "' qty='2' unit='PCS' routetype='' lev='1' createby='job' lasteditby='job' " +
                "unitrate='1' leaddays='0' exrate='1' batproddays='0' puprice='0' price='3' proddays='0' dayqty='0'";
            // These component methods take an XmlDocument, built by the Load below. editmode 1
            // inserts a row, and editmode 3 with the row's seqno deletes it.
            Assert.Equal("ok", VAgrpribomXML.SaveBOM(Load(Rows("editmode='1' sortno='1' cpartno='" + partB + "' " + bom)), DBStr));
            XmlElement row = (XmlElement)Select(VAgrpribomXML.GetBomXML(line, DBStr), "//rs:data/z:row[@oseqno]")[0];
            Assert.Equal(partB, row.GetAttribute("cpartno"));
            Assert.Equal("ok", VAgrpribomXML.SaveBOM(Load(Rows("editmode='3' seqno='" + row.GetAttribute("seqno") + "' " + bom)), DBStr));
            Assert.Equal(0, Select(VAgrpribomXML.GetBomXML(line, DBStr), "//rs:data/z:row[@oseqno]").Count);

            string order = Unique("O");
            // A pack type and an order item that uses it. The item's packtpno and batno both reuse
            // the order code.
            Scalar("insert abapackh(packno,packdesc) values('" + order + "',N'纸箱');insert aodorderi(odno,sortno,partno,packtpno,batno) values('" + order + "',1,'" + partA + "','" + order + "','" + order + "')");
            string item = Seqno("aodorderi", "odno='" + order + "'");
            Assert.Equal("ok", VAgrpribomXML.SavePack(Load(Rows("editmode='1' sortno='1' cpartno='" + partB + "' odno='" + order + "' " + bom.Replace(line, item))), DBStr));
            // The pack XML carries packdesc on rs:data itself, with the child rows below it.
            XmlNodeList pack = Select(VAgrpribomXML.GetPackXML(item, DBStr), "//rs:data");
            Assert.Equal("纸箱", ((XmlElement)pack[0]).GetAttribute("packdesc"));
            Assert.Equal(partB, ((XmlElement)pack[0].SelectSingleNode("*[@cpartno]")).GetAttribute("cpartno"));

            // The result is not checked here; the batch lookup that follows shows the row was
            // saved.
            VAgrresXML.SaveBOM(Load(Rows("editmode='1' sortno='1' cpartno='" + partB + "' " + bom)), DBStr);
            // The approval line's batch number is the key that GetlbatXML looks up together with
            // part A.
            string batno = Scalar("select batno from arepapprii where repapprino='" + no + "'").ToString();
            Assert.Equal(partB, ((XmlElement)Select(VAgrresXML.GetlbatXML(batno, partA, DBStr), "//rs:data/z:row")[0]).GetAttribute("cpartno"));

            System.Data.SqlClient.SqlCommand cmd = com.midarex.elvavan.DataAccessLayer.SqlHelper.GetTranCommand1(DBStr);
            // FlowConfirm runs inside the transaction on cmd and answers the literal string
            // "Ture". Confirming with 1 writes the line's child B to abxjhpartno.
            Assert.Equal("Ture", VAgrprido.FlowConfirm(no, 1, cmd));
            Assert.Equal(partB, Scalar("select cpartno from abxjhpartno where oseqno='" + line + "'"));
            // Confirming with 0 removes that row again, so nothing remains after the commit.
            Assert.Equal("Ture", VAgrprido.FlowConfirm(no, 0, cmd));
            com.midarex.elvavan.DataAccessLayer.SqlHelper.SqlCommit(cmd);
            Assert.Null(Scalar("select cpartno from abxjhpartno where oseqno='" + line + "'"));

            Scalar("update abaproddocu set perdsdate='2026-01-01',perdedate='2026-12-31' where partno='" + partA + "'");
            // The part's period end comes back as an XML date-time with a midnight time.
            Assert.Equal("2026-12-31T00:00:00", ((XmlElement)Select(VAgrfpdaysXML.GetpartnodaysXML(partA, DBStr), "//z:row")[0]).GetAttribute("perdedate"));
            string ot = Unique("OT");
            // A shipment header in aotsendh with excrate 7 and one item, read back by its number
            // with style 1.
            Scalar("insert aotsendh(otsendno,dodt,excrate) values('" + ot + "','2026-12-14',7);insert aotsendi(otsendno,sortno,partno,fmvendno,qty) values('" + ot + "',1,'" + partA + "','V1',2)");
            Assert.Equal("7", ((XmlElement)Select(VAgrfpdaysXML.GetotsendnoXML(ot, "1", DBStr), "//z:row")[0]).GetAttribute("excrate"));
        }

        /// <summary>
        /// Parses rowset text into the XmlDocument that the component methods take, unlike the page
        /// posts, which send the text itself.
        /// </summary>
        static XmlDocument Load(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }
    }
}
