/*
 * Code-behind for the page where a user starts a new case, opens, copies or deletes a saved case,
 * or imports a case file, and edits the case's basic details. The case is kept between requests in
 * CurrentCaseID, CurrentCaseName, CurrentCaseXML and CurrentCaseReadOnly, and each handler
 * rebuilds a CaseFile from the server or from that XML. BindCaseInfo copies the case into the form
 * and SetCaseInfo copies the form back. File import takes two postbacks: the upload handler stores
 * the file's XML, then btnHiddenUpdateTrigger_Click decides which panel to show. The four panels
 * pnlCaseInfo, pnlImportOffline, pnlOpenFromFile and pnlQuickPEP are always set together, with at
 * most one visible.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxLoadingPanel;
using DevExpress.Web.ASPxUploadControl;
using ALMELIX.Utilities.Business;
using CALTETIA.ePEP.Business;
using CALTETIA.ePEP.Controls;
using CALTETIA.ePEP.Data;

namespace CALTETIA.ePEP
{
    public partial class CaseInformation : BasePage
    {
        /// <summary>
        /// Holds the case only for the current request, because each request gets a new page
        /// instance; every handler rebuilds it before using it.
        /// </summary>
        private CaseFile _currentCase;

        /// <summary>
        /// Stored in ViewState so an uploaded QuickPEP file survives from the upload postback to
        /// the trigger and import postbacks. A missing entry reads back as an empty string, which
        /// the handlers treat as "no QuickPEP file".
        /// </summary>
        protected string QuickPEPXML
        {
            get
            {
                return Convert.ToString(ViewState["EPEP_QuickPEP"]);
            }
            set
            {
                ViewState["EPEP_QuickPEP"] = value;
            }
        }

        /// <summary>
        /// The block under !IsPostBack runs only on the first request. The step navigator and
        /// client scripts below it are refreshed on every request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // set username
                string userName = string.Empty;
                // Outside SharePoint, or when the application is offline, the username stays
                // empty.
                if (Util.RunningInSharePoint() && ApplicationOnline)
                {
                    Util.SharePointLogin(out userName);
                }
                Username = userName;
                // The welcome text depends on LoggedIn, which is evaluated after Username is set.
                lblWelcomeText.Text = LoggedIn ? Resources.EPEP_CaseInformation.Welcome_LoggedIn : Resources.EPEP_CaseInformation.Welcome_NotLoggedIn;
                tbUsername.Text = Username;

                // populate existing cases
                if (ApplicationOnline)
                {
                    if (LoggedIn)
                    {
                        BindUserExistingCases(Username);
                    }
                }
                else
                {
                    // When offline, the controls that act on server-stored cases are hidden: the
                    // saved-case list, Modify, Delete, Copy and the import row.
                    tblExistingCases.Visible = false;
                    btnModify.Visible = false;
                    btnDelete.Visible = false;
                    btnCopy.Visible = false;
                    rowImport.Visible = false;
                }

                // bind dropdowns
                BindStateDropDownList();
                // The county list starts out with the counties of state ID 1. A later state choice
                // refills it, either through ddlCounty_Callback or through BindCaseInfo.
                BindCountyDropDownList(1);
                BindIndustryDropDownList();

                // if there is an existing case, populate form fields
                try
                {
                    // This restores a case kept from an earlier visit and needs both an ID and
                    // XML. Any exception is swallowed, so the page still renders with an empty
                    // form.
                    if (CurrentCaseID.HasValue && !string.IsNullOrEmpty(CurrentCaseXML))
                    {
                        _currentCase = new CaseFile(CurrentCaseID.Value, Username);
                        _currentCase.LoadFromXml(CurrentCaseXML);
                        BindCaseInfo();

                        // Reselects the restored case in the list so the list matches the form.
                        lbExistingCases.SelectedItem = lbExistingCases.Items.FindByValue(CurrentCaseID.Value);
                    }
                }
                catch (Exception)
                {
                }

                // Scroll to page top.
                ScriptManager.RegisterStartupScript(Page, typeof(string), "ScrollUp", ScriptScrollToTop(), true);
            }

            // HasValue is also true for an offline case with ID 0, so the navigator is enabled for
            // such a case as well.
            stepNav.Enabled = CurrentCaseID.HasValue;
            stepNav.DataBind();

            ScriptManager.RegisterStartupScript(Page, typeof(string), "FancyBox", ScriptFancyBox(), true);
            // Hides the client loading panel named loadMain on every response.
            ScriptManager.RegisterStartupScript(Page, typeof(string), "HideLoadingMain", "loadMain.Hide();", true);
        }

        /// <summary>
        /// Binding the list during Init puts its items in place before the postback handlers below
        /// read SelectedItem and SelectedValues.
        /// </summary>
        protected void lbExistingCases_Init(object sender, EventArgs e)
        {
            if (LoggedIn && ApplicationOnline)
            {
                BindUserExistingCases(Username);
            }
        }

        /// <summary>
        /// Marks read-only rows (ReadOnly column "1") by wrapping their name in &lt;i&gt; tags, so
        /// the CaseName value shown in the list contains that markup.
        /// </summary>
        protected void lbExistingCases_DataBound(object sender, EventArgs e)
        {
            // italicize read-only cases
            foreach (ListEditItem item in lbExistingCases.Items)
            {
                string name = item.GetValue("CaseName").ToString();
                if (item.GetValue("ReadOnly").ToString() == "1")
                {
                    item.SetValue("CaseName", "<i>" + item.GetValue("CaseName").ToString() + "</i>");
                }
            }
        }

        protected void lbExistingCases_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindUserExistingCases(Username);
            // The selected item is read after the rebind, from the list control that raised the
            // event.
            var caseItem = ((ASPxListBox)sender).SelectedItem;

            string readOnlyCase = caseItem.GetValue("ReadOnly").ToString();

            if (readOnlyCase == "1")
            {
                // The label is shown only for a case whose ReadOnly value is "1".
                lblReadOnlyCase.Visible = true;
            }
            else
            {
                lblReadOnlyCase.Visible = false;
            }
            // Hides the loadExistingCases loading panel once the selection has been handled.
            ScriptManager.RegisterStartupScript(Page, typeof(string), "HideLoading", "loadExistingCases.Hide();", true);
        }

        protected void ddlCounty_Callback(object sender, CallbackEventArgsBase e)
        {
            // The callback parameter is the state ID sent from the browser. A value that is not
            // numeric makes Convert.ToInt32 throw.
            BindCountyDropDownList(Convert.ToInt32(e.Parameter));
        }

        protected void btnModify_Click(object sender, EventArgs e)
        {
            // Only the first selected value is used. With no selection, nothing changes.
            if (lbExistingCases.SelectedValues.Count > 0)
            {
                int caseID = Convert.ToInt32(lbExistingCases.SelectedValues[0].ToString());
                _currentCase = new CaseFile(caseID, Username);
                // Loads the case from the server and stores its ID, name and XML as the current
                // case. The read-only flag comes from the list row, not from the case.
                _currentCase.LoadFromServer();
                CurrentCaseID = _currentCase.CaseID;
                CurrentCaseName = _currentCase.CaseName;
                CurrentCaseXML = _currentCase.ConvertToXml();
                CurrentCaseReadOnly = String.Equals("1", lbExistingCases.SelectedItem.GetValue("ReadOnly").ToString());
                BindCaseInfo();

                stepNav.Enabled = true;
                stepNav.DataBind();
            }
        }

        protected void btnDelete_Click(object sender, EventArgs e)
        {
            if (ApplicationOnline && LoggedIn)
            {
                // Reads the list's current value as a nullable int, so no selection gives null.
                int? selectedCaseID = Util.GetValueOrNull<int>(lbExistingCases.Value);
                // Read-only cases are never deleted, even when the button is shown; with no case
                // picked there is nothing to delete.
                bool caseReadOnly = lbExistingCases.SelectedItem != null && String.Equals("1", lbExistingCases.SelectedItem.GetValue("ReadOnly").ToString());
                if (selectedCaseID.HasValue && !caseReadOnly)
                {
                    Data.CaseInformation.DeleteCase(Data.Properties.Settings.Default.ToolID, selectedCaseID.Value);
                    BindUserExistingCases(Username);

                    // If the deleted case was the one being edited, the current-case state is
                    // cleared, every panel is hidden and the navigator is disabled, so later steps
                    // cannot use a deleted ID.
                    if (selectedCaseID == CurrentCaseID)
                    {
                        CurrentCaseID = null;
                        ClearInput();
                        CurrentCaseID = null;
                        CurrentCaseName = string.Empty;
                        CurrentCaseXML = string.Empty;
                        CurrentCaseReadOnly = false;
                        pnlCaseInfo.Visible = false;
                        pnlImportOffline.Visible = false;
                        pnlOpenFromFile.Visible = false;
                        pnlQuickPEP.Visible = false;
                        stepNav.Enabled = false;
                        stepNav.DataBind();
                    }
                }
            }
        }

        protected void btnCopy_Click(object sender, EventArgs e)
        {
            if (ApplicationOnline && LoggedIn)
            {
                int? caseID = Util.GetValueOrNull<int>(lbExistingCases.Value);
                if (caseID.HasValue)
                {
                    // The server returns the ID of the new copy. The list is rebound before the
                    // lookup so the new row exists; the read-only flag is then read from that row.
                    int result = Data.CaseInformation.CopyCase(Data.Properties.Settings.Default.ToolID, caseID.Value, Username);
                    BindUserExistingCases(Username);
                    lbExistingCases.SelectedItem = lbExistingCases.Items.FindByValue(result);

                    _currentCase = new CaseFile(result, Username);
                    _currentCase.LoadFromServer();
                    CurrentCaseID = _currentCase.CaseID;
                    CurrentCaseName = _currentCase.CaseName;
                    CurrentCaseXML = _currentCase.ConvertToXml();
                    CurrentCaseReadOnly = String.Equals("1", lbExistingCases.SelectedItem.GetValue("ReadOnly").ToString());
                    BindCaseInfo();

                    stepNav.Enabled = true;
                    stepNav.DataBind();
                }
            }
        }

        protected void btnNew_Click(object sender, EventArgs e)
        {
            // Starts a blank case with no ID. The navigator stays disabled until btnSave_Click
            // assigns an ID.
            ClearInput();
            CurrentCaseID = null;
            CurrentCaseName = string.Empty;
            CurrentCaseXML = string.Empty;
            CurrentCaseReadOnly = false;
            pnlCaseInfo.Visible = true;
            pnlImportOffline.Visible = false;
            pnlOpenFromFile.Visible = false;
            pnlQuickPEP.Visible = false;
            stepNav.Enabled = false;
            stepNav.DataBind();
        }

        protected void btnOpenLocal_Click(object sender, EventArgs e)
        {
            // Clears the current case and shows only the upload panel, so the next step is a file
            // upload.
            ClearInput();
            CurrentCaseID = null;
            CurrentCaseName = string.Empty;
            CurrentCaseXML = string.Empty;
            CurrentCaseReadOnly = false;
            pnlCaseInfo.Visible = false;
            pnlImportOffline.Visible = false;
            pnlOpenFromFile.Visible = true;
            pnlQuickPEP.Visible = false;
            stepNav.Enabled = false;
            stepNav.DataBind();
        }

        protected void uploadCase_FileUploadComplete(object sender, FileUploadCompleteEventArgs e)
        {
            if (e.UploadedFile != null)
            {
                try
                {
                    // The file bytes are decoded as UTF-8 text. The kind of file is chosen by
                    // extension, ignoring case, so "case.epep" and "CASE.ePEP" take the same
                    // branch, and any other extension changes nothing.
                    string xml = System.Text.Encoding.UTF8.GetString(e.UploadedFile.FileBytes);
                    if (e.UploadedFile.FileName.EndsWith(".ePEP", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // A .ePEP file becomes the current case, with the ID stored in the file.
                        // QuickPEPXML is cleared so the trigger takes the case-file branch.
                        _currentCase = new CaseFile(0, Username);
                        _currentCase.LoadFromXml(xml);

                        CurrentCaseID = _currentCase.CaseID;
                        CurrentCaseName = _currentCase.CaseName;
                        CurrentCaseXML = _currentCase.ConvertToXml();
                        CurrentCaseReadOnly = false;
                        QuickPEPXML = string.Empty;
                    }
                    else if (e.UploadedFile.FileName.EndsWith(".QPEP", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // A .QPEP file is kept as raw XML. CurrentCaseXML is cleared so the
                        // trigger takes the QuickPEP branch.
                        QuickPEPXML = xml;
                        CurrentCaseXML = string.Empty;
                    }
                }
                catch (Exception)
                {
                    // Any failure while reading or parsing rejects the upload and shows the
                    // BadFile message.
                    e.IsValid = false;
                    e.ErrorText = Resources.EPEP_CaseInformation.BadFile;
                }
            }
        }

        /// <summary>
        /// Runs after an upload and chooses the next view from what the upload stored. A case file
        /// takes the first branch, a QuickPEP file takes the second, and if neither is stored
        /// nothing changes.
        /// </summary>
        protected void btnHiddenUpdateTrigger_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(CurrentCaseXML) && string.IsNullOrEmpty(QuickPEPXML))
            {
                if (!LoggedIn || !ApplicationOnline)
                {
                    // Without a login or a server connection, the file is opened as case ID 0 and
                    // marked read-only, so btnSave_Click will not write it to the server.
                    _currentCase = new CaseFile(0, Username);
                    _currentCase.LoadFromXml(CurrentCaseXML);
                    _currentCase.CaseID = 0;
                    BindCaseInfo();

                    CurrentCaseID = _currentCase.CaseID;
                    CurrentCaseXML = _currentCase.ConvertToXml();
                    CurrentCaseName = _currentCase.CaseName;
                    CurrentCaseReadOnly = true;

                    stepNav.Enabled = true;
                    stepNav.DataBind();
                }
                else
                {
                    // When online and logged in, the import panel is shown instead, and the file
                    // is compared with the server case that has the same ID.
                    pnlCaseInfo.Visible = false;
                    pnlImportOffline.Visible = true;
                    pnlOpenFromFile.Visible = false;
                    pnlQuickPEP.Visible = false;

                    _currentCase = new CaseFile(0, Username);
                    _currentCase.LoadFromXml(CurrentCaseXML);
                    // After loading, a CaseID above zero is taken to mean the case exists on the
                    // server.
                    CaseFile existingCase = new CaseFile(_currentCase.CaseID, Username);
                    existingCase.LoadFromServer();

                    // check for overwrite permissions
                    btnImportOverwrite.Enabled = false;
                    // By default the message says the file is read-only and overwrite is disabled.
                    // Overwrite is enabled only when the case appears in this user's list with
                    // ReadOnly other than "1".
                    lblImportOffline.Text = Resources.EPEP_CaseInformation.ImportFileReadOnly;
                    if (existingCase.CaseID > 0)
                    {
                        if (lbExistingCases.Items.FindByValue(existingCase.CaseID) != null)
                        {
                            bool existingCaseReadOnly = lbExistingCases.Items.FindByValue(existingCase.CaseID).GetValue("ReadOnly").ToString().Equals("1");
                            if (!existingCaseReadOnly)
                            {
                                lblImportOffline.Text = Resources.EPEP_CaseInformation.ImportFileExists;
                                btnImportOverwrite.Enabled = true;
                            }
                        }
                    }
                    else
                    {
                        lblImportOffline.Text = Resources.EPEP_CaseInformation.ImportFileNoExists;
                    }
                }
            }
            else if (!string.IsNullOrEmpty(QuickPEPXML))
            {
                pnlCaseInfo.Visible = false;
                pnlImportOffline.Visible = false;
                pnlOpenFromFile.Visible = false;
                pnlQuickPEP.Visible = true;
                // Importing a QuickPEP file is possible only when logged in; otherwise the login
                // error is shown and the button is disabled.
                lblLoginError.Visible = !LoggedIn;
                btnImportQuickPEP.Enabled = LoggedIn;
            }
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            if (!CurrentCaseID.HasValue)
            {
                // A case that has not been saved yet gets ID 0.
                CurrentCaseID = 0;
            }
            _currentCase = new CaseFile(CurrentCaseID.Value, Username);
            if (!string.IsNullOrEmpty(CurrentCaseXML))
            {
                // Loading the stored XML before SetCaseInfo keeps any case data that this form
                // does not edit.
                _currentCase.LoadFromXml(CurrentCaseXML);
            }
            SetCaseInfo();

            // Writes to the server only when online, logged in and the case is not read-only. In
            // every case the state is then refreshed from the case object and the user moves to
            // step two.
            if (ApplicationOnline && LoggedIn && !CurrentCaseReadOnly)
            {
                CurrentCaseID = _currentCase.SaveToServer();
            }

            CurrentCaseID = _currentCase.CaseID;
            CurrentCaseXML = _currentCase.ConvertToXml();
            CurrentCaseName = _currentCase.CaseName;
            stepNav.ChangeStep(StepNavigator.Step.Two);
        }

        protected void btnSaveXML_Click(object sender, EventArgs e)
        {
            // A null current ID becomes 0 for the downloaded file.
            _currentCase = new CaseFile(CurrentCaseID ?? 0, Username);
            if (!string.IsNullOrEmpty(CurrentCaseXML))
            {
                _currentCase.LoadFromXml(CurrentCaseXML);
            }
            SetCaseInfo();
            // The download name ends in .EPEP, which the upload handler accepts because its
            // extension check ignores case.
            Util.StreamFileToClient(_currentCase.ConvertToXml(), "OfflineCase.EPEP");
        }

        protected void btnImportQuickPEP_Click(object sender, EventArgs e)
        {
            int result = Data.CaseInformation.ImportQuickPEP(Data.Properties.Settings.Default.ToolID, Username, QuickPEPXML);
            // A positive result is the ID of the imported case. Otherwise nothing changes and
            // QuickPEPXML is kept for another attempt.
            if (result > 0)
            {
                _currentCase = new CaseFile(result, Username);
                _currentCase.LoadFromServer();
                CurrentCaseID = _currentCase.CaseID;
                CurrentCaseName = _currentCase.CaseName;
                CurrentCaseXML = _currentCase.ConvertToXml();
                CurrentCaseReadOnly = false;
                BindCaseInfo();

                stepNav.Enabled = true;
                stepNav.DataBind();
                // Clearing QuickPEPXML after a successful import lets the trigger handle the next
                // upload as a case file.
                QuickPEPXML = string.Empty;
            }
        }

        protected void btnContinueOffline_Click(object sender, EventArgs e)
        {
            // Opens the uploaded case without touching the server: its ID is set to 0 and it is
            // marked read-only, so saves stay local.
            _currentCase = new CaseFile(0, Username);
            _currentCase.LoadFromXml(CurrentCaseXML);
            _currentCase.CaseID = 0;

            CurrentCaseID = _currentCase.CaseID;
            CurrentCaseXML = _currentCase.ConvertToXml();
            CurrentCaseName = _currentCase.CaseName;
            CurrentCaseReadOnly = true;
            BindCaseInfo();
        }

        protected void btnImportCopy_Click(object sender, EventArgs e)
        {
            _currentCase = new CaseFile(0, Username);
            _currentCase.LoadFromXml(CurrentCaseXML);
            // Resetting the ID to 0 and setting the owner to the current user before saving stores
            // the file's contents apart from the case it came from.
            _currentCase.CaseID = 0;
            _currentCase.Username = Username;
            if (LoggedIn && ApplicationOnline)
            {
                CurrentCaseID = _currentCase.SaveToServer();
            }

            CurrentCaseID = _currentCase.CaseID;
            CurrentCaseXML = _currentCase.ConvertToXml();
            CurrentCaseName = _currentCase.CaseName;
            CurrentCaseReadOnly = false;
            BindCaseInfo();

            BindUserExistingCases(Username);
            // Rebinding first lets the saved case be found and selected in the list by its ID.
            lbExistingCases.SelectedItem = lbExistingCases.Items.FindByValue(CurrentCaseID.Value);
        }

        protected void btnImportOverwrite_Click(object sender, EventArgs e)
        {
            _currentCase = new CaseFile(0, Username);
            _currentCase.LoadFromXml(CurrentCaseXML);
            // Repeats the check that enabled the button: the case must have a positive ID and
            // appear in this user's list as not read-only. Otherwise the handler returns without
            // changing anything.
            if (LoggedIn && ApplicationOnline)
            {
                // only cases of this user that are not read-only may be overwritten
                ListEditItem existingItem = lbExistingCases.Items.FindByValue(_currentCase.CaseID);
                if (_currentCase.CaseID <= 0 || existingItem == null || existingItem.GetValue("ReadOnly").ToString().Equals("1"))
                {
                    return;
                }
                CurrentCaseID = _currentCase.SaveToServer();
            }

            CurrentCaseID = _currentCase.CaseID;
            CurrentCaseXML = _currentCase.ConvertToXml();
            CurrentCaseName = _currentCase.CaseName;
            CurrentCaseReadOnly = false;
            BindCaseInfo();

            BindUserExistingCases(Username);
            lbExistingCases.SelectedItem = lbExistingCases.Items.FindByValue(CurrentCaseID.Value);
        }

        private void ClearInput()
        {
            txtCaseName.Text = string.Empty;
            txtPlantName.Text = string.Empty;
            // A SelectedIndex of -1 leaves the dropdown with no selection.
            ddlStateRegion.SelectedIndex = -1;
            ddlCounty.SelectedIndex = -1;
            ddlIndustry.SelectedIndex = -1;
            txtContactName.Text = string.Empty;
            txtContactEmail.Text = string.Empty;
        }

        private void BindCaseInfo()
        {
            txtCaseName.Text = _currentCase.CaseName;
            txtPlantName.Text = _currentCase.Company;
            // The lookup finds no item when the value is null or not in the list.
            ddlStateRegion.SelectedItem = ddlStateRegion.Items.FindByValue(_currentCase.StateRegion);
            if (_currentCase.StateRegion != null)
            {
                // The county list is refilled for the case's state before the county is selected,
                // because that county exists only in its own state's list. With no state, the list
                // keeps its previous contents.
                BindCountyDropDownList(_currentCase.StateRegion.Value);
            }
            ddlCounty.SelectedItem = ddlCounty.Items.FindByValue(_currentCase.County);
            ddlIndustry.SelectedItem = ddlIndustry.Items.FindByValue(_currentCase.IndustryID);
            txtContactEmail.Text = _currentCase.ContactEmail;
            txtContactName.Text = _currentCase.ContactName;

            pnlCaseInfo.Visible = true;
            pnlImportOffline.Visible = false;
            pnlOpenFromFile.Visible = false;
            pnlQuickPEP.Visible = false;
        }

        private void BindStateDropDownList()
        {
            // The State_Name and State_ID column names must match what the lookup reader returns.
            IDataReader data = Lookups.StateRegion();
            ddlStateRegion.DataSource = data;
            ddlStateRegion.TextField = "State_Name";
            ddlStateRegion.ValueField = "State_ID";
            ddlStateRegion.ValueType = typeof(int);
            ddlStateRegion.DataBind();
        }

        private void BindCountyDropDownList(int stateID)
        {
            IDataReader data = Lookups.County(stateID);
            ddlCounty.DataSource = data;
            ddlCounty.TextField = "County_Name";
            ddlCounty.ValueField = "County_ID";
            ddlCounty.ValueType = typeof(int);
            ddlCounty.DataBind();
        }

        private void BindIndustryDropDownList()
        {
            // The Name and Industry_Type_ID column names must match what the lookup reader
            // returns.
            IDataReader data = Lookups.Industry(4);
            ddlIndustry.DataSource = data;
            ddlIndustry.TextField = "Name";
            ddlIndustry.ValueField = "Industry_Type_ID";
            ddlIndustry.ValueType = typeof(int);
            ddlIndustry.DataBind();
        }

        private void BindUserExistingCases(string username)
        {
            // The rows must supply CaseName, CaseID and ReadOnly, because the DataBound, delete,
            // copy and import handlers all read the ReadOnly value from list items.
            DataTable dataTable = Data.CaseInformation.ListUserCases(4, username);
            lbExistingCases.DataSource = dataTable;
            lbExistingCases.TextField = "CaseName";
            lbExistingCases.ValueField = "CaseID";
            lbExistingCases.DataBind();
        }

        private void SetCaseInfo()
        {
            // Copies the form into _currentCase, so _currentCase must be built before this is
            // called. State and county become null when nothing is selected.
            _currentCase.Username = Username;
            _currentCase.CaseName = txtCaseName.Text;
            _currentCase.Company = txtPlantName.Text;
            _currentCase.StateRegion = ddlStateRegion.SelectedItem != null ? (int?)ddlStateRegion.SelectedItem.Value : null;
            _currentCase.County = ddlCounty.SelectedItem != null ? (int?)ddlCounty.SelectedItem.Value : null;
            _currentCase.IndustryID = (int)ddlIndustry.SelectedItem.Value;
            _currentCase.ContactEmail = txtContactEmail.Text;
            _currentCase.ContactName = txtContactName.Text;
        }
    }
}
