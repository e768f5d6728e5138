using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using renrato.Components.AC;
using renrato.Components.common;

namespace renrato.alroto.GR
{
	/// <summary>
	/// Summary description for repappfedit.
	/// </summary>
	public class repappfedit : FlowPage
	{
	
		protected Repeater selcurList1;
        protected Repeater selcurList;

		protected string   repappfno = "";
		protected string   basecurcode = "" ;


		/// <summary>
		/// Loads record repappfno from the header and history tables through the base flow page,
		/// then fills the currency pickers.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			base.leditmode = Request.QueryString["editmode"];
			
			repappfno = Request.QueryString["repappfno"];
			base.flowtype = Request.QueryString["flowtype"];
			
				base.Page_Load("arepapph","arepapphist","repappfno",repappfno,"GR_GR_GET");
			
			

			// Unlike the pick pages, this runs on postbacks as well.
			base.LoadLanguageTags("GR");

				VaacBaseCur vaaccur =new VaacBaseCur();
				vaaccur.setDBStr = (string)this.Session["DBStr"] ;
				vaaccur.LoadData();
				basecurcode = vaaccur.Curcode ;

			//币别
			VaacCurList.GetVaacCurs((string)this.Session["DBStr"],"SEARCH");
			selcurList.DataSource = VaacCurList.AcCurs ;
			selcurList.DataBind();
			selcurList1.DataSource = VaacCurList.AcCurs ;
			selcurList1.DataBind();

			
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
