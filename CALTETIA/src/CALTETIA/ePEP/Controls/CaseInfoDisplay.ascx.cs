/*
 * Shows a case's name and online/offline status in two labels of a user control. The name, status
 * and tooltip flag are kept in ViewState so they survive postbacks, and Page_Load reads them to
 * fill the labels from resource format strings. When never set, the status defaults to Offline and
 * the tooltip flag to false. Properties must be set before Page_Load runs to show up in that
 * request.
 */
using System;
using System.Web;

namespace CALTETIA.ePEP.Controls
{
    public partial class CaseInfoDisplay : System.Web.UI.UserControl
    {
        #region Public Enums
        public enum Status
        {
            Online,
            Offline
        }
        #endregion

        #region Public Properties

        [System.ComponentModel.Category("Text")]
        public String CaseName
        {
            // Convert.ToString turns an unset (null) entry into an empty string, so the label then
            // shows the format with an empty name.
            get { return Convert.ToString(this.ViewState["CaseInfo_CaseName"]); }
            set { this.ViewState["CaseInfo_CaseName"] = value; }
        }

        /// <summary>
        /// This is to allow the control to show offline tooltip. The default value is false
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        public Boolean ShowOfflineTooltip
        {
            get 
            {
                if (this.ViewState["CaseInfo_ShowOfflineTooltip"] == null)
                    return false;

                return Convert.ToBoolean(this.ViewState["CaseInfo_ShowOfflineTooltip"]);
            }

            set { this.ViewState["CaseInfo_ShowOfflineTooltip"] = value; }
        }

        [System.ComponentModel.Category("Appearance")]
        public Status CaseStatus
        {
            get 
            {
                if (this.ViewState["CaseInfo_Status"] == null)
                    return Status.Offline;

                // The cast unboxes the stored value, which relies on the setter having stored a
                // Status under this key.
                return (Status)this.ViewState["CaseInfo_Status"];
            }

            set { this.ViewState["CaseInfo_Status"] = value; }
        }
        #endregion

        #region "Page Events"

        protected void Page_Load(object sender, EventArgs e)
        {
            // Label
            lblCaseName.Text = String.Format(Resources.EPEP_InformationPanelResource.CaseName, CaseName);

            switch (CaseStatus)
            {
                case Status.Online:
                    lblCaseStatus.Text = String.Format(Resources.EPEP_InformationPanelResource.CaseStatus, Resources.EPEP_InformationPanelResource.StatusOnline);
                    break;

                case Status.Offline:

                    // The icon link is added to the format argument, so it appears wherever the
                    // resource string places the status word.
                    if (ShowOfflineTooltip)
                        lblCaseStatus.Text = String.Format(Resources.EPEP_InformationPanelResource.CaseStatus, Resources.EPEP_InformationPanelResource.StatusOffline + " <a class='tooltip' href='#offline'><img src=\"Images/i_tooltip.png\" height=\"16px\" width=\"16px\" /></a>");
                    else
                        lblCaseStatus.Text = String.Format(Resources.EPEP_InformationPanelResource.CaseStatus, Resources.EPEP_InformationPanelResource.StatusOffline);
                    break;
            }
        }
        #endregion
    }
}
