/*
 * Popup applet that lists cashiering detail types in a grid and sends the chosen one back to the
 * applet that opened it. A caller passes a charge setup object to an InitView overload, optionally
 * with a restrict flag and a status code. InitView stores the object and opens
 * ChargeDetailsEditor.aspx as a modal window. On the initial load the applet queries
 * CashieringDetailType rows that are in effect and not expired, and fills the grid with them. When
 * that load succeeds, Select stays disabled until OnRowSelected sees a selected row, and OnSelect
 * or OnGridSelect then close the modal with the namespace, class name and key of that row.
 */
using System;
using System.Web;
using System.Web.SessionState;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using System.ComponentModel;
using Welririx.Core.Security;

namespace Welririx.Cashiering
{
	/// <summary>
	/// Summary description for ChargeDetailsPopupApplet.
	/// </summary>
	public class ChargeDetailsPopupApplet : ChildVisualApplet
	{

		/// <summary>
		/// Private fields
		/// </summary>
		private const string POPUPTITLE = "Application Detail Types";
		/// <summary>
		/// CompList key of the detail type component created in SetDefaultValues and read back in
		/// InitialLoad; the query in LoadDetailType also uses it as the table name.
		/// </summary>
		private const string m_DETAIL = "CashieringDetailType";
		/// <summary>
		/// ID used to read the grid's posted state and, when no state exists, to find the Grid
		/// control itself.
		/// </summary>
		private const string DetailTypeGridID = "DetailTypeGrid";
		/// <summary>
		/// ID of the navigation bar button that InitialLoad and OnRowSelected enable or disable.
		/// </summary>
		private const string NavigationBarSelectButtonID = "NavBarSelectButton";
		private const string m_sChargeSetup = "ChargeSetup";
		/// <summary>
		/// Cached charge setup, filled on demand from CompList by oChargeSetup or set directly by
		/// InitView.
		/// </summary>
		private IChargeSetup _chargeSetup;
		/// <summary>
		/// Running result that SetDefaultValues adds to and that the one-argument InitView resets.
		/// </summary>
		private Result res = Result.Success;

		#region Constructor.  PageURL, CleanupStateSettings, SetDefaultValues.		
		/// <summary>
		/// constructor
		/// </summary>
		public ChargeDetailsPopupApplet()
		{
		}

		/// <summary>
		/// Same as OpenViewComponent but more type-specific
		/// It just so happens that we have 2 UB objects in this app that O inherit from so made the choice
		/// to put this override in and allow for it making it so less type-casting is needed in the Web Applet
		/// </summary>
		protected IChargeSetup oChargeSetup
		{
			get
			{
				// CompList is read only while nothing is cached. The "as" cast yields null when
				// the entry is missing or is not an IChargeSetup, so each later read tries the
				// lookup again.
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

		/// <summary>
		/// Page Url
		/// </summary>
		protected override string PageUrl
		{
			// Every InitView overload ends by opening this page, which hosts the detail type grid.
			get { return PagePath + "/ChargeSetup/ChargeDetailsEditor.aspx"; }
		}

		protected bool RestrictResults
		{
			get 
			{ 
				// The null check comes first, so an unset state value reads as false instead of
				// failing the unboxing cast.
				return GetStateValue("RestrictResults") != null && (Boolean)GetStateValue("RestrictResults"); 
			}
			set 
			{ 
				SaveStateValue("RestrictResults", value); 
			}
		}

		protected bool StatusCodeAccess
		{
			get
			{
				// Same pattern as RestrictResults: an unset value reads as false.
				return GetStateValue("StatusCodeAccess") != null && (Boolean)GetStateValue("StatusCodeAccess");
			}
			set 
			{
				SaveStateValue("StatusCodeAccess", value); 
			}
		}

        protected bool SelectBtnDisabled
        {
            get
            {
                // An unset value counts as enabled.
                if (GetStateValue("SelectBtnDisabled") == null)
                {
                    return false;
                }
                return (Boolean)GetStateValue("SelectBtnDisabled");
            }
            set
            {
                SaveStateValue("SelectBtnDisabled", value);
            }
        }

		/// <summary>
		/// SetDefaultValues - Grab the Component list.
		/// </summary>
		/// <returns></returns>
		protected override Result SetDefaultValues()
		{
			res += base.SetDefaultValues();
			// Creates fresh components for the current user and registers them under the keys that
			// oChargeSetup and InitialLoad look up.
			CompList.Add(NewComponent("Welririx.Cashiering.ChargeSetup", CurrentUser), m_sChargeSetup);
			CompList.Add(NewComponent("Welririx.Cashiering.CashieringDetailType", CurrentUser), m_DETAIL);
			return res;
		}

		/// <summary>
		/// CleanUpStateSettings - Clear state variables for this applet.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			// Clears every state key this applet writes, including ApplStatusCode from the
			// three-argument InitView.
			base.CleanUpStateSettings ();
			this.ClearStateValue("RestrictResults");
			this.ClearStateValue("StatusCodeAccess");
			this.ClearStateValue("ApplStatusCode");
			this.ClearStateValue("SelectBtnDisabled");
		}
		#endregion

		#region Initialization Screen

		/// <summary>
		/// InitView - Used by session applet to initialize data in popup window.
		/// </summary>
		/// <param name="chargeSetup"></param>
		/// <returns></returns>
		public override Result InitView(object chargeSetup)
		{
			res = Result.Success;
			// The "as" cast leaves oChargeSetup null when the argument is not an IChargeSetup; the
			// window still opens.
			oChargeSetup = chargeSetup as IChargeSetup;
			// Opens the popup at 625 by 296.
			res = OpenModalWindow(PageUrl, 625, 296, POPUPTITLE);
			return res;
		}


		/// <summary>
		/// Used for Detail Type search.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="restrictResults"></param>
		public Result InitView(object key, bool restrictResults)
		{
			// The flag is saved to state before delegating, so it is already stored when the popup
			// page loads.
			this.RestrictResults = restrictResults;
			return InitView(key);
		}

		public Result InitView(object key, string statusCode, bool restrictResults)
		{
			// The status code overload always turns status code access on and keeps the code in
			// state, then follows the same chain: three arguments, then two, then one.
			this.StatusCodeAccess = true;
			this.SaveStateValue("ApplStatusCode", statusCode);
			return InitView(key, restrictResults);
		}
		
		/// <summary>
		/// InitialLoad 
		/// </summary>
		/// <returns></returns>
		protected override Result InitialLoad()
		{
			Result res = Result.Success;
			res += base.InitialLoad();

            // This is for the search case only.
			ICashieringDetailType dtlTypeBase = (ICashieringDetailType) CompList.GetByID(m_DETAIL);
			// With no detail type component registered, the grid is left empty, but the Select
			// button is still disabled below when the result is a success.
			if (dtlTypeBase != null)
			{
				res += LoadDetailType(dtlTypeBase);
			}

            // The Select button starts disabled only when the load succeeded; a user must pick a
            // row before OnRowSelected enables it.
            if (res.IsSuccess)
            {
                SelectBtnDisabled = true;
                res += Page.AddCommand(new CmdSetInternalButtonDisabled(NavigationBarSelectButtonID, true));
            }
			return res;
		}
		#endregion

		#region Public methods

		/// <summary>
		/// OnSelect
		/// </summary>
		/// <returns></returns>
		public Result OnSelect()
		{
			// Default reply is an empty namespace, an empty class and key 1, and it is what the
			// modal returns when no row is selected.
			object[] retVal = new object[3] {"","",1};
			GridState gs;
			String sClassPath;
			
			gs = (GridState)GetControlValue(DetailTypeGridID);
			if (gs.SelectedRows.Count > 0)
			{
				// Only the first selected row is used.
				sClassPath = gs.SelectedRows[0].Cells["CashieringDetailType.ClassName"].Value.ToString();
				if (sClassPath.Length > 0 )
				{
					// The class path splits at its last dot, so
					// "Welririx.Cashiering.ExternalCharge" gives "Welririx.Cashiering" and
					// "ExternalCharge".
					retVal[0] = sClassPath.Substring(0, sClassPath.LastIndexOf("."));
					retVal[1] = sClassPath.Substring(sClassPath.LastIndexOf(".")+1);
				}
				// The key comes from the grid's selected key, not from the row's cells.
				retVal[2] = gs.SelectedKey;
			}

			return CloseModalView(retVal);
		}

		/// <summary>
		/// OnGridSelect
		/// </summary>
		/// <returns></returns>
		public Result OnGridSelect()
		{
			// Builds the same three-element reply as OnSelect from the same grid state.
			object[] retVal = new object[3] {"","",1};
			GridState gs;
			String sClassPath;
			
			gs = (GridState)GetControlValue(DetailTypeGridID);
			if (gs.SelectedRows.Count > 0)
			{
				sClassPath = gs.SelectedRows[0].Cells["CashieringDetailType.ClassName"].Value.ToString();
				if (sClassPath.Length > 0 )
				{
					retVal[0] = sClassPath.Substring(0, sClassPath.LastIndexOf("."));
					retVal[1] = sClassPath.Substring(sClassPath.LastIndexOf(".")+1);
				}
				retVal[2] = gs.SelectedKey;
			}
			return CloseModalView(retVal);
		}
		#endregion

		#region Private methods
		/// <summary>
		/// LoadDetailType
		/// </summary>
		/// <param name="dtlType"></param>
		/// <returns></returns>
		private Result LoadDetailType(ICashieringDetailType dtlType)
		{
			Result res = Result.Success;
			// The query is built for the default provider of the detail type's user.
			SqlBuilder sb = new SqlBuilder(dtlType.UserInfo.UsersDefaultProvider);
			sb.InitializeQuery();

			//Open bracket
			DBOperativeCollection collOpenBracket = new DBOperativeCollection();

			//filter on key or class name
			if (dtlType.CashieringDetailTypeKey > 1)
			{
				// A key greater than 1 excludes that detail type itself from the list; otherwise
				// the filter compares ClassName, ignoring case, as not equal to the text "null".
				collOpenBracket.Add(new IDOperativeByCommonID("Cashiering", "CashieringDetailType.CashieringDetailTypeKey", ComparisonOperator.NotEqualTo, dtlType.CashieringDetailTypeKey));
			}
			else
			{
				collOpenBracket.Add(new IDOperativeByCommonID("Cashiering", "CashieringDetailType.ClassName", ComparisonOperator.CaseInsensitiveNotEqualTo, "null"));
			}

			//filter [] for 'DATE'
			DBOperativeCollection collDate = new DBOperativeCollection();
			// The null test and the date test are nested as one group under the outer filter; the
			// effective date is compared with the current time.
			collDate.Add(new IDOperativeByCommonID("Cashiering", "CashieringDetailType.EffectiveDate", ComparisonOperator.CaseInsensitiveEqualTo, "null"));
			collDate.Add(new IDOperativeByCommonID("Cashiering", "CashieringDetailType.EffectiveDate", ComparisonOperator.IsLessThanOrEqualTo, ServerApplication.GetDateNow()));
			collOpenBracket.Add(new IDOpNestCollection(collDate, Concatinator.And, Concatinator.Unused));

			//filter [] for 'EXPIRE'
			DBOperativeCollection collExpire = new DBOperativeCollection();
			collExpire.Add(new IDOperativeByCommonID("Cashiering", "CashieringDetailType.ExpireDate", ComparisonOperator.CaseInsensitiveEqualTo, "null"));
			// The expiry date is compared with today's date, while the effective date above uses
			// the current time.
			collExpire.Add(new IDOperativeByCommonID("Cashiering", "CashieringDetailType.ExpireDate", ComparisonOperator.IsGreaterThanOrEqualTo, ServerApplication.GetDateToday()));
			collOpenBracket.Add(new IDOpNestCollection(collExpire, Concatinator.And, Concatinator.Unused));

			// The collection holds three entries at this point, so this check always passes.
			if (collOpenBracket.Count > 0)
			{
				sb.SetAllWhereOperatives(collOpenBracket);
			}

			sb.AddTableToQuery("Cashiering", m_DETAIL);
			sb.AddSelectColumn("Cashiering", "CashieringDetailType.CashieringDetailTypeKey");
			sb.AddSelectColumn("Cashiering", "CashieringDetailType.Description");
			sb.AddSelectColumn("Cashiering", "CashieringDetailType.PagePath");
			sb.AddSelectColumn("Cashiering", "CashieringDetailType.ClassName");
			sb.AddSelectColumn("Cashiering", "CashieringDetailType.AccessId");
			sb.AddOrderBy("Cashiering", "CashieringDetailType.Description");


			//Query and add data in the grid
			Welririx.Core.Data.Paging.DataSetPager dsp = null;
			// dsp is filled through ref and is read only after a successful execution.
			res = sb.ExecuteSql(ref dsp);
			if(res.IsSuccess)
			{	
				// The posted grid state is used first; when it is null, the rows go to the Grid
				// control found on the page.
				GridState GSGridControl = (GridState)(GetControlValue(DetailTypeGridID));
				if (dsp.Tables.Count > 0)
				{
					Welririx.Core.Data.Paging.DataTablePager dtp = dsp.Tables[0];
					if (GSGridControl != null)
					{
						GSGridControl.AddData(dtp);
					}
					else if (GSGridControl == null)
					{
						Grid oGrid = (Grid)FindControl(DetailTypeGridID);
						if (oGrid != null)
						{
							oGrid.AddData(dtp);
						}
					}
				}
			}
			return res;
		}

        public Welririx.Core.Result OnRowSelected()
        {
            Result res = Result.Success;

            bool selectBtnDisabled = false;

            // When no grid state is found, the button is left enabled.
            GridState gridState = (GridState)this.GetControlValueContaining(DetailTypeGridID);
            if (gridState != null)
            {
                // With zero selected rows this is true, so Select is disabled.
                selectBtnDisabled = gridState.SelectedRows.Count <= 0;
            }
            SelectBtnDisabled = selectBtnDisabled;

            // The new button state is sent to the page and also kept in applet state above.
            res += Page.AddCommand(new CmdSetInternalButtonDisabled(NavigationBarSelectButtonID, selectBtnDisabled));
            return res;
        }
		#endregion
	}
}
