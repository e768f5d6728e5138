using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using renrato.Components.common;

namespace renrato.alroto.GR
{
	/// <summary>
	/// Summary description for _default.
	/// </summary>
	public class _default : System.Web.UI.Page
	{
		
		/// <summary>
		/// Sets the session context for the module and then always redirects to the package main
		/// page.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			string SysId = Request.QueryString["pcursys"];
			// A missing or empty system id keeps the current session value. The module value is
			// always overwritten, even with null.
			if (SysId != null && SysId != "") Session["CURSYS"] = SysId;

			string Modu = Request.QueryString["pcurmodu"];
			Session["CURMODU"] =Modu;	
			Session["CURSECT"] = "";
			Session["CURFUNC1"] = "";

			// Response.Redirect ends the request here by default.
			Response.Redirect("main_pack.aspx");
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
