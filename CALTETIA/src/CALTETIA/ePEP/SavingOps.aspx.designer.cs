namespace CALTETIA.ePEP
{
    public partial class SavingOps
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form2;
        protected global::System.Web.UI.ScriptManager ScriptManager2;
        protected global::System.Web.UI.WebControls.Literal litToolTip00;
        protected global::CALTETIA.ePEP.Controls.StepNavigator stepNav;
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblStepInstructions;
        protected global::CALTETIA.ePEP.Controls.CaseInfoDisplay caseInfo;
        protected global::DevExpress.Web.ASPxGridView.ASPxGridView gvOpportunities;
        protected global::System.Web.UI.WebControls.ObjectDataSource odsOpportunity;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnPrev;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnSaveXML;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnNext;
    }
}
