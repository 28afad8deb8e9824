namespace CALTETIA.ePEP
{
	public partial class SuppliedEnergy
	{
		protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
		protected global::System.Web.UI.HtmlControls.HtmlForm form1;
		protected global::System.Web.UI.ScriptManager ScriptManager1;
		protected global::System.Web.UI.WebControls.Literal litToolTip00;
		protected global::System.Web.UI.WebControls.Literal litTooltip01;
		protected global::CALTETIA.ePEP.Controls.StepNavigator stepNav;
		protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblStepInstructions;
		protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblAdditionalInfo;
		protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblClickForInto;
		protected global::CALTETIA.ePEP.Controls.CaseInfoDisplay caseInfo;
		protected global::DevExpress.Web.ASPxGridView.ASPxGridView gridEnergyStream;
		protected global::DevExpress.Web.ASPxEditors.ASPxHyperLink lnkNew;
		protected global::DevExpress.Web.ASPxEditors.ASPxButton btnPrev;
		protected global::DevExpress.Web.ASPxEditors.ASPxButton btnSaveXML;
		protected global::DevExpress.Web.ASPxEditors.ASPxButton btnNext;
		protected global::System.Web.UI.WebControls.ObjectDataSource dsLookupUnits;
		protected global::System.Web.UI.WebControls.ObjectDataSource dsLookupCost;
		protected global::System.Web.UI.WebControls.ObjectDataSource dsLookupPeriod;
		protected global::System.Web.UI.WebControls.ObjectDataSource dsLookupFuel;
		protected global::System.Web.UI.WebControls.ObjectDataSource dsLookupHHV;
		protected global::System.Web.UI.WebControls.ObjectDataSource dsLookupTemperature;
		protected global::System.Web.UI.WebControls.ObjectDataSource dsLookupPressure;
	}
}
