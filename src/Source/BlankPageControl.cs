namespace Welririx.Cashiering{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	public class BlankPageControl:
		UserControl{
		/// <summary>
		/// The handler is empty, so loading this control runs no code of its own.
		/// </summary>
		protected void Page_Load(Object sender,EventArgs e){
		}
	}

}
