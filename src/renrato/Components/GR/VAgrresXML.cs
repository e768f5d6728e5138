/*
 * Reads and writes the rows of a parent record held in arepapprires and arepappriresaps, passing
 * data in and out as XML strings whose rows sit under rs:data/z:row. Readers build a DataSet with
 * SqlHelper, turn it into XML with ConvertXml and nest related rows inside each parent row.
 * Writers parse the incoming XML and branch on each row's editmode attribute to insert, update or
 * delete. They then refresh a summary flag on the parent row (openbom in arepapprii, ifapsset in
 * arepapprires). Save methods signal the outcome through fixed return strings rather than
 * exceptions, so callers must compare against those values.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Xml;
using com.midarex.elvavan.DataAccessLayer;
using renrato.Components.common;

namespace renrato.Components.GR
{
  /// <summary>
  /// All members are static and keep no state between calls; each call gets its own command or
  /// connection through SqlHelper.
  /// </summary>
  public class VAgrresXML
  {
    /// <summary>
    /// Returns the child rows of one parent (matched on oseqno, ordered by sortno), each with the
    /// unit rows of its part nested inside it. Returns the literal "error" if any step throws.
    /// </summary>
    public static string GetBomXML(string Seqno, string DBStr)
    {
      XmlDocument DOM = new XmlDocument();
      SqlCommand cmd2 = null;
      try
      {
        // havebom and ifchk become 1 when the row's cpartno has at least one row in ababomh or
        // abaprodchk, and 0 otherwise. The left joins keep child rows even when no part, unit or
        // vendor match exists.
        string lSQL = @"select a.*,baunit=b.unit,baunitdesc=abaunit.unitdesc,vendname=c.vendname,shipto=d.vendname,
  (case  when  exists(select ababomh.partno from ababomh where ababomh.partno=a.cpartno)    then 1 else  0  end)   as havebom, (case 
  when  exists(select abaprodchk.partno from abaprodchk where abaprodchk.partno=a.cpartno)  then 1 else  0  end)  as ifchk
  from arepapprires a
left outer join abaproddocu b ON a.cpartno = b.partno
left outer join abaunit on abaunit.unitno=b.unit
 LEFT OUTER JOIN aacvend c ON a.vendno = c.vendno
 LEFT OUTER JOIN aacvend d ON a.shiptono = d.vendno
where a.oseqno=@oseqno order by a.sortno";
        // A null Seqno is sent as an empty string, which then matches only rows whose oseqno is
        // empty.
        DataSet DS = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, lSQL, new SqlParameter[] { new SqlParameter("@oseqno", Seqno ?? "") });
        DOM = ConvertXml.NodesToAttributes(DS);
        DS.Dispose();
        XmlNamespaceManager ns = ConvertXml.getNamespaceManager_rsz(DOM.NameTable);
		XmlNodeList nodeList = DOM.SelectNodes("//rs:data/z:row", ns);

		XmlElement node;
        XmlElement node1;
        XmlNode node2;
        XmlDocument DOM2=new XmlDocument();
        cmd2 = SqlHelper.GetCommand1(DBStr);
        // Each row's unit data is looked up separately, so N child rows cost N extra queries.
        for (int ictr = 0; ictr < nodeList.Count; ictr++)
          {
          // get each attrs from order record
            node = (XmlElement)nodeList[ictr];
            lSQL = "select * from abaprodunit_v where partno=@partno";

            DS = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, lSQL, new SqlParameter[] { new SqlParameter("@partno", node.GetAttribute("cpartno")) });
            DOM2 = ConvertXml.NodesToAttributes(DS);
            XmlNamespaceManager ns2 = ConvertXml.getNamespaceManager_rsz(DOM2.NameTable);
            node1 = (XmlElement)DOM2.SelectSingleNode("//rs:data", ns2);
            // The rs:data element belongs to DOM2, so it must be imported into DOM before it can
            // be appended under the row.
            node2 = DOM.ImportNode(node1, true);
            node.AppendChild(node2);
          }
        SqlHelper.EndCommand(cmd2);
        // DS now refers to the dataset from the last loop pass, or to the first dataset again when
        // there were no rows.
        DS.Dispose();
        return DOM.InnerXml;
      }
      catch
      {
        // Only releases the command when the failure happened after it was obtained.
        if (cmd2 != null) SqlHelper.EndCommand(cmd2);
        return "error";
      }
    }
    /// <summary>
    /// Applies a batch of child-row edits in one transaction and returns "ok", "" when there are no
    /// rows, or "10" after a rollback. Note that the caller's document is reloaded in place, so it
    /// keeps the doubled quotes afterwards.
    /// </summary>
    public static string SaveBOM(XmlDocument lDom, string DBStr)
    {
      string lSQL = "";
      string lSeqno="";
      StringBuilder psb = new StringBuilder(lDom.InnerXml);
      // Values are concatenated into SQL string literals below, so every apostrophe is doubled
      // first; a remark of it's reaches SQL as 'it''s' and is stored as it's.
      psb = psb.Replace("'", "''");
      lDom.LoadXml(psb.ToString());
      SqlCommand cmdTran = SqlHelper.GetTranCommand1(DBStr);
      try
      {
        XmlNodeList nl = lDom.SelectNodes("//xml/rs:data/z:row", ConvertXml.getNamespaceManager_rsz(lDom.NameTable));
        // An empty batch rolls back the unused transaction and changes nothing.
        if (nl.Count <= 0)
        {
              SqlHelper.SqlRollback(cmdTran);
              return "";
        }
        XmlElement xDateRow;
        for (int ictr = 0; ictr < nl.Count; ictr++)
        {
          xDateRow = (XmlElement)nl[ictr];
          // lSeqno is overwritten on every row, so the count and the arepapprii updates after the
          // loop use the last row's oseqno. A batch is therefore expected to belong to a single
          // parent.
          lSeqno = TypeCheck.ChkSeqno(xDateRow.GetAttribute("oseqno"));
          // Rows with an editmode other than 0–3 are skipped without error.
          switch (xDateRow.GetAttribute("editmode"))
          {
            case "0":						//modified
              // Mode 0 only reorders a row: sortno is the single column written.
              cmdTran.CommandText = "update arepapprires set sortno='" + xDateRow.GetAttribute("sortno") + "' where seqno='" + xDateRow.GetAttribute("seqno") + "'"; 
              cmdTran.ExecuteNonQuery();
              break;
            case "1":						//new
          lSQL = @"insert arepapprires (oseqno,repapprino,sortno,cpartno,partdesc,partno,qty,unit,routetype,lev,remark,createby,
lasteditby,vendno,shiptono,unitrate,leaddays,sizes,curcode,exrate,batproddays,puprice,price,proddays,dayqty,persum,fysum,devsum,othsum,oprice)
values('" +
lSeqno + "',N'" +
xDateRow.GetAttribute("repapprino") + "','" +
xDateRow.GetAttribute("sortno") + "',N'" +
xDateRow.GetAttribute("cpartno") + "',N'" +
xDateRow.GetAttribute("partdesc") + "',N'" +
xDateRow.GetAttribute("partno") + "','" +
TypeCheck.ToDouble(xDateRow.GetAttribute("qty")) + "','" +
xDateRow.GetAttribute("unit") + "','" +
xDateRow.GetAttribute("routetype") + "','" +
xDateRow.GetAttribute("lev") + "',N'" +
xDateRow.GetAttribute("remark") + "',N'" +
xDateRow.GetAttribute("createby") + "',N'" +
xDateRow.GetAttribute("lasteditby") + "',N'" +
xDateRow.GetAttribute("vendno") + "',N'" +
xDateRow.GetAttribute("shiptono") + "'," +
TypeCheck.ToDouble(xDateRow.GetAttribute("unitrate")) + "," +
TypeCheck.ToDouble(xDateRow.GetAttribute("leaddays")) + ",N'" +
xDateRow.GetAttribute("sizes") + "',N'" +
xDateRow.GetAttribute("curcode") + "'," +
TypeCheck.ToDouble(xDateRow.GetAttribute("exrate")) + "," +
TypeCheck.ToDouble(xDateRow.GetAttribute("batproddays")) + "," +
TypeCheck.ToDouble(xDateRow.GetAttribute("puprice")) + "," +
TypeCheck.ToDouble(xDateRow.GetAttribute("price")) + "," +
TypeCheck.ToDouble(xDateRow.GetAttribute("proddays")) + "," +
TypeCheck.ToDouble(xDateRow.GetAttribute("dayqty")) + "," +
TypeCheck.ToDouble(xDateRow.GetAttribute("persum")) + "," +
TypeCheck.ToDouble(xDateRow.GetAttribute("fysum")) + "," +
TypeCheck.ToDouble(xDateRow.GetAttribute("devsum")) + "," +
TypeCheck.ToDouble(xDateRow.GetAttribute("othsum")) + "," +
TypeCheck.ToDouble(xDateRow.GetAttribute("oprice")) + ")";
cmdTran.CommandText = lSQL;
              cmdTran.ExecuteNonQuery();
              break;
            case "2":						//modified
					// Mode 2 rewrites every editable column and stamps lasteditdt with the server
					// time; createby and oseqno stay unchanged.
					lSQL = @"update arepapprires set 
sortno='" + xDateRow.GetAttribute("sortno") + "'," +
"partno=N'" + xDateRow.GetAttribute("partno") + "'," +
"cpartno=N'" + xDateRow.GetAttribute("cpartno") + "'," +
"partdesc=N'" + xDateRow.GetAttribute("partdesc") + "'," +
"qty='" + TypeCheck.ToDouble(xDateRow.GetAttribute("qty")) + "'," +
"unit='" + xDateRow.GetAttribute("unit") + "'," +
"routetype=N'" + xDateRow.GetAttribute("routetype") + "'," +
"lev='" + xDateRow.GetAttribute("lev") + "'," +
"remark=N'" + xDateRow.GetAttribute("remark") + "'," +
"lasteditby='" + xDateRow.GetAttribute("lasteditby") + "'," +
"lasteditdt=getdate(),vendno=N'" + xDateRow.GetAttribute("vendno") + "'," +
"shiptono=N'" + xDateRow.GetAttribute("shiptono") + "'," +
"unitrate=" + TypeCheck.ToDouble(xDateRow.GetAttribute("unitrate")) + "," +
"leaddays=" + TypeCheck.ToDouble(xDateRow.GetAttribute("leaddays")) + "," +
"sizes=N'" + xDateRow.GetAttribute("sizes") + "'," +
"curcode=N'" + xDateRow.GetAttribute("curcode") + "'," +
"exrate=" + TypeCheck.ToDouble(xDateRow.GetAttribute("exrate")) + "," +
"batproddays=" + TypeCheck.ToDouble(xDateRow.GetAttribute("batproddays")) + "," +
"puprice=" + TypeCheck.ToDouble(xDateRow.GetAttribute("puprice")) + "," +
"price=" + TypeCheck.ToDouble(xDateRow.GetAttribute("price")) + "," +
"proddays=" + TypeCheck.ToDouble(xDateRow.GetAttribute("proddays")) + "," +
"dayqty=" + TypeCheck.ToDouble(xDateRow.GetAttribute("dayqty")) + "," +
"persum=" + TypeCheck.ToDouble(xDateRow.GetAttribute("persum")) + "," +
"fysum=" + TypeCheck.ToDouble(xDateRow.GetAttribute("fysum")) + "," +
"devsum=" + TypeCheck.ToDouble(xDateRow.GetAttribute("devsum")) + "," +
"othsum=" + TypeCheck.ToDouble(xDateRow.GetAttribute("othsum")) + "," +
"oprice=" + TypeCheck.ToDouble(xDateRow.GetAttribute("oprice")) +
 " where seqno='" + xDateRow.GetAttribute("seqno") + "'";
				cmdTran.CommandText = lSQL;
				cmdTran.ExecuteNonQuery();
              break;
            case "3":						//delete
              cmdTran.CommandText = "delete arepapprires where seqno='" + xDateRow.GetAttribute("seqno") + "'";
              cmdTran.ExecuteNonQuery();
              break;
          }
        }
        // Runs inside the same transaction, so the count already reflects the inserts and deletes
        // above; deleting all 3 rows of a parent gives 0 and sets openbom=0.
        cmdTran.CommandText = "select count(*) from arepapprires where oseqno='" + lSeqno + "'"; 
        object x = cmdTran.ExecuteScalar();
        // SQL Server's count(*) yields an int, so the unboxing cast matches.
        int y = (int)x;
        if (y > 0)
        {
            cmdTran.CommandText = "update arepapprii set openbom=1 where seqno='" + lSeqno + "'";
            cmdTran.ExecuteNonQuery();
        }
        else
        {
            cmdTran.CommandText = "update arepapprii set openbom=0 where seqno='" + lSeqno + "'";
            cmdTran.ExecuteNonQuery();
        }
        // The parent's edit time is stamped even when only the order of rows changed.
        cmdTran.CommandText = "update arepapprii set lasteditdt=getdate() where seqno='" + lSeqno + "'";
        cmdTran.ExecuteNonQuery();
        SqlHelper.SqlCommit(cmdTran);
        return "ok";
      }
      catch
      {
        // Any failure undoes every row change and flag update in the batch.
        SqlHelper.SqlRollback(cmdTran);
        return "10";
      }
    }
    /// <summary>
    /// Writes the totals of a single row to arepapprii: ttot goes into oprice, and utot, mtot and
    /// etot go into columns of the same name. Parse errors from LoadXml are not caught here and
    /// reach the caller.
    /// </summary>
    public static string Saveprice(string strCON, string DBStr)
    {
      XmlDocument DOM = new XmlDocument();
      DOM.LoadXml(strCON);
      XmlElement xRow;
      XmlNodeList nodeList;
      XmlNamespaceManager ns = ConvertXml.getNamespaceManager_rsz(DOM.NameTable);
      nodeList = DOM.SelectNodes("//xml/rs:data/z:row", ns);
      // Zero rows or several rows are both rejected with an empty string, and no update is made.
      if (nodeList.Count != 1)
        return "";
      xRow = (XmlElement)DOM.SelectSingleNode("//xml/rs:data/z:row", ns);

      SqlCommand cmd = SqlHelper.GetCommand1(DBStr);
      try
      {
        cmd.CommandText = "update arepapprii set lasteditdt=getdate(),oprice=@ttot,utot=@utot,mtot=@mtot,etot=@etot where seqno=@seqno";
        foreach (string f in new string[] { "ttot", "utot", "mtot", "etot", "seqno" })
          cmd.Parameters.AddWithValue("@" + f, xRow.GetAttribute(f));
        cmd.ExecuteNonQuery();
        SqlHelper.EndCommand(cmd);
        return "ok";
      }
      catch
      {
        SqlHelper.EndCommand(cmd);
        return "10";
      }
    }
    /// <summary>
    /// Returns the material rows for one batch and part from two views, combined into one document
    /// by ConvertXml.AddChildNodes.
    /// </summary>
    public static string GetlbatXML(string batno, string partno, string DBStr)
    {
      XmlDocument DOM = new XmlDocument();
    try
      {
        // Only empty strings are caught here; a null argument passes and is queried as an empty
        // string.
        if (batno == "")
          return "";
        if (partno == "")
          return "";
        string lSQL = "select * from arepappgetmat_v where batno=@batno and partno=@partno order by cpartno";
        DataSet DS = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, lSQL, new SqlParameter[] { new SqlParameter("@batno", batno ?? ""), new SqlParameter("@partno", partno ?? "") });

        lSQL = "select * from arepappgetmat1_v where batno=@batno and partno=@partno order by cpartno";
        DataSet DS1 = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, lSQL, new SqlParameter[] { new SqlParameter("@batno", batno ?? ""), new SqlParameter("@partno", partno ?? "") });
        DOM = ConvertXml.AddChildNodes(DS, DS1);
        if (DS != null) DS.Dispose();
        if (DS1 != null) DS1.Dispose();
        return DOM.InnerXml;
      }
      catch (Exception e)
      {
          // On failure the exception text is returned in place of XML, so callers can tell the two
          // apart only by content.
          return e.Message;
      }
    }
    /// <summary>
    /// Returns the part record for KEYFIELDVALUE, with the parent's process rows (joined to their
    /// machine description) nested under that part's z:row. This gives the //z:row/z:row shape that
    /// Saveaps reads.
    /// </summary>
    public static string GetapsItem(string strCON, string DBStr)
    {
      XmlDocument lInDom = new XmlDocument();
        XmlDocument litemDom = new XmlDocument();
        XmlDocument passDataDom = new XmlDocument();

		try
		{
			lInDom.LoadXml( strCON );
            XmlNamespaceManager ns = ConvertXml.getNamespaceManager_rsz(lInDom.NameTable);
            XmlElement lSEARCH = (XmlElement)lInDom.SelectSingleNode("//SEARCH", ns);
            // A blank or whitespace-only key skips both queries and falls through to the fixed
            // message returned after the branch.
            if (lSEARCH.GetAttribute("KEYFIELDVALUE").Trim().Length == 0)
              {
              } 
            else
              {
                  // The key is trimmed in SQL, so padded input still matches.
                  DataSet DS = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, "select a.partno,a.partdesc,unit=b.unitdesc,a.sizes from abaproddocu a left outer join abaunit b on a.unit=b.unitno where a.partno=rtrim(ltrim(@partno))", new SqlParameter[] { new SqlParameter("@partno", lSEARCH.GetAttribute("KEYFIELDVALUE")) });
                  litemDom = ConvertXml.NodesToAttributes(DS);
                  XmlNamespaceManager lns = ConvertXml.getNamespaceManager_rsz(litemDom.NameTable);
                  XmlElement ldataroot = (XmlElement)litemDom.SelectSingleNode("//rs:data/z:row", lns);
                  

                  // Process rows are matched on the SEARCH element's seqno attribute, not on the
                  // part key.
                  DS = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, "select a.*,b.macdesc from arepappriresaps a left outer join apsmachine b on a.macno=b.macno where oseqno=@oseqno order by sortno", new SqlParameter[] { new SqlParameter("@oseqno", lSEARCH.GetAttribute("seqno")) });
                  passDataDom = ConvertXml.NodesToAttributes(DS);
                  XmlNamespaceManager pns = ConvertXml.getNamespaceManager_rsz(passDataDom.NameTable);
                  XmlNodeList nodelist = passDataDom.SelectNodes("//z:row", pns);
                  XmlElement addDataRow;
                  for (int i = 0; i < nodelist.Count; i++)
                  {
                      addDataRow = (XmlElement)nodelist[i];
                      XmlNode node3 = litemDom.ImportNode(addDataRow, true);
                      ldataroot.AppendChild(node3);
                  }
                  return litemDom.InnerXml;
              }   
              return "無主鍵字段值";               
          }
          catch( Exception e )
        {
            return e.Message;
        }
    }
    /// <summary>
    /// Saves the process rows nested under one header row in a single transaction, returning "True"
    /// after commit and "False" after rollback. The header's seqno identifies the arepapprires row
    /// that owns them.
    /// </summary>
    public static string Saveaps(string strCONXML, string DBStr)
    {
      XmlDocument DOM = new XmlDocument();
      XmlElement xchkrow;
      string lSQL = "";
      string lpartno = "";
      string lcpartno = "";
      string lseqno = "";
      DOM.LoadXml(strCONXML);
      XmlNamespaceManager ns = ConvertXml.getNamespaceManager_rsz(DOM.NameTable);
      // Only the first z:row is taken as the header; its cpartno and partno are copied onto every
      // inserted detail row.
      xchkrow = (XmlElement)DOM.SelectSingleNode("//rs:data/z:row", ns);
      lcpartno = xchkrow.GetAttribute("cpartno");
      lpartno = xchkrow.GetAttribute("partno");
      lseqno = TypeCheck.ChkSeqno( xchkrow.GetAttribute("seqno"));
      SqlCommand cmd = SqlHelper.GetTranCommand1(DBStr);
      cmd.Parameters.AddWithValue("@lseqno", lseqno);
      try
      {
        // An editmode of 3 on the header deletes all of its process rows at once and ignores the
        // nested rows.
        if (xchkrow.GetAttribute("editmode") == "3")
        {
          cmd.CommandText = "delete arepappriresaps where oseqno=@lseqno";
          cmd.ExecuteNonQuery();
          cmd.CommandText = "update arepapprires set ifapsset=0 where seqno=@lseqno";
          cmd.ExecuteNonQuery();
        } 
        else
        {
            // The path selects only z:row elements nested in another z:row, so the header itself
            // is not processed again.
            XmlNodeList xDetailnl = DOM.SelectNodes("//z:row/z:row", ns);
            foreach (XmlElement xmlnode in xDetailnl)
            {
              xchkrow = xmlnode;
              if (!TypeCheck.IsNumeric(xchkrow.GetAttribute("sortno")))    //若頁面爲空則直接補0
                xchkrow.SetAttribute("sortno", "0");
              // Clear also removes @lseqno, so it is added back before this row's own values.
              cmd.Parameters.Clear();
              cmd.Parameters.AddWithValue("@lseqno", lseqno);
              foreach (string f in new string[] { "sortno", "macno", "createby", "lasteditby", "odno", "seqno" })
                cmd.Parameters.AddWithValue("@" + f, xchkrow.GetAttribute(f));
              switch (xchkrow.GetAttribute("editmode"))
              {
                case "1":						//new
                  lSQL = @"insert arepappriresaps(cpartno,partno,sortno,macno,psnum,oseqno,createby,lasteditby,odno) values(@cpartno,@partno,@sortno,@macno," +
                      Convert.ToDouble(xchkrow.GetAttribute("psnum")) + ",@oseqno,@createby,@lasteditby,@odno)";
                  cmd.Parameters.AddWithValue("@cpartno", lcpartno);
                  cmd.Parameters.AddWithValue("@partno", lpartno);
                  // The stored oseqno comes from the detail row's own oseqno attribute.
                  cmd.Parameters.AddWithValue("@oseqno", TypeCheck.ChkSeqno(xchkrow.GetAttribute("oseqno")));
                  cmd.CommandText = lSQL;
                  cmd.ExecuteNonQuery();
                  break;
                case "2":						//modified
                  lSQL = @"update arepappriresaps set sortno=@sortno,macno=@macno,psnum=" + Convert.ToDouble(xchkrow.GetAttribute("psnum")) + "," +
                      "lasteditby=@lasteditby where seqno=@seqno";
                  cmd.CommandText = lSQL;
                  cmd.ExecuteNonQuery();
                  break;
                case "3":						//delete
                  cmd.CommandText = "delete arepappriresaps where seqno=@seqno";
                  cmd.ExecuteNonQuery();
                  break;
              }
            }
          cmd.CommandText = "select seqno from arepappriresaps where oseqno=@lseqno";
          // ExecuteScalar returns null when no process row remains for this parent, which sets
          // ifapsset to 0.
          object x = cmd.ExecuteScalar();
          if (x != null)
          {
            cmd.CommandText = "update arepapprires set ifapsset=1 where seqno=@lseqno";
            cmd.ExecuteNonQuery();
          } 
          else
          {
            cmd.CommandText = "update arepapprires set ifapsset=0 where seqno=@lseqno";
            cmd.ExecuteNonQuery();
          }
        }
        SqlHelper.SqlCommit(cmd);
        return "True";
      }
      catch
      {
        SqlHelper.SqlRollback(cmd);
        return "False";
      }
    }
    

  }
}
