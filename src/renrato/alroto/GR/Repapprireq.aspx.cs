/*
 * Request page that stores the odno query value for the markup. Base setup and the GR language
 * tags run on the first request only, while the currency list is bound to two repeaters on every
 * request.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using PDln;
using AGCls;

namespace renrato.alroto.GR
{
	/// <summary>
	/// Repapprireq 的摘要说明。
	/// </summary>
	public class repapprireq : renrato.Components.common.NoFlowPage
	{
		protected string odno = "";
		
		protected System.Web.UI.WebControls.Repeater selcurList;
		protected System.Web.UI.WebControls.Repeater selcurList1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			
			// 在此处放置用户代码以初始化页面
			odno = Request.QueryString["odno"];
			if(!this.Page.IsPostBack)
			{
				base.Page_Load();
				LoadLanguageTags("GR");
			}
			
			//*****货币
			renrato.Components.AC.VaacCurList.GetVaacCurs((string)Session["DBStr"],"SEARCH");
			this.selcurList.DataSource = renrato.Components.AC.VaacCurList.AcCurs;
			this.selcurList.DataBind();
			
			this.selcurList1.DataSource = renrato.Components.AC.VaacCurList.AcCurs;
			this.selcurList1.DataBind();
			//*****
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
