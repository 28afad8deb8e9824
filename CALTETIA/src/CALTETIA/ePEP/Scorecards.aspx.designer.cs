namespace CALTETIA.ePEP
{
    public partial class Scorecards
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.Literal litToolTip00;
        protected global::System.Web.UI.WebControls.Literal litToolTip01;
        protected global::System.Web.UI.WebControls.Literal litToolTip02;
        protected global::System.Web.UI.WebControls.Literal litToolTip03;
        protected global::System.Web.UI.WebControls.Literal litToolTip04;
        protected global::CALTETIA.ePEP.Controls.StepNavigator stepNav;
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblStepInstructions;
        protected global::CALTETIA.ePEP.Controls.CaseInfoDisplay caseInfo;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divGM;
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblGMTitle;
        protected global::System.Web.UI.WebControls.Panel pnlGM;
        protected global::System.Web.UI.WebControls.Repeater rptGMQuestions;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnResetGM;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCHP;
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblCHPTitle;
        protected global::DevExpress.Web.ASPxCallbackPanel.ASPxCallbackPanel pnlCHP2;
        protected global::System.Web.UI.WebControls.Repeater rptCHPQuestions;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnResetCHP;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCA;
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblCATitle;
        protected global::System.Web.UI.WebControls.Panel pnlCA;
        protected global::System.Web.UI.WebControls.Repeater rptCAQuestions;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnResetCA;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPC;
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblPCTitle;
        protected global::System.Web.UI.WebControls.Panel pnlPC;
        protected global::System.Web.UI.WebControls.Repeater rptPCQuestions;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnResetPC;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPH;
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblPHTitle;
        protected global::System.Web.UI.WebControls.Panel pnlPH;
        protected global::System.Web.UI.WebControls.Repeater rptPHQuestions;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnResetPH;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPumps;
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblPumpsTitle;
        protected global::System.Web.UI.WebControls.Panel pnlPumps;
        protected global::System.Web.UI.WebControls.Repeater rptPumpsQuestions;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnResetPumps;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSGE;
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel lblSGETitle;
        protected global::System.Web.UI.WebControls.Panel pnlSGE;
        protected global::System.Web.UI.WebControls.Repeater rptSGEQuestions;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnResetSGE;

        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnPrev;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnSaveXML;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnNext;
    }
}
