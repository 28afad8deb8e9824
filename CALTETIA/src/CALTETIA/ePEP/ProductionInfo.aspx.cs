/*
 * Lists a case's production streams in a grid, and handles adding, editing and deleting them
 * through an in-memory ProdInfo table. Page_Init runs on every request: it rebuilds the CaseFile
 * from CurrentCaseXML, copies its ProductionTable into a new ProdInfo, and binds the grid to that
 * table. Insert and update pass the edited values to ProdInfo.UpdateRow, copy the table back into
 * the case, save and reload it when online, store the XML in CurrentCaseXML and cancel the grid's
 * own operation. Delete removes the row locally and, when online, on the server directly. Next
 * flushes any open edit the same way before going to step five.
 */
using System;
using System.Web.UI;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.Data;
using CALTETIA.ePEP.Business;
using CALTETIA.ePEP.Controls;
using CALTETIA.ePEP.Data;
using CALTETIA.ePEP.Data.Properties;
using ALMELIX.Utilities.Business;

namespace CALTETIA.ePEP
{
    public partial class ProductionInfo : BasePage
    {
        /// <summary>
        /// Set in Page_Init on every request, so every handler below sees the case as stored in
        /// CurrentCaseXML at the start of the request.
        /// </summary>
        private CaseFile _currentCase;
        /// <summary>
        /// The grid's data source; the handlers change this table and then copy it into the case.
        /// </summary>
        private ProdInfo _prodInfo;

        protected void Page_Init(object sender, EventArgs e)
        {
            // Before the case is read: without one, the page goes back to step 1.
            SessionExpiredRedirect();

            _currentCase = new CaseFile((int)CurrentCaseID, Username);
            _currentCase.LoadFromXml(CurrentCaseXML);

            _prodInfo = new ProdInfo();
            // Merge copies the case's production rows into ProdInfo's own table, which the grid
            // then edits.
            _prodInfo.ProdTable.Merge(_currentCase.ProductionTable);

            // Bound during Init, before Load and the postback events, so the grid has its rows
            // when its insert, update and delete events fire later in the same request.
            gridProductInfo.DataSource = _prodInfo.ProdTable;
            gridProductInfo.DataBind();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ScriptManager.RegisterStartupScript(Page, typeof(string), "ScrollUp", ScriptScrollToTop(),true);
                ScriptManager.RegisterStartupScript(Page, typeof(string), "FancyBox", ScriptFancyBox(), true);

                // Grid callbacks replace the grid's markup without a full page load, so FancyBox
                // is set up again when each callback ends.
                gridProductInfo.ClientSideEvents.EndCallback = "function(s,e){" + ScriptFancyBox() + "}";
            }

            caseInfo.CaseStatus = (ApplicationOnline && LoggedIn && !CurrentCaseReadOnly)
                                      ? CaseInfoDisplay.Status.Online
                                      : CaseInfoDisplay.Status.Offline;
            caseInfo.CaseName = CurrentCaseName;
            caseInfo.ShowOfflineTooltip = true;

        }

        protected void btnPrev_Click(object sender, EventArgs e)
        {
            stepNav.ChangeStep(StepNavigator.Step.Three);
        }

        /// <summary>
        /// Streams the case as loaded in Page_Init; an edit form still open in the grid is not
        /// included.
        /// </summary>
        protected void btnSaveXML_Click(object sender, EventArgs e)
        {
            Util.StreamFileToClient(_currentCase.ConvertToXml(), "OfflineCase.EPEP");
        }

        protected void btnNext_Click(object sender, EventArgs e)
        {
            // Commits an open edit form, raising RowInserting or RowUpdating, so those values
            // reach _prodInfo before its table is copied into the case.
            gridProductInfo.UpdateEdit();

            _currentCase.ProductionTable = _prodInfo.ProdTable;

            if (ApplicationOnline && LoggedIn && !CurrentCaseReadOnly)
                _currentCase.SaveToServer();

            // Unlike the grid handlers, the server save comes before the XML is stored, and the
            // case is not reloaded from the server.
            CurrentCaseXML = _currentCase.ConvertToXml();
            stepNav.ChangeStep(StepNavigator.Step.Five);
        }

        /// <summary>
        /// Offline, the case generates the new stream id; online the id passed is null, and the
        /// case is reloaded from the server after saving.
        /// </summary>
        protected void gridProductInfo_RowInserting(object sender, ASPxDataInsertingEventArgs e)
        {
            // generate an id 
            int? id = (ApplicationOnline && LoggedIn && !CurrentCaseReadOnly) ? null : (int?)_currentCase.GenerateProductionStreamID();
            // collect the values from the fields
            var productionStreamName = Convert.ToString(e.NewValues["ProductionStreamName"]);
            var productName = Convert.ToString(e.NewValues["ProductName"]);
            // AverageQuantity and PeriodID must be present: ToString is called on the first and
            // the second is unboxed straight to int. The text is parsed with the current culture.
            var averageQuantity = Convert.ToDouble(e.NewValues["AverageQuantity"].ToString());
            var units = Convert.ToString(e.NewValues["Units"]);
            var periodID = (int)e.NewValues["PeriodID"];
            var percentConsumption = Util.GetValueOrNull<double>(e.NewValues["PercentConsumption"]);

            // Insert and update both go through UpdateRow and differ only in the id they pass: a
            // generated id or null here, the grid's key for updates.
            _prodInfo.UpdateRow(CurrentCaseID.Value, Settings.Default.ToolID, id, productionStreamName, productName, averageQuantity, units, periodID, percentConsumption);

            _currentCase.ProductionTable = _prodInfo.ProdTable;

            if (ApplicationOnline && LoggedIn && !CurrentCaseReadOnly)
            {
                _currentCase.SaveToServer();
                // Reloading after the save brings values set by the server into the case before it
                // is written to CurrentCaseXML.
                _currentCase.LoadFromServer();
            }

            CurrentCaseXML = _currentCase.ConvertToXml();
            // Cancelling stops the grid from running its own insert, because _prodInfo.UpdateRow has
            // already added the row. CancelEdit then closes the edit form.
            e.Cancel = true;
            gridProductInfo.CancelEdit();
           
        }

        /// <summary>
        /// Same steps as RowInserting, except the id is the row's existing CaseProductionStreamID
        /// key.
        /// </summary>
        protected void gridProductInfo_RowUpdating(object sender, ASPxDataUpdatingEventArgs e)
        {
            // get the primary key
            var key = Util.GetValueOrNull<int>(e.Keys["CaseProductionStreamID"]);
           
            // collect the values from the fields
            var productionStreamName = Convert.ToString(e.NewValues["ProductionStreamName"]);
            var productName = Convert.ToString(e.NewValues["ProductName"]);
            var averageQuantity = Convert.ToDouble(e.NewValues["AverageQuantity"].ToString());
            var units = Convert.ToString(e.NewValues["Units"]);
            var periodID = (int)e.NewValues["PeriodID"];
            var percentConsumption = Util.GetValueOrNull<double>(e.NewValues["PercentConsumption"]);

            _prodInfo.UpdateRow(CurrentCaseID.Value, Settings.Default.ToolID, key, productionStreamName, productName, averageQuantity, units, periodID, percentConsumption);

            _currentCase.ProductionTable = _prodInfo.ProdTable;

            if (ApplicationOnline && LoggedIn && !CurrentCaseReadOnly)
            {
                _currentCase.SaveToServer();
                _currentCase.LoadFromServer();
            }

            CurrentCaseXML = _currentCase.ConvertToXml();
            e.Cancel = true;  
            gridProductInfo.CancelEdit();
        }

        /// <summary>
        /// With no key, nothing changes, but the delete is still cancelled. Online, the stream is
        /// deleted on the server directly instead of saving the whole case.
        /// </summary>
        protected void gridProductInfo_RowDeleting(object sender, ASPxDataDeletingEventArgs e)
        {
            // get the primary key
            var prodStreamKey = Util.GetValueOrNull<int>(e.Keys["CaseProductionStreamID"]);
              if (prodStreamKey != null)
              {
                  _prodInfo.DeleteRow((int)prodStreamKey);
                 
                  if (ApplicationOnline && LoggedIn && !CurrentCaseReadOnly)
                      Data.CaseInformation.DeleteCaseProductionStream(Settings.Default.ToolID, CurrentCaseID.Value, (int)prodStreamKey);

                  _currentCase.ProductionTable = _prodInfo.ProdTable;
                  CurrentCaseXML = _currentCase.ConvertToXml();
              }
              // Always cancelled, so the grid never runs its own delete against ProdTable.
              e.Cancel = true;
        }
    }
}
