/*
 * Loads, saves, searches and confirms a send document. Its header is stored in arepappsendh and
 * its item lines in arepappsendi, and all data moves as rowset XML: rs:data holds header z:row
 * elements, and each header z:row nests its item z:row elements. GetItem and GetselXML read from
 * views and attach, under each item or document row, an rs:data block of unit rows for that row's
 * part number. SaveagrXML applies a posted header and its items through one transactional command,
 * then either calls FlowConfirm directly or queues an asyalert entry, depending on what
 * DataTools.IsNoByFlow reports. FlowConfirm runs on the caller's command; it posts or reverses an
 * aaccpp/aaccpi voucher and the finished quantities of source lines, and it reports failure
 * through strings starting with "er", which SaveagrXML turns into a rollback.
 */
namespace renrato.Components.GR{
using System;
 
using System.Web;
 
using System.Xml ;
using System.Data ;
using System.Data.SqlClient ; 
using System.Collections.Generic;
using System.Text.RegularExpressions;
using com.midarex.elvavan.DataAccessLayer ;
using renrato.Components.common;
using renrato.Components.GM;
using renrato.Components.SY ;


/// <summary>
/// GR_GR_OT 的摘要描述
/// </summary>
public class VAgrsendXML{
   
    /// <summary>
    /// Function code passed to the flow checks, VasyDoFlow, GetNextFlow and the asydellog insert.
    /// Several SQL strings below spell 'GR_GR_OT' literally, so changing this constant does not
    /// change those statements.
    /// </summary>
    private const string Funcno = "GR_GR_OT"; 
    private static readonly string[] HeadFields = { "repapposref", "doby", "custno", "curcode", "excrate", "taxtype", "taxrate", "shiptono", "shipaddr", "remark", "note1", "note2", "psum", "ptax", "ptot", "osum", "otax", "otot", "otaxchg", "invoiceno", "fapiao", "fattn", "ffrom", "fto", "ftran", "fsecure", "fcust", "fpostal", "fhowto", "fproc", "lcbank", "fnote", "packnote1", "packnote2", "packnote3", "createby", "lasteditby", "volno", "ptaxchg" };
    private static readonly string[] ItemFields = { "oseqno", "osortno", "partno", "partdesc", "sortno", "opartno", "areastyle", "unit", "unitrate", "remark", "batno", "sboxno", "eboxno", "boxtype", "packtpno", "boxnw", "boxqty", "sidcode2", "area2", "orefno", "createby", "lasteditby", "oreftype", "fmvendno", "jhno", "taxprice", "seqno" };

    /// <summary>Sets the command's parameters: the document number and the row's named attributes.</summary>
    private static void SetParameters(SqlCommand cmd, string docuNo, XmlElement row, params string[] fields)
    {
        // The one transactional command is reused for many statements. Clearing first drops
        // parameters left by earlier statements or by FlowConfirm, which would otherwise be
        // declared twice under the same name.
        cmd.Parameters.Clear();
        cmd.Parameters.AddWithValue("@docuNo", docuNo);
        // GetAttribute returns an empty string for a missing attribute, so every listed field is
        // always bound, as "" when the row lacks it. For example, field "createby" is bound as
        // @createby.
        foreach (string f in fields) cmd.Parameters.AddWithValue("@" + f, row.GetAttribute(f));
    }
    //單身資料
    public static string GetItem(string otsendno, string DBStr)
    {
      XmlDocument pData = new XmlDocument();
      try
      {
            // A null document number becomes an empty string so the parameter always carries a
            // value; such a call then matches no header.
            string strSql = "select * from arepappsendlist_v where repapposno=@repapposno";
            DataSet MainDS = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, strSql, new SqlParameter[] { new SqlParameter("@repapposno", otsendno ?? "") });
            // Item rows carry the product's base unit and its description, the vendor name, and
            // the stock quantity held for the same vendor and part, ordered by sortno.
            strSql = @"select a.*,baunit=b.unit,baunitdesc=abaunit.unitdesc,fmvendname=c.vendname,goodqty=e.qty from 
arepappsendi_v a left outer join abaproddocu b on a.partno=b.partno 
 left outer join abaunit on abaunit.unitno=b.unit left outer join aacvend c on a.fmvendno=c.vendno 
 left outer join arepappsendh d on a.repapposno=d.repapposno left outer join astxlstore e on a.fmvendno=e.vendno and a.partno=e.partno
 where a.repapposno=@repapposno order by a.sortno";
            DataSet ChildDS = SqlHelper.ExecuteDataset(DBStr,CommandType.Text,strSql, new SqlParameter[] { new SqlParameter("@repapposno", otsendno ?? "") });
            // The XPath below expects the combined document to nest item z:row elements inside
            // header z:row elements.
            pData = ConvertXml.AddChildNodes(MainDS, ChildDS);
            MainDS.Dispose();
            XmlNamespaceManager mgr = ConvertXml.getNamespaceManager_rsz(pData.NameTable);
            // Selects item rows only, that is, z:row elements whose parent is a header z:row.
            XmlNodeList nl = pData.SelectNodes("//rs:data/z:row/z:row", mgr);
            for (int i = 0; i < nl.Count; i++)
            {
                XmlElement Parent = (XmlElement)nl[i];
                strSql = "select * from abaprodunit_v where partno=@partno";
                // One query per item row. Each pass replaces MainDS with that part's unit rows.
                MainDS = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, strSql, new SqlParameter[] { new SqlParameter("@partno", Parent.GetAttribute("partno")) });
                XmlDocument pChildData = ConvertXml.NodesToAttributes(MainDS);
                mgr = ConvertXml.getNamespaceManager_rsz(pChildData.NameTable);
                // Takes the rs:data element holding the unit rows of this part.
                XmlElement PRow = (XmlElement)pChildData.SelectSingleNode("//rs:data", mgr);
                // The node belongs to pChildData, so it is imported into pData before being
                // appended. Appending a node owned by another XmlDocument throws. Each item row
                // thus gains a nested rs:data of unit rows.
                XmlNode cloneNode = pData.ImportNode(PRow, true);
                Parent.AppendChild(cloneNode);
            }
            // Disposes the DataSet from the last loop pass, or the header DataSet again when there
            // were no items.
            MainDS.Dispose();
            ChildDS.Dispose();
            return pData.InnerXml;
      }
      catch
      {
          // Any failure yields the literal "error" instead of XML, with no detail of the cause.
          return "error";
      }
    }

    /// <summary>
    /// Returns "ok:" plus the document number on success. On failure it returns FlowConfirm's "er…"
    /// string or an exception message, after rolling back.
    /// </summary>
    public static string SaveagrXML(string strCON,string DBStr)
    {
        XmlDocument Content = new XmlDocument();
        string strSql = "";
        bool checkFlow = false;
        DateTime DocuDate; 
        // This parse and the header lookup run before the try block, so malformed XML throws
        // straight to the caller. A missing header row leaves Parent null, and the first
        // GetAttribute inside the try then fails into the rollback path.
        Content.LoadXml(strCON);
        XmlElement Parent = (XmlElement)Content.SelectSingleNode("//rs:data/z:row", ConvertXml.getNamespaceManager_rsz(Content.NameTable));
        // Every statement below, including the sequence number and FlowConfirm, runs on this one
        // command. Either SqlCommit or SqlRollback ends it.
        SqlCommand tranSQLCmd = SqlHelper.GetTranCommand1(DBStr); //IMS使用 
        try
        {
            string editmode = Parent.GetAttribute("editmode");
            VasyAlert vAlert = new VasyAlert();
            vAlert.setDBStr = DBStr;
            VasySeqNo vSeqno = new VasySeqNo();
            vSeqno.setDBStr = DBStr;
            string docuNo = "";
            // An empty repapposno means a new document. It takes the next REPAPPOSNO sequence
            // number, dated by the first ten characters of dodt when they form a date and by today
            // otherwise.
            if (Parent.GetAttribute("repapposno").Trim().Length == 0)
            {
                if (TypeCheck.IsDate(Parent.GetAttribute("dodt")) == false) DocuDate = DateTime.Today;
                else DocuDate = Convert.ToDateTime(TypeCheck.SubString(Parent.GetAttribute("dodt"), 0, 10));
                // Numbering runs on the transactional command, so a rollback also covers the
                // number drawn here.
                docuNo = vSeqno.NextSeqno("REPAPPOSNO", DocuDate, tranSQLCmd);
            }
            else docuNo = Parent.GetAttribute("repapposno");
            


            // Re-reads the same attribute as earlier; the local editmode is what the posting
            // switch and VasyDoFlow use later.
            editmode = Parent.GetAttribute("editmode");
            // The flow check is skipped for inserts because the header row does not exist yet; for
            // inserts it is recomputed after the items are saved. checkFlow is true when
            // IsNoByFlow returns false.
            if (editmode != "1")
                checkFlow = (!DataTools.IsNoByFlow(Funcno, DBStr, "repapposno='" + docuNo + "'", "arepappsendh", tranSQLCmd));
            // Header modes are "1" insert, "2" update and "3" delete. Any other value leaves the
            // header untouched but still processes the item rows.
            switch (Parent.GetAttribute("editmode"))
            {
                case "1":
                    strSql = @"insert arepappsendh(repapposno,repapposref,dodt,doby,duedt,custno,curcode,excrate,taxtype,taxrate,shiptono,shipaddr,remark,note1,note2,psum,ptax,ptot,osum,otax,otot,otaxchg,invoiceno,fapiao,fattn,ffrom,fto,ftran,fsecure,fcust,fpostal,fhowto,fshiptime,fproc,lcbank,fnote,packnote1,packnote2,packnote3,createby,lasteditby,volno,ptaxchg) values(@docuNo,@repapposref,@dodt,@doby,@duedt,@custno,@curcode,@excrate,@taxtype,@taxrate,@shiptono,@shipaddr,@remark,@note1,@note2,@psum,@ptax,@ptot,@osum,@otax,@otot,@otaxchg,@invoiceno,@fapiao,@fattn,@ffrom,@fto,@ftran,@fsecure,@fcust,@fpostal,@fhowto,@fshiptime,@fproc,@lcbank,@fnote,@packnote1,@packnote2,@packnote3,@createby,@lasteditby,@volno,@ptaxchg)";
                    SetParameters(tranSQLCmd, docuNo, Parent, HeadFields);
                    // Dates are bound as their first ten characters, dropping any time part.
                    tranSQLCmd.Parameters.AddWithValue("@dodt", TypeCheck.SubString(Parent.GetAttribute("dodt"), 0, 10));
                    tranSQLCmd.Parameters.AddWithValue("@duedt", TypeCheck.SubString(Parent.GetAttribute("duedt"), 0, 10));
                    // The insert stores fshiptime whole, while the update binds only its first ten
                    // characters.
                    tranSQLCmd.Parameters.AddWithValue("@fshiptime", Parent.GetAttribute("fshiptime"));
                    tranSQLCmd.CommandText = strSql;
                    tranSQLCmd.ExecuteNonQuery();
                    break;
                case "2":
                    // With checkFlow false, a document that may already be confirmed is first
                    // reversed by FlowConfirm with doType 0, which undoes its voucher and finished
                    // quantities.
                    if (!checkFlow)
                    {
                        strSql = FlowConfirm(docuNo, 0, tranSQLCmd);
                        // FlowConfirm returns "er:10" when the voucher has been processed further
                        // and "err" on an exception. Both start with "er", so either one rolls
                        // back everything and returns that string to the caller.
                        if (TypeCheck.SubString(strSql, 0, 2) == "er") { SqlHelper.SqlRollback(tranSQLCmd); return strSql; }
                    }
                    strSql = "update arepappsendh set repapposref=@repapposref" +
                          ",dodt=@dodt" +
                          ",duedt=@duedt" +


                          ",doby=@doby" +
                          ",custno=@custno" +
                          ",curcode=@curcode" +
                          ",excrate=@excrate" +
                          ",taxtype=@taxtype" +
                          ",taxrate=@taxrate" +
                          ",shiptono=@shiptono" +
                          ",shipaddr=@shipaddr" +
                          ",remark=@remark" +
                          ",note1=@note1" +
                          ",note2=@note2" +
                          ",psum=@psum" +
                          ",ptax=@ptax" +
                          ",ptot=@ptot" +
                          ",osum=@osum" +
                          ",otax=@otax" +
                          ",otot=@otot" +
                          ",otaxchg=@otaxchg" +
                          ",invoiceno=@invoiceno" +
                          ",fapiao=@fapiao" +
                          ",fattn=@fattn" +
                          ",ffrom=@ffrom" +
                          ",fto=@fto" +
                          ",ftran=@ftran" +
                          ",fsecure=@fsecure" +
                          ",fcust=@fcust" +
                          ",fpostal=@fpostal" +
                          ",fhowto=@fhowto" +
                          ",packnote1=@packnote1" +
                          ",packnote2=@packnote2" +
                          ",packnote3=@packnote3" +
                          ",fshiptime=@fshiptime" +
                          ",fproc=@fproc" +
                          ",lcbank=@lcbank" +
                          ",fnote=@fnote" +
                          ",lasteditby=@lasteditby" +
                          ",lasteditdt=getdate(),volno=@volno" +
                          ",ptaxchg=@ptaxchg" +
                          " where repapposno=@docuNo";
                    // Rebinding here also clears the @otSendno parameter that FlowConfirm left on
                    // the command.
                    SetParameters(tranSQLCmd, docuNo, Parent, HeadFields);
                    tranSQLCmd.Parameters.AddWithValue("@dodt", TypeCheck.SubString(Parent.GetAttribute("dodt"), 0, 10));
                    tranSQLCmd.Parameters.AddWithValue("@duedt", TypeCheck.SubString(Parent.GetAttribute("duedt"), 0, 10));
                    tranSQLCmd.Parameters.AddWithValue("@fshiptime", TypeCheck.SubString(Parent.GetAttribute("fshiptime"), 0, 10));

                    tranSQLCmd.CommandText = strSql;
                    tranSQLCmd.ExecuteNonQuery();
                    break;
                case "3":
                    if (!checkFlow)
                    {
                        strSql = FlowConfirm(docuNo, 0, tranSQLCmd);
                        if (TypeCheck.SubString(strSql, 0, 2) == "er") { SqlHelper.SqlRollback(tranSQLCmd); return strSql; }
                    }
                    // The deletes match on the posted repapposno attribute, while the alert
                    // removal and the log entry use @docuNo. For an existing document, both values
                    // are the same string.
                    SetParameters(tranSQLCmd, docuNo, Parent, "repapposno", "deldoby");
                    // The deletion log remark is the customer name, a fixed label and psum.
                    tranSQLCmd.Parameters.AddWithValue("@remark", Parent.GetAttribute("custname") + " 金額:" + Parent.GetAttribute("psum"));
                    tranSQLCmd.CommandText = "delete arepappsendh where repapposno=@repapposno";
                    tranSQLCmd.ExecuteNonQuery();
                    tranSQLCmd.CommandText = "delete arepappsendi where repapposno=@repapposno";
                    tranSQLCmd.ExecuteNonQuery();
                    tranSQLCmd.CommandText = "delete arepappsendhist where repapposno=@repapposno";
                    tranSQLCmd.ExecuteNonQuery();
                    // Removes this document's pending alerts so that none is left pointing at a
                    // deleted document.
                    tranSQLCmd.CommandText = "delete asyalert where refno=@docuNo and funcno='GR_GR_OT'";
                    tranSQLCmd.ExecuteNonQuery();
                    tranSQLCmd.CommandText = "insert into asydellog (refno,funcno,userno,remark) values(@docuNo,'" + Funcno + "',@deldoby,@remark)";
                    tranSQLCmd.ExecuteNonQuery();
                    // A deletion skips the item loop and the alert switch and goes straight to
                    // commit and VasyDoFlow, which still receives editmode "3".
                    goto DBerror;
                default: break;
            }

            //insert or update arepappsendi

            XmlNodeList ChildNL = Content.SelectNodes("//xml/rs:data/z:row/z:row", ConvertXml.getNamespaceManager_rsz(Content.NameTable));
            // The XPath requires the root element to be named xml. Item rows are z:row elements
            // nested in the header z:row.
            foreach (XmlElement Child in ChildNL)
            {
                // A blank vendor becomes "ZZZZ" in the XML itself before binding, so saved item
                // rows never carry an empty fmvendno.
                if (Child.GetAttribute("fmvendno").Trim() == "") Child.SetAttribute("fmvendno", "ZZZZ"); 

                SetParameters(tranSQLCmd, docuNo, Child, ItemFields);
                // Item modes are "0", which only re-sorts by seqno, "1" insert, "2" update and "3"
                // delete. Rows with any other mode are left alone.
                switch (Child.GetAttribute("editmode"))
                {
                    case "0":
                        tranSQLCmd.CommandText = "update arepappsendi set sortno=@sortno where seqno=@seqno";
                        tranSQLCmd.ExecuteNonQuery();
                        break;
                    case "1":
                        strSql = "insert arepappsendi(oseqno,osortno,repapposno,partno,partdesc,sortno,opartno,areastyle,qty,unit," +
                                 "unitrate,oprice,salerate,remark,osum,psum,batno,sboxno,eboxno,boxtype,packtpno,boxnw,boxqty," +
                                 "sidcode2,area2,orefno,createby,lasteditby,oreftype,fmvendno,jhno,taxprice) values(@oseqno,@osortno" +
                                 ",@docuNo" +
                                 ",@partno" +
                                 ",@partdesc" +
                                 ",@sortno" +
                                 ",@opartno" +
                                 ",@areastyle" +
                                 ",'" + TypeCheck.ToDouble(Child.GetAttribute("qty")) +
                                 "',@unit" +
                                 ",@unitrate" +
                                 "," + TypeCheck.ToDouble(Child.GetAttribute("oprice")) +
                                 ",'" + TypeCheck.ToDouble(Child.GetAttribute("salerate")) +
                                 "',@remark" +
                                 "," + TypeCheck.ToDouble(Child.GetAttribute("osum")) +
                                 "," + TypeCheck.ToDouble(Child.GetAttribute("psum")) +
                                 ",@batno" +
                                 ",@sboxno" +
                                 ",@eboxno" +
                                 ",@boxtype" +
                                 ",@packtpno" +
                                 ",@boxnw" +
                                 ",@boxqty" +
                                 ",@sidcode2" +
                                 ",@area2" +
                                 ",@orefno" +
                                 ",@createby" +
                                 ",@lasteditby" +
                                 ",@oreftype" +
                                 ",@fmvendno" +
                                 ",@jhno" +
                                 ",@taxprice)";
                        // Only inserts replace the bound oseqno with the result of
                        // TypeCheck.ChkSeqno. The update in mode "2" stores the attribute as
                        // posted.
                        tranSQLCmd.Parameters["@oseqno"].Value = TypeCheck.ChkSeqno(Child.GetAttribute("oseqno"));
                        tranSQLCmd.CommandText = strSql;
                        tranSQLCmd.ExecuteNonQuery();
                        break;
                    case "2":
                        strSql = "update arepappsendi set oseqno=@oseqno" +
                                 ",osortno=@osortno" +
                                 ",partno=@partno" +
                                 ",partdesc=@partdesc" +
                                 ",opartno=@opartno" +
                                 ",areastyle=@areastyle" +
                                 ",qty='" + TypeCheck.ToDouble(Child.GetAttribute("qty")) +
                                 "',unit=@unit" +
                                 ",unitrate=@unitrate" +
                                 ",oprice=" + TypeCheck.ToDouble(Child.GetAttribute("oprice")) +
                                 ",salerate='" + TypeCheck.ToDouble(Child.GetAttribute("salerate")) +
                                 "',remark=@remark" +
                                 ",osum=" + TypeCheck.ToDouble(Child.GetAttribute("osum")) +
                                 ",psum=" + TypeCheck.ToDouble(Child.GetAttribute("psum")) +
                                 ",batno=@batno" +
                                 ",sboxno=@sboxno" +
                                 ",eboxno=@eboxno" +
                                 ",boxtype=@boxtype" +
                                 ",packtpno=@packtpno" +
                                 ",boxnw=@boxnw" +
                                 ",boxqty=@boxqty" +
                                 ",sidcode2=@sidcode2" +
                                 ",area2=@area2" +
                                 ",orefno=@orefno" +
                                 ",lasteditby=@lasteditby" +
                                 ",lasteditdt=getdate(),oreftype=@oreftype" +
                                 ",fmvendno=@fmvendno" +
                                 ",jhno=@jhno" +
                                 ",taxprice=@taxprice" +
                                 " where seqno=@seqno";
                        tranSQLCmd.CommandText = strSql;
                        tranSQLCmd.ExecuteNonQuery();
                        break;
                    case "3":
                        tranSQLCmd.CommandText = "delete arepappsendi where seqno=@seqno";
                        tranSQLCmd.ExecuteNonQuery();
                        break;
                    default: break;
                }
            }

            // Clears the item parameters and binds @docuNo and @createby for the alert and posting
            // statements below.
            SetParameters(tranSQLCmd, docuNo, Parent, "createby");
            // Modification remark: the editor's user number followed by the configured "modifyno"
            // text.
            tranSQLCmd.Parameters.AddWithValue("@modifyremark", Parent.GetAttribute("lasteditby") + ERPConfig.GetString("modifyno"));
            switch (editmode)
            {
                case "1":
                        // Recomputed now that the new header and items exist. If the document is
                        // flow-exempt, it is marked dook=1 and posted at once by FlowConfirm with
                        // doType 1. Otherwise an approval alert is queued.
                        checkFlow=!DataTools.IsNoByFlow(Funcno,DBStr,"repapposno='" + docuNo + "'","arepappsendh",tranSQLCmd );
                        if (!checkFlow)
                        {
                            tranSQLCmd.CommandText = "update arepappsendh set dook=1 where repapposno=@docuNo";
                            tranSQLCmd.ExecuteNonQuery();
                            strSql = FlowConfirm(docuNo, 1, tranSQLCmd);
                            if (TypeCheck.SubString(strSql, 0, 2) == "er") { SqlHelper.SqlRollback(tranSQLCmd); return strSql; }
                        }
                        else
                        {
                            // tranfrom selects the alert remark. An empty value gets the
                            // configured "addno" text. Every other value, including "1", gets
                            // "sendbill". A value of only spaces is not "" here, and after
                            // trimming it is not "1", so it reaches the final branch.
                            if (Parent.GetAttribute("tranfrom") == "")
                            {
                                tranSQLCmd.CommandText = "delete asyalert where funcno='GR_GR_OT' and refno=@docuNo";
                                tranSQLCmd.ExecuteNonQuery();

                                // The alert's dotype comes from GetNextFlow for this function; its
                                // remark is the configured "addno" text.
                                tranSQLCmd.CommandText = "insert asyalert(refno,funcno,reffld,dotype,refby,refcreateby,remark)values(@docuNo,'GR_GR_OT','repapposno','" + vAlert.GetNextFlow(tranSQLCmd, Funcno, "m") + "',@createby,@createby,N'" + ERPConfig.GetString("addno") + "')";
                            }
                            else if (Parent.GetAttribute("tranfrom").Trim() == "1")
                            {
                                tranSQLCmd.CommandText = "delete asyalert where funcno='GR_GR_OT' and refno=@docuNo";

                                tranSQLCmd.ExecuteNonQuery();

                                tranSQLCmd.CommandText = "insert asyalert(refno,funcno,reffld,dotype,refby,refcreateby,remark)values(@docuNo,'GR_GR_OT','repapposno','" + vAlert.GetNextFlow(tranSQLCmd, Funcno, "m") + "',@createby,@createby,N'" + ERPConfig.GetString("sendbill") + "')";
                            }
                            else
                            {
                                tranSQLCmd.CommandText = "delete asyalert where funcno='GR_GR_OT' and refno=@docuNo";
                                tranSQLCmd.ExecuteNonQuery();
                                tranSQLCmd.CommandText = "insert asyalert(refno,funcno,reffld,dotype,refby,refcreateby,remark)values(@docuNo,'GR_GR_OT','repapposno','" + vAlert.GetNextFlow(tranSQLCmd, Funcno, "m") + "',@createby,@createby,N'" + ERPConfig.GetString("sendbill") + "')";
                            }
                            // Runs whichever alert insert the branch above set up, after the old
                            // alerts for this document were removed.
                            tranSQLCmd.ExecuteNonQuery();
                        }
                        break;
                    case "2":
                        checkFlow=!DataTools.IsNoByFlow(Funcno,DBStr,"repapposno='" + docuNo + "'","arepappsendh",tranSQLCmd );
                        if (!checkFlow)
                        {
                            // One batch removes any pending alert and marks the header confirmed,
                            // before FlowConfirm posts the voucher and finished quantities.
                            tranSQLCmd.CommandText = "delete asyalert where funcno='GR_GR_OT' and refno=@docuNo;update arepappsendh set dook=1 where repapposno=@docuNo";
                            tranSQLCmd.ExecuteNonQuery();

                            strSql = FlowConfirm(docuNo, 1, tranSQLCmd);
                            if (TypeCheck.SubString(strSql, 0, 2) == "er") { SqlHelper.SqlRollback(tranSQLCmd); return strSql; }
                        }
                        else
                        {
                            tranSQLCmd.CommandText = "delete asyalert where funcno='GR_GR_OT' and refno=@docuNo";
                            tranSQLCmd.ExecuteNonQuery();

                            // For a flow-controlled update, the alert is replaced with one whose
                            // remark is @modifyremark.
                            tranSQLCmd.CommandText = "insert asyalert(refno,funcno,reffld,dotype,refby,refcreateby,remark)values(@docuNo,'GR_GR_OT','repapposno','" + vAlert.GetNextFlow(tranSQLCmd, Funcno, "m") + "',@createby,@createby,@modifyremark)";
                            tranSQLCmd.ExecuteNonQuery();
                        }
                        break;
                    default:
                        break;
                }


            // Reached both by falling through and by the goto from the delete branch.
            DBerror:
            //IMS使用
            SqlHelper.SqlCommit(tranSQLCmd);
            // VasyDoFlow is built from DBStr rather than the transactional command, and it runs
            // only after the commit above.
            VasyDoFlow pVasyDoFlow = new VasyDoFlow(Funcno, DBStr, "arepappsendh", "repapposno", docuNo, "m",editmode);
            pVasyDoFlow.DoWithFlow();

            // Only newly inserted documents are passed to VAbiEIPXML.SetGRotsend.
            if (editmode == "1") VAbiEIPXML.SetGRotsend(docuNo, "", DBStr);
                
            return "ok:"+docuNo;

        }
        catch (Exception se)
        {
            SqlHelper.SqlRollback(tranSQLCmd); //IMS使用
            // The exception message itself becomes the result string, so callers tell success
            // apart by the "ok:" prefix.
            return se.Message;
        }
    }

    /// <summary>
    /// Returns rowset XML of confirmed, unfinished documents that match the SEARCH filters, each
    /// row with its part's unit rows nested. On failure it returns an exception message.
    /// </summary>
    public static string GetselXML(string strCON, string DBStr)
    {
        XmlNamespaceManager pNSM;
        XmlElement pData, pRow;
        string strWhere = "";
        string strWhere2 = "";
        DataRow[] rowcount;
        DataTable dtable = null;
        DataTable dtable2 = null;
        List<SqlParameter> whereParams = new List<SqlParameter>();

        try
        {
            XmlDocument p_contentXMLDoc = new XmlDocument();
            
            p_contentXMLDoc.LoadXml(strCON);
            pNSM = ConvertXml.getNamespaceManager_rsz(p_contentXMLDoc.NameTable);
            
            // Base filter: only confirmed (dook=1) and unfinished (finished=0) rows.
            strWhere = "where dook=1 and finished=0 ";
            pData = (XmlElement)p_contentXMLDoc.SelectSingleNode("//SEARCH", pNSM);
            // Each non-blank bound adds an inclusive comparison with its own parameter. For
            // example, fcustno "A" and tcustno "C" add custno>=@fcustno and custno<=@tcustno; a
            // blank bound adds nothing.
            if (pData.GetAttribute("fcustno").Trim().Length > 0) { strWhere = strWhere + " and custno>=@fcustno"; whereParams.Add(new SqlParameter("@fcustno", pData.GetAttribute("fcustno"))); }
            if (pData.GetAttribute("tcustno").Trim().Length > 0) { strWhere = strWhere + " and custno<=@tcustno"; whereParams.Add(new SqlParameter("@tcustno", pData.GetAttribute("tcustno"))); }
            if (pData.GetAttribute("fdodt").Trim().Length > 0) { strWhere = strWhere + " and dodt>=@fdodt"; whereParams.Add(new SqlParameter("@fdodt", pData.GetAttribute("fdodt"))); }
            if (pData.GetAttribute("tdodt").Trim().Length > 0) { strWhere = strWhere + " and dodt<=@tdodt"; whereParams.Add(new SqlParameter("@tdodt", pData.GetAttribute("tdodt"))); }
            if (pData.GetAttribute("fduedt").Trim().Length > 0) { strWhere = strWhere + " and duedt>=@fduedt"; whereParams.Add(new SqlParameter("@fduedt", pData.GetAttribute("fduedt"))); }
            if (pData.GetAttribute("tduedt").Trim().Length > 0) { strWhere = strWhere + " and duedt<=@tduedt"; whereParams.Add(new SqlParameter("@tduedt", pData.GetAttribute("tduedt"))); }
            if (pData.GetAttribute("fpartno").Trim().Length > 0) { strWhere = strWhere + " and partno>=@fpartno"; whereParams.Add(new SqlParameter("@fpartno", pData.GetAttribute("fpartno"))); }
            if (pData.GetAttribute("tpartno").Trim().Length > 0) { strWhere = strWhere + " and partno<=@tpartno"; whereParams.Add(new SqlParameter("@tpartno", pData.GetAttribute("tpartno"))); }
            if (pData.GetAttribute("fbatno").Trim().Length > 0) { strWhere = strWhere + " and batno>=@fbatno"; whereParams.Add(new SqlParameter("@fbatno", pData.GetAttribute("fbatno"))); }
            if (pData.GetAttribute("tbatno").Trim().Length > 0) { strWhere = strWhere + " and batno<=@tbatno"; whereParams.Add(new SqlParameter("@tbatno", pData.GetAttribute("tbatno"))); }
            // Style "1" keeps only rows with a positive quantity that is not yet fully finished.
            if (pData.GetAttribute("style") == "1") strWhere += " and qty>0 and qty>finqty ";
            // The filter is copied before any ORDER BY because the second statement places it
            // inside a derived table, where SQL Server rejects ORDER BY without TOP.
            strWhere2 = strWhere;
            // orderby is appended only when it consists of word characters, whitespace, commas and
            // dots. "custno desc, dodt" passes; a value containing a semicolon or a quote is
            // ignored.
            if (pData.GetAttribute("orderby").Trim().Length > 0 && Regex.IsMatch(pData.GetAttribute("orderby"), @"^[\w\s,\.]+$")) strWhere = strWhere + " order by " + pData.GetAttribute("orderby");
            
            
            SqlCommand dbCommand = SqlHelper.GetCommand1(DBStr);
            dbCommand.CommandType = CommandType.Text;
            // Both statements of the batch use the same filter text, so each parameter is bound
            // once and read by both.
            dbCommand.Parameters.AddRange(whereParams.ToArray());
            
                // Returns two result sets: the matching rows, then the unit rows of every distinct
                // partno among them.
                dbCommand.CommandText="select * from arepappsend_v "+strWhere+" ;select * from abaprodunit_v inner join  (select distinct partno from arepappsend_v "+strWhere2+") f on abaprodunit_v.partno=f.partno" ;
                DataSet MainDS = new DataSet();
                SqlDataAdapter da = new SqlDataAdapter(dbCommand);
                da.Fill(MainDS);
                dtable = MainDS.Tables[0];
                dtable2 = MainDS.Tables[1];
               
           
            // Reloads the document with the ConvertXml.initData skeleton; the rs:data built below
            // is appended to its root.
            p_contentXMLDoc.LoadXml(ConvertXml.initData);
            pData = p_contentXMLDoc.CreateElement("rs", "data", "urn:schemas-microsoft-com:rowset");//接 Node
            for (int i = 0; i <= dtable.Rows.Count - 1; i++)
            {
                pRow = p_contentXMLDoc.CreateElement("z", "row", "#RowsetSchema");
                // Null columns are skipped, so a missing attribute means NULL rather than an empty
                // value.
                for (int j = 0; j <= dtable.Columns.Count - 1; j++) if (!Convert.IsDBNull(dtable.Rows[i][j])) pRow.SetAttribute(dtable.Columns[j].ColumnName, dtable.Rows[i][j].ToString());


                XmlElement childData = p_contentXMLDoc.CreateElement("rs", "data", "urn:schemas-microsoft-com:rowset"); 

                // Picks the unit rows for this row's partno. Every row gets an rs:data child,
                // which stays empty when its part has no units.
                rowcount = dtable2.Select("partno='" + dtable.Rows[i]["partno"].ToString() + "'");
                for (int kk = 0; kk <= rowcount.Length - 1; kk++)
                {

                    XmlElement pRow2 = p_contentXMLDoc.CreateElement("z", "row", "#RowsetSchema");

                    for (int j = 0; j <= dtable2.Columns.Count - 1; j++) if (!Convert.IsDBNull(rowcount[kk][j])) pRow2.SetAttribute(dtable2.Columns[j].ColumnName, rowcount[kk][j].ToString());

                    childData.AppendChild(pRow2);
                }

                pRow.AppendChild(childData);
                pData.AppendChild(pRow);

            }
            p_contentXMLDoc.DocumentElement.AppendChild(pData);

            return p_contentXMLDoc.InnerXml;

        }
        catch (Exception se)
        {
            return se.Message;
        }
    }

    /// <summary>
    /// With doType 1 it posts: a voucher when the customer and company settings call for one, plus
    /// finished quantities. Any other doType reverses both. It returns "" on success, "er:10" when
    /// the voucher was processed further and "err" on an exception, and leaves rollback to the
    /// caller.
    /// </summary>
    public static string FlowConfirm(string otSendno, byte doType, SqlCommand command)
    {
        XmlDocument pData = new XmlDocument();
        XmlNamespaceManager mgr;
        XmlNodeList nl;
        XmlElement Parent;
        bool acYN = false;
        string acno = "", acno2 = "", curCode = "";
        double ptot = 0, ppsc = 0, potax = 0, excrate = 0, pptax =0;
        DateTime chgDate = DateTime.Today;
        string custno = "", cpNo = "", volNo = "";
        int partCnt = 0;
   
        bool findYN = false;

        try
        {
            // Clearing drops the caller's parameters. SaveagrXML rebinds afterwards through
            // SetParameters.
            command.Parameters.Clear();
            command.Parameters.AddWithValue("@otSendno", otSendno);
            // Columns are read by position, so the select order must match the indexes below. The
            // date is converted with style 121 so that its first ten characters give the date.
            command.CommandText ="select b.monthtran,b.acno,a.ptot,convert(varchar(10),a.dodt,121),a.volno,"+
                "a.custno,a.curcode,a.otot,a.otax,a.excrate,a.cpno,a.ptax from arepappsendh a left outer join "+
                "aaccust b on a.custno=b.custno where a.repapposno=@otSendno";
                DataSet resultDS = new DataSet();
                SqlDataAdapter sqlDA = new SqlDataAdapter(command);
                sqlDA.Fill(resultDS);
           
            if (resultDS.Tables[0].Rows.Count > 0)
            {
                //應收月加工
                acYN = !Convert.ToBoolean(resultDS.Tables[0].Rows[0][0]);
                ptot = Convert.ToDouble(resultDS.Tables[0].Rows[0][2]);
                chgDate = Convert.ToDateTime(resultDS.Tables[0].Rows[0][3]);
                volNo = Convert.ToString(resultDS.Tables[0].Rows[0][4]);
                custno = Convert.ToString(resultDS.Tables[0].Rows[0][5]);
                curCode = Convert.ToString(resultDS.Tables[0].Rows[0][6]);
                // ppsc holds otot, potax holds otax and pptax holds ptax. These become the
                // original-currency debit, the tax credit and the local tax credit.
                ppsc =Convert.ToDouble(resultDS.Tables[0].Rows[0][7]);
                potax =Convert.ToDouble(resultDS.Tables[0].Rows[0][8]);
                excrate =Convert.ToDouble(resultDS.Tables[0].Rows[0][9]);
                acno= Convert.ToString(resultDS.Tables[0].Rows[0][1]).Trim();
                cpNo =Convert.ToString(resultDS.Tables[0].Rows[0][10]);
                pptax = Convert.ToDouble(resultDS.Tables[0].Rows[0][11]);
                
            }

            //代送月加工
            command.CommandText = "select inouttocp,recvouacno,outtaxacno from asycomppara1";
                resultDS = new DataSet();
                sqlDA = new SqlDataAdapter(command);
                sqlDA.Fill(resultDS);
               

            // The else belongs to the inner if. So when inouttocp is false, no voucher is made;
            // when asycomppara1 has no row, acYN keeps the customer's value.
            if (resultDS.Tables[0].Rows.Count > 0) if (Convert.ToBoolean(resultDS.Tables[0].Rows[0][0]))
                {
                    // The debit account is the company receivable prefix joined to the customer
                    // account. For example, prefix "AB" and customer account "12" give "AB12".
                    acno = resultDS.Tables[0].Rows[0][1].ToString().Trim() +acno.Trim() ;
                    acno2 = resultDS.Tables[0].Rows[0][2].ToString() ;
                }
                else acYN = false;

            //arepappsendi carry
            command.CommandText = "select sendqty=a.qty*a.unitrate,a.partno,a.partdesc,a.oprice,a.psum,a.osum,"+
                "partacno=rtrim(c.outstoacno)+ltrim(b.acno),a.oreftype,a.orefno,d.storetype,"+ 
                 "a.oseqno,a.unit,a.unitrate,a.salerate,e.custno,a.fmvendno from arepappsendi a "+
                 "left outer join abaproddocu b on a.partno=b.partno left outer join abaprodtype c "+
                "on b.mattpno=c.mattpno left outer join aacvend d on a.fmvendno=d.vendno "+
                "inner join arepappsendh e on a.repapposno=e.repapposno  where a.repapposno=@otSendno";
                resultDS = new DataSet();
                sqlDA = new SqlDataAdapter(command);
                sqlDA.Fill(resultDS);
               
                            
                        pData.LoadXml(ConvertXml.NodesToAttributes2(resultDS));
                        mgr = ConvertXml.getNamespaceManager_rsz(pData.NameTable);
                        nl = pData.SelectNodes("//z:row", mgr);
       
            if (doType == 1)
            {
                
                //複制單身
                if (acYN)
                {
                    //新增
                    VasySeqNo vBseq=new VasySeqNo ();vBseq.setDBStr=command.Connection.ConnectionString ;
                    // A new voucher number comes from the CPNO_ sequence of the header's volno,
                    // dated by the header date. It replaces any cpno read from the header.
                    cpNo = vBseq.NextSeqno("CPNO_" + volNo, chgDate, command);
                    VasyAlert vAlert = new VasyAlert(); vAlert.setDBStr =command.Connection.ConnectionString ;
                    // findYN is true when voucher making is flow-controlled. The voucher is then
                    // inserted unconfirmed with an AC_VO_MAKEALL alert; otherwise it is inserted
                    // with dook=1 and no alert.
                    findYN = (!DataTools.IsNoByFlow("AC_VO_MAKEALL", command.Connection.ConnectionString, "cpno='" + cpNo + "'", "aaccpp", command));
                    if (findYN)
                    {
                        command.CommandText ="insert aaccpp(cpno,volno,custno,curtype,dodt,pcredit,pdebit,"+
                        "createby,lasteditby,fromtable,fromfld,fromref,cpnofld)values('" + cpNo + "','" + volNo + "','" + custno + 
                        "',1,'" + chgDate.ToString("yyyy/MM/dd") + "'," + ptot + "," + ptot + ",'SYSTEMTRAN','SYSTEMTRAN','arepappsendh','repapposno',@otSendno,'cpno') ;delete from asyalert where funcno='AC_VO_MAKEALL' and refno='"+cpNo +
                        "' ;insert asyalert(refno,funcno,reffld,dotype,refby,refcreateby,remark)values('"+cpNo +
                        "','AC_VO_MAKEALL','cpno','"+vAlert.GetNextFlow(command,"AC_VO_MAKEALL","m")+
                        "','SYSTEMTRAN','SYSTEMTRAN',N'" + ERPConfig.GetString("otsendacno") + "')" ;
                        command.ExecuteNonQuery();
                    }
                    else
                    {
                        command.CommandText ="insert aaccpp(cpno,volno,custno,curtype,dodt,pcredit,pdebit,"+
                        "createby,lasteditby,dook,fromtable,fromfld,fromref,cpnofld)values('" + cpNo + "','" + volNo + "','" + custno + 
                        "',1,'" + chgDate.ToString("yyyy/MM/dd") + "'," + ptot + "," + ptot + ",'SYSTEMTRAN','SYSTEMTRAN',1,'arepappsendh','repapposno',@otSendno,'cpno')" ;
                        command.ExecuteNonQuery();
                    }
                    partCnt = 1;
                    command.CommandText = "insert aaccpi(cpno,sortno,acno,odebit,curcode,exrate,pdebit,createby,lasteditby) values('"
                                        + cpNo + "',1,'" + acno +
                                        "'," + ppsc + ",'" + curCode + "'," + excrate + "," + ptot +
                                         ",'SYSTEMTRAN','SYSTEMTRAN')";
                    command.ExecuteNonQuery();

                    if (potax > 0)
                    {
                        partCnt++;
                        command.CommandText = "insert aaccpi(cpno,sortno,acno,ocredit,curcode,exrate,pcredit,createby,lasteditby) values('"
                                        + cpNo + "',2,'" + acno2 +
                                        "'," + potax + ",'" + curCode + "'," + excrate + "," + pptax +
                                         ",'SYSTEMTRAN','SYSTEMTRAN')";

                        command.ExecuteNonQuery();

                    }
                    // The header keeps the voucher number so that a later reversal can find and
                    // remove it.
                    command.CommandText ="update arepappsendh set cpno='"+cpNo +"' where repapposno=@otSendno";
                    command.ExecuteNonQuery();
                    
                }


                for (int i = 0; i < nl.Count; i++)
                {
                    Parent = (XmlElement)nl[i];
                    
                    if (acYN)
                    {
                        partCnt++;
                        // Each item credits its part account. The price is oprice times salerate
                        // over 100; for example, oprice 50 and salerate 80 give 40.
                        command.CommandText = "insert aaccpi(cpno,sortno,acno,ocredit,curcode,exrate,pcredit,qty,price,partno,remark,createby,lasteditby) values('"
                                        + cpNo + "'," + partCnt + ",N'" + Parent.GetAttribute("partacno") +
                                        "'," + Parent.GetAttribute("osum") + ",'" + curCode + "','" + excrate + "'," + Parent.GetAttribute("psum") +
                                         "," + Parent.GetAttribute("sendqty") + "," + double.Parse(Parent.GetAttribute("oprice")) * double.Parse(Parent.GetAttribute("salerate")) / 100 + ",N'" +
                                         Parent.GetAttribute("partno") + "',N'" + Parent.GetAttribute("partdesc").Replace("'", "''") +
                                         "','SYSTEMTRAN','SYSTEMTRAN')";
                        command.ExecuteNonQuery();
                    }

                    // Only items copied from a "repappos" source, compared case-insensitively,
                    // with an orefno longer than two characters update source quantities.
                    if (Parent.GetAttribute("oreftype").Trim().ToLower() == "repappos" && Parent.GetAttribute("orefno").Trim().Length > 2)
                    {
                        // Adds the sent quantity in each target row's own units. For example,
                        // sendqty 12 with a unitrate of 4 adds 3 to finqty.
                        command.CommandText = "update arepapprii set finqty=finqty+("+double.Parse(Parent.GetAttribute("sendqty"))+")/unitrate where seqno='" + Parent.GetAttribute("oseqno") + "'"; command .ExecuteNonQuery();
                        // The upstream arepappi row is matched by formatting its seqno inside
                        // braces, the form stored in arepapprii.oseqno.
                        command.CommandText = "update arepappi set finqty=finqty+("+double.Parse(Parent.GetAttribute("sendqty"))+")/unitrate where '{'+convert(varchar(38),seqno)+'}'=(select oseqno from arepapprii where seqno='" + Parent.GetAttribute("oseqno") + "')";  command.ExecuteNonQuery();
                    }
                    
                }

                // Runs on the same command, so it shares the caller's transaction.
                VAbiEIPXML.SetGRotsendOK(otSendno, "do", "", command);

            

            }
            else //解徵核
            {
                // Reversal uses the cpno read from the header. Nothing is removed when no voucher
                // was recorded or when the customer and company settings rule one out.
                if (acYN && cpNo.Trim()!="")
                {
                    // Any non-zero brec, crec, drec or erec marks the voucher as processed
                    // further. The method then stops with "er:10" before changing anything, and
                    // the caller rolls back.
                    command.CommandText = "select top 1 cpno from aaccpp where fromtable='arepappsendh' and fromref=@otSendno and cpno='" + cpNo + "' and (brec>0 or crec>0 or drec>0 or erec>0)";
                    if (command.ExecuteScalar()!=null)
                    {
                        return "er:10";
                    }
                    else
                    {
                        // ExecuteScalar returns null when no row matches, so a voucher already
                        // gone is skipped without error.
                        command.CommandText = "select cpno from aaccpp where fromtable='arepappsendh' and fromref=@otSendno and cpno='" + cpNo + "'";
                        if (command.ExecuteScalar() != null)
                        {
                            // Removes the voucher's alert, lines, line history and header in one
                            // batch, then clears the cpno recorded on the send header.
                            command.CommandText = "delete from asyalert where refno='" + cpNo +
                                                "' and funcno='AC_VO_MAKEALL';"+
                                                "delete from aaccpi where cpno='" + cpNo +
                                                "';delete from aaccpidohist where cpno='" + cpNo +
                                                "';delete from aaccpp where cpno='" + cpNo +
                                                "';update arepappsendh set cpno='' where repapposno=@otSendno";
                            command.ExecuteNonQuery();
                        }
                        
                    }


                }
                        
                // Mirrors the posting loop and subtracts the same sendqty/unitrate amounts from
                // the same source rows.
                for (int i = 0; i < nl.Count; i++)
                {
                    Parent = (XmlElement)nl[i];

                    if (Parent.GetAttribute("oreftype").Trim().ToLower() == "repappos" && Parent.GetAttribute("orefno").Trim().Length > 2)
                    {
                        command.CommandText = "update arepapprii set finqty=finqty-(" + double.Parse(Parent.GetAttribute("sendqty")) + ")/unitrate where seqno='" + Parent.GetAttribute("oseqno") + "'"; command.ExecuteNonQuery();
                        command.CommandText = "update arepappi set finqty=finqty-(" + double.Parse(Parent.GetAttribute("sendqty")) + ")/unitrate where '{'+convert(varchar(38),seqno)+'}'=(select oseqno from arepapprii where seqno='" + Parent.GetAttribute("oseqno") + "')"; command.ExecuteNonQuery();
                    } 

                }

            }


            

            resultDS.Dispose();
            // An empty string means success; callers test only the first two characters for "er".
            return "";

        }
        catch (Exception)
        {
            // The exception detail is dropped. Because "err" starts with "er", SaveagrXML rolls
            // back.
            return "err";
        }
    }
}
}
