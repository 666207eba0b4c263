/*
 * Shows a modal popup listing the handlers attached to one event of a business object, and lets
 * the user edit, create, delete or pick one. The InitView overloads open ChargeFormulaPopup.aspx
 * and save owner, event name, selected ident and optional add/update/delete access IDs as state.
 * InitialLoad and RefreshGrid read that state, load the event and turn its handlers into a
 * two-column table for the grid. EditCalculation and CodeNewCalculation call a code-event child
 * applet with RefreshGrid as the callback delegate. OnDeleteCalculation removes a handler in a
 * transaction, and OnNavSelect closes the popup with the grid state.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;


namespace Welririx.Cashiering
{
	public class FormulaPopUpApplet : ChildVisualApplet
	{
		/// <summary>
		/// InitialLoad casts this.Page to ChargeFormulaPopup, so the page at this URL must be of
		/// that type for the grid to be filled.
		/// </summary>
		protected override string PageUrl
		{
			get { return PagePath +  "/ChargeSetup/ChargeFormulaPopup.aspx"; }
		}

		protected override Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings ();

			return result;
		}

		protected override void SaveStateSettings (bool final)
		{
			base.SaveStateSettings (final);
		}

		/// <summary>
		/// Clears all six values the InitView overloads save, so a later popup does not see an
		/// earlier owner, event or access IDs.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();

			this.ClearStateValue("owner");
			this.ClearStateValue("event");
			this.ClearStateValue("selIdent");
			this.ClearStateValue("AddAccess");
			this.ClearStateValue("UpdAccess");
			this.ClearStateValue("DelAccess");
		}
		
		protected override Result SetDefaultValues()
		{
			Result result = new Result(Result.SUCCESS);
			
			// An exception from the base defaults is shown in an error box instead of being
			// thrown, and the initial success result is returned.
			try
			{
				result = base.SetDefaultValues();
			}
			catch(Exception ex)
			{
				OpenErrorBox(ex);
			}

			return result;
		}

		public Result InitView (string owner, string evtName)
		{
			// Uses the default title "Formula Popup" and -1 as the selected ident; no access IDs
			// are saved, so InitialLoad falls back to 0 for each.
			return InitView(false, owner, evtName, -1, "");
		}

		public Result InitView (string owner, string evtName, string sPopupTitle)
		{
			return InitView(true, owner, evtName, -1, sPopupTitle);
		}

		public Result InitView (bool bUseTitle, string owner, string evtName, int selectedIdent, string sPopupTitle)
		{
			Result result = new Result (Result.SUCCESS);

			try
			{
				if (bUseTitle)
				{
					result = this.OpenModalWindow(PageUrl, 600, 286, sPopupTitle);
				}
				else
				{
					result = this.OpenModalWindow(PageUrl,600,286,"Formula Popup");
				}
			
				// State is saved only after the window opens; if opening throws, nothing is saved
				// and the error box is shown.
				this.SaveStateValue ("owner", owner);
				this.SaveStateValue ("event", evtName);
				this.SaveStateValue ("selIdent", selectedIdent);
			}
			catch(Exception ex)
			{
				OpenErrorBox(ex);
			}

			return result;
		}

		/// <summary>
		/// Access IDs are saved first because the five-argument overload it calls stores only
		/// owner, event and ident, leaving these untouched.
		/// </summary>
		public Result InitView (string owner, string evtName, string sPopupTitle, int nAddAccess,
								int nUpdAccess, int nDelAccess)
		{
			Result result = new Result (Result.SUCCESS);

			this.SaveStateValue("AddAccess", nAddAccess);
			this.SaveStateValue("UpdAccess", nUpdAccess);
			this.SaveStateValue("DelAccess", nDelAccess);

			result = InitView(true, owner, evtName, -1, sPopupTitle);

			return result;
		}

		public Result InitView (bool bUseTitle, string owner, string evtName, int selectedIdent, string sPopupTitle,
								int nAddAccess, int nUpdAccess, int nDelAccess)
		{
			Result result = new Result (Result.SUCCESS);

			try
			{
				if (bUseTitle)
				{
					result = this.OpenModalWindow(PageUrl, 600, 286, sPopupTitle);
				}
				else
				{
					result = this.OpenModalWindow(PageUrl,600,286,"Formula Popup");
				}
			
				this.SaveStateValue ("owner", owner);
				this.SaveStateValue ("event", evtName);
				this.SaveStateValue ("selIdent", selectedIdent);
				this.SaveStateValue ("AddAccess", nAddAccess);
				this.SaveStateValue ("UpdAccess", nUpdAccess);
				this.SaveStateValue ("DelAccess", nDelAccess);
			}
			catch(Exception ex)
			{
				OpenErrorBox(ex);
			}

			return result;
		}

		protected override Result InitialLoad()
		{
			Result result = new Result(Result.SUCCESS);

			string owner = (string)this.GetStateValue("owner");
			string evtName = (string)this.GetStateValue("event");
			int selIdent = (int)this.GetStateValue("selIdent");

			// Overloads without access IDs leave these unset, so each becomes 0.
			int nAddAccess = (int)(this.GetStateValue("AddAccess") ?? 0);
			int nUpdAccess = (int)(this.GetStateValue("UpdAccess") ?? 0);
			int nDelAccess = (int)(this.GetStateValue("DelAccess") ?? 0);

			ChargeFormulaPopup Page = this.Page as ChargeFormulaPopup;

			DataTable dt = new DataTable();

			dt.Columns.Add("dispName");
			dt.Columns.Add("intName");

			// The owner moniker is split into product family and business-object name; together
			// with the event name they identify the event to load.
			IWelririxEvent formulaEvent = ServerApplication.NewComponent("Welririx.Core.WelririxEvent", null, this.CurrentUser) as IWelririxEvent;

			formulaEvent.ProductFamilyName = Moniker.GetFamilyName(owner);
			formulaEvent.BusinessObjectName = Moniker.GetCompName(owner);

			formulaEvent.Name = evtName;

			result = formulaEvent.Load();

			// If the event fails to load, the grid is not filled and the failure result is
			// returned.
			if (result.IsSuccess)
			{
				formulaEvent.AssociatedEvents.Load();

				IEventHandlerCollection handlers = formulaEvent.AssociatedEvents;

				// Each handler becomes one row, for example key 12 gives intName 12 plus its
				// display name in dispName; intName is the grid key and dispName the sort column.
				foreach(IEventHandler handler in handlers)
				{
					DataRow dr = dt.NewRow();

					dr["intName"] = handler.HandlerKey;
					dr["dispName"] = handler.HandlerDisplayName;

					dt.Rows.Add(dr);
				}

				Page.SelectionGrid.AddData(dt);
				Page.SelectionGrid.KeyColumn = "intName";
				Page.SelectionGrid.SortColumn = "dispName";

				Page.SelectionGrid.AddAccessID = nAddAccess;
				Page.SelectionGrid.EditAccessID = nUpdAccess;
				Page.SelectionGrid.DeleteAccessID = nDelAccess;
			}

			return result;
		}

		public Result EditCalculation (string methodName)
		{
			Result result = new Result (Result.SUCCESS);

			string owner = (string)this.GetStateValue("owner");
			string evtName = (string)this.GetStateValue("event");

			GridState dgsEvents = (GridState) GetControlValue("CalcGrid");

			// The empty string and methodName follow the same owner, event and "component"
			// arguments that CodeNewCalculation passes.
			result = this.CallChildApplet("Welririx.EventMaintenance.CodeEventApplet",
				new EventDelegate(this.RefreshGrid),
				owner,
				evtName,
				"component",
				"",
				methodName);

			return result;
		}

		public Result CodeNewCalculation ()
		{
			Result result = new Result (Result.SUCCESS);

			string owner = (string)this.GetStateValue("owner");
			string evtName = (string)this.GetStateValue("event");

			result = this.CallChildApplet("Welririx.EventMaintenance.CodeEventApplet",
				new EventDelegate(this.RefreshGrid),
				owner,
				evtName,
				"component");

			return result;
		}

		public Result OnNavSelect()
		{
			GridState dgsEvents = (GridState) GetControlValue("CalcGrid");

			// The grid state read from CalcGrid is returned as the modal result.
			return CloseModalView(dgsEvents);
		}


		public Result OnDeleteCalculation()
		{
			string owner = (string)this.GetStateValue("owner");
			string evtName = (string)this.GetStateValue("event");

			GridState dgsEvents = (GridState) GetControlValue("CalcGrid");

			// Only the first deleted key is used; it is parsed from its string form, so "12"
			// becomes 12.
			int key = int.Parse(dgsEvents.DeletedKeys[0].ToString());

			IEventHandler handler = ServerApplication.NewComponent("Welririx.Core.EventHandler",null,this.CurrentUser) as IEventHandler;

			handler.HandlerKey = key;

			// If the handler fails to load, nothing is deleted and the load result is returned.
			Result result = handler.Load();

			if (result.IsSuccess)
			{
				// The delete is committed only if begin and delete both succeeded; otherwise, or
				// on an exception, it is rolled back and the exception message is added as an
				// error result.
				result += handler.BeginTransaction();

				try
				{
					result += handler.Delete();

					if (result.IsSuccess)
					{
						handler.CommitTransaction();
					}
					else
					{
						handler.RollBackTransaction();
					}
				}
				catch (Exception ex)
				{
					handler.RollBackTransaction();
					result += new Result(-1, ResultSeverity.ERROR, ex.Message);
				}
			}
			
			return result;
		}

		/// <summary>
		/// parms is ignored. The list is rebuilt from stored handlers and written to the CalcGrid
		/// state even when the event fails to load, in which case the table is empty.
		/// </summary>
		public Result RefreshGrid(params object[] parms)
		{
			Result result = new Result (Result.SUCCESS);

			string owner = (string)this.GetStateValue("owner");
			string evtName = (string)this.GetStateValue("event");

			int selIdent = (int)this.GetStateValue("selIdent");

			GridState dgsEvents = (GridState) GetControlValue("CalcGrid");

			DataTable dt = new DataTable();

			dt.Columns.Add("dispName");
			dt.Columns.Add("intName");

			IWelririxEvent formulaEvent = ServerApplication.NewComponent("Welririx.Core.WelririxEvent", null, this.CurrentUser) as IWelririxEvent;

			formulaEvent.ProductFamilyName = Moniker.GetFamilyName(owner);
			formulaEvent.BusinessObjectName = Moniker.GetCompName(owner);

			formulaEvent.Name = evtName;

			result = formulaEvent.Load();

			if (result.IsSuccess)
			{
				formulaEvent.AssociatedEvents.Load();

				IEventHandlerCollection handlers = formulaEvent.AssociatedEvents;

				foreach(IEventHandler handler in handlers)
				{
					DataRow dr = dt.NewRow();

					dr["intName"] = handler.HandlerKey;
					dr["dispName"] = handler.HandlerDisplayName;

					dt.Rows.Add(dr);
				}
			}
			
			dgsEvents.AddData(dt, false);		

			return result;
		}
	}
}
