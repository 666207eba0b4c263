using System;
using System.ComponentModel;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.Core.Configuration;
using Welririx.Core.Security;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Cashiering
{
	/// <summary>
	/// Summary description for ChargeDetailWiz
	/// </summary>
	public class ChargeDetailWiz : Welririx.UI.Web.ChildVisualApplet
	{
		#region Variables

		private const string m_CREATEPAGETITLE = "Create Charge Detail Type Page";
		private const string m_EDITPAGETITLE = "Edit Charge Detail Type Page";
		private const string m_DEFAULTPATH = "Cashiering/";
		private const string m_APPLICATIONTYPEFOUND = "Page is used by: \r\n\r\n";
		private const string m_APPLICATIONTYPE = "Charge Type";
		private const string m_DETAILTYPE = "Detail Type";
		private const string m_sChargeSetup = "ChargeSetup";
		private IChargeSetup _chargeSetup;

		/// <summary>
		/// Same as OpenViewComponent but more type-specific
		/// It just so happens that we have 2 UB objects in this app that O inherit from so made the choice
		/// to put this override in and allow for it making it so less type-casting is needed in the Web Applet
		/// </summary>
		protected IChargeSetup oChargeSetup
		{
			// Fetches the setup lazily from CompList under "ChargeSetup". The "as" cast yields
			// null if nothing is registered or the entry is not an IChargeSetup. Once cached, it
			// is only replaced through the setter.
			get
			{
				if (_chargeSetup == null)
				{
					//get the UB out of the Component List
					_chargeSetup = CompList.GetByID(m_sChargeSetup) as IChargeSetup;
				}
				return _chargeSetup;
			}
			set
			{
				_chargeSetup = value;
			}
		}

		//local variables
		private Result res = Result.Success;
		#endregion Variables
	
		#region Constructor.  PagePath, CleanUpStateSettings, SetDefaultValues

		/// <summary>
		/// Default constructor
		/// </summary>
		public ChargeDetailWiz() : base()
		{			
			
		}
	
		/// <summary>
		/// SetDefaultValues
		/// </summary>
		/// <returns></returns>
		protected override Result SetDefaultValues()
		{
			res += base.SetDefaultValues();
			return res;
		}

		/// <summary>
		/// CleanUpStateSettings - Clear state variables for this applet.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			// These keys must match the ones InitView saves; a key missed here survives into the
			// next use of the applet.
			this.ClearStateValue("RadioBtnSetting");
			this.ClearStateValue("ClassName");
			this.ClearStateValue("Description");
			this.ClearStateValue("DetailTypeKey");
		}
		#endregion Constructor

		/// <summary>
		/// Restores the radio button setting before the initial load.
		/// </summary>
		/// <returns></returns>
		protected override Result InitialLoad()
		{
			Welririx.Core.Result res = Welririx.Core.Result.Success;
			
			//Unique Problem: Radio Buttons with VBPC set Up are disabled for all access.
			//Workaround: Set the Input Value for the Radio Button Array to be that of the Internal Setting.
			SetControlValue("rbaBldgDetail1", (String) this.GetStateValue("RadioBtnSetting"));

			// Runs after the radio value is set, so the base load starts from the saved choice.
			res = base.InitialLoad();
			return res;
		}

		public override Result InitView(object val)
		{
			Result res = Result.Success;

			try
			{
				// The oChargeSetup getter depends on this entry. A val that is not an IChargeSetup
				// throws here, and the catch below turns it into an error result.
				CompList.Add((IChargeSetup)val, m_sChargeSetup);
				// 1 means "create page" and 2 means "select page", the same values OnNext switches
				// on. A detail that already has a class name starts on 2.
				int radioBtnSetting = 1;

				//We need to determine whether to use the selected Detail Type 
				//OR the one that is passed in via session -- important to handle this
				//correctly for the case when we want to create a new detail type page. WI 285403
				if (oChargeSetup.DisplayDetail.ClassName.Length > 0)
				{
					radioBtnSetting = 2;
				}

				this.SaveStateValue("RadioBtnSetting", radioBtnSetting.ToString());
				this.SaveStateValue("ClassName", oChargeSetup.DisplayDetail.ClassName);
				this.SaveStateValue("Description", oChargeSetup.DisplayDetail.Description);
				// IsPageInUse reads this key back and casts it to int.
				this.SaveStateValue("DetailTypeKey", oChargeSetup.DisplayDetail.CashieringDetailTypeKey);

                res += OpenModalWindow(PagePath + "/ChargeSetup/ChargeDetail.aspx", 320, 236, "Charge Details");
			}
			catch(Exception ex)
			{
				// Any failure becomes a -1 error result, so callers see no exception.
				res += new Result(-1, ResultSeverity.ERROR, ex.Message);
			}

			return res;
		}

		/// <summary>
		/// Enforce unique on active page to detail type maps
		/// </summary>
		/// <param name="page"></param>
		/// <returns></returns>
		private bool IsPageInUse(string page)
		{
			// Returns true when another detail type (a different key) already uses the same class
			// name, and lists each such type in a message box. An exception leaves the result as
			// it stood at that point.
			bool result = false;
			Result res = Result.Success;
			string message = "";
			
			try
			{
				//Load ApplicationDetailType component setup for 'page'
				int detailTypeKey = (int) GetStateValue("DetailTypeKey");
				ICashieringDetailTypeCollection cdtc = (ICashieringDetailTypeCollection) NewComponent("Welririx.Cashiering.CashieringDetailType");
				res = cdtc.Load();
				if(res.IsSuccess && cdtc != null)
				{
					message += m_APPLICATIONTYPEFOUND;	
					foreach(ICashieringDetailType atype in cdtc)
					{
						if(atype.ClassName == page && atype.CashieringDetailTypeKey != detailTypeKey )
						{
							message += m_APPLICATIONTYPE + ":\t" + atype.ClassName + "\r\n";
							message += m_DETAILTYPE + ":\t" + atype.Description + "\r\n";
							result = true;
						}
					}
				}

				if(result)
				{
					OpenMessageBox(message);
				}
			}
			catch(Exception)
			{
			}

			return result;
		}

		#region Public Methods

		/// <summary>
		/// OnNext
		/// </summary>
		/// <returns></returns>
		public Result OnNext()
		{
			Result res = Result.Success;
			// Folder handed to the create-page wizard, relative to the page root.
			string newPage = m_DEFAULTPATH;
            int radioBtnValue = 1;
            //Find the RadioButtonArray as it is really there...
            Welririx.UI.Web.Controls.RadioButtonArray oRbaBldgDetail1 = (Welririx.UI.Web.Controls.RadioButtonArray)FindControl("rbaBldgDetail1");

            //If it still has special characters, pick it straight from the Form
            if (oRbaBldgDetail1 != null && oRbaBldgDetail1.ClientID.StartsWith("ctl"))
            {
                // Posted value read directly from the form. int.Parse throws if the field is
                // absent or not numeric, and nothing in this method catches it.
                radioBtnValue = int.Parse(System.Web.HttpContext.Current.Request.Form[oRbaBldgDetail1.ClientID]);
            }
            else
            {
                //Use the regular mechanism for Developed (2.10) Setups....
                radioBtnValue = int.Parse((string) GetDecoratedControlValue("rbaBldgDetail1"));
               }

			// Any value other than 1 or 2 does nothing and returns Success.
			switch(radioBtnValue)
			{
				case (1):	//Create Page
					res += CallChildApplet("Welririx.Core.AgencyUtils.CreateDetailPageWizard",new EventDelegate (DetailCreatePageClosed),m_CREATEPAGETITLE, "Welririx.Cashiering.ExternalCharge", "Welririx.Cashiering.ChargeDetailsPopupApplet", newPage);
					break;
				case (2):	//Select Page
					// With no class name chosen, "select" opens no editor and the wizard stays
					// open.
					if(oChargeSetup.SearchDetail.ClassName.Length > 0)
					{
						res += CallChildApplet("Welririx.Content.Editor.PageEditorApplet", new EventDelegate(DetailEditPageClosed), false, oChargeSetup.SearchDetail.ClassName ,m_EDITPAGETITLE,"");
					}
					break;
			}//switch
			return res;
		}

		/// <summary>
		/// The editor's return values are ignored; closing it leaves this wizard open.
		/// </summary>
		public Result DetailEditPageClosed(params object[] val)
		{
			Result res = Result.Success;
			return res;
		}
		public Result SelectDetailPageClosed(params object[] val)
		{
			Result res = Result.Success;
			// The window closes only when both parts are non-empty. They are joined with a dot,
			// for example "Ns" and "Page" give "Ns.Page". The trailing 3 differs from the 1 sent
			// by DetailCreatePageClosed.
			object[] retVal = new object[2] {"", 3};
			if(val.Length > 1 && val[0].ToString().Length > 0 && val[1].ToString().Length > 0)
			{
				retVal[0] = val[0].ToString() + "." + val[1].ToString();
				CloseModalView(retVal);
			}
			return res;
		}
		public Result DetailCreatePageClosed(params object[] val)
		{
			Result res = Result.Success;
			// Same as SelectDetailPageClosed except for the trailing 1, which tells the caller a
			// page was created.
			object[] retVal = new object[2] {"", 1};
			if(val.Length > 1 && val[0].ToString().Length > 0 && val[1].ToString().Length > 0)
			{
				retVal[0] = val[0].ToString() + "." + val[1].ToString();
				CloseModalView(retVal);
			}
			return res;

		}
		#endregion Public Methods
	}
}
