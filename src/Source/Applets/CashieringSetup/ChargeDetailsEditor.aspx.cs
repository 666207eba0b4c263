using System;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;

namespace Welririx.Cashiering
{
	/// <summary>
	/// Summary description for ChargeDetailsEditor.
	/// </summary>
	public class ChargeDetailsEditor : InfoViewerPage
	{
		protected GroupBox Groupbox2;
		protected EditBox ebDescription;
		protected EditBox ebConditionFormula;
		/// <summary>
		/// ClassName and Path do not use the eb prefix, but their names must still match the
		/// control IDs in the markup.
		/// </summary>
		protected EditBox ClassName;
		protected EditBox ebOrderNo;
		protected EditBox ebProcessState;
		protected EditBox ebConditionFormulaKey;
		protected EditBox ebEffectiveDate;
		protected EditBox ebExpireDate;
		protected EditBox Path;
		protected CheckBox cbStartup;
		protected NavigationBar nbDetail;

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
	}
}
