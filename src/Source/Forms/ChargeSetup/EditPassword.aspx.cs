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
	/// Host page for the popup that EditPasswordApplet opens. Each field binds to the markup
	/// control with the same ID.
	/// </summary>
	public class EditPassword : InfoViewerPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected Welririx.UI.Web.Controls.NavigationBar NavTop;
		protected Welririx.UI.Web.Controls.Button btnPP;
		protected Welririx.UI.Web.Controls.Button Button1;
		protected Welririx.UI.Web.Controls.Button Button2;
		protected Welririx.UI.Web.Controls.GroupArea GROUPAREA1;
		protected Welririx.UI.Web.Controls.Label lDescrip;
		/// <summary>
		/// EditPasswordApplet looks up orgPass, newPass1 and newPass2 by these names, so renaming
		/// one breaks the password checks.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox orgPass;
		protected Welririx.UI.Web.Controls.EditBox newPass1;
		protected Welririx.UI.Web.Controls.EditBox newPass2;
		protected Welririx.UI.Web.Controls.Label lUserNotice;

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs first so the Load handler is attached before base
			// initialization proceeds.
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
