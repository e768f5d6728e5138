/*
 * Builds the edit form for one record keyed by repapprino. The FlowPage base loads the record from
 * arepapprih and its history table under function GR_GR_GTPR. The page then reads the base
 * currency code, binds the currency list to two repeaters and binds the tax list to a third.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using PDln;
using AGLogin;

namespace renrato.alroto.GR
{
	/// <summary>
	/// Repappriedit 的摘要说明。
	/// </summary>
	public class repappriedit : renrato.Components.common.FlowPage
	{
		
		protected System.Web.UI.WebControls.Repeater selcurList;
		protected System.Web.UI.WebControls.Repeater selcurList1;
		protected System.Web.UI.WebControls.Repeater seltaxList;
		
		protected string repapprino="";
		protected string basecurcode = "";
		protected string thisfuncno = "";
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			thisfuncno="GR_GR_GTPR";
			// leditmode and flowtype are inherited fields, filled before the base Page_Load so the
			// values are in place when it runs.
			leditmode = Request.QueryString["editmode"];
			repapprino = Request.QueryString["repapprino"];
			flowtype = Request.QueryString["flowtype"];
			
			base.Page_Load("arepapprih","arepapprihist","repapprino",repapprino,thisfuncno);
			base.LoadLanguageTags("GR");
			
			 
			//*****货币
			renrato.Components.AC.VaacBaseCur arBasecur = new renrato.Components.AC.VaacBaseCur();
			// The connection string has to be set before LoadData, which supplies Curcode.
			arBasecur.setDBStr = (string)Session["DBStr"]; ;
			arBasecur.LoadData();
			basecurcode = arBasecur.Curcode;
			
			// GetVaacCurs is called first, and the repeaters then bind whatever VaacCurList.AcCurs
			// holds, the same list for both.
			renrato.Components.AC.VaacCurList.GetVaacCurs((string)Session["DBStr"],"SEARCH");
			this.selcurList.DataSource = renrato.Components.AC.VaacCurList.AcCurs;
			this.selcurList.DataBind();
			
			this.selcurList1.DataSource = renrato.Components.AC.VaacCurList.AcCurs;
			this.selcurList1.DataBind();
			//*****
			
			//*****税项
			renrato.Components.OT.VAottaxlist.GetVAotTaxS((string)Session["DBStr"]);
			seltaxList.DataSource = renrato.Components.OT.VAottaxlist.otTaxs;
			seltaxList.DataBind();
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
