/*
 * Builds XML views of two component lists, one held in arepappribom and one in aodorderipack, and
 * writes edited rows from such XML back inside a transaction. The read methods query the rows for
 * one parent oseqno and turn the DataSet into rowset XML with ConvertXml.NodesToAttributes. They
 * then run one abaprodunit_v query per row and nest its rs:data element under that z:row. The save
 * methods walk the same //xml/rs:data/z:row shape, pick a statement from each row's editmode
 * attribute, and share AddRowParameters for the columns common to inserts and full updates. Reads
 * return XML text or "error"; saves return "ok" or the exception message.
 */
using System;
using renrato.Components.common;
using System.Data;
using com.midarex.elvavan.DataAccessLayer;
using System.Data.SqlClient;
using System.Xml;
namespace renrato.Components.GR
{
	public class VAgrpribomXML
	{
        /// <summary>
        /// Returns the arepappribom rows whose oseqno matches Seqno, in sortno order, each z:row
        /// carrying its own abaprodunit_v result as a nested rs:data child; any exception yields
        /// the string "error" instead of XML.
        /// </summary>
        public static string GetBomXML(string Seqno, string DBStr)
        {
            XmlDocument lDom = new XmlDocument();
            SqlCommand cmd = null;
            try
            {
                // The left joins keep a row even when its part, unit or vendor is missing, leaving
                // baunit, baunitdesc, vendname or shipto null; havebom is 1 when ababomh has a
                // record for cpartno, ifchk is 1 when abaprodchk lists it, otherwise each is 0.
                string Sql = "select a.*," +
                                "baunit=b.unit," +
                                "baunitdesc=abaunit.unitdesc," +
                                "vendname=c.vendname," +
                                "shipto=d.vendname," + 
                                " (case " +
                                " when " +
                                " exists(select ababomh.partno from ababomh where ababomh.partno=a.cpartno) " +
                                "   then 1 " +
                                " else " +
                                " 0 " +
                                " end) " +
                                "  as havebom,  " +
				                " (case " +
                                " when " +
                                " exists(select abaprodchk.partno from abaprodchk where abaprodchk.partno=a.cpartno) " +
                                " then 1 " +
                                " else " +
                                " 0 " +
                                " end) " +
                                " as ifchk" +
                                "  from arepappribom a left outer join" +
                                " abaproddocu b ON a.cpartno = b.partno left outer join abaunit on abaunit.unitno=b.unit LEFT OUTER JOIN aacvend c ON a.vendno = c.vendno LEFT OUTER JOIN aacvend d ON a.shiptono = d.vendno where a.oseqno=@oseqno order by a.sortno";
                DataSet ds = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, Sql, new SqlParameter("@oseqno", Components.common.TypeCheck.ChkSeqno(Seqno)));
                lDom = ConvertXml.NodesToAttributes(ds);
                ds.Dispose();
                XmlNamespaceManager NSmgr = ConvertXml.getNamespaceManager_rsz(lDom.NameTable);
                // The rows sit under the rs and z prefixes, so the query needs a namespace manager
                // built on this document's own name table.
                XmlNodeList xnl = lDom.SelectNodes("//rs:data/z:row", NSmgr);

                cmd = SqlHelper.GetCommand1(DBStr);

                for (int i = 0; i < xnl.Count; i++)
                {
                    XmlElement xel = (XmlElement)xnl[i];
                    Sql = "select * from abaprodunit_v where partno=@partno";
                    // Each row costs one more round trip, so 20 rows mean 21 queries in all.
                    ds = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, Sql, new SqlParameter("@partno", xel.GetAttribute("cpartno")));
                    XmlDocument xdoc2 = ConvertXml.NodesToAttributes(ds);

                    XmlNamespaceManager NSmgr2 = ConvertXml.getNamespaceManager_rsz(xdoc2.NameTable);
                    XmlElement xel2 = (XmlElement)xdoc2.SelectSingleNode("//rs:data", NSmgr2);
                    // xel2 belongs to xdoc2, and AppendChild rejects a node owned by another
                    // document, so it is deep-copied into lDom first; if the converted result has
                    // no rs:data element, xel2 is null, the import throws and the whole call
                    // returns "error".
                    XmlNode xnl2 = lDom.ImportNode(xel2, true);
                    xel.AppendChild(xnl2);
                }
                ds.Dispose();
                SqlHelper.EndCommand(cmd);

                return lDom.InnerXml;
            }
            catch
            {
                // A failure in the main query or its conversion happens before cmd is assigned, so
                // it is ended only when it exists.
                if (cmd != null) SqlHelper.EndCommand(cmd);
                return "error";
            }
        }
               //包装
        public static string GetPackXML(string Seqno, string DBStr)
        {
            // Returns the aodorderipack rows for order line Seqno, with the package header copied
            // as attributes onto their rs:data element and each row's abaprodunit_v result nested
            // inside it; any exception gives "error".
            XmlDocument lDom = new XmlDocument();
            try
            {
                string Sql = "select packtpno=(select packtpno from aodorderi where seqno=@seqno),partno=(select partno from aodorderi where seqno=@seqno),packdesc,pcsizes,inboxsizes,outboxsizes,boxqty,boxweight,cute,ctnqty,remark,remark2 from abapackh where packno=(select packtpno from aodorderi where seqno=@seqno)";
                DataSet ds = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, Sql, new SqlParameter("@seqno", Components.common.TypeCheck.ChkSeqno(Seqno)));
                // With no matching abapackh record, this fallback still yields one row holding
                // packtpno and partno from aodorderi plus empty texts and zero quantities, so the
                // header copy below has values to read.
                if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    Sql = "select packtpno,partno,packdesc='',pcsizes='',inboxsizes='',outboxsizes='',boxqty=0,boxweight=0,cute=0,ctnqty=0,remark='',remark2='' from aodorderi where seqno=@seqno";
                    ds = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, Sql, new SqlParameter("@seqno", Components.common.TypeCheck.ChkSeqno(Seqno)));
                }
                lDom = ConvertXml.NodesToAttributes(ds);
                ds.Dispose();
                Sql = "select a.*,baunit=b.unit,baunitdesc=b.unitdesc,vendname=c.vendname,shipto=d.vendname " +
                                " from aodorderipack a left outer join" +
                                " abaproddocu_v b ON a.cpartno = b.partno  LEFT OUTER JOIN aacvend c ON a.vendno = c.vendno LEFT OUTER JOIN aacvend d ON a.shiptono = d.vendno where oseqno=@oseqno order by a.sortno";
                DataSet ds2 = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, Sql, new SqlParameter("@oseqno", Components.common.TypeCheck.ChkSeqno(Seqno)));
                XmlDocument lDom2 = ConvertXml.NodesToAttributes(ds2);

                XmlNamespaceManager NSmgr1 = ConvertXml.getNamespaceManager_rsz(lDom.NameTable);
                // Only the first header row is used; if aodorderi has no line for Seqno either,
                // xel1 is null, the first GetAttribute below throws and the method returns
                // "error".
                XmlElement xel1 = (XmlElement)lDom.SelectSingleNode("//z:row", NSmgr1);
                XmlNamespaceManager NSmgr = ConvertXml.getNamespaceManager_rsz(lDom2.NameTable);
                XmlNodeList xnl = lDom2.SelectNodes("//rs:data/z:row", NSmgr);
                XmlNode xnl1;
                // Header values go on rs:data itself, not on any z:row, so they appear once even
                // when the order line has no pack rows.
                XmlElement xel = (XmlElement)lDom2.SelectSingleNode("//rs:data", NSmgr);
                xel.SetAttribute("packtpno", xel1.GetAttribute("packtpno"));
                xel.SetAttribute("partno", xel1.GetAttribute("partno"));
                xel.SetAttribute("packdesc", xel1.GetAttribute("packdesc"));
                xel.SetAttribute("pcsizes", xel1.GetAttribute("pcsizes"));
                xel.SetAttribute("inboxsizes", xel1.GetAttribute("inboxsizes"));
                xel.SetAttribute("outboxsizes", xel1.GetAttribute("outboxsizes"));
                xel.SetAttribute("boxqty", xel1.GetAttribute("boxqty"));
                xel.SetAttribute("boxweight", xel1.GetAttribute("boxweight"));
                xel.SetAttribute("cute", xel1.GetAttribute("cute"));
                xel.SetAttribute("ctnqty", xel1.GetAttribute("ctnqty"));
                xel.SetAttribute("remark", xel1.GetAttribute("remark"));
                xel.SetAttribute("remark2", xel1.GetAttribute("remark2"));
                // Only the first s:Schema match is removed, and RemoveChild throws unless it is a
                // direct child of the first xml element.
                xnl1 = lDom2.SelectSingleNode("//xml", NSmgr);
                xel = (XmlElement)lDom2.SelectSingleNode("//s:Schema", NSmgr);
                if (xel != null)
                    xnl1.RemoveChild(xel);
                for (int i = 0; i < xnl.Count; i++)
                {
                    xel = (XmlElement)xnl[i];
                    Sql = "select * from abaprodunit_v where partno=@partno";
                    ds = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, Sql, new SqlParameter("@partno", xel.GetAttribute("cpartno")));
                    XmlDocument xdoc2 = ConvertXml.NodesToAttributes(ds);

                    XmlNamespaceManager NSmgr2 = ConvertXml.getNamespaceManager_rsz(xdoc2.NameTable);
                    XmlElement xel2 = (XmlElement)xdoc2.SelectSingleNode("//rs:data", NSmgr2);
                    // Imported for the same reason as in GetBomXML; xnl1 no longer points at the
                    // xml element after this.
                    xnl1 = lDom2.ImportNode(xel2, true);
                    xel.AppendChild(xnl1);
                }
                ds.Dispose();
                ds2.Dispose();

                return lDom2.InnerXml;
            }
            catch
            {
                return "error";
            }
        }

        /// <summary>
        /// Adds the 22 column parameters shared by the insert and full-update statements of both
        /// tables; callers add oseqno, repapprino or odno, createby, or seqno themselves. A missing
        /// text attribute comes back from GetAttribute as an empty string and is stored as such.
        /// </summary>
        private static void AddRowParameters(SqlCommand cmd, XmlElement xel)
        {
            cmd.Parameters.AddWithValue("@sortno", xel.GetAttribute("sortno"));
            cmd.Parameters.AddWithValue("@cpartno", xel.GetAttribute("cpartno"));
            cmd.Parameters.AddWithValue("@partdesc", xel.GetAttribute("partdesc"));
            cmd.Parameters.AddWithValue("@partno", xel.GetAttribute("partno"));
            cmd.Parameters.AddWithValue("@qty", System.Convert.ToDouble(xel.GetAttribute("qty")));
            cmd.Parameters.AddWithValue("@unit", xel.GetAttribute("unit"));
            cmd.Parameters.AddWithValue("@routetype", xel.GetAttribute("routetype"));
            cmd.Parameters.AddWithValue("@lev", xel.GetAttribute("lev"));
            cmd.Parameters.AddWithValue("@remark", xel.GetAttribute("remark"));
            cmd.Parameters.AddWithValue("@lasteditby", xel.GetAttribute("lasteditby"));
            cmd.Parameters.AddWithValue("@vendno", xel.GetAttribute("vendno"));
            cmd.Parameters.AddWithValue("@shiptono", xel.GetAttribute("shiptono"));
            cmd.Parameters.AddWithValue("@unitrate", System.Convert.ToDouble(xel.GetAttribute("unitrate")));
            cmd.Parameters.AddWithValue("@leaddays", System.Convert.ToDouble(xel.GetAttribute("leaddays")));
            cmd.Parameters.AddWithValue("@sizes", xel.GetAttribute("sizes"));
            cmd.Parameters.AddWithValue("@curcode", xel.GetAttribute("curcode"));
            cmd.Parameters.AddWithValue("@exrate", System.Convert.ToDouble(xel.GetAttribute("exrate")));
            cmd.Parameters.AddWithValue("@batproddays", System.Convert.ToDouble(xel.GetAttribute("batproddays")));
            cmd.Parameters.AddWithValue("@puprice", System.Convert.ToDouble(xel.GetAttribute("puprice")));
            cmd.Parameters.AddWithValue("@price", System.Convert.ToDouble(xel.GetAttribute("price")));
            cmd.Parameters.AddWithValue("@proddays", System.Convert.ToDouble(xel.GetAttribute("proddays")));
            cmd.Parameters.AddWithValue("@dayqty", System.Convert.ToDouble(xel.GetAttribute("dayqty")));
        }

	    /// <summary>
	    /// Applies every z:row to arepappribom in one transaction, then stamps lasteditdt on the
	    /// arepapprii line; one failing row rolls back all earlier rows and its exception message
	    /// is returned.
	    /// </summary>
	    public static string SaveBOM(XmlDocument lDom,string DBStr)
	    {
		    string sql = "";
            string seqno = "";
            XmlNamespaceManager NSmgr = ConvertXml.getNamespaceManager_rsz(lDom.NameTable);
            // The command is obtained outside the try, so a failure here reaches the caller as an
            // exception rather than a message.
            SqlCommand cmd = SqlHelper.GetTranCommand1(DBStr);
            try
            {
                XmlNodeList xnl = lDom.SelectNodes("//xml/rs:data/z:row",NSmgr);
				foreach(XmlElement xel in xnl)
				{
                    // seqno is overwritten per row, so only the parent named by the last row gets
                    // stamped after the loop.
                    seqno = Components.common.TypeCheck.ChkSeqno(xel.GetAttribute("oseqno"));
                    // The one command serves every statement, so the previous row's parameters
                    // must be cleared before new ones are added.
                    cmd.Parameters.Clear();
					// editmode 0 changes only sortno, 1 inserts, 2 rewrites every editable column
					// and stamps lasteditdt, 3 deletes by seqno; any other value, or none, skips
					// the row.
					switch(xel.GetAttribute("editmode"))
					{
						case "0":				
							cmd.CommandText="update arepappribom set sortno=@sortno where seqno=@seqno";
							cmd.Parameters.AddWithValue("@sortno", xel.GetAttribute("sortno"));
							cmd.Parameters.AddWithValue("@seqno", xel.GetAttribute("seqno"));
							cmd.ExecuteNonQuery();
							break;
						case "1":
                            sql = "insert arepappribom (oseqno,repapprino,sortno,cpartno,partdesc,partno,qty,unit,routetype,lev,remark,createby,lasteditby,vendno,shiptono,unitrate,leaddays,sizes,curcode,exrate,batproddays,puprice,price,proddays,dayqty) values(@oseqno,@repapprino,@sortno,@cpartno,@partdesc,@partno,@qty,@unit,@routetype,@lev,@remark,@createby,@lasteditby,@vendno,@shiptono,@unitrate,@leaddays,@sizes,@curcode,@exrate,@batproddays,@puprice,@price,@proddays,@dayqty)";
							cmd.CommandText=sql;
							cmd.Parameters.AddWithValue("@oseqno", seqno);
							cmd.Parameters.AddWithValue("@repapprino", xel.GetAttribute("repapprino"));
							cmd.Parameters.AddWithValue("@createby", xel.GetAttribute("createby"));
							AddRowParameters(cmd, xel);
							cmd.ExecuteNonQuery();
							break;
						case "2":
                            sql = "update arepappribom set sortno=@sortno,partno=@partno,cpartno=@cpartno,partdesc=@partdesc,qty=@qty,unit=@unit,routetype=@routetype,lev=@lev,remark=@remark,lasteditby=@lasteditby,lasteditdt=getdate(),vendno=@vendno,shiptono=@shiptono,unitrate=@unitrate,leaddays=@leaddays,sizes=@sizes,curcode=@curcode,exrate=@exrate,batproddays=@batproddays,puprice=@puprice,price=@price,proddays=@proddays,dayqty=@dayqty where seqno=@seqno";
                            cmd.CommandText = sql;
                            AddRowParameters(cmd, xel);
                            cmd.Parameters.AddWithValue("@seqno", xel.GetAttribute("seqno"));
                            cmd.ExecuteNonQuery();
                            break;
						case "3":
							cmd.CommandText="delete arepappribom where seqno=@seqno";
							cmd.Parameters.AddWithValue("@seqno", xel.GetAttribute("seqno"));
							cmd.ExecuteNonQuery();
							break;
					}
				}
                cmd.Parameters.Clear();
                // An empty rowset, or an empty value on the last row, skips the stamp, yet the
                // commit runs and "ok" is returned.
                if (seqno != "")
                {
                    cmd.CommandText = "update arepapprii set lasteditdt=getdate() where seqno=@seqno";
                    cmd.Parameters.AddWithValue("@seqno", seqno);
                    cmd.ExecuteNonQuery();
                }
                SqlHelper.SqlCommit(cmd);

                return "ok";
            }
            catch (Exception ex)
            {
                SqlHelper.SqlRollback(cmd);
                return ex.Message;
            }
	    }

        /// <summary>
        /// Same flow as SaveBOM against aodorderipack with aodorderi stamped afterwards; there is
        /// no mode 0, so such rows are skipped, and oseqno is used exactly as posted, without
        /// ChkSeqno.
        /// </summary>
        public static string SavePack(XmlDocument lDom, string DBStr)
        {
            string sql = "";
            string seqno = "";
            XmlNamespaceManager NSmgr = ConvertXml.getNamespaceManager_rsz(lDom.NameTable);
            SqlCommand cmd = SqlHelper.GetTranCommand1(DBStr);
            try
            {
                XmlNodeList xnl = lDom.SelectNodes("//xml/rs:data/z:row", NSmgr);
                foreach (XmlElement xel in xnl)
                {
                    seqno = xel.GetAttribute("oseqno");
                    cmd.Parameters.Clear();
                    switch (xel.GetAttribute("editmode"))
                    {
                        case "1":
                            sql = "insert aodorderipack (oseqno,odno,sortno,cpartno,partdesc,partno,qty,unit,routetype,lev,remark,createby,lasteditby,vendno,shiptono,unitrate,leaddays,sizes,curcode,exrate,batproddays,puprice,price,proddays,dayqty) values(@oseqno,@odno,@sortno,@cpartno,@partdesc,@partno,@qty,@unit,@routetype,@lev,@remark,@createby,@lasteditby,@vendno,@shiptono,@unitrate,@leaddays,@sizes,@curcode,@exrate,@batproddays,@puprice,@price,@proddays,@dayqty)";
                            cmd.CommandText = sql;
                            cmd.Parameters.AddWithValue("@oseqno", xel.GetAttribute("oseqno"));
                            cmd.Parameters.AddWithValue("@odno", xel.GetAttribute("odno"));
                            cmd.Parameters.AddWithValue("@createby", xel.GetAttribute("createby"));
                            AddRowParameters(cmd, xel);
                            cmd.ExecuteNonQuery();
                            break;
                        case "2":
                            sql = "update aodorderipack set sortno=@sortno,partno=@partno,cpartno=@cpartno,partdesc=@partdesc,qty=@qty,unit=@unit,routetype=@routetype,lev=@lev,remark=@remark,lasteditby=@lasteditby,lasteditdt=getdate(),vendno=@vendno,shiptono=@shiptono,unitrate=@unitrate,leaddays=@leaddays,sizes=@sizes,curcode=@curcode,exrate=@exrate,batproddays=@batproddays,puprice=@puprice,price=@price,proddays=@proddays,dayqty=@dayqty where seqno=@seqno";
                            cmd.CommandText = sql;
                            AddRowParameters(cmd, xel);
                            cmd.Parameters.AddWithValue("@seqno", xel.GetAttribute("seqno"));
                            cmd.ExecuteNonQuery();
                            break;
                        case "3":
                            cmd.CommandText = "delete aodorderipack where seqno=@seqno";
                            cmd.Parameters.AddWithValue("@seqno", xel.GetAttribute("seqno"));
                            cmd.ExecuteNonQuery();
                            break;
                    }
                }
                cmd.Parameters.Clear();
                if (seqno != "")
                {
                    cmd.CommandText = "update aodorderi set lasteditdt=getdate() where seqno=@seqno";
                    cmd.Parameters.AddWithValue("@seqno", seqno);
                    cmd.ExecuteNonQuery();
                }
                SqlHelper.SqlCommit(cmd);

                return "ok";
            }
            catch (Exception ex)
            {
                SqlHelper.SqlRollback(cmd);
                return ex.Message;
            }
        }
	}
}
