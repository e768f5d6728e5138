/*
 * Receives an XML request body and passes its InnerXml and the session connection string to
 * VAgrresXML.Saveaps. The string that Saveaps returns is written back as text/xml, with no XML
 * declaration added.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Data.SqlClient;

using System.Web.Security;

using renrato.Components.common;
using renrato.Components.GR;

namespace renrato.alroto.GR
{
	/// <summary>
	/// Summary description for pickresapssave.
	/// </summary>
	public class pickresapssave : System.Web.UI.Page
	{
		
				#region XML 交易
		private void Page_Load(object sender, System.EventArgs e)
		{

String   retvalue ="";
                
                XmlDocument doc = new XmlDocument ();
                // A null resolver stops Load from fetching external DTDs or entities referenced by
                // the posted XML.
                doc.XmlResolver = null;

				doc.Load(Request.InputStream);
                
                retvalue =VAgrresXML.Saveaps(doc.InnerXml,(string) Session["DBStr"]);
               
                Response.ContentType = "text/xml";

                // Saveaps's result is sent verbatim as the whole response body.
                Response.Write(retvalue);
	
		
		}
		#endregion

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
