using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using renrato.Components.common;

namespace renrato.alroto.GR
{
	/// <summary>
	/// Summary description for pickrepappf.
	/// </summary>
	public class pickrepappf : NoFlowPage
	{
	/// <summary>
	/// These fields are protected so the page markup can read them. They become null when the query
	/// key is missing.
	/// </summary>
	protected string  custno = "";
	protected string  curcode= "" ;

	
		/// <summary>
		/// Picks the customer and currency from the query string and loads the language tags for
		/// the "GR" module.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			 custno = Request.QueryString["custno"] ;
			 curcode= Request.QueryString["curcode"] ;
			 base.LoadLanguageTags("GR");

		}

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
