namespace CALTETIA.ePEP
{
    public partial class EnergyDistribution
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.WebControls.Literal litToolTip00;

        protected global::System.Web.UI.WebControls.Literal litTooltip01;

        protected global::CALTETIA.ePEP.Controls.StepNavigator stepNav;

        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblStepInstructions;

        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblAdditionalInfo;

        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblClickForInfo;

        protected global::CALTETIA.ePEP.Controls.CaseInfoDisplay caseInfo;

        protected global::DevExpress.Web.ASPxGridView.ASPxGridView gridMaster;

        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnPrev;

        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnSaveXML;

        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnNext;
    }
}
