using System;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;

namespace Welririx.Cashiering
{
	/// <summary>
	/// Summary description for ChargeFormulaPopup.
	/// </summary>
	public class ChargeFormulaPopup : Welririx.UI.Web.Controls.Page
	{
		protected GridColumn intName;
		protected NavigationBar PageNavBar;
		protected Button button1;
		protected Button button2;
		protected Button button3;
		protected Grid CalcGrid;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// OnInit
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(System.EventArgs e)
		{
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

		/// <summary>
		/// Returns the CalcGrid field as it is. It stays null if the markup has no control with
		/// that ID.
		/// </summary>
		public Grid SelectionGrid
		{
			get { return CalcGrid; }
		}
	}
}
