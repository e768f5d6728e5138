/*
 * Loads, saves and converts a record made of a header in arepapph and items in arepappi. Callers
 * get it as rowset-style XML in which item z:row elements sit inside the header z:row. GetItem
 * builds that XML from two queries plus a unit list for each item. SaveagrXML reads the same shape
 * back and uses each row's editmode attribute ("1" insert, "2" update, "3" delete) to choose the
 * SQL, running every write on one command that is committed or rolled back. DoZhuan turns a loaded
 * document into a new record through VAgrprieditXML.SaveagrXML and links the result back to the
 * source, while VAgrfpdaysXML answers two lookups, one by partno and one by otsendno with sortno.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Web;
using com.midarex.elvavan.DataAccessLayer;
using renrato.Components.common;
using renrato.Components.SY;

namespace renrato.Components.GR
{
    public class VAgrfeditXML
    {
        /// <summary>
        /// Function key passed to IsNoByFlow, GetNextFlow and VasyDoFlow. The asyalert SQL in
        /// SaveagrXML repeats the same text as a literal, so changing this constant alone would
        /// make the two disagree.
        /// </summary>
        private const string Funcno = "GR_GR_GET";
        /// <summary>
        /// Returns the whole record as XML text, or the literal "error" if any step throws, so
        /// callers must test the returned text rather than catch an exception.
        /// </summary>
        public static string GetItem(string repappfno, string DBStr)
        {
            XmlDocument lDom = new XmlDocument();
            try
            {
                string lSql = "select * from arepapph_v where repappfno=@repappfno";
                DataSet Dset = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, lSql, new SqlParameter[] { new SqlParameter("@repappfno", repappfno) });
                // Item query. The reason column is 'Y' when the item has a non-empty filename, a
                // non-null pic or a non-empty note, tested in that order, and '' otherwise: an
                // item with filename '' and a stored pic gets 'Y'. Left joins keep items that have
                // no product, unit or vendor match, and those columns come back null. Items are
                // ordered by sortno.
                lSql = "select a.*,baunit=b.unit,baunitdesc=abaunit.unitdesc,shipto=c.vendname,case when a.filename<>'' then 'Y'  when a.pic is not null then 'Y'  when a.note<>'' then 'Y'  else '' end as reason from arepappi_v a left outer join abaproddocu b on a.partno=b.partno left outer join abaunit on abaunit.unitno=b.unit left outer join aacvend c on a.shiptono=c.vendno where repappfno=@repappfno order by sortno";
                DataSet Dset1 = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, lSql, new SqlParameter[] { new SqlParameter("@repappfno", repappfno) });
                // The XPath below expects the items to appear as z:row children of the header
                // z:row in this combined document.
                lDom = renrato.Components.common.ConvertXml.AddChildNodes(Dset, Dset1);
                Dset.Dispose();

                XmlNamespaceManager nsmgr = renrato.Components.common.ConvertXml.getNamespaceManager_rsz(lDom.NameTable);
                // Every item row found here gets its own unit list appended as a child element.
                XmlNodeList nodeList_chds1 = lDom.SelectNodes("//rs:data/z:row/z:row", nsmgr);//取出所有的z:row节点

                for (int kk = 0; kk < nodeList_chds1.Count; kk++)
                {
                    XmlElement el = (XmlElement)nodeList_chds1[kk];

                    // One query per item, so a record with N items costs N extra round trips.
                    lSql = "select * from abaprodunit_v where partno=@partno";
                    Dset = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, lSql, new SqlParameter[] { new SqlParameter("@partno", el.GetAttribute("partno")) });
                    XmlDocument unitDom = renrato.Components.common.ConvertXml.NodesToAttributes(Dset);
                    XmlNamespaceManager unitNsmgr = renrato.Components.common.ConvertXml.getNamespaceManager_rsz(unitDom.NameTable);
                    // The rs:data element of the unit result is imported with a deep copy, because
                    // XmlNode.AppendChild throws when given a node that belongs to a different
                    // XmlDocument.
                    XmlElement row = (XmlElement)unitDom.SelectSingleNode("//rs:data", unitNsmgr);
                    XmlNode unitNode = lDom.ImportNode(row, true);
                    el.AppendChild(unitNode);
                }
                // Dset now refers to the last unit result, or to the header result if there were
                // no items.
                Dset.Dispose();
                Dset1.Dispose();
                return lDom.InnerXml;
            }
            catch
            {
                return "error";
            }

        }

        /// <summary>
        /// Returns "ok:" followed by the record number on success, or the exception message on
        /// failure. The caller's document is reloaded and altered in place.
        /// </summary>
        public static string SaveagrXML(XmlDocument lDom, string DBStr)
        {
            string strsql = "";
            string editmode = "";
            string strno = "";
            DateTime tdodt;
            bool nobyflow = false;

            // Every apostrophe in the serialized XML is doubled and the text is reloaded, so
            // attribute values already carry '' when they are spliced into the quoted SQL literals
            // below. Example: a remark of O'Neil becomes O''Neil.
            StringBuilder strTemp = new StringBuilder(lDom.InnerXml);
            strTemp = strTemp.Replace("'", "''");
            lDom.LoadXml(strTemp.ToString());

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(lDom.NameTable);
            nsmgr.AddNamespace("z", "#RowsetSchema");
            // The first z:row in document order is taken as the header, and every nested z:row is
            // taken as an item.
            XmlElement master_el = (XmlElement)lDom.SelectSingleNode("//z:row", nsmgr);

            // Every write below goes through this single command. It is committed by
            // SqlHelper.SqlCommit at the delete exit or at the end, and rolled back in the catch.
            SqlCommand lsqlcomm = SqlHelper.GetTranCommand1(DBStr);

            try
            {
                VasySeqNo getSeqnoObj = new VasySeqNo();
                getSeqnoObj.setDBStr = DBStr;

                renrato.Components.common.VasyAlert vaobj = new renrato.Components.common.VasyAlert();
                vaobj.setDBStr = DBStr;

                // A blank repappfno marks a new record. Its number is drawn from the "REPAPPFNO"
                // sequence on the same command, keyed on the document date, and today's date is
                // used when dodt does not pass TypeCheck.IsDate.
                if (master_el.GetAttribute("repappfno").Trim().Length == 0)
                {
                    if (!TypeCheck.IsDate(master_el.GetAttribute("dodt"))) tdodt = DateTime.Today;
                    else tdodt = Convert.ToDateTime(TypeCheck.SubString(master_el.GetAttribute("dodt"), 0, 10));
                    strno = getSeqnoObj.NextSeqno("REPAPPFNO", tdodt, lsqlcomm);
                }
                else
                {
                    strno = master_el.GetAttribute("repappfno");

                }
                editmode = master_el.GetAttribute("editmode");


                // For existing records the flow check runs before any write. For modes "1" and "2"
                // it is evaluated again after the writes at the end.
                if (editmode != "1") nobyflow = !DataTools.IsNoByFlow(Funcno, DBStr, "repappfno='" + strno + "'", "arepapph", lsqlcomm);

                XmlElement mas = master_el;
                #region 主表
                // An editmode outside "1" to "3" writes no header, but the items and the flow step
                // are still processed.
                switch (master_el.GetAttribute("editmode"))
                {
                    case "1":
                        // The header number is strno, so a newly drawn sequence number is the one
                        // stored. dodt is cut to its leading ten characters, and createdt and
                        // lasteditdt come from the server clock.
                        strsql = @"insert arepapph(repappfno,repappfref,dodt,doby,custno,createby,createdt,lasteditby,lasteditdt,curcode,remark)" +
                           " values(N'" + strno + "',N'" +
                           master_el.GetAttribute("repappfref") + "',N'" +
                           TypeCheck.SubString(master_el.GetAttribute("dodt"), 0, 10) + "',N'" +
                           master_el.GetAttribute("doby") + "',N'" +
                           master_el.GetAttribute("custno") + "',N'" +
                           master_el.GetAttribute("createby") + "',getdate(),N'" +
                           master_el.GetAttribute("lasteditby") + "',getdate(),N'" +
                           master_el.GetAttribute("curcode") + "',N'" +
                           master_el.GetAttribute("remark") + "')";
                        lsqlcomm.CommandText = strsql;
                        lsqlcomm.ExecuteNonQuery();

                        break;
                    case "2":
                        strsql = @"update arepapph set repappfref=N'" +
                           master_el.GetAttribute("repappfref") + "',dodt=N'" +
                           TypeCheck.SubString(master_el.GetAttribute("dodt"), 0, 10) + "',doby=N'" +
                           master_el.GetAttribute("doby") + "',custno=N'" +
                           master_el.GetAttribute("custno") + "',lasteditby=N'" +
                           master_el.GetAttribute("lasteditby") + "',lasteditdt=getdate(),curcode=N'" +
                           master_el.GetAttribute("curcode") + "',remark=N'" +
                           master_el.GetAttribute("remark") + "' where repappfno=N'" +
                           strno + "'";

                        lsqlcomm.CommandText = strsql;
                        lsqlcomm.ExecuteNonQuery();


                        break;
                    case "3":

                        // The delete path removes the header, its history and its items by
                        // repappfno, commits, and returns before the item loop, so item editmodes
                        // are never read in this mode.
                        lsqlcomm.CommandText = "delete arepapph where repappfno='" + master_el.GetAttribute("repappfno") + "'";
                        lsqlcomm.ExecuteNonQuery();

                        lsqlcomm.CommandText = "delete arepapphist where repappfno='" + master_el.GetAttribute("repappfno") + "'";
                        lsqlcomm.ExecuteNonQuery();

                        lsqlcomm.CommandText = "delete arepappi where repappfno='" + master_el.GetAttribute("repappfno") + "'";
                        lsqlcomm.ExecuteNonQuery();

                        SqlHelper.SqlCommit(lsqlcomm);
                        // VasyDoFlow runs after the commit with editmode "3", so its work is not
                        // part of the committed unit.
                        VasyDoFlow delflowobj = new VasyDoFlow(Funcno, DBStr, "arepapph", "repappfno", strno, "m", editmode);
                        delflowobj.DoWithFlow();
                        return "ok:" + strno;
                }
                #endregion
                #region 明细表
                // The path //z:row//z:row matches every z:row nested inside another z:row at any
                // depth, so a row nested deeper than one level is also treated as an item.
                XmlNodeList nodeGroup = lDom.SelectNodes("//z:row//z:row", nsmgr);
                System.Collections.IEnumerator ie1 = nodeGroup.GetEnumerator();
                while (ie1.MoveNext())
                {
                    XmlElement detail_el = (XmlElement)ie1.Current;
                    // Items whose editmode is empty or any other value are skipped, so unchanged
                    // rows cost no SQL.
                    switch (detail_el.GetAttribute("editmode"))
                    {
                        case "1":
                            // A new item is tied to strno, so items of a freshly numbered header
                            // get the new number. oprice, osum and psum are bound as parameters
                            // and everything else is inline text, so those placeholder names must
                            // match AddAmountParameters.
                            strsql = @"insert arepappi(repappfno,orefno,osortno,oseqno,partno,sortno,opartno,areastyle,qty,unit,"
                                   + "unitrate,oprice,salerate,osum,psum,remark,batno,sboxno,eboxno,boxtype,packtpno,boxnw,boxqty,"
                                   + "sidcode2,area2,jhno,createby,createdt,lasteditby,lasteditdt,excrate,changedays,repairdays,duedate,shiptono) "
                                   + "values(N'" + strno + "',N'"
                                   + detail_el.GetAttribute("orefno") + "',N'"
                                   + detail_el.GetAttribute("osortno") + "',N'"
                                   + detail_el.GetAttribute("oseqno") + "',N'"
                                   + detail_el.GetAttribute("partno") + "',N'"
                                   + detail_el.GetAttribute("sortno") + "',N'"
                                   + detail_el.GetAttribute("opartno") + "',N'"
                                   + detail_el.GetAttribute("areastyle") + "','"
                                   + detail_el.GetAttribute("qty") + "',N'"
                                   + detail_el.GetAttribute("unit") + "',N'"
                                   + detail_el.GetAttribute("unitrate") + "',@oprice,N'"
                                   + detail_el.GetAttribute("salerate") + "',@osum,@psum,N'"
                                   + detail_el.GetAttribute("remark") + "',N'"
                                   + detail_el.GetAttribute("batno") + "','"
                                   + detail_el.GetAttribute("sboxno") + "','"
                                   + detail_el.GetAttribute("eboxno") + "','"
                                   + detail_el.GetAttribute("boxtype") + "','"
                                   + detail_el.GetAttribute("packtpno") + "','"
                                   + detail_el.GetAttribute("boxnw") + "','"
                                   + detail_el.GetAttribute("boxqty") + "',N'"
                                   + detail_el.GetAttribute("sidcode2") + "',N'"
                                   + detail_el.GetAttribute("area2") + "','"
                                   + detail_el.GetAttribute("jhno") + "',N'"
                                   + detail_el.GetAttribute("createby") + "',getdate(),N'"
                                   + detail_el.GetAttribute("lasteditby") + "',getdate(),'"
                                   + detail_el.GetAttribute("excrate") + "',N'"
                                   + detail_el.GetAttribute("changedays") + "',N'"
                                   + detail_el.GetAttribute("repairdays") + "',N'"
                                   + TypeCheck.SubString(detail_el.GetAttribute("duedate"), 0, 10) + "','"
                                   + detail_el.GetAttribute("shiptono") + "')";
                            lsqlcomm.CommandText = strsql;
                            AddAmountParameters(lsqlcomm, detail_el);
                            lsqlcomm.ExecuteNonQuery();
                            // Clearing after execution keeps the amount parameters off the next
                            // item's command and off the alert SQL that follows.
                            lsqlcomm.Parameters.Clear();

                            break;

                        case "2":
                            // The update targets a single item by its seqno and never changes the
                            // item's repappfno.
                            strsql = @"update arepappi set partno=N'" +
                                   detail_el.GetAttribute("partno") + "',orefno=N'" +
                                   detail_el.GetAttribute("orefno") + "',osortno=N'" +
                                   detail_el.GetAttribute("osortno") + "',oseqno=N'" +
                                   detail_el.GetAttribute("oseqno") + "',opartno=N'" +
                                   detail_el.GetAttribute("opartno") + "',areastyle=N'" +
                                   detail_el.GetAttribute("areastyle") + "',qty='" +
                                   detail_el.GetAttribute("qty") + "',unit=N'" +
                                   detail_el.GetAttribute("unit") + "',unitrate='" +
                                   detail_el.GetAttribute("unitrate") + "',oprice=@oprice,salerate='" +
                                   detail_el.GetAttribute("salerate") + "',osum=@osum,psum=@psum,batno=N'" +
                                   detail_el.GetAttribute("batno") + "',remark=N'" +
                                   detail_el.GetAttribute("remark") + "',sboxno='" +
                                   detail_el.GetAttribute("sboxno") + "',eboxno='" +
                                   detail_el.GetAttribute("eboxno") + "',boxtype=N'" +
                                   detail_el.GetAttribute("boxtype") + "',packtpno=N'" +
                                   detail_el.GetAttribute("packtpno") + "',boxnw='" +
                                   detail_el.GetAttribute("boxnw") + "',boxqty='" +
                                   detail_el.GetAttribute("boxqty") + "',sidcode2='" +
                                   detail_el.GetAttribute("sidcode2") + "',changedays='" +
                                   detail_el.GetAttribute("changedays") + "',repairdays='" +
                                   detail_el.GetAttribute("repairdays") + "',area2=N'" +
                                   detail_el.GetAttribute("area2") + "',jhno='" +
                                   detail_el.GetAttribute("jhno") + "',lasteditby=N'" +
                                   detail_el.GetAttribute("lasteditby") + "',lasteditdt=getdate()" +
                                   ",duedate='" + TypeCheck.SubString(detail_el.GetAttribute("duedate"), 0, 10) + "'" +
                                   ",shiptono='" + detail_el.GetAttribute("shiptono") + "'" +
                                   " where seqno='" + detail_el.GetAttribute("seqno") + "'";

                            lsqlcomm.CommandText = strsql;
                            AddAmountParameters(lsqlcomm, detail_el);
                            lsqlcomm.ExecuteNonQuery();
                            lsqlcomm.Parameters.Clear();

                            break;
                        case "3":
                            // Item deletes are also keyed on seqno alone.
                            lsqlcomm.CommandText = "delete arepappi where seqno='" + detail_el.GetAttribute("seqno") + "'";
                            lsqlcomm.ExecuteNonQuery();
                            break;
                    }

                }
                #endregion

                // After the writes, IsNoByFlow decides how the record proceeds. It is evaluated on
                // the same command, so it sees this save's rows.
                switch (editmode)
                {
                    case "1":
                        nobyflow = !DataTools.IsNoByFlow(Funcno, DBStr, "repappfno='" + strno + "'", "arepapph", lsqlcomm);
                        // A true result from IsNoByFlow marks the header dook=1. Otherwise any
                        // alert for this number and function is replaced by one whose dotype is
                        // the next flow step from GetNextFlow, with the "addno" configuration text
                        // as the remark.
                        if (!nobyflow) { lsqlcomm.CommandText = "update arepapph set dook=1 where repappfno='" + strno + "'"; lsqlcomm.ExecuteNonQuery(); }
                        else
                        { lsqlcomm.CommandText = "delete asyalert where funcno='GR_GR_GET' and refno='" + strno + "';" +
                                "insert asyalert(refno,funcno,reffld,dotype,refby,refcreateby,remark)" +
                                "values('" + strno + "',N'GR_GR_GET',N'repappfno',N'" + vaobj.GetNextFlow(lsqlcomm, Funcno, "m") + "',N'" + mas.GetAttribute("createby") + "',N'" + mas.GetAttribute("createby") + "',N'" + ERPConfig.GetString("addno") + "')";
                                lsqlcomm.ExecuteNonQuery(); }
                        break;
                    case "2":
                        nobyflow = !DataTools.IsNoByFlow(Funcno, DBStr, "repappfno='" + strno + "'", "arepapph", lsqlcomm);
                        // The update path also clears pending alerts before setting dook=1. Its
                        // alert remark joins lasteditby with the "modifyno" configuration text.
                        if (!nobyflow) { lsqlcomm.CommandText = "delete asyalert where funcno='GR_GR_GET' and refno='" + strno + "';" + "update arepapph set dook=1 where repappfno='" + strno + "'"; lsqlcomm.ExecuteNonQuery(); }
                        else
                        { lsqlcomm.CommandText = "delete asyalert where funcno='GR_GR_GET' and refno='" + strno + "';" +
                                "insert asyalert(refno,funcno,reffld,dotype,refby,refcreateby,remark)" +
                                "values('" + strno + "',N'GR_GR_GET',N'repappfno',N'" + vaobj.GetNextFlow(lsqlcomm, Funcno, "m") + "',N'" + mas.GetAttribute("createby") + "',N'" + mas.GetAttribute("createby") + "',N'" + mas.GetAttribute("lasteditby") + ERPConfig.GetString("modifyno") + "')";

                             lsqlcomm.ExecuteNonQuery(); }
                        break;
                    case "3":
                        break;
                }
                // The header, items and alert are committed together, and only after that does
                // VasyDoFlow run with the current editmode.
                SqlHelper.SqlCommit(lsqlcomm);


                VasyDoFlow dofobj = new VasyDoFlow(Funcno, DBStr, "arepapph", "repappfno", strno, "m", editmode);
                dofobj.DoWithFlow();
                return "ok:" + strno;

            }
            catch (Exception ex)
            {
                // Undoes the writes not yet committed and returns the raw message. Callers
                // therefore distinguish success by the "ok:" prefix.
                SqlHelper.SqlRollback(lsqlcomm);
                return ex.Message;
            }
        }

        /// <summary>
        /// Parameters are cleared first so a reused command never holds duplicate names. The three
        /// values are passed as the attribute strings, and an absent attribute goes in as an empty
        /// string.
        /// </summary>
        private static void AddAmountParameters(SqlCommand cmd, XmlElement el)
        {
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@oprice", el.GetAttribute("oprice"));
            cmd.Parameters.AddWithValue("@osum", el.GetAttribute("osum"));
            cmd.Parameters.AddWithValue("@psum", el.GetAttribute("psum"));
        }

        /// <summary>
        /// Copies a loaded record into a new one through VAgrprieditXML.SaveagrXML, copies each
        /// item's attachments, and writes the new number into the source header's zhuanno. Returns
        /// "ok:" plus the new number, or error text.
        /// </summary>
        public static string DoZhuan(XmlDocument lDom, string DBStr)
        {
            XmlNamespaceManager nsmgr;
            XmlElement el, master_el;
            string taxType = "1";
            string taxRate = "0";

            // Apostrophes are doubled before the customer query below and before the document is
            // handed to VAgrprieditXML.SaveagrXML.
            StringBuilder strTemp = new StringBuilder(lDom.InnerXml);
            strTemp = strTemp.Replace("'", "''");
            lDom.LoadXml(strTemp.ToString());

            // This command carries the customer lookup and the follow-up updates.
            // VAgrprieditXML.SaveagrXML receives only DBStr, not this command.
            SqlCommand lsqlcomm = SqlHelper.GetCommand1(DBStr);

            try
            {
                lsqlcomm.CommandType = CommandType.Text;
                nsmgr = renrato.Components.common.ConvertXml.getNamespaceManager_rsz(lDom.NameTable);
                // The header must sit at xml/rs:data/z:row, which means the root element is named
                // xml.
                master_el = (XmlElement)lDom.SelectSingleNode("//xml/rs:data/z:row", nsmgr);
                // Reads the customer's tax settings. When no customer row exists, the defaults
                // taxType "1" and taxRate "0" remain.
                lsqlcomm.CommandText = "select taxtype,tax from aaccust where custno='" + master_el.GetAttribute("custno") + "'";
                DataSet ds = new DataSet();
                SqlDataAdapter adapter = new SqlDataAdapter(lsqlcomm);
                adapter.Fill(ds);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    taxType = ds.Tables[0].Rows[0][0].ToString();
                    taxRate = ds.Tables[0].Rows[0][1].ToString();
                }


                // The header is turned into an insert: repapprino is cleared, repappfref is copied
                // to repappriref, the customer tax values are applied, and all totals are set to
                // "0". histno keeps the source number, and both user fields become SYSTEMTRAN.
                master_el.SetAttribute("editmode", "1");
                master_el.SetAttribute("repapprino", "");
                master_el.SetAttribute("repappriref", master_el.GetAttribute("repappfref"));
                master_el.SetAttribute("taxrate", taxRate);
                master_el.SetAttribute("psum", "0");
                master_el.SetAttribute("osum", "0");
                master_el.SetAttribute("ptax", "0");
                master_el.SetAttribute("otax", "0");
                master_el.SetAttribute("ptot", "0");
                master_el.SetAttribute("otot", "0");
                master_el.SetAttribute("otaxchg", "0");
                master_el.SetAttribute("taxtype", taxType);
                master_el.SetAttribute("histno", master_el.GetAttribute("repappfno"));
                //添加转单人调整
                master_el.SetAttribute("createby", "SYSTEMTRAN");
                master_el.SetAttribute("lasteditby", "SYSTEMTRAN");
                XmlNodeList nodeGroup = lDom.SelectNodes("//rs:data/z:row/z:row", nsmgr);
                System.Collections.IEnumerator ie1 = nodeGroup.GetEnumerator();
                while (ie1.MoveNext())
                {
                    el = (XmlElement)ie1.Current;
                    // Each item becomes an insert with its status flags and amounts reset to "0"
                    // and its BOM version cleared.
                    el.SetAttribute("editmode", "1");
                    el.SetAttribute("repapprino", "");
                    // oseqno keeps the source item's seqno after ChkSeqno, and the attachment
                    // update below joins on this value.
                    el.SetAttribute("oseqno", TypeCheck.ChkSeqno(el.GetAttribute("seqno")));
                    el.SetAttribute("zhuan", "0");
                    el.SetAttribute("finished", "0");
                    el.SetAttribute("openbom", "0");
                    el.SetAttribute("bomversion", "");
                    el.SetAttribute("utot", "0");
                    el.SetAttribute("mtot", "0");
                    el.SetAttribute("etot", "0");
                    el.SetAttribute("psum", "0");
                    el.SetAttribute("osum", "0");
                    el.SetAttribute("oprice", "0");
                    el.SetAttribute("otaxchg", "0");
                    //添加转单人调整
                    el.SetAttribute("createby", "SYSTEMTRAN");
                    el.SetAttribute("lasteditby", "SYSTEMTRAN");
                    el.SetAttribute("taxprice", "0");
                } // end of while ( ie1.MoveNext() )

                String retStr = VAgrprieditXML.SaveagrXML(lDom, DBStr);
                // Anything whose first two characters are not "ok" counts as failure and is
                // returned unchanged.
                if (TypeCheck.SubString(retStr, 0, 2) != "ok")
                {
                    // At this point lsqlcomm has run only the customer select, so this rollback
                    // covers none of the save's own writes.
                    SqlHelper.SqlRollback(lsqlcomm);
                    return retStr;
                }
                // Drops the three-character "ok:" prefix: from "ok:R15", taking from index 3
                // leaves "R15", the new record number.
                retStr = TypeCheck.SubString(retStr, 3, retStr.Length);
                // The same node list is walked a second time, now that the new items exist.
                ie1 = nodeGroup.GetEnumerator();
                while (ie1.MoveNext())
                {
                    el = (XmlElement)ie1.Current;
                    //发运单中的附件查询过来
                    lsqlcomm.CommandText = @"update arepapprii  set  arepapprii.filename=b.filename, arepapprii.filetype=b.filetype, arepapprii.note=b.note, arepapprii.pic=b.pic from arepappi b where  arepapprii.oseqno=b.seqno and arepapprii.oseqno='" + TypeCheck.ChkSeqno(el.GetAttribute("seqno")) + "' ";
                    lsqlcomm.ExecuteNonQuery();
                }
                //回写入发票汇通里的转订单号
                lsqlcomm.CommandText = "update arepapph set zhuanno='" + retStr + "' where repappfno='" + master_el.GetAttribute("repappfno") + "'";
                lsqlcomm.ExecuteNonQuery();
                SqlHelper.SqlCommit(lsqlcomm);
                return "ok:" + retStr;
            }

            catch (Exception ex)
            {
                SqlHelper.SqlRollback(lsqlcomm);
                return ex.Message;
            }
        }
    }

    /// <summary>
    /// Read-only lookups returning the rowset converted to XML text, or "error" if the query or
    /// conversion throws.
    /// </summary>
    public class VAgrfpdaysXML
    {
        /// <summary>
        /// Returns partno, perdsdate and perdedate for one part, using a bound parameter.
        /// </summary>
        public static string GetpartnodaysXML(string partno, string DBStr)
        {
            try
            {
                string lSql = "select partno,perdsdate,perdedate from abaproddocu where partno=@partno";
                DataSet Dset = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, lSql, new SqlParameter[] { new SqlParameter("@partno", partno) });
                return renrato.Components.common.ConvertXml.ConvertXmlString(Dset);
            }
            catch
            {
                return "error";
            }
        }
        /// <summary>
        /// Selects one aotsendi_v row by otsendno and sortno and adds the header's dodt and
        /// excrate, the product's base unit and its description, and the vendor name as fmvendname.
        /// The left joins keep the row even when those lookups find nothing.
        /// </summary>
        public static string GetotsendnoXML(string otsendno, string sortno, string DBStr)
        {
            try
            {

                string lSql = "SELECT a.*, b.unit AS baunit, dbo.abaunit.unitdesc AS baunitdesc, c.vendname AS fmvendname,  d.dodt AS dodt, d.excrate AS excrate FROM  dbo.aotsendi_v a  LEFT OUTER JOIN dbo.aotsendh d ON a.otsendno = d.otsendno  LEFT OUTER JOIN dbo.abaproddocu b ON a.partno = b.partno left outer join  dbo.abaunit on dbo.abaunit.unitno=b.unit  LEFT OUTER JOIN dbo.aacvend c ON a.fmvendno = c.vendno where a.otsendno=@otsendno and a.sortno=@sortno";
                DataSet Dset = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, lSql, new SqlParameter[] { new SqlParameter("@otsendno", otsendno), new SqlParameter("@sortno", sortno) });
                return renrato.Components.common.ConvertXml.ConvertXmlString(Dset);
            }
            catch
            {
                return "error";
            }
        }

    }
}
