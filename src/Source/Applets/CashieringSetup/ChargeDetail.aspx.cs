using System;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;


namespace Welririx.Cashiering
{
	/// <summary>
	/// Summary description for ChargeDetail.
	/// </summary>
	public class ChargeDetail : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// ChargeDetailWiz looks this control up by the ID "rbaBldgDetail1", so the field and the
		/// control ID must not be renamed.
		/// </summary>
		protected RadioButtonArray rbaBldgDetail1;
		protected NavigationBar nbBldgDetail1;

		/// <summary>
		/// Empty; the values the wizard reads are posted back from the radio buttons.
		/// </summary>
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
			this.Load += new System.EventHandler(Page_Load);
		}
		#endregion
	}
}
