namespace Welririx.Cashiering
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;	

	using Welririx.Core;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Events;

	/// <summary>
	/// Code-behind for the register group search page. Each field binds to the markup control with
	/// the same ID.
	/// </summary>
	public class RegisterGroupSearch : InfoViewerPage
	{
		protected Welririx.UI.Web.Controls.Button button1;
		protected Welririx.UI.Web.Controls.Button button2;
		protected Welririx.UI.Web.Controls.Button button3;
		protected Welririx.UI.Web.Controls.Button button4;
		protected Welririx.UI.Web.Controls.GroupBox gbRegsiterGroupSearch;
		protected Welririx.UI.Web.Controls.Grid grdRegisterGroups;
		protected Welririx.UI.Web.Controls.EditBox ebRegisterGroup;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.GridColumn gdcKey;
		protected Welririx.UI.Web.Controls.GridColumn gdcGroupName;
		protected Welririx.UI.Web.Controls.Button button5;
		protected Welririx.UI.Web.Controls.GridColumn gdcGroupDescription;

		/// <summary>
		/// This handler is private, so it runs only because InitializeComponent attaches it to
		/// Load.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent comes first so the Load handler is attached before base
			// initialization.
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
