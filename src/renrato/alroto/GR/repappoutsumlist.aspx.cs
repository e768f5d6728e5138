using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using renrato.Components.common;

namespace renrato.alroto.GR
{
	/// <summary>
	/// Summary description for repappoutsumlist.
	/// </summary>
	public class repappoutsumlist : NoFlowPage
	{
		/// <summary>
		/// Calls the base load and the language tags on every request, postbacks included.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			base.Page_Load();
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
