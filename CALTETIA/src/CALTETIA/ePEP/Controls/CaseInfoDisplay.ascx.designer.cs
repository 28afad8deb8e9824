namespace CALTETIA.ePEP.Controls
{
    public partial class CaseInfoDisplay
    {
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblCaseName;

        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblCaseStatus;
    }
}
