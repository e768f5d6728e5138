/*
 * Builds report queries over the arepapprih and arepapprii tables. It runs them against the
 * connection string passed in and writes the result set to an XML file at XMLpath. Each of the
 * three methods follows the same path. Optional range filters are appended as SQL fragments with
 * matching SqlParameters, then a where clause is put in front and qstyle picks the select
 * statement. SqlHelper.ExecuteDataset fills a DataSet, and ConvertXml.NodesToAttributes turns it
 * into the XmlDocument that is saved. Each method returns "ok" on success or the exception message
 * on failure, so callers test the returned string rather than catch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using com.midarex.elvavan.DataAccessLayer;
using renrato.Components.common;

namespace renrato.Components.GR
{
    /// <summary>
    /// Only static methods; each call builds its own SQL text and parameter list, so calls share no
    /// state.
    /// </summary>
    public class VAgrsumXML
    {

        #region 查询结果

        /// <summary>
        /// Customer report filtered on customer number and document date. qstyle "0" gives totals
        /// per customer, "1" one row per document, and "2" item lines with ordered, shipped and
        /// outstanding quantity, narrowed by lstyle. A null among the trimmed arguments throws
        /// inside the try and comes back as the exception message.
        /// </summary>
        public static string GetcustXML(string Fromcust,string Tocust,string Fromref,string Toref,string FromDate,string ToDate,string FromdDate,string TodDate,string FromPart,string ToPart,string lstyle,string qstyle, string XMLpath, string DBStr)
         {
             XmlDocument doc = new XmlDocument();
             string sqlStr ="";
             string sqlStr1 ="";
             // Every placeholder appended to sqlStr gets its parameter added in the same block, so
             // the query and this list stay in step.
             List<SqlParameter> parms = new List<SqlParameter>();

             try
             {
                 // A blank or whitespace-only bound adds no condition and leaves that side of the
                 // range open.
                 if (Fromcust.Trim().Length > 0)
                 {
                     sqlStr = sqlStr + " and d.custno>=@Fromcust";
                     parms.Add(new SqlParameter("@Fromcust", Fromcust));
                 }
                 if (Tocust.Trim().Length > 0)
                 {
                     sqlStr = sqlStr + " and d.custno<=@Tocust";
                     parms.Add(new SqlParameter("@Tocust", Tocust));
                 }
                 if (FromDate.Trim().Length > 0)
                 {
                    // datediff(day, dodt, @FromDate) <= 0 compares whole days, so a document
                    // stamped at any time on the FromDate day still passes.
                    sqlStr = sqlStr + " and datediff(day,d.dodt,@FromDate)<=0";
                    parms.Add(new SqlParameter("@FromDate", FromDate));
                 }
                if (ToDate.Trim().Length > 0)
                {
                    // A dodt later on the ToDate day gives datediff 0 and is kept, so the whole
                    // final day is included.
                    sqlStr = sqlStr + " and datediff(day,d.dodt,@ToDate)>=0";
                    parms.Add(new SqlParameter("@ToDate", ToDate));
                }
                // The a.finished condition is added only for qstyle "2", because only that query
                // aliases arepapprii as a; in the other two queries a is aaccust.
                if (qstyle.Trim() == "2")
                    sqlStr = " where d.dook=1 and a.finished=0 " + sqlStr+sqlStr1;
                 else
                    sqlStr = " where d.dook=1 " + sqlStr+sqlStr1;

                 // The where clause built above is spliced into each statement before its group by
                 // or order by.
                 switch (qstyle)
                 {
                     case "0":	//顯示總量

                         // The left join keeps headers with no aaccust row, whose custname is then
                         // null. custname is in the group by so it can be selected next to the
                         // sums.
                         sqlStr1 = "select d.custno,psum=sum(d.psum),ptax=sum(d.ptax),ptot=sum(d.ptot),a.custname from arepapprih d left outer join aaccust a on d.custno=a.custno " + sqlStr+" group by d.custno,a.custname order by d.custno";   
                        break;
                     case "1":	//顯示明細
                        sqlStr1 = "select d.custno,d.psum,d.ptax,d.ptot,d.repapprino,d.dodt,d.repappriref,a.custname from arepapprih d left outer join aaccust a on d.custno=a.custno " + sqlStr+" order by d.custno,d.repapprino,d.dodt";
                        break;
                     // For lstyle values other than "1" or "2", sqlStr1 stays empty and no
                     // quantity filter is added.
                     case "2":	//顯示未出貨
                         
                        //狀態：1未完全出貨，0：已完成出貨
                        if (lstyle.Trim() == "0")
                            sqlStr1 = "";	//全部
                        // The 0.0001 margin absorbs rounding. With qty 10, a finqty of 9 gives -1
                        // and counts as not fully shipped. A finqty of 9.99995 gives -0.00005 and
                        // is treated as shipped.
                        if (lstyle.Trim() == "1")        //未出量
                            sqlStr1 = " and a.finqty-a.qty<-0.0001 ";
                        // This is the complementary test, so over-shipment (finqty above qty) also
                        // lands here.
                        if (lstyle.Trim() == "2")        //出量
                            sqlStr1 = " and a.finqty-a.qty>-0.0001 ";

                        // Appended after the where prefix, so the quantity test joins the same
                        // and-chain.
                        sqlStr = sqlStr + sqlStr1;

                        // price converts oprice by the header exchange rate: oprice 5 with excrate
                        // 7 gives 35. nofinqty is qty minus finqty. The inner joins drop lines
                        // whose product, unit or customer row is missing.
                        sqlStr1 = "select a.partno,b.partdesc,e.unitdesc,d.repapprino,d.duedate,d.repappriref,a.finqty,nofinqty=a.qty-a.finqty,a.qty,price=a.oprice*d.excrate,c.custname,a.psum,d.custno from arepapprii a inner join arepapprih d on a.repapprino=d.repapprino inner join abaproddocu b on a.partno=b.partno inner join abaunit e on a.unit=e.unitno inner join aaccust c on d.custno=c.custno " + sqlStr + " order by d.repapprino";
                         break;
                    default:
                        break;
                }
                // Database errors thrown here fall into the catch below, and no file is written.
                DataSet Ds = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, sqlStr1, parms.ToArray());

                doc = ConvertXml.NodesToAttributes(Ds);
                if (Ds != null) Ds.Dispose();

                // Overwrites any file already at XMLpath; results reach the caller only through
                // this file.
                doc.Save(XMLpath);

                return "ok";
             }
             catch (Exception e)
             {
                 // The message is returned instead of rethrown, so a failure is just a string
                 // other than "ok".
                 return e.Message;
             }
         }


        /// <summary>
        /// Per-date report filtered on customer, repappriref and document date. With lstyle "2" the
        /// same date bounds also limit duedate. qstyle "0" totals per day and "1" lists documents.
        /// "2" lists item lines, with the header psum renamed psumh so it does not clash with the
        /// line psum.
        /// </summary>
        public static string GetDateXML(string Fromcust, string Tocust, string Fromref, string Toref, string FromDate, string ToDate, string FromdDate, string TodDate, string FromPart, string ToPart, string lstyle, string qstyle, string XMLpath, string DBStr)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement XmlE;
            string sqlStr = "";
            string sqlStr1 = "";
            List<SqlParameter> parms = new List<SqlParameter>();

            try
            {
                if (Fromcust.Trim().Length > 0)
                {
                    sqlStr = sqlStr + " and d.custno>=@Fromcust";
                    parms.Add(new SqlParameter("@Fromcust", Fromcust));
                }
                if (Tocust.Trim().Length > 0)
                {
                    sqlStr = sqlStr + " and d.custno<=@Tocust";
                    parms.Add(new SqlParameter("@Tocust", Tocust));
                }
                if (Fromref.Trim().Length > 0)
                {
                    sqlStr = sqlStr + " and d.repappriref>=@Fromref";
                    parms.Add(new SqlParameter("@Fromref", Fromref));
                }
                if (Toref.Trim().Length > 0)
                {
                    sqlStr = sqlStr + " and d.repappriref<=@Toref";
                    parms.Add(new SqlParameter("@Toref", Toref));
                }
                if (FromDate.Trim().Length > 0)
                {
                    sqlStr = sqlStr + " and datediff(day,d.dodt,@FromDate)<=0";
                    parms.Add(new SqlParameter("@FromDate", FromDate));
                }
                if (ToDate.Trim().Length > 0)
                {
                    sqlStr = sqlStr + " and datediff(day,d.dodt,@ToDate)>=0";
                    parms.Add(new SqlParameter("@ToDate", ToDate));
                }
                // Reuses @FromDate, which was added above under the same non-blank test, so no
                // second parameter of that name is created.
                if (FromDate.Trim().Length > 0 && lstyle.Trim() == "2")
                    sqlStr = sqlStr + " and datediff(day,d.duedate,@FromDate)<=0";
                if (ToDate.Trim().Length > 0 && lstyle.Trim() == "2")
                    sqlStr = sqlStr + " and datediff(day,d.duedate,@ToDate)>=0";
                if (qstyle.Trim() == "2")
                    sqlStr = " where d.dook=1 and a.finished=0 " + sqlStr + sqlStr1;
                else
                    sqlStr = " where d.dook=1 " + sqlStr + sqlStr1; 
                switch (qstyle)
                {
                    case "0":	//顯示總量

                        // left(dodt,11) cuts the datetime down to its day part, and the rows are
                        // grouped by it, so totals group per day. The loop below then rewrites it
                        // as yyyy/MM/dd.
                        sqlStr1 = "select psum=sum(d.psum),dodt=left(d.dodt,11),ptax=sum(d.ptax),ptot=sum(d.ptot) from arepapprih d " + sqlStr + " group by left(d.dodt,11)";
                        // Switch sections share one scope, so cases "1" and "2" assign this Ds
                        // without declaring it again.
                        DataSet Ds = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, sqlStr1, parms.ToArray());

                        doc = ConvertXml.NodesToAttributes(Ds);

                        XmlNamespaceManager nsmgr = ConvertXml.getNamespaceManager_rsz(doc.NameTable);
                        // The z prefix can only be resolved through the namespace manager from
                        // getNamespaceManager_rsz; each z:row carries the row's columns as
                        // attributes.
                        XmlNodeList nodelist = doc.SelectNodes("//z:row", nsmgr);
                        for (int index = 0; index < nodelist.Count; index++)
                        {
                            XmlE = (XmlElement)nodelist[index];
                            // Convert.ToDateTime parses with the current culture. If parsing
                            // fails, the catch returns the message before the file is saved.
                            XmlE.SetAttribute("dodt", Convert.ToDateTime(XmlE.GetAttribute("dodt")).ToString("yyyy/MM/dd"));
                        }
                        if (Ds != null) Ds.Dispose();

                        break;
                    case "1":	//顯示明細
                        sqlStr1 = "select d.repapprino,d.dodt,d.psum,d.ptax,d.ptot,d.repappriref,c.custname from arepapprih d  inner join aaccust c on c.custno=d.custno " + sqlStr + " order by d.repapprino";
                        Ds = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, sqlStr1, parms.ToArray());
                        doc = ConvertXml.NodesToAttributes(Ds);
                        if (Ds != null) Ds.Dispose();
                        break;
                    case "2":	//顯示未出貨

                        sqlStr1 = "select d.repapprino,d.dodt,psumh=d.psum,d.ptax,d.ptot,d.repappriref,c.custname,a.duedate,a.partno,b.partdesc,e.unitdesc,price=a.oprice*d.excrate,a.remark,a.batno,a.psum,a.qty,d.excrate from arepapprii a inner join arepapprih d on a.repapprino=d.repapprino inner join abaproddocu b on a.partno=b.partno inner join abaunit e on a.unit=e.unitno inner join aaccust c on d.custno=c.custno " + sqlStr + " order by d.repapprino,a.partno";
                        Ds = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, sqlStr1, parms.ToArray());

                        doc = ConvertXml.NodesToAttributes(Ds);
                        if (Ds != null) Ds.Dispose();
                        break;

                    // Any other qstyle leaves doc as the empty document created at the top.
                    default:
                        break;
                }
                doc.Save(XMLpath);
                return "ok";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }


        /// <summary>
        /// Part report over item lines filtered on customer, document date, due date and part
        /// number ranges. Rows are always limited to a.finished=0 and d.dook=1. qstyle "0" sums per
        /// part and "2" lists lines. Any other value returns "err" before the database or file is
        /// touched.
        /// </summary>
        public static string GetpdXML(string Fromcust, string Tocust, string Fromref, string Toref, string FromDate, string ToDate, string FromdDate, string TodDate, string FromPart, string ToPart, string lstyle, string qstyle, string XMLpath, string DBStr)
        {
            XmlDocument doc = new XmlDocument();

            string sqlStr = "";
            string sqlStr1 = "";
            List<SqlParameter> parms = new List<SqlParameter>();

            try
            {
                if (Fromcust.Trim().Length > 0)
                {
                    sqlStr = sqlStr + " and d.custno>=@Fromcust";
                    parms.Add(new SqlParameter("@Fromcust", Fromcust));
                }
                if (Tocust.Trim().Length > 0)
                {
                    sqlStr = sqlStr + " and d.custno<=@Tocust";
                    parms.Add(new SqlParameter("@Tocust", Tocust));
                }
                if (FromDate.Trim().Length > 0)
                {
                    sqlStr = sqlStr + " and datediff(day,d.dodt,@FromDate)<=0";
                    parms.Add(new SqlParameter("@FromDate", FromDate));
                }
                if (ToDate.Trim().Length > 0)
                {
                    sqlStr = sqlStr + " and datediff(day,d.dodt,@ToDate)>=0";
                    parms.Add(new SqlParameter("@ToDate", ToDate));
                }
                // The due date bounds reuse the date parameters, so one date range limits both
                // dodt and duedate.
                if (FromDate.Trim().Length > 0)
                    sqlStr = sqlStr + " and datediff(day,d.duedate,@FromDate)<=0";
                if (ToDate.Trim().Length > 0)
                    sqlStr = sqlStr + " and datediff(day,d.duedate,@ToDate)>=0";
                if (FromPart.Trim().Length > 0)
                {
                    sqlStr = sqlStr + " and a.partno>=@FromPart";
                    parms.Add(new SqlParameter("@FromPart", FromPart));
                }
                if (ToPart.Trim().Length > 0)
                {
                    sqlStr = sqlStr + " and a.partno<=@ToPart";
                    parms.Add(new SqlParameter("@ToPart", ToPart));
                }
                //狀態：1未完全出貨，0：已完成出貨
                if (lstyle.Trim() == "0")
                    sqlStr1 = "";	//全部
                if (lstyle.Trim() == "1")        //未出量
                    sqlStr1 = " and a.finqty-a.qty<-0.0001 ";
                if (lstyle.Trim() == "2")        //出量
                    sqlStr1 = " and a.finqty-a.qty>-0.0001 ";

                // Here a.finished=0 applies for every qstyle, since both queries alias arepapprii
                // as a.
                sqlStr = " where a.finished=0 and d.dook=1 " + sqlStr + sqlStr1;
                switch (qstyle)
                {
                    case "0":

                        sqlStr1 = "select a.partno,b.partdesc,qty=sum(a.qty*a.unitrate),finqty=sum(a.finqty*a.unitrate),c.unitdesc,psum=sum(a.psum) from arepapprii a inner join arepapprih d on a.repapprino=d.repapprino inner join abaproddocu b on a.partno=b.partno inner join abaunit c on b.unit=c.unitno " + sqlStr + " group by a.partno,b.partdesc,c.unitdesc order by a.partno";
                        break;
                    case "2":

                        // The same scaling is applied per line without grouping. The left join
                        // keeps lines whose customer has no aaccust row.
                        sqlStr1 = "select a.partno,b.partdesc,qty=a.qty*a.unitrate,finqty=a.finqty*a.unitrate,c.unitdesc,a.psum,e.custname,price=a.oprice*d.excrate,a.duedate,d.repapprino,d.repappriref from arepapprii a inner join arepapprih d on a.repapprino=d.repapprino inner join abaproddocu b on a.partno=b.partno inner join abaunit c on b.unit=c.unitno left outer join aaccust e on d.custno=e.custno" + sqlStr + " order by a.partno,a.repapprino";
                        break;
                    default:
                        return "err";
                }
                DataSet Ds = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, sqlStr1, parms.ToArray());
                doc = ConvertXml.NodesToAttributes(Ds);
                if (Ds != null) Ds.Dispose();

                doc.Save(XMLpath);
                return "ok";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }
        #endregion

    }

}
