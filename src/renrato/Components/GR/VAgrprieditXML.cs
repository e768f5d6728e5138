/*
 * Reads and saves one repair-approval document, which has a header row in arepapprih and detail
 * rows in arepapprii, exchanged with the caller as rowset XML in which the detail z:row elements
 * sit inside the header z:row. GetItem queries the header and detail views, has ConvertXml combine
 * them, and attaches each detail row's unit-conversion rows before returning the XML text.
 * SaveagrXML works the other way: it takes that XML, inserts, updates or deletes the header and
 * each detail row according to its editmode attribute, checks new or changed batch numbers against
 * four tables, records the approval-flow state, and commits everything as one transaction. After
 * the commit it runs the automatic flow through VasyDoFlow.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Text;

using com.midarex.elvavan.DataAccessLayer;
using renrato.Components.common;
using renrato.Components.SY;
using renrato.Components.GM;

namespace renrato.Components.GR
{
	/// <summary>
	/// 修改原因单明细XML数据集
	/// </summary>
    public class VAgrprieditXML
    {
        /// <summary>
        /// Function number passed to the flow check, the next-flow lookup and VasyDoFlow; the alert
        /// SQL in SaveagrXML repeats the same text as literals, so changing this value also means
        /// changing those literals.
        /// </summary>
        private const string Funcno = "GR_GR_GTPR";
		/// <summary>
		/// 获取订单单头数据集
		/// </summary>
 		/// <param name="repapprino">单头编号</param>
		/// <param name="DBStr"></param>
		/// <returns></returns>	
        public static string GetItem(string repapprino, string DBStr)
        {
            // On any exception the method returns the exception message in place of XML, so
            // callers get either document XML or a plain error string.
            XmlDocument xmlDoc = new XmlDocument();
			try{
                string sql;
                DataSet myDS;
                XmlDocument xml1;
                XmlNamespaceManager nameSpaceMgr;
                XmlNodeList xmlDatas;//得到所有的行
                XmlNode ndItem;
                XmlElement node0;
                // Header query; a null number is sent as an empty string, so the parameter always
                // has a value.
                sql = "select * from arepapprih_v where repapprino=@repapprino";
                myDS = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, sql, new SqlParameter("@repapprino", (object)repapprino ?? ""));
                // reason is 'Y' when the detail row has a non-empty filename, a non-null pic or a
                // non-empty note, and '' otherwise; baunit and baunitdesc come from the part's
                // base unit, and shipto is the vendor name for shiptono.
                sql = "select a.*,baunit=b.unit,baunitdesc=abaunit.unitdesc,shipto=c.vendname,"
                + "case when a.filename<>'' then 'Y'  when a.pic is not null then 'Y'  when a.note<>'' then 'Y'  else ''"
                + " end as reason"
                + " from arepapprii_v a"
                + " left outer join abaproddocu b on a.partno=b.partno"
                + " left outer join abaunit on abaunit.unitno=b.unit"
                + " left outer join aacvend c on a.shiptono=c.vendno "
                + " where repapprino=@repapprino order by sortno";
                DataSet myDS1 = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, sql, new SqlParameter("@repapprino", (object)repapprino ?? ""));

                // The XPath below expects the detail rows as z:row children of the header z:row
                // inside rs:data.
                xmlDoc = ConvertXml.AddChildNodes(myDS, myDS1);//单头单身
                myDS.Dispose();
                nameSpaceMgr = ConvertXml.getNamespaceManager_rsz(xmlDoc.NameTable);
                // Only detail rows are selected, so the conversion lookup below runs once per
                // detail row and not at all when the document has none.
                xmlDatas = xmlDoc.SelectNodes("//rs:data/z:row/z:row", nameSpaceMgr);
                for (int i = 0; i < xmlDatas.Count; i++)
			    {
                    node0 = (XmlElement)xmlDatas[i];
                    // The part number is taken from the detail row's partno attribute;
                    // GetAttribute gives an empty string when it is missing, which simply finds no
                    // conversion rows.
                    sql = "select * from abaprodunit_v where partno=@partno";
                    myDS = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, sql, new SqlParameter("@partno", ((XmlElement)node0).GetAttribute("partno")));//取转换率
                    xml1 = ConvertXml.NodesToAttributes(myDS);
                    nameSpaceMgr = ConvertXml.getNamespaceManager_rsz(xml1.NameTable);
                    // The rs:data element of the conversion rowset is imported before appending
                    // because it belongs to a different XmlDocument; appending it directly would
                    // throw.
                    XmlElement node2 = (XmlElement)xml1.SelectSingleNode("//rs:data", nameSpaceMgr);
                    ndItem = xmlDoc.ImportNode(node2, true);
                    node0.AppendChild(ndItem);
                }
                myDS.Dispose();
                myDS1.Dispose();
                return xmlDoc.InnerXml;
              
            }catch(Exception ex)
            {
                return ex.Message;
            }
		
		}
        
        //单据确认
        //操作后产生"下一个待处理的单据"
        public static string FlowConfirm(string repapprino, byte doType,SqlCommand command)
        {
            VAbiEIPXML xml = new VAbiEIPXML();

            return "";//消息
		}
		/// <summary>
		/// 保存资料
		/// </summary>
		public static string SaveagrXML(XmlDocument lDom, string DBStr)
		{
			// Returns "ok:" plus the document number on success, "brep:" plus a detail row's
			// sortno when a batch number is already taken, and "10" when any step throws; the last
			// two roll the transaction back first.
			string strChange ="";
            string strEditMode ="";
			string repapprino="",histno="",batno="",repairrefno="";
			DateTime dttmp;
			bool checkflag=false;
			object outValue=null;

            // Every single quote in the whole incoming XML is doubled before any attribute is
            // read, so every value taken from the document below already carries '' in place of '
            // when it is spliced into a quoted SQL literal.
            StringBuilder sb = new StringBuilder(lDom.InnerXml);
            sb = sb.Replace("'", "''");
            lDom.LoadXml(sb.ToString());

			// z is bound to #RowsetSchema, the rowset namespace; the first z:row in document order
			// is the header and the z:row elements nested inside it are the detail rows.
			System.Xml.XmlNamespaceManager mynamespace = new System.Xml.XmlNamespaceManager(lDom.NameTable);
			mynamespace.AddNamespace("z", "#RowsetSchema");

			XmlNode node=lDom.SelectSingleNode("//z:row", mynamespace); // 单头
            //事务开始
            SqlCommand command = SqlHelper.GetTranCommand1(DBStr);
            // Every statement below runs on this one command, inside the transaction begun above,
            // and becomes permanent only at SqlCommit; both early returns and the catch roll it
            // back.
            try
            {
                VasySeqNo my_sn = new VasySeqNo();
                VasyAlert my_Al = new VasyAlert();

                //单头
                if (((XmlElement)node).GetAttribute("repapprino").Trim().Length == 0) //此单头为新增
                {
                    // A blank repapprino means a new document: its number comes from the
                    // REPAPPRI_NO sequence for the document date (the first ten characters of
                    // dodt) or for today when dodt is not a date.
                    if (!TypeCheck.IsDate(((XmlElement)node).GetAttribute("dodt")))
                        dttmp = DateTime.Today;
                    else
                        dttmp = Convert.ToDateTime(TypeCheck.SubString(((XmlElement)node).GetAttribute("dodt"), 0, 10));
                    repapprino = my_sn.NextSeqno("REPAPPRI_NO", dttmp, command);
                }
                else
                    repapprino = ((XmlElement)node).GetAttribute("repapprino");

                //可能会发给客户的单据编号
                if (((XmlElement)node).GetAttribute("histno") == "")
                    histno = repapprino;
                else
                    histno = ((XmlElement)node).GetAttribute("histno");

                // repairrefno stays empty when repappriref is blank; batch rule 2 then yields an
                // empty batch number and rule 4 produces none.
                if (((XmlElement)node).GetAttribute("repappriref").Trim().Length != 0) repairrefno = ((XmlElement)node).GetAttribute("repappriref");
                strEditMode = ((XmlElement)node).GetAttribute("editmode");
               // For a new header (editmode "1") the row does not exist yet, so the flow check is
               // done only after the inserts, in the switch near the end.
               if (strEditMode != "1")  //刷新显示流程
               {
                     checkflag=!DataTools.IsNoByFlow(Funcno,DBStr ,"repapprino='" + repapprino + "'",  "arepapprih", command);
                }

                // "1" inserts, "2" updates and "3" deletes the header; any other editmode leaves
                // the header untouched, but the detail rows below are still processed.
                switch (((XmlElement)node).GetAttribute("editmode"))
                {
                    case "1":
                        string strSQLn;
                        strSQLn= "insert arepapprih(repapprino,repappriref,dodt,doby,custno "

                            + ",createby,createdt,lasteditby,lasteditdt,curcode,taxrate,psum,ptax,ptot,osum,otax,otot,otaxchg,taxtype,excrate,histno) "

                            + "values('" + repapprino + "',"
                            + "N'" + ((XmlElement)node).GetAttribute("repappriref") + "',"
                            + "'" + TypeCheck.SubString(((XmlElement)node).GetAttribute("dodt"), 0, 10) + "',"
                            + "N'" + ((XmlElement)node).GetAttribute("doby") + "',"
                            + "N'" + ((XmlElement)node).GetAttribute("custno") + "',"
                            + "N'" + ((XmlElement)node).GetAttribute("createby") + "',getdate(),"
                            + "N'" + ((XmlElement)node).GetAttribute("lasteditby") + "',getdate(),"
                            + "N'" + ((XmlElement)node).GetAttribute("curcode") + "',"
                            + "'" + ((XmlElement)node).GetAttribute("taxrate") + "',"
                            + Convert.ToDouble(((XmlElement)node).GetAttribute("psum")) + ","
                            + Convert.ToDouble(((XmlElement)node).GetAttribute("ptax")) + ","
                            + Convert.ToDouble(((XmlElement)node).GetAttribute("ptot")) + ","
                            + Convert.ToDouble(((XmlElement)node).GetAttribute("osum")) + ","
                            + Convert.ToDouble(((XmlElement)node).GetAttribute("otax")) + ","
                            + Convert.ToDouble(((XmlElement)node).GetAttribute("otot")) + ","
                            + Convert.ToDouble(((XmlElement)node).GetAttribute("otaxchg")) + ","
                            + "'" + ((XmlElement)node).GetAttribute("taxtype") + "',"
                            + "'" + ((XmlElement)node).GetAttribute("excrate") + "',"
                            + "N'" + histno + "')";

                        strChange = strSQLn;
                        command.CommandText = strChange;
                        command.ExecuteNonQuery();
                        break;
                    case "2":
                        string strSQLe;
                        // The update leaves createby, createdt and histno as they were and sets
                        // lasteditdt from the server clock.
                        strSQLe= "update arepapprih set "
                            + "repappriref=N'" + ((XmlElement)node).GetAttribute("repappriref") + "',"
                            + "dodt='" + TypeCheck.SubString(((XmlElement)node).GetAttribute("dodt"), 0, 10) + "',"
                            + "doby='" + ((XmlElement)node).GetAttribute("doby") + "',"
                            + "custno='" + ((XmlElement)node).GetAttribute("custno") + "',"
                            + "lasteditby='" + ((XmlElement)node).GetAttribute("lasteditby") + "',"
                            + "lasteditdt=getdate(),"
                            + "curcode='" + ((XmlElement)node).GetAttribute("curcode") + "',"
                            + "taxrate='" + ((XmlElement)node).GetAttribute("taxrate") + "',"
                            + "psum=" + Convert.ToDouble(((XmlElement)node).GetAttribute("psum")) + ","
                            + "ptax=" + Convert.ToDouble(((XmlElement)node).GetAttribute("ptax")) + ","
                            + "ptot=" + Convert.ToDouble(((XmlElement)node).GetAttribute("ptot")) + ","
                            + "osum=" + Convert.ToDouble(((XmlElement)node).GetAttribute("osum")) + ","
                            + "otax=" + Convert.ToDouble(((XmlElement)node).GetAttribute("otax")) + ","
                            + "otot=" + Convert.ToDouble(((XmlElement)node).GetAttribute("otot")) + ","
                            + "otaxchg=" + Convert.ToDouble(((XmlElement)node).GetAttribute("otaxchg")) + ","
                            + "taxtype='" + ((XmlElement)node).GetAttribute("taxtype") + "',"
                            + "excrate='" + ((XmlElement)node).GetAttribute("excrate") + "'"
                            + " where repapprino='" + repapprino + "'";

                        strChange = strSQLe;
                        command.CommandText = strChange;
                        command.ExecuteNonQuery();
                        break;
                    case "3":
                        // Deleting a header also removes its arepapprihist rows and clears zhuanno
                        // on any arepapph row that points to this document number.
                        command.CommandText = "delete arepapprih where repapprino='" + ((XmlElement)node).GetAttribute("repapprino") + "'";
                        command.ExecuteNonQuery();

                        command.CommandText = "delete arepapprihist where repapprino='" + ((XmlElement)node).GetAttribute("repapprino") + "'";
                        command.ExecuteNonQuery();

                        command.CommandText = "update arepapph set zhuanno='' where zhuanno='" + ((XmlElement)node).GetAttribute("repapprino") + "'";
                        command.ExecuteNonQuery();
                        break;
                }

    
                //单身
                XmlNodeList nlTmp = lDom.SelectNodes("//z:row//z:row", mynamespace);

                foreach (XmlElement ndtmp in nlTmp)
                {
                    switch (ndtmp.GetAttribute("editmode"))
                    {
                        case "1":				//新增
                            batno = "";
                            // The batch-number rule is read from asycomppara2 once for every new
                            // detail row.
                            command.CommandText = "select odbatnolike from asycomppara2";
                            outValue = command.ExecuteScalar();
                            if (ndtmp.GetAttribute("batno").Trim().Length == 0) //需要生成
                            {
                                // Only a blank batno is generated. Rule 1 uses the document
                                // number, rule 2 the header's repappriref, rule 3 the document
                                // number plus sortno padded to three digits, and rule 4 the same
                                // with repappriref when it is not blank. With sortno "7" and
                                // number N, rule 3 gives "N-007"; "12" gives "N-012". A sortno
                                // longer than three characters, or any other rule value, leaves
                                // batno empty.
                                switch (Convert.ToInt32(outValue))
                                {
                                    case 1:
                                        batno = repapprino;
                                        break;
                                    case 2:
                                        batno = repairrefno;
                                        break;
                                    case 3:
                                        if (ndtmp.GetAttribute("sortno").Trim().Length == 3) batno = Convert.ToString(repapprino + "-" + ndtmp.GetAttribute("sortno"));
                                        if (ndtmp.GetAttribute("sortno").Trim().Length == 2) batno = Convert.ToString(repapprino + "-0" + ndtmp.GetAttribute("sortno"));
                                        if (ndtmp.GetAttribute("sortno").Trim().Length == 1) batno = Convert.ToString(repapprino + "-00" + ndtmp.GetAttribute("sortno"));
                                        break;
                                    case 4:
                                        if (repairrefno != "")
                                        {
                                            if (ndtmp.GetAttribute("sortno").Trim().Length == 3) batno = Convert.ToString(repairrefno + "-" + ndtmp.GetAttribute("sortno"));
                                            if (ndtmp.GetAttribute("sortno").Trim().Length == 2) batno = Convert.ToString(repairrefno + "-0" + ndtmp.GetAttribute("sortno"));
                                            if (ndtmp.GetAttribute("sortno").Trim().Length == 1) batno = Convert.ToString(repairrefno + "-00" + ndtmp.GetAttribute("sortno"));
                                        }
                                        break;
                                }
                            }
                            else
                                batno = ndtmp.GetAttribute("batno");
                            // An empty batch number skips the uniqueness check and is stored as
                            // empty.
                            if (batno.Trim() != "")
                            {
                                // A batch number counts as taken if it appears in any of the four
                                // tables, including other rows of arepapprii; the new row is not
                                // inserted yet, so it cannot match itself.
                                command.CommandText = "select batno from aodorderi where batno='" + batno + "' "
                                      + "union all select batno from apdbat where batno='" + batno + "' "
                                      + "union all select batno from apdplani where batno='" + batno + "' "
                                      + "union all select batno from arepapprii where batno='" + batno + "'";

                                outValue = command.ExecuteScalar();

                                // ExecuteScalar returns null only when no row matched, so any
                                // match stops the whole save with the clashing row's sortno.
                                if (outValue != null)
                                {
                                    SqlHelper.SqlRollback(command);
                                    return "brep:" + ndtmp.GetAttribute("sortno");
                                }
                            }
                            string strSQLai;
                            strSQLai= "insert arepapprii(repapprino,orefno,osortno,oseqno,partno,sortno,opartno,areastyle,qty,unit,unitrate,oprice,salerate,osum,psum,remark"
                                + ",batno,sboxno,eboxno,boxtype,packtpno,boxnw,boxqty,sidcode2,area2,otsendno"
                                + ",createby,createdt,lasteditby,lasteditdt,excrate,changedays,repairdays,zhuan,finished,duedate,jhno,shiptono,taxprice) "

                                + "values('" + repapprino + "',"
                                + "'" + ndtmp.GetAttribute("orefno") + "',"
                                + "'" + ndtmp.GetAttribute("osortno") + "',"
                                + "'" + ndtmp.GetAttribute("oseqno") + "',"
                                + "'" + ndtmp.GetAttribute("partno") + "',"
                                + "'" + ndtmp.GetAttribute("sortno") + "',"
                                + "'" + ndtmp.GetAttribute("opartno") + "',"
                                + "'" + ndtmp.GetAttribute("areastyle") + "',"
                                + "'" + ndtmp.GetAttribute("qty") + "',"
                                + "'" + ndtmp.GetAttribute("unit") + "',"
                                + "'" + ndtmp.GetAttribute("unitrate") + "',"
                                + Convert.ToDouble(ndtmp.GetAttribute("oprice")) + ","
                                + "'" + ndtmp.GetAttribute("salerate") + "',"
                                + Convert.ToDouble(ndtmp.GetAttribute("osum")) + ","
                                + Convert.ToDouble(ndtmp.GetAttribute("psum")) + ","
                                + "N'" + ndtmp.GetAttribute("remark") + "',"
                                + "'" + batno + "',"
                                + "'" + ndtmp.GetAttribute("sboxno") + "',"
                                + "'" + ndtmp.GetAttribute("eboxno") + "',"
                                + "'" + ndtmp.GetAttribute("boxtype") + "',"
                                + "'" + ndtmp.GetAttribute("packtpno") + "',"
                                + "'" + ndtmp.GetAttribute("boxnw") + "',"
                                + "'" + ndtmp.GetAttribute("boxqty") + "',"
                                + "'" + ndtmp.GetAttribute("sidcode2") + "',"
                                + "'" + ndtmp.GetAttribute("area2") + "',"
                                + "'" + ndtmp.GetAttribute("otsendno") + "',"
                                + "'" + ndtmp.GetAttribute("createby") + "',getdate(),"
                                + "'" + ndtmp.GetAttribute("lasteditby") + "',getdate(),"
                                + "'" + ndtmp.GetAttribute("excrate") + "',"
                                + "'" + ndtmp.GetAttribute("changedays") + "',"
                                + "'" + ndtmp.GetAttribute("repairdays") + "',"
                                + "'" + ndtmp.GetAttribute("zhuan") + "',"
                                + "'" + ndtmp.GetAttribute("finished") + "',"
                                + "'" + TypeCheck.SubString(ndtmp.GetAttribute("duedate"), 0, 10) + "',"
                                + "'" + ndtmp.GetAttribute("jhno") + "',"
                                + "'" + ndtmp.GetAttribute("shiptono") + "',"
                                + Convert.ToDouble(ndtmp.GetAttribute("taxprice")) + ")";

                            strChange = strSQLai;
                            command.CommandText = strChange;
                            command.ExecuteNonQuery();
                            break;
                        case "2":
                            // The check runs only when the batch number is non-blank and differs
                            // from oldbatno; an unchanged number would otherwise find the row's
                            // own entry in arepapprii and be rejected.
                            if (ndtmp.GetAttribute("batno").Trim() != "" && ndtmp.GetAttribute("batno").Trim() != ndtmp.GetAttribute("oldbatno").Trim())
                            {
                                command.CommandText = "select batno from aodorderi where batno='" + ndtmp.GetAttribute("batno") + "' "
                                                     + "union all select batno from apdbat where batno='" + ndtmp.GetAttribute("batno") + "' "
                                                     + "union all select batno from apdplani where batno='" + ndtmp.GetAttribute("batno") + "' "
                                                     + "union all select batno from arepapprii where batno='" + ndtmp.GetAttribute("batno") + "'";
                                outValue = command.ExecuteScalar();

                                if (outValue != null)
                                {
                                     SqlHelper.SqlRollback(command);
                                     return "brep:" + ndtmp.GetAttribute("sortno");
                                }

                            }
                            string strSQLae;
                            // The row is found by seqno alone, so the detail row's seqno attribute
                            // must identify the stored row.
                            strSQLae= "update arepapprii set partno='" + ndtmp.GetAttribute("partno") + "',"
                                + "orefno='" + ndtmp.GetAttribute("orefno") + "',"
                                + "osortno='" + ndtmp.GetAttribute("osortno") + "',"
                                + "oseqno='" + ndtmp.GetAttribute("oseqno") + "',"
                                + "opartno='" + ndtmp.GetAttribute("opartno") + "',"
                                + "areastyle='" + ndtmp.GetAttribute("areastyle") + "',"
                                + "qty='" + ndtmp.GetAttribute("qty") + "',"
                                + "unit='" + ndtmp.GetAttribute("unit") + "',"
                                + "unitrate='" + ndtmp.GetAttribute("unitrate") + "',"
                                + "oprice=" + Convert.ToDouble(ndtmp.GetAttribute("oprice")) + ","
                                + "salerate='" + ndtmp.GetAttribute("salerate") + "',"
                                + "osum=" + Convert.ToDouble(ndtmp.GetAttribute("osum")) + ","
                                + "psum=" + Convert.ToDouble(ndtmp.GetAttribute("psum")) + ","
                                + "batno='" + ndtmp.GetAttribute("batno") + "',"
                                + "remark=N'" + ndtmp.GetAttribute("remark") + "',"
                                + "sboxno='" + ndtmp.GetAttribute("sboxno") + "',"
                                + "eboxno='" + ndtmp.GetAttribute("eboxno") + "',"
                                + "boxtype='" + ndtmp.GetAttribute("boxtype") + "',"
                                + "packtpno='" + ndtmp.GetAttribute("packtpno") + "',"
                                + "boxnw='" + ndtmp.GetAttribute("boxnw") + "',"
                                + "boxqty='" + ndtmp.GetAttribute("boxqty") + "',"
                                + "sidcode2='" + ndtmp.GetAttribute("sidcode2") + "',"
                                + "changedays='" + ndtmp.GetAttribute("changedays") + "',"
                                + "repairdays='" + ndtmp.GetAttribute("repairdays") + "',"
                                + "area2='" + ndtmp.GetAttribute("area2") + "',"
                                + "otsendno='" + ndtmp.GetAttribute("otsendno") + "',"
                                + "lasteditby='" + ndtmp.GetAttribute("lasteditby") + "',"
                                + "lasteditdt=getdate(),"
                                + "zhuan='" + ndtmp.GetAttribute("zhuan") + "',"
                                + "finished='" + ndtmp.GetAttribute("finished") + "',"
                                + "duedate='" + TypeCheck.SubString(ndtmp.GetAttribute("duedate"), 0, 10) + "',"
                                + "etot=" + Convert.ToDouble(ndtmp.GetAttribute("etot")) + ","
                                + "jhno='" + ndtmp.GetAttribute("jhno") + "',"
                                + "shiptono='" + ndtmp.GetAttribute("shiptono") + "',"
                                + "taxprice=" + Convert.ToDouble(ndtmp.GetAttribute("taxprice"))
                                + " where seqno='" + ndtmp.GetAttribute("seqno") + "'";

                            strChange = strSQLae;
                            command.CommandText = strChange;
                            command.ExecuteNonQuery();
                            break;
                        case "3":
                            // Deleting a detail row also deletes the arepapprires rows whose
                            // oseqno is that row's seqno.
                            command.CommandText = "delete arepapprii where seqno='" + TypeCheck.ChkSeqno(ndtmp.GetAttribute("seqno")) + "'";
                            command.ExecuteNonQuery();
                            command.CommandText = "delete arepapprires where oseqno='" + TypeCheck.ChkSeqno(ndtmp.GetAttribute("seqno")) + "'";
                            command.ExecuteNonQuery();
                            break;
                    }
                }


                // The flow step runs only for new or edited headers; a deleted header ("3") skips
                // straight to the commit.
                switch (strEditMode)
                {
                    case "1":
                        // The flow check is repeated after the header and detail writes, so it
                        // sees the rows as saved within this transaction.
                        checkflag=!DataTools.IsNoByFlow(Funcno,DBStr ,"repapprino='" + repapprino + "'",  "arepapprih", command);
                       if (!checkflag)
                        {
                            command.CommandText = "update arepapprih set dook=1 where repapprino='" + repapprino  + "'";
                            command.ExecuteNonQuery();
                        }
                        else
                        {
                            // Any existing alert for this document and function is deleted before
                            // the insert, which keeps a single alert row per document; its dotype
                            // comes from GetNextFlow and its remark is the addno configuration
                            // string.
                            command.CommandText = "delete asyalert where funcno='GR_GR_GTPR' and refno='" + repapprino + "';"
                                                + "insert asyalert(refno,funcno,reffld,dotype,refby,refcreateby,remark)"
                                                + "values('" + repapprino + "',N'GR_GR_GTPR'"
                                                + ",N'repapprino',N'" + my_Al.GetNextFlow(command,Funcno ,"m")
                                                + "',N'" + ((XmlElement)node).GetAttribute("createby")
                                                + "',N'" + ((XmlElement)node).GetAttribute("createby")
                                                + "',N'" + ERPConfig.GetString("addno") + "')";
                            command.ExecuteNonQuery();
                        }
                        break;
                    case "2":
                        checkflag=!DataTools.IsNoByFlow(Funcno,DBStr ,"repapprino='" + repapprino + "'",  "arepapprih", command);
                        if (!checkflag)
                        {
                            // When the edited document needs no flow, its pending alert is removed
                            // and dook is set to 1, both in one batch.
                            command.CommandText = "delete asyalert where funcno='GR_GR_GTPR' and refno='" + repapprino + "';"
                                                + "update arepapprih set dook=1 where repapprino='" + repapprino  + "'";
                            command.ExecuteNonQuery();
                        }
                        else
                        {
                            // For an edit the remark is lasteditby followed directly by the
                            // modifyno configuration string, with nothing between them.
                            command.CommandText = "delete asyalert where funcno='GR_GR_GTPR' and refno='" + repapprino + "';"
                                                + "insert asyalert(refno,funcno,reffld,dotype,refby,refcreateby,remark)"
                                                + "values('" + repapprino + "',N'GR_GR_GTPR'"
                                                + ",N'repapprino',N'" + my_Al.GetNextFlow(command,Funcno ,"m")
                                                + "',N'" + ((XmlElement)node).GetAttribute("createby")
                                                + "',N'" + ((XmlElement)node).GetAttribute("createby")
                                                + "',N'" + ((XmlElement)node).GetAttribute("lasteditby")
                                                + ERPConfig.GetString("modifyno") + "')";
                            command.ExecuteNonQuery();
                        }
                        break;
                }

                //到这里的时候已是真的插入记录到数据库或更新了
                SqlHelper.SqlCommit(command);

                // The automatic flow runs after the commit and is given the connection string
                // rather than the transactional command, with the same editmode the header
                // carried.
                VasyDoFlow myDoFlow = new VasyDoFlow(Funcno, DBStr, "arepapprih", "repapprino",repapprino, "m", strEditMode);
                myDoFlow.DoWithFlow();					//执行自动流程
                return "ok:" + repapprino;
            }
            catch
            {
                SqlHelper.SqlRollback(command);
                return "10";
            }
		}
	}
}
