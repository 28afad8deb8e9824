namespace CALTETIA.ePEP
{
    public partial class EnergyUse
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.Literal litToolTip00;
        protected global::System.Web.UI.WebControls.Literal litTooltip01;
        protected global::System.Web.UI.WebControls.Literal litTooltip02;
        protected global::System.Web.UI.WebControls.Literal litTooltip03;
        protected global::System.Web.UI.WebControls.Literal litTooltip04;
        protected global::System.Web.UI.WebControls.Literal litTooltip05;
        protected global::System.Web.UI.WebControls.Literal litTooltip06;
        protected global::System.Web.UI.WebControls.Literal litTooltip07;
        protected global::System.Web.UI.WebControls.Literal litTooltip08;
        protected global::System.Web.UI.WebControls.Literal litTooltip09;
        protected global::System.Web.UI.WebControls.Literal litTooltip10;
        protected global::System.Web.UI.WebControls.Literal litTooltip11;
        protected global::CALTETIA.ePEP.Controls.StepNavigator stepNav;
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblStepInstructions;
        protected global::CALTETIA.ePEP.Controls.CaseInfoDisplay caseInfo;
        protected global::System.Web.UI.WebControls.Panel pnlEnergyUseChoices;
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblCHP;
        protected global::System.Web.UI.WebControls.Image imgTooltip01;
        protected global::DevExpress.Web.ASPxEditors.ASPxCheckBox chkCHP;
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblCA;
        protected global::System.Web.UI.WebControls.Image imgTooltip02;
        protected global::DevExpress.Web.ASPxEditors.ASPxCheckBox chkCA;
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblECP;
        protected global::System.Web.UI.WebControls.Image imgTooltip03;
        protected global::DevExpress.Web.ASPxEditors.ASPxCheckBox chkECP;
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblFans;
        protected global::System.Web.UI.WebControls.Image imgTooltip04;
        protected global::DevExpress.Web.ASPxEditors.ASPxCheckBox chkFans;
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblIF;
        protected global::System.Web.UI.WebControls.Image imgTooltip05;
        protected global::DevExpress.Web.ASPxEditors.ASPxCheckBox chkIF;
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblMH;
        protected global::System.Web.UI.WebControls.Image imgTooltip06;
        protected global::DevExpress.Web.ASPxEditors.ASPxCheckBox chkMH;
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblMP;
        protected global::System.Web.UI.WebControls.Image imgTooltip07;
        protected global::DevExpress.Web.ASPxEditors.ASPxCheckBox chkMP;
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblPC;
        protected global::System.Web.UI.WebControls.Image imgTooltip08;
        protected global::DevExpress.Web.ASPxEditors.ASPxCheckBox chkPC;
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblPH;
        protected global::System.Web.UI.WebControls.Image imgTooltip09;
        protected global::DevExpress.Web.ASPxEditors.ASPxCheckBox chkPH;
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblPumps;
        protected global::System.Web.UI.WebControls.Image imgTooltip10;
        protected global::DevExpress.Web.ASPxEditors.ASPxCheckBox chkPumps;
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblSGE;
        protected global::System.Web.UI.WebControls.Image imgTooltip11;
        protected global::DevExpress.Web.ASPxEditors.ASPxCheckBox chkSGE;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnPrev;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnSaveXML;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnNext;
    }
}
