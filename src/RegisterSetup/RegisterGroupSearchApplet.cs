/*
 * Runs a modal search dialog that lists the register groups the current user may access and
 * returns the chosen group's key to the caller. SetDefaultValues registers one group collection in
 * the component list under a fixed key. InitialLoad, the search rule and the load-all helper
 * refill that same collection in place: each loads into a throwaway collection first, then copies
 * across only entries whose access item the user holds. After a search the grid state is found
 * among the view's control values and refreshed, and selecting a row closes the dialog with that
 * row's key.
 */
using System;
using Welririx.UI.Web;
using Welririx.Data.FieldValidation;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;
using System.Web.UI;
using System.Collections;
using Welririx.Core.Business;


namespace Welririx.Cashiering
{
    public class RegisterGroupSearchApplet : InfoViewerApplet
    {
        #region Constructors
        private const string m_sAccessPath = "Cashiering/Register Groups/";
        /// <summary>
        /// Key under which the shared group collection lives in the component list;
        /// CleanUpStateSettings clears the state value of the same name.
        /// </summary>
        private const string m_sRegisterGroupSetupColl = "RegisterGroupSetupCollection";

        public RegisterGroupSearchApplet()
            : base()
        {

        }
        #endregion
        protected override string PageUrl
        {
            get { return PagePath + "/RegisterSetup/RegisterGroupSearch.aspx"; }
        }

        public override Result InitView()
        {
            Result oResult = Welririx.Core.Result.Success;
            // Opens this applet's page as a 535 by 511 modal titled Register Group Search, and
            // that call's result replaces the initial Success.
            oResult = OpenModalWindow(this.PageUrl, 535, 511, "Register Group Search");           
            return oResult;
        }

        protected override Result InitialLoad()
        {
            Result oResult = Welririx.Core.Result.Success;
            // Loads the base state first, then fills the shared collection with every group the
            // user may access, combining both results.
            oResult = base.InitialLoad();            
            oResult += GetAllRegisterGroups();
            return oResult;
        }

        protected override Result SetDefaultValues()
        {
            Result oResult = Welririx.Core.Result.Success;
            oResult = base.SetDefaultValues();            
            if (oResult.IsSuccess)
            {                
                // Components already in the list are removed before the lookup, and the group
                // collection is added only if none is found under its key.
                if (this.CompList != null)
                    this.CompList.Clear();
                if (this.CompList.GetByID(m_sRegisterGroupSetupColl) == null)
                {
                    IRegisterGroupSetupCollection poRegGroupSetupColl = (IRegisterGroupSetupCollection)this.NewComponent("Welririx.Cashiering.RegisterGroupSetupCollection", this.CurrentUser);
                    if (poRegGroupSetupColl != null)
                        this.CompList.Add(poRegGroupSetupColl, m_sRegisterGroupSetupColl);
                }
            }
            return oResult;
        }

        protected override void CleanUpStateSettings()
        {                    
            base.CleanUpStateSettings();
            this.ClearStateValue(m_sRegisterGroupSetupColl);        
        }

        public override Result DefaultSelectRule()
        {
            Result oResult = Welririx.Core.Result.Success;

            // When no grid state is found or no row is selected, the dialog stays open and Success
            // is returned; otherwise CloseModalView receives true and the selected key.
            GridState poGrid = this.FindGridState("grdRegisterGroups");
            if (poGrid != null)
            {
                object oSelectedKey = poGrid.SelectedKey;
                if (oSelectedKey != null) 
                    oResult = this.CloseModalView(true, oSelectedKey);
            }
            return oResult;
        }

        public override Result DefaultSearchRule()
        {
            Result oResult = Welririx.Core.Result.Success;
            string strRegisterGroup = this.GetControlValue("ebRegisterGroup").ToString();
            
            // Blank input, including only spaces, and a lone % take the load-all path instead of a
            // LIKE query. Any other text goes to the LIKE comparison as typed, so the user
            // supplies any wildcards, for example MAIN% to match groups starting with MAIN.
            if (strRegisterGroup.Trim().Length == 0 || strRegisterGroup.Equals("%"))
            {
                oResult = this.GetAllRegisterGroups();
            }
            else
            {
                IRegisterGroupSetupCollection oRegGroupSetupColl = (IRegisterGroupSetupCollection)this.CompList.GetByID(m_sRegisterGroupSetupColl);
                IRegisterGroupSetupCollection oRegGroupSetupCollNew = (IRegisterGroupSetupCollection)this.NewComponent("Welririx.Cashiering.RegisterGroupSetupCollection", this.CurrentUser);
                // If either the registered or the new collection is missing, the list keeps its
                // old contents and only the grid refresh below runs.
                if (oRegGroupSetupColl != null && oRegGroupSetupCollNew != null)
                {
                    // The registered collection is emptied and refilled in place, so whatever
                    // holds it by the key sees the search results.
                    oResult = oRegGroupSetupColl.Clear();

                    DBOperativeCollection poParamColl = new DBOperativeCollection();
                    DBOperativeCollection poSortColl = new DBOperativeCollection();
                    {
                        // Sorts by the REGISTERGROUPSETUP common ID and filters
                        // REGISTERGROUPSETUP.REGISTERGROUP with LIKE against the typed text.
                        poSortColl.Add(new global::Welririx.Core.Data.IDOperativeByCommonID("Cashiering", "REGISTERGROUPSETUP"));
                        poParamColl.Add(new global::Welririx.Core.Data.IDOperativeByCommonID("Cashiering", "REGISTERGROUPSETUP.REGISTERGROUP", global::Welririx.Core.Data.ComparisonOperator.LIKE, strRegisterGroup));
                    }

                    oResult = oRegGroupSetupCollNew.Load(poSortColl, poParamColl);

                    // Groups whose AccessItem id the user has no access to are left out of the
                    // displayed list.
                    foreach (IRegisterGroupSetup oRegGroupSetup in oRegGroupSetupCollNew)
                    {
                        if (this.CurrentUser.HasAccess(oRegGroupSetup.AccessItem.AccessId))
                            oResult = oRegGroupSetupColl.Add(oRegGroupSetup);
                    }
                }
            }
            // Runs after both branches, so the grid refreshes after a load-all as well as after a
            // filtered search.
            GridState poGrid = this.FindGridState("grdRegisterGroups");
            if (poGrid != null)
                oResult += poGrid.Refresh(true);
            return oResult;
        }

        public override Result DefaultClearRule()
        {
            Result oResult = Welririx.Core.Result.Success;
            // Only the search box is blanked; the grid keeps its rows until the next search.
            oResult = this.SetControlValue("ebRegisterGroup", "");
            return oResult;
        }
        /// <summary>
        /// Refills the shared collection with every group returned by Load(true), keeping only
        /// those the user has access to. If either collection is missing, nothing changes and
        /// Success is returned.
        /// </summary>
        private Result GetAllRegisterGroups()
        {
            Result oResult = Welririx.Core.Result.Success;

            IRegisterGroupSetupCollection poRegGroupSetupCollOld = (IRegisterGroupSetupCollection)this.CompList.GetByID(m_sRegisterGroupSetupColl);
            IRegisterGroupSetupCollection poRegGroupSetupCollNew = (IRegisterGroupSetupCollection)this.NewComponent("Welririx.Cashiering.RegisterGroupSetupCollection", this.CurrentUser);

            if (poRegGroupSetupCollNew != null && poRegGroupSetupCollOld != null)
            {
                //Clear collection
                oResult = poRegGroupSetupCollOld.Clear();

                //Load the register groups for the entire agency
                oResult = oResult + poRegGroupSetupCollNew.Load(true);

                //Add all register groups that a user has access to.
                if (oResult.IsSuccess)
                {
                    // Copying runs only when the combined clear and load result reports success,
                    // so a failed load leaves the shared collection empty.
                    foreach (IRegisterGroupSetup oRegGroupSetup in poRegGroupSetupCollNew)
                    {
                        if (this.CurrentUser.HasAccess(oRegGroupSetup.AccessItem.AccessId))
                            oResult = poRegGroupSetupCollOld.Add(oRegGroupSetup);
                    }
                }
            }
            return oResult;
        }

        /// <summary>
        /// Scans the view's control values for a GridState whose key equals the grid id or contains
        /// an underscore followed by it, so both grdRegisterGroups and a prefixed key such as
        /// x_grdRegisterGroups match. Because IndexOf is used, that text may sit anywhere in the
        /// key. The first match in enumeration order wins, and null comes back when none is found.
        /// </summary>
        private GridState FindGridState(string sGridID)
        {
            string oKeyEnd = "_" + sGridID;
            System.Collections.IDictionaryEnumerator oEnum = this.VContext.ControlValues.GetEnumerator();
            while (oEnum.MoveNext())
            {
                if (oEnum.Key.ToString() == sGridID || (oEnum.Key.ToString()).IndexOf(oKeyEnd) != -1)
                {
                    // The type is compared by its full name string, so only an exact GridState
                    // instance matches, not a subclass.
                    if (oEnum.Value.GetType().FullName == "Welririx.UI.Web.Controls.GridState")
                        return (GridState)oEnum.Value;
                }
            }
            return null;
        }
    }
}
