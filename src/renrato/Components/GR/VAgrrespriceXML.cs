/*
 * Totals a set of part rows into two sums and returns them as utot and mtot, the attribute names
 * that VAgrresXML.Saveprice reads. Rows whose routetype is # or $ contribute qty × price × exrate
 * to mtot. All other rows contribute qty × exrate × the part's linprice to utot. Any parse or
 * lookup failure returns the exception text.
 */
using System;
using System.Xml;
using com.midarex.elvavan.DataAccessLayer;
using renrato.Components.common;

namespace renrato.Components.GR
{
		public class VAgrrespriceXML
    {
        public static string GetItem(string strCON,string DBStr)
        {            
            XmlDocument lInDom = new XmlDocument();
            XmlDocument litemDom = new XmlDocument();
			try
			{
                lInDom.LoadXml(strCON);
                XmlNamespaceManager ns = ConvertXml.getNamespaceManager_rsz(lInDom.NameTable);
                XmlNamespaceManager lns = ConvertXml.getNamespaceManager_rsz(litemDom.NameTable);

                XmlNodeList nodelist= lInDom.SelectNodes("//rs:data/z:row", ns);
                XmlElement lDataRow,passDataRow,ldataroot;
                string litem;
                double us_totprice = 0,my_totprice = 0;
                for (int i = 0; i < nodelist.Count; i++)
                {
                    lDataRow = (XmlElement)nodelist[i];
                    NonflowBase nonflowbase = new NonflowBase();
                    nonflowbase.setDBStr = DBStr;
                    // Fetches the part record by its trimmed partno from abaproddocu; only its
                    // linprice is used.
                    litem = nonflowbase.GetnoXML("partno", lDataRow.GetAttribute("partno").ToString().Trim(), "abaproddocu");                 
                    litemDom.LoadXml(litem);
                    passDataRow = (XmlElement)litemDom.SelectSingleNode("//xml/rs:data/z:row", lns);

                    if (lDataRow.GetAttribute("routetype").ToString().Trim() == "#" || lDataRow.GetAttribute("routetype").ToString().Trim() == "$")
                        my_totprice += Convert.ToDouble(lDataRow.GetAttribute("qty")) * Convert.ToDouble(lDataRow.GetAttribute("price")) * Convert.ToDouble(lDataRow.GetAttribute("exrate"));
                    else
                        us_totprice += Convert.ToDouble(lDataRow.GetAttribute("qty")) * Convert.ToDouble(passDataRow.GetAttribute("linprice")) * Convert.ToDouble(lDataRow.GetAttribute("exrate")); 
                }
                // litemDom still holds the last part's record; its row is replaced with a new one
                // carrying only the two totals.
                ldataroot = (XmlElement)litemDom.SelectSingleNode("//xml/rs:data", lns);
                passDataRow = (XmlElement)litemDom.SelectSingleNode("//xml/rs:data/z:row", lns);
                ldataroot.RemoveChild(passDataRow);
                
                passDataRow = litemDom.CreateElement("z:row");
                passDataRow.SetAttribute("utot", us_totprice.ToString());
                passDataRow.SetAttribute("mtot", my_totprice.ToString());
                ldataroot.AppendChild(passDataRow);
                

                return litemDom.InnerXml;
			}
			catch( Exception e )
			{
				return e.Message;
			}
        }


    }
}
