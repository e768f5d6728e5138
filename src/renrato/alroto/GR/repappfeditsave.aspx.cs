using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Data.SqlClient;

using System.Web.SessionState;
using System.Web.Security;

using renrato.Components.common;
using renrato.Components.GR;

namespace renrato.alroto.GR
{
	/// <summary>
	/// Summary description for repappfeditsave.
	/// </summary>
	public class repappfeditsave : System.Web.UI.Page
	{
		#region XML 交易
		/// <summary>
		/// Saves the posted edit through SaveagrXML and writes its reply back as XML.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			string   retvalue ="";
			XmlDocument doc = new XmlDocument ();
			// With no resolver, external entities in the posted body are not fetched.
			doc.XmlResolver = null;

            doc.Load(Request.InputStream);
			
			retvalue = VAgrfeditXML.SaveagrXML(doc,(string) Session["DBStr"]);
		   
            Response.ContentType = "text/xml";

            Response.Write(retvalue);


	
		}
		#endregion

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
