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
	/// Summary description for pickresapsitem.
	/// </summary>
	public class pickresapsitem : System.Web.UI.Page
	{

		#region XML 交易

		/// <summary>
		/// Returns the item XML from GetapsItem for the posted document.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			XmlDocument doc = new XmlDocument ();
			// With no resolver, external entities in the posted body are not fetched.
			doc.XmlResolver = null;
			doc.Load( Request.InputStream );

			Response.ContentType = "text/xml";
			Response.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
			Response.Write(VAgrresXML.GetapsItem(doc.InnerXml,(string) Session["DBStr"]));
			
			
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
