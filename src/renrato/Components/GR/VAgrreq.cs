/*
 * Moves product requirement rows between a SQL Server staging table (arepapprireqi) and the
 * documents built from them, returning string results instead of throwing. GetReqXML reads the
 * staging rows as rowset XML with editmode=0, and Saveitem writes the client's edits back by
 * editmode inside one transaction. Savetoreqmat turns staged rows into requirement headers and
 * details, copies APS rows, marks source lines with zhuan=1 and deletes what it copied, then
 * starts approval flows after commit. DoZhuan groups rows from several source tables by currency,
 * vendor and route type, and saves each group through VApdprod or VApupur on one shared
 * transaction. getOreftype, chkZhuan and GetapsItem are lookups that run on their own commands.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Xml;
using renrato.Components.common;
using com.midarex.elvavan.DataAccessLayer;
using renrato.Components.SY;
namespace renrato.Components.GR {
	/// <summary>
	/// Stateless holder of static methods; each call opens its own command from DBStr, so nothing
	/// is shared between calls.
	/// </summary>
	public class VAgrreq {
		#region 成品需求單重製捉要求資料
		/// <summary>
		/// 成品需求單重製捉要求資料
		/// </summary>
		/// <param name="DBStr"></param>
		/// <returns></returns>
		public static string GetReqXML(string DBStr) {
			try {
				// editmode=0 is added to every row so the client can change it to 2 or 3 before
				// sending the XML back to Saveitem. The left outer joins keep rows whose unit or
				// vendor has no match, with null descriptions. Rows are ordered by partno, then
				// tuprice, then odno.
				DataSet ds=SqlHelper.ExecuteDataset(DBStr, CommandType.Text, "select editmode=0,a.*,c.unitdesc,d.vendname,shipto=e.vendname from arepapprireqi a left outer join abaproddocu b on a.partno=b.partno left outer join abaunit c on a.unit=c.unitno left outer join aacvend d on a.vendno=d.vendno left outer join aacvend e on a.shiptono=e.vendno order by a.partno,a.tuprice,a.odno");
				return ConvertXml.ConvertXmlString(ds);
			} catch {
				// Any failure (connection, query or XML conversion) becomes the literal "error",
				// so callers must test for that string rather than parse it.
				return "error";
			}
		}
		#endregion
        

		#region 執行二聯單重製要求動作
		/// <summary>
		/// 執行二聯單重製要求動作
		/// </summary>
		/// <param name="sto"></param>
		/// <param name="sodno"></param>
		/// <param name="eodno"></param>
		/// <param name="spartno"></param>
		/// <param name="epartno"></param>
		/// <param name="UserNo"></param>
		/// <param name="DBStr"></param>
        /// <returns></returns>
		public static string Doreq(string sto,string sodno,string eodno,string spartno,string epartno,string UserNo,string DBStr) {
			try {
				// Calls the stored procedure arepapprireq_sp with the six arguments and an empty
				// string as the last one, passed in this order.
				SqlHelper.ExecuteNonQuery(DBStr,"arepapprireq_sp",sto,sodno,eodno,spartno,epartno,UserNo,"");
				
				// Only reports that no exception was raised; the procedure's own result is not
				// read.
				return "True";
			} catch {
				// The exception detail is dropped, so every kind of failure looks the same to the
				// caller.
				return "False";
			}
		}
		#endregion

		#region 轉要求資料到成品需求單
		/// <summary>
		/// 轉要求資料到成品需求單
		/// </summary>
		/// <param name="pDate"></param>
		/// <param name="pstyle"></param>
		/// <param name="lstyle"></param>
		/// <param name="UserNo"></param>
		/// <param name="DBStr"></param>
		/// <returns></returns>
		public static string Savetoreqmat(string pDate,string pstyle,string lstyle,string UserNo,string DBStr) {
			string sql="";
			string sqlwhere="";
			int index=0;
            string reqmat_no="";
            string finalseqno="";
            // By default one header is written; pstyle "1" raises this to two passes below.
            int total=1;

			// The command carries a transaction, so every statement up to the commit is undone
			// together by the rollback in the catch.
			SqlCommand cmd=SqlHelper.GetTranCommand1(DBStr);
			try {
				VasySeqNo x1=new VasySeqNo();
				x1.setDBStr =DBStr;
				VasyAlert x2=new VasyAlert();
				x2.setDBStr=DBStr;
                // With pstyle "1" the loop runs twice and overwrites pstyle with "1" and then "2".
                // The first header gets rows with an empty routetype, and the second gets rows
                // with '$' or '#'. pstyle "2" gives a single '$'/'#' pass. Any other value gives
                // one pass with no routetype filter.
                if (pstyle == "1")
                    total = 2;
				for(int i=1;i<=total;i++) {
					if (total == 2) pstyle = i.ToString();
					//產生新需求單號
					reqmat_no=x1.NextSeqno("reqmat_no",Convert.ToDateTime(TypeCheck.SubString(pDate,0,10)),cmd);
                    // reqmat_no is overwritten on the second pass, so the first header's number is
                    // kept here for starting its flow after commit.
                    if (total == 2 && i==1) finalseqno = reqmat_no;
                    // reqtype stores the current pass's pstyle, and the creator and editor are set
                    // to the fixed value 'SYSTEMTRAN'.
                    cmd.CommandText = "insert into apdreqmath (reqmat_no,doby,dodt,createby,lasteditby,reqtype) values ('" + reqmat_no + "',@UserNo,@pDate,'SYSTEMTRAN','SYSTEMTRAN',@pstyle)";
					cmd.Parameters.Clear();
					cmd.Parameters.AddWithValue("@UserNo",UserNo ?? "");
					cmd.Parameters.AddWithValue("@pDate",pDate ?? "");
					cmd.Parameters.AddWithValue("@pstyle",pstyle ?? "");
					cmd.ExecuteNonQuery();
					cmd.Parameters.Clear();

                    // When IsNoByFlow is true the header is marked dook=1 at once. Otherwise an
                    // alert row carrying the next flow step is written instead. The delete before
                    // that insert stops a repeated number from stacking alerts.
                    if (DataTools.IsNoByFlow("PD_ST_REQMAT",DBStr,"reqmat_no='"+reqmat_no+"'","apdreqmath",cmd))
                    {
                        cmd.CommandText = "update apdreqmath set dook=1 where reqmat_no=N'" + reqmat_no + "'";
                        cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        cmd.CommandText = "delete asyalert where funcno=N'PD_ST_REQMAT' and refno=N'" + reqmat_no + "'";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "insert asyalert(refno,funcno,reffld,dotype,refby,refcreateby,remark) values('" + reqmat_no + "','PD_ST_REQMAT','reqmat_no','" + x2.GetNextFlow(cmd, "PD_ST_REQMAT", "m") + "',@UserNo,@UserNo,N'" + ERPConfig.GetString("addno") + "')";
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@UserNo",UserNo ?? "");
                        cmd.ExecuteNonQuery();
                        cmd.Parameters.Clear();
                    }
					//制合、只委外的部分
                    sql = " order by a.partno,a.ppartno,a.puprice,a.odno";
					// Only pstyle "1" or "2" assigns sqlwhere. It stays empty for other values, so
					// no routetype filter is applied.
					if(pstyle=="1") sqlwhere=" and a.routetype='' ";
					if(pstyle=="2") sqlwhere=" and (a.routetype='$' or a.routetype='#') ";
					
					//新增到明細
					if(lstyle=="0") {
                        cmd.CommandText = "insert into apdreqmati (reqmat_no,compid,partno,partdesc,ppartno,lev,reqqty,oprice,batno,curcode,exrate,unit,unitrate,shiptono,vendno,duedt,goodqty,onpuqty,onpdqty, notget,ordoutqty,lowstock,lowbatch,odno,oseqno,osortno,routetype,remark,createby,createdt,lasteditby,lasteditdt,puprice,tuprice,tranfrom,dodt,tranref,dayqty,persum,fysum,devsum, othsum,odreqseqno,ifapsset,sizes) select reqmat_no='" + reqmat_no + "',a.compid,a.partno,a.partdesc,a.ppartno,a.lev,a.reqqty,a.oprice,a.batno,a.curcode,a.exrate,a.unit,a.unitrate,a.shiptono,a.vendno,a.duedt,a.goodqty,a.onpuqty,a.onpdqty, a.notget,a.ordoutqty,a.lowstock,a.lowbatch,a.odno,a.oseqno,a.osortno,a.routetype,a.remark,a.createby,a.createdt,a.lasteditby,a.lasteditdt,a.puprice,a.tuprice,'arepapprii',getdate(),' ',a.dayqty,a.persum,a.fysum,a.devsum, a.othsum,'{'+convert(varchar(38),a.seqno)+'}',a.ifapsset,a.sizes from arepapprireqi a inner join abaproddocu b on a.partno=b.partno where tuprice=9 " + sqlwhere+sql;
						cmd.ExecuteNonQuery();

					} else {
                        cmd.CommandText = "insert apdreqmati (reqmat_no,compid,partno,partdesc,ppartno,lev,reqqty,oprice,batno,curcode,exrate,unit,unitrate,shiptono,vendno,duedt,goodqty,onpuqty,onpdqty, notget,ordoutqty,lowstock,lowbatch,odno,oseqno,osortno,routetype,remark,createby,createdt,lasteditby,lasteditdt,puprice,tuprice,tranfrom,dodt,tranref,dayqty,persum,fysum,devsum, othsum,odreqseqno,ifapsset,sizes) select reqmat_no='" + reqmat_no + "',a.compid,a.partno,a.partdesc,a.ppartno,a.lev,a.reqqty,a.oprice,a.batno,a.curcode,a.exrate,a.unit,a.unitrate,a.shiptono,a.vendno,a.duedt,a.goodqty,a.onpuqty,a.onpdqty, a.notget,a.ordoutqty,a.lowstock,a.lowbatch,a.odno,a.oseqno,a.osortno,a.routetype,a.remark,a.createby,a.createdt,a.lasteditby,a.lasteditdt,a.puprice,a.tuprice,'arepapprii',getdate(),' ',a.dayqty,a.persum,a.fysum,a.devsum, a.othsum,'{'+convert(varchar(38),a.seqno)+'}',a.ifapsset,a.sizes from arepapprireqi a inner join abaproddocu b on a.partno=b.partno where tuprice=1 " + sqlwhere + sql;
						cmd.ExecuteNonQuery();
					}
					//轉出的APS明細資料
                    cmd.CommandText = "select seqno,odreqseqno,ifapsset from apdreqmati where reqmat_no='" + reqmat_no + "'";
					cmd.CommandType=CommandType.Text;
					SqlDataAdapter da=new SqlDataAdapter(cmd);
					DataSet ds=new DataSet();
					da.Fill(ds);
					for(index=0;index<ds.Tables[0].Rows.Count;index++) {
						DataRow dr=ds.Tables[0].Rows[index];
						// Only details flagged ifapsset "1" get APS rows. These are copied from
						// arepapprireqiaps rows whose oseqno equals the detail's odreqseqno, and
						// are re-keyed to the new detail's seqno.
						if(dr[2].ToString()=="1") {
							cmd.CommandText="insert into apdreqmatiaps (oseqno,cpartno,partno,sortno,macno,psnum,createby,lasteditby,reqmat_no) select oseqno='"+dr[0]+"',cpartno,partno,sortno,macno,psnum,'SYSTEMTRAN','SYSTEMTRAN','"+reqmat_no+"' from arepapprireqiaps where oseqno='"+dr[1]+"'";
							cmd.ExecuteNonQuery();
						}
					}
					// Marks every arepapprii line referenced by any staged row with a non-empty
					// oseqno, not only the rows copied in this pass, and runs again on each pass.
					cmd.CommandText="update arepapprii set zhuan=1 where '{'+convert(varchar(38),seqno)+'}' in (select DISTINCT oseqno from arepapprireqi where oseqno<>'')";
					cmd.ExecuteNonQuery();
					//刪除明細
					if(TypeCheck.SubString(sqlwhere,0,4)==" and") sqlwhere=TypeCheck.SubString(sqlwhere,5,sqlwhere.Length);
					if(sqlwhere!="") sqlwhere="where "+sqlwhere;
					sqlwhere=sqlwhere.Replace("a.","");
					// The delete filters on routetype only, not on tuprice, so it removes every
					// staged row of this pass's route class.
					cmd.CommandText="delete from arepapprireqi "+sqlwhere;					
					cmd.ExecuteNonQuery();
				}
         		// The approval flows start only after commit, each on its own connection string;
         		// DoWithFlow answers a failure rather than throwing it into the rollback below.
         		SqlHelper.SqlCommit(cmd);
                VasyDoFlow x;
                // finalseqno is set only in the two-pass case, so the first header's flow starts
                // before the second's.
                if (finalseqno != "")
                {
                    x = new VasyDoFlow("PD_ST_REQMAT", DBStr, "apdreqmath", "reqmat_no", finalseqno, "m", "1");
                    x.DoWithFlow();
                }
                // reqmat_no holds the last header created, which is the only header in a single
                // pass.
                x = new VasyDoFlow("PD_ST_REQMAT", DBStr, "apdreqmath", "reqmat_no", reqmat_no, "m", "1");
                x.DoWithFlow();
				return "True";
			} catch {
				// Undoes the headers, details, APS rows, alerts, zhuan updates and deletes of both
				// passes together.
				SqlHelper.SqlRollback(cmd);
				return "False";
			}
		}
		#endregion
	    
		#region 存儲成品需求單重複的strXML
		/// <summary>
		/// 存儲成品需求單重複的strXML
		/// </summary>
		/// <param name="lDom"></param>
		/// <param name="DBStr"></param>
		/// <returns></returns>
		public static string Saveitem(XmlDocument lDom,string DBStr) {
			string sql="";
			XmlNodeList mynodes;
			XmlElement myelement;

			SqlCommand cmd=SqlHelper.GetTranCommand1(DBStr);
			try{
				
				// Takes every z:row of the rowset XML, using the namespace manager that maps the z
				// prefix.
				mynodes = lDom.SelectNodes("//z:row",ConvertXml.getNamespaceManager_rsz(lDom.NameTable));

				for (int i =0; i< mynodes.Count; i++)
				{				
					myelement=(XmlElement)mynodes[i];
					// editmode "1" and "3" are ignored. "2" updates the row by seqno and "3"
					// deletes it. Any other value, including the 0 set by GetReqXML, falls through
					// and leaves the row alone.
					switch (myelement.GetAttribute("editmode")) 
					{
						case "1":
							break ;
						case "2":
							sql="update arepapprireqi set duedt=@duedt,reqqty=@reqqty,oprice=@oprice,curcode=@curcode,exrate=@exrate,vendno=@vendno,shiptono=@shiptono,remark=@remark where seqno=@seqno";
							cmd.CommandText=sql;
							cmd.Parameters.Clear();
							// Only the first 10 characters of duedt are sent, which drops any time
							// part.
							cmd.Parameters.AddWithValue("@duedt",TypeCheck.SubString(myelement.GetAttribute("duedt"),0,10) ?? "");
							// The values are sent as strings, and SQL Server converts them to the
							// column types. A non-numeric text fails the statement and rolls back
							// the whole save.
							cmd.Parameters.AddWithValue("@reqqty",myelement.GetAttribute("reqqty"));
							cmd.Parameters.AddWithValue("@oprice",myelement.GetAttribute("oprice"));
							cmd.Parameters.AddWithValue("@curcode",myelement.GetAttribute("curcode"));
							cmd.Parameters.AddWithValue("@exrate",myelement.GetAttribute("exrate"));
							cmd.Parameters.AddWithValue("@vendno",myelement.GetAttribute("vendno"));
							cmd.Parameters.AddWithValue("@shiptono",myelement.GetAttribute("shiptono"));
							cmd.Parameters.AddWithValue("@remark",myelement.GetAttribute("remark"));
							cmd.Parameters.AddWithValue("@seqno",myelement.GetAttribute("seqno"));
							cmd.ExecuteNonQuery();
							break ;
						case "3":
							cmd.CommandText="delete from arepapprireqi where seqno=@seqno";
							cmd.Parameters.Clear();
							cmd.Parameters.AddWithValue("@seqno",myelement.GetAttribute("seqno"));
							cmd.ExecuteNonQuery();
							break ;
					}
				}
				
				// All updates and deletes are committed together after the last row. Any failure
				// in between rolls back every one of them.
				SqlHelper.SqlCommit(cmd);
				return "True";
			} catch {
                SqlHelper.SqlRollback(cmd);
				return "False";
			}
		}
		#endregion

		#region 執行二聯單要求轉出動作
		/// <summary>
		/// 執行二聯單要求轉出動作
		/// </summary>
		/// <param name="strCON"></param>
		/// <param name="Dodate"></param>
		/// <param name="RefNo"></param>
		/// <param name="lstyle"></param>
		/// <param name="UserNo"></param>
		/// <param name="fromWhere"></param>
		/// <param name="DBStr"></param>
		/// <returns></returns>
		public static string DoZhuan(string strCON,string Dodate,string RefNo,byte lstyle,string UserNo,string fromWhere,string DBStr) {
			XmlDocument lDom=new System.Xml.XmlDocument();
			XmlDocument lxDomq=new System.Xml.XmlDocument();
			XmlDocument xDom=new System.Xml.XmlDocument();
			
			XmlElement myelement,m,hmyelement;
			XmlElement xmyelement;
			XmlNodeList mynodes;
			DateTime duedt;
			string str;
			string otherfrom="";
			XmlNodeList pynodes;
			// Running total of reqqty*oprice for the group currently being built, reset for each
			// group.
			double rsum=0;
			
			double dseq=0;
			int iseq=0;

			// Attribute values are kept as typed: the statements below take them as parameters, and
			// the XPath filters quote currency and vendor with double quotes.
			lDom.LoadXml(strCON);
			// lxDomq becomes a template: a deep copy whose //xml element loses its first child and
			// gains an empty rs:data element. Each group clones this template, so each saved
			// document holds exactly one header.
			lxDomq = (XmlDocument)lDom.CloneNode(true);
            XmlNamespaceManager ns = ConvertXml.getNamespaceManager_rsz(lDom.NameTable);
            XmlNamespaceManager xns;
            myelement = (XmlElement)lxDomq.SelectSingleNode("//xml", ns);
			myelement.RemoveChild(myelement.ChildNodes[0]);

			xmyelement = lxDomq.CreateElement("rs","data","urn:schemas-microsoft-com:rowset");
			myelement.AppendChild(xmyelement);
			
			// Maps the source table to the label used as oreftype. An unknown fromWhere returns
			// "False" before any transaction is opened.
			switch (fromWhere) 
			{ 
				case "aodorderreqi":
					otherfrom="aodorderi";
					break;
				case "apdplanreqi":
					otherfrom="apdplani";
					break;
				case "apdbatmati":
					otherfrom="apdbat";
					break;
                case "aodreqtempi":
                    otherfrom = "aodorderi";
                    break;
                case "arepapprireqi":
                    otherfrom = "arepapprii";
                    break;
			}
			if (otherfrom=="") return "False";
			SqlCommand cmd=SqlHelper.GetTranCommand1(DBStr);
			try {
				// Every row with a non-empty oseqno marks its arepapprii line as transferred,
				// whatever lstyle or selected say. The zhuan=0 condition leaves lines that are
				// already marked untouched.
				mynodes = lDom.SelectNodes("//z:row[@oseqno!='']",ns);
				for (int i =0; i< mynodes.Count; i++)
				{	
					myelement=(XmlElement)mynodes[i];
					cmd.CommandText="update arepapprii set zhuan=1 where '{'+convert(varchar(38),seqno)+'}'=@oseqno and zhuan=0";
					cmd.Parameters.Clear();
					cmd.Parameters.AddWithValue("@oseqno",myelement.GetAttribute("oseqno"));
					cmd.ExecuteNonQuery();
					cmd.Parameters.Clear();
				}
				//創建一個包含所要轉出的要求資料
				if (fromWhere=="aodreqtempi") 
					if (lstyle==0) mynodes = lDom.SelectNodes("//z:row[@oseqno='' and @selected='1']",ns); else mynodes = lDom.SelectNodes("//z:row[@oseqno!='' and @selected='1']",ns);
				else
					if (lstyle==0) mynodes = lDom.SelectNodes("//z:row[@oseqno='']",ns); else mynodes = lDom.SelectNodes("//z:row[@oseqno!='']",ns);
				// mynodes now holds the rows to transfer. lstyle 0 takes rows with an empty oseqno
				// and any other value takes non-empty ones, and aodreqtempi also requires
				// selected='1'.
				for (int i =0; i< mynodes.Count; i++)
				{				
					myelement=(XmlElement)mynodes[i];
					//刪除訂單重要求暫存檔記錄
                    cmd.CommandText = "delete from " + fromWhere + " where seqno=@seqno";
					cmd.Parameters.Clear();
					cmd.Parameters.AddWithValue("@seqno",myelement.GetAttribute("seqno"));
					cmd.ExecuteNonQuery();
					cmd.Parameters.Clear();
					// zhuan="no" marks the row as waiting to be grouped. Setting vendno, curcode
					// and routetype to their own values creates them as empty attributes when
					// missing, so the XPath equality filters below still match these rows.
					myelement.SetAttribute("zhuan","no");
					myelement.SetAttribute("vendno",myelement.GetAttribute("vendno"));
					myelement.SetAttribute("curcode",myelement.GetAttribute("curcode"));

					//明細行的正常委外
					myelement.SetAttribute("routetype",myelement.GetAttribute("routetype"));
					// Any routetype other than '#', '$', '' or '*' is reset to ''. For example,
					// 'X' becomes '', which sends the row to the purchase branch.
					if(myelement.GetAttribute("routetype")!="#" && myelement.GetAttribute("routetype")!="$" && myelement.GetAttribute("routetype")!="" && myelement.GetAttribute("routetype")!="*") myelement.SetAttribute("routetype","");
				}
				// Each row still marked "no" seeds a group of every waiting row with the same
				// currency, vendor and route class. Grouped rows are marked "yes", so they never
				// seed a second group.
				for (int i =0; i< mynodes.Count; i++)
				{	
					myelement=(XmlElement)mynodes[i];
					if(myelement.GetAttribute("zhuan")=="no") {
						// A fresh copy of the template, so earlier groups' headers are not carried
						// into this save.
						xDom=(XmlDocument)lxDomq.CloneNode(true);
                        xns = ConvertXml.getNamespaceManager_rsz(xDom.NameTable);
						xmyelement=(XmlElement)xDom.SelectSingleNode("//rs:data",xns);
					
						if (myelement.GetAttribute("routetype")=="#" || myelement.GetAttribute("routetype")=="$") {
							// The seed row matches its own filter, so pynodes[0] exists. The
							// header attributes come from the first matching row in document
							// order.
							if (fromWhere=="aodreqtempi") pynodes = lDom.SelectNodes("//z:row[@curcode=\""+myelement.GetAttribute("curcode")+"\" and @zhuan='no' and @vendno=\""+myelement.GetAttribute("vendno")+"\" and (@routetype='#' or @routetype='$') and @selected='1']",ns); else pynodes = lDom.SelectNodes("//z:row[@curcode=\""+myelement.GetAttribute("curcode")+"\" and @zhuan='no' and @vendno=\""+myelement.GetAttribute("vendno")+"\" and (@routetype='#' or @routetype='$')]",ns);

							// A shallow clone copies only the row's attributes, giving a header
							// with no lines. It is then given zero taxes and an empty order
							// number.
							hmyelement=(XmlElement)pynodes[0].CloneNode(false);
							hmyelement.SetAttribute("pdno","");
							hmyelement.SetAttribute("editmode","1");
							hmyelement.SetAttribute("otax","0");
							hmyelement.SetAttribute("ptax","0");
							hmyelement.SetAttribute("excrate",hmyelement.GetAttribute("exrate"));
							hmyelement.SetAttribute("taxrate","0");
							hmyelement.SetAttribute("otaxchg","0");
							// Starts from the seed's due date. The loop lowers it to the earliest
							// due date in the group.
							duedt=Convert.ToDateTime(TypeCheck.SubString(myelement.GetAttribute("duedt"),0,10));
							rsum=0;

							for(int q=0;q<pynodes.Count;q++) {
						
							
								// myelement now points at the group's source row in lDom, so the
								// zhuan="yes" below marks the original row. m is the detached line
								// copy.
								myelement=(XmlElement)pynodes[q];
							
								m=(XmlElement)pynodes[q].CloneNode(false);
								// sortno numbers the lines from 1 in XPath order.
								iseq=q+1;
								m.SetAttribute("sortno",iseq.ToString());
								m.SetAttribute("pdqty",m.GetAttribute("reqqty"));
								m.SetAttribute("salerate","100");
								// Example: reqqty 10 and oprice 2.5 give osum 25. With exrate 30,
								// psum is 750, and rsum grows by 25.
								dseq=Convert.ToDouble(m.GetAttribute("reqqty"))*Convert.ToDouble(m.GetAttribute("oprice"));
								m.SetAttribute("osum",dseq.ToString());
								dseq=Convert.ToDouble(m.GetAttribute("reqqty"))*Convert.ToDouble(m.GetAttribute("oprice"))*Convert.ToDouble(m.GetAttribute("exrate"));
								m.SetAttribute("psum",dseq.ToString());
								m.SetAttribute("orefno",m.GetAttribute("odno"));
								switch(fromWhere) {
									case "aodreqtempi":
										m.SetAttribute("oreftype",m.GetAttribute("tranfrom"));
										break;
									case "apdbatmati":
										// Each apdbatmati line runs getOreftype on a separate
										// command outside cmd's transaction.
										m.SetAttribute("oreftype",getOreftype(m.GetAttribute("oseqno"),DBStr));
										break;
									case "aodorderreqi":
										m.SetAttribute("oreftype",otherfrom);
										break;
									case "apdplanreqi":
										m.SetAttribute("oreftype",otherfrom);
										break;
									case "arepapprireqi":
										m.SetAttribute("oreftype",otherfrom);
										break;
								}
								m.SetAttribute("createby",UserNo);
								m.SetAttribute("lasteditby",UserNo);
								m.SetAttribute("pretime","0");
								m.SetAttribute("usetime","0");
								m.SetAttribute("manprice","0");
								m.SetAttribute("persprice","0");
                                m.SetAttribute("editmode", "1");
								myelement.SetAttribute("zhuan","yes");
								// reqmatseqno carries the source seqno as normalized by
								// TypeCheck.ChkSeqno.
								m.SetAttribute("reqmatseqno",TypeCheck.ChkSeqno(m.GetAttribute("seqno")));
						
								if(duedt>Convert.ToDateTime(TypeCheck.SubString(m.GetAttribute("duedt"),0,10)))
									duedt=Convert.ToDateTime(TypeCheck.SubString(m.GetAttribute("duedt"),0,10));

								rsum+=Convert.ToDouble(m.GetAttribute("reqqty"))*Convert.ToDouble(m.GetAttribute("oprice"));
								// The line is imported into lDom and nested under the header, and
								// the header is later imported into xDom as a whole.
								hmyelement.AppendChild(lDom.ImportNode(m,true));
							}
							hmyelement.SetAttribute("pdref",RefNo);
							hmyelement.SetAttribute("dodt",Dodate);
							// Written with the current culture's default DateTime format, while
							// the purchase branch uses yyyy-MM-dd.
							hmyelement.SetAttribute("duedt",duedt.ToString());
							hmyelement.SetAttribute("osum",rsum.ToString());
							// The header's local total applies the first row's exrate to the whole
							// group, whereas each line's psum uses its own exrate.
							dseq=rsum*Convert.ToDouble(hmyelement.GetAttribute("exrate"));
							hmyelement.SetAttribute("psum",dseq.ToString());
							hmyelement.SetAttribute("otot",rsum.ToString());
							hmyelement.SetAttribute("ptot",dseq.ToString());

							xmyelement.AppendChild(xDom.ImportNode(hmyelement,true));
							
							str=renrato.Components.PD.VApdprod.SaveItem(DBStr,xDom.InnerXml,cmd);
							// The order is saved in cmd's transaction, so any result not starting
							// with "ok" rolls back the orders, deletions and zhuan updates made on
							// cmd and fails the whole call.
							if (TypeCheck.SubString(str,0,2)!="ok") {
								SqlHelper.SqlRollback(cmd);
								return "False";
							}
						} else {
							// Groups rows whose route class is neither '$' nor '#', which means ''
							// or '*' after the normalization above.
							if (fromWhere=="aodreqtempi") pynodes = lDom.SelectNodes("//z:row[@curcode=\""+myelement.GetAttribute("curcode")+"\" and @zhuan='no' and @vendno=\""+myelement.GetAttribute("vendno")+"\" and (@routetype!='$' and @routetype!='#') and @selected='1']",ns); else pynodes = lDom.SelectNodes("//z:row[@curcode=\""+myelement.GetAttribute("curcode")+"\" and @zhuan='no' and @vendno=\""+myelement.GetAttribute("vendno")+"\" and (@routetype!='$' and @routetype!='#')]",ns);

							// The purchase header starts with an empty puno, zero taxes and the
							// first row's exrate copied into excrate.
							hmyelement=(XmlElement)pynodes[0].CloneNode(false);
							hmyelement.SetAttribute("puno","");
							hmyelement.SetAttribute("editmode","1");
							hmyelement.SetAttribute("otax","0");
							hmyelement.SetAttribute("ptax","0");
							hmyelement.SetAttribute("excrate",hmyelement.GetAttribute("exrate"));
							hmyelement.SetAttribute("taxrate","0");
							hmyelement.SetAttribute("otaxchg","0");
							duedt=Convert.ToDateTime(TypeCheck.SubString(myelement.GetAttribute("duedt"),0,10));
							rsum=0;

							for(int q=0;q<pynodes.Count;q++) {
						
							
								myelement=(XmlElement)pynodes[q];

								m=(XmlElement)pynodes[q].CloneNode(false);
								iseq=q+1;
								m.SetAttribute("sortno",iseq.ToString());
								m.SetAttribute("qty",m.GetAttribute("reqqty"));
								m.SetAttribute("salerate","100");

								dseq=Convert.ToDouble(m.GetAttribute("reqqty"))*Convert.ToDouble(m.GetAttribute("oprice"));
								m.SetAttribute("osum",dseq.ToString());
								dseq=Convert.ToDouble(m.GetAttribute("reqqty"))*Convert.ToDouble(m.GetAttribute("oprice"))*Convert.ToDouble(m.GetAttribute("exrate"));
								m.SetAttribute("psum",dseq.ToString());
								m.SetAttribute("orefno",m.GetAttribute("odno"));
								switch(fromWhere) {
									case "aodreqtempi":
										m.SetAttribute("oreftype",m.GetAttribute("tranfrom"));
										break;
									case "apdbatmati":
										m.SetAttribute("oreftype",getOreftype(m.GetAttribute("oseqno"),DBStr));
										break;
									case "aodorderreqi":
										m.SetAttribute("oreftype",otherfrom);
										break;
									case "apdplanreqi":
										m.SetAttribute("oreftype",otherfrom);
										break;
									case "arepapprireqi":
										m.SetAttribute("oreftype",otherfrom);
										break;
								}
								m.SetAttribute("createby",UserNo);
								m.SetAttribute("lasteditby",UserNo);
								// tovendno takes the line's shiptono, and duedate keeps only the
								// first 10 characters of duedt.
								m.SetAttribute("tovendno",m.GetAttribute("shiptono"));
								m.SetAttribute("duedate",TypeCheck.SubString(m.GetAttribute("duedt"),0,10));
                                m.SetAttribute("editmode","1");
								myelement.SetAttribute("zhuan","yes");
								m.SetAttribute("reqmatseqno",TypeCheck.ChkSeqno(m.GetAttribute("seqno")));
						
								if(duedt>Convert.ToDateTime(TypeCheck.SubString(m.GetAttribute("duedt"),0,10)))
									duedt=Convert.ToDateTime(TypeCheck.SubString(m.GetAttribute("duedt"),0,10));

								rsum+=Convert.ToDouble(m.GetAttribute("reqqty"))*Convert.ToDouble(m.GetAttribute("oprice"));
								hmyelement.AppendChild(lDom.ImportNode(m,true));
							}
							hmyelement.SetAttribute("puref",RefNo);
							hmyelement.SetAttribute("dodt",Dodate);
							hmyelement.SetAttribute("duedt",duedt.ToString("yyyy-MM-dd"));
							hmyelement.SetAttribute("osum",rsum.ToString());
							dseq=rsum*Convert.ToDouble(hmyelement.GetAttribute("exrate"));
							hmyelement.SetAttribute("psum",dseq.ToString());
							hmyelement.SetAttribute("otot",rsum.ToString());
							hmyelement.SetAttribute("ptot",dseq.ToString());

							// Fixed putype and pufrom values are set on every purchase header
							// built here.
							hmyelement.SetAttribute("putype","pd");
							hmyelement.SetAttribute("pufrom","1");

							
							xmyelement.AppendChild(xDom.ImportNode(hmyelement,true));
							
							// Unlike VApdprod.SaveItem, which takes the XML text, this call takes
							// the XmlDocument itself. Both run on cmd's transaction.
							str=renrato.Components.PU.VApupur.SaveItem(xDom,DBStr,cmd);
							// A result not starting with "ok" rolls back every group, deletion and
							// zhuan update made so far.
							if (TypeCheck.SubString(str,0,2)!="ok") {
								SqlHelper.SqlRollback(cmd);
								return "False";
							}
						}
					}
				}
                // Commits only after every group has saved, so a partial transfer is never kept.
                SqlHelper.SqlCommit(cmd);
				return "True";
			} catch {
				// Also covers XPath, date or number conversion errors raised while building any
				// group.
				SqlHelper.SqlRollback(cmd);
				return "False";
			}
		}
		#endregion


		#region 返回原始单号的类别
		public static string getOreftype(string loReftype, string DBStr)
		{
			// Uses a command without a transaction, so it cannot see rows written but not yet
			// committed on another connection's transaction.
			SqlCommand cmd=SqlHelper.GetCommand1(DBStr);
			try
			{
				// One @seqno parameter is added once and reused by both queries.
				cmd.Parameters.AddWithValue("@seqno",loReftype ?? "");
				cmd.CommandText="select seqno from aodorderi where seqno=@seqno";
				object lobj=cmd.ExecuteScalar();
				// aodorderi is checked first, so a seqno present in both tables reports
				// "aodorderi". A seqno found in neither gives "".
				if (lobj!=null && !Convert.IsDBNull(lobj)) return "aodorderi";

				cmd.CommandText="select seqno from apdplani where seqno=@seqno";
				lobj=cmd.ExecuteScalar();
				if (lobj!=null && !Convert.IsDBNull(lobj)) return "apdplani";

				cmd.Dispose();

				return "";
			}
			catch
			{
				// An error also returns "", so the caller cannot tell a failure from a seqno that
				// was not found.
				return "";
			}
			finally
			{
				SqlHelper.EndCommand(cmd);
			}
		}
		#endregion

		#region 看要求是否已轉出過
		public static string chkZhuan(string repapprino,string DBStr) {
			SqlCommand cmd=SqlHelper.GetCommand1(DBStr);
			try {
				// ExecuteScalar yields the first column of any line not yet transferred. No such
				// line, including a document with no lines at all, gives "True".
				cmd.CommandText="select * from arepapprii where repapprino=@repapprino and zhuan=0 ";
				cmd.Parameters.AddWithValue("@repapprino",repapprino ?? "");
				object lobj=cmd.ExecuteScalar();
				if(lobj==null || Convert.IsDBNull(lobj)) return "True";

				return "False";
			}
			catch {
				// An error gives "False", the same answer as finding a pending line.
				return "False"; 
			}
			finally 
			{
				SqlHelper.EndCommand(cmd);
			}
				
		}
		#endregion

		#region 取得成品要求明細簡圖
		public static string GetapsItem(string strCON,string DBStr)
		{
			XmlDocument lDom=new System.Xml.XmlDocument();
			XmlDocument nDom,tDom;
			XmlElement KeyElement,nmyelement,tmyelement;
			XmlNodeList mynodes;
			int i;
			
			try
			{
				lDom.LoadXml(strCON);
                XmlNamespaceManager ns = ConvertXml.getNamespaceManager_rsz(lDom.NameTable);

                // The SEARCH element supplies the part number in KEYFIELDVALUE and the line key in
                // seqno. A missing element raises an exception whose message is returned.
                KeyElement = (XmlElement)lDom.SelectSingleNode("//SEARCH", ns);
				if (KeyElement.GetAttribute("KEYFIELDVALUE").Trim().Length==0)
				{
					// An empty or blank key returns this fixed message string without querying.
					return "無主鍵字段值";
				}

				// The part number is trimmed in SQL, so padded keys still match.
				DataSet ds=SqlHelper.ExecuteDataset(DBStr, CommandType.Text, "select a.partno,a.partdesc,unit=b.unitdesc,a.sizes from abaproddocu a left outer join abaunit b on a.unit=b.unitno where a.partno=rtrim(ltrim(@partno))", new SqlParameter[] { new SqlParameter("@partno", KeyElement.GetAttribute("KEYFIELDVALUE")) });
                
                nDom = ConvertXml.NodesToAttributes(ds);
                ns = ConvertXml.getNamespaceManager_rsz(nDom.NameTable);
                // The first product row becomes the parent. With no product, it is null, and
                // appending any APS row fails, which returns the exception message.
                nmyelement = (XmlElement)nDom.SelectSingleNode("//rs:data/z:row", ns);
                
				// APS rows are fetched by the line's normalized seqno and ordered by sortno, so
				// children are appended in step order.
				ds=SqlHelper.ExecuteDataset(DBStr, CommandType.Text, "select a.*,b.macdesc from arepapprireqiaps a left outer join apsmachine b on a.macno=b.macno where oseqno=@oseqno order by sortno", new SqlParameter[] { new SqlParameter("@oseqno", TypeCheck.ChkSeqno(KeyElement.GetAttribute("seqno")) ?? "") });
				
				tDom = ConvertXml.NodesToAttributes(ds);
                ns = ConvertXml.getNamespaceManager_rsz(tDom.NameTable);
                mynodes = tDom.SelectNodes("//z:row", ns);

				for (i=0;i<mynodes.Count;i++)
				{
					tmyelement=(XmlElement)mynodes[i];
					nmyelement.AppendChild(nDom.ImportNode(tmyelement,true));
				}
                // The result is the product row with its APS rows nested inside. Because errors
                // return e.Message, callers must tell XML from message text.
                return nDom.InnerXml;
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}
		#endregion
	}
}
