<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Scorecards.aspx.cs" Inherits="CALTETIA.ePEP.Scorecards" %>
<%@ Register Src="Controls/StepNavigator.ascx" TagName="StepNavigator" TagPrefix="uc" %>
<%@ Register Src="Controls/CaseInfoDisplay.ascx" TagName="CaseInfoDisplay" TagPrefix="uc" %>
<%@ Register Src="Controls/QnA.ascx" TagName="QnA" TagPrefix="uc" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>ePEP - Score cards</title>
    <link href="../Styles/ePEP.css" rel="stylesheet" type="text/css" />
    <link href="../node_modules/jquery.fancybox/source/jquery.fancybox.css" rel="stylesheet" type="text/css" />
    <script type="text/javascript" src="../node_modules/jquery/tmp/jquery.js"></script>
    <script type="text/javascript" src="../node_modules/jquery.fancybox/source/jquery.fancybox.pack.js"></script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<div class="Tooltip">
    <div id="offline"><asp:Literal ID="litToolTip00" runat="server" Text="<%$ Resources:EPEP_TooltipResource, Offline %>" /></div>
    <div id="CHPComponentsID"><asp:Literal ID="litToolTip01" runat="server" Text="<%$ Resources:EPEP_TooltipResource, s3_turbo %>" /></div>
    <div id="UnplannedTripsperYear"><asp:Literal ID="litToolTip02" runat="server" Text="<%$ Resources:EPEP_TooltipResource, s3_trips %>" /></div>
    <div id="BoilersorHRSGID"><asp:Literal ID="litToolTip03" runat="server" Text="<%$ Resources:EPEP_TooltipResource, s3_hrsg %>" /></div>
    <div id="CoolingParametersID"><asp:Literal ID="litToolTip04" runat="server" Text="<%$ Resources:EPEP_TooltipResource, s3_deltaT %>" /></div>
</div>
<div class="Page">
<div class="Header"><h1>ePEP</h1></div>
<uc:StepNavigator ID="stepNav" runat="server" />
<uc:CaseInfoDisplay ID="caseInfo" runat="server" />
<p><dx:ASPxLabel ID="lblStepInstructions" runat="server" Text="<%$ Resources:EPEP_Scorecards, Instruction %>" /></p>
<div id="divGM" runat="server" class="CollapsibleContainer">
    <div class="CollapsibleHeader"><div class="ArrowExpand"></div> <dx:ASPxLabel ID="lblGMTitle" runat="server" Text="<%$ Resources:EPEP_Scorecards, Gen_Title %>" /></div>
    <div class="CollapsibleContent" style="display: none">
    <p><asp:Literal runat="server" Text="<%$ Resources:EPEP_Scorecards, Gen_InstructionalText %>" /></p>
    <asp:Panel ID="pnlGM" runat="server">
        <asp:Repeater ID="rptGMQuestions" runat="server">
            <ItemTemplate>
                <uc:QnA ID="ucQnA" runat="server" QuestionID='<%# Eval("ID") %>' Type='<%# Eval("Type") %>' TitleText='<%# Eval("TitleText") %>'
                QuestionText='<%# Eval("QuestionText") %>' Tag='<%# Eval("Tag") %>' Answer='<%# Eval("Answer") %>'
                PossibleAnswers='<%# Eval("PossibleAnswers") %>' IsChild='<%# Eval("IsChild") %>' />
            </ItemTemplate>
        </asp:Repeater>
    </asp:Panel>
    <dx:ASPxButton ID="btnResetGM" runat="server" Text="<%$ Resources:EPEP_Scorecards, Reset %>" CausesValidation="false" OnClick="btnResetGM_Click" />
    </div>
    <div class="Spacer"></div>
</div>
<div id="divCHP" runat="server" class="CollapsibleContainer">
    <div class="CollapsibleHeader"><div class="ArrowExpand"></div> <dx:ASPxLabel ID="lblCHPTitle" runat="server" Text="<%$ Resources:EPEP_Scorecards, CHP_Title %>" /></div>
    <div class="CollapsibleContent" style="display: none">
    <p><asp:Literal runat="server" Text="<%$ Resources:EPEP_Scorecards, CHP_InstructionalText %>" /></p>
    <%-- The stand-in's callback is a postback: in an UpdatePanel it renews only this part, as the real callback panel does. --%>
    <asp:UpdatePanel ID="upnlCHP" runat="server"><ContentTemplate>
    <dx:ASPxCallbackPanel ID="pnlCHP2" runat="server" ClientInstanceName="pnlCHP2" OnCallback="pnlCHP2_Callback">
        <asp:Repeater ID="rptCHPQuestions" runat="server">
            <ItemTemplate>
                <uc:QnA ID="ucQnA" runat="server" QuestionID='<%# Eval("ID") %>' Type='<%# Eval("Type") %>' TitleText='<%# Eval("TitleText") %>'
                QuestionText='<%# Eval("QuestionText") %>' Tag='<%# Eval("Tag") %>' Answer='<%# Eval("Answer") %>'
                PossibleAnswers='<%# Eval("PossibleAnswers") %>' IsChild='<%# Eval("IsChild") %>' OnDataBinding="ucQnA_CHP_DataBinding" />
            </ItemTemplate>
        </asp:Repeater>
    </dx:ASPxCallbackPanel>
    </ContentTemplate></asp:UpdatePanel>
    <dx:ASPxButton ID="btnResetCHP" runat="server" Text="<%$ Resources:EPEP_Scorecards, Reset %>" CausesValidation="false" OnClick="btnResetCHP_Click" />
    </div>
    <div class="Spacer"></div>
</div>
<div id="divCA" runat="server" class="CollapsibleContainer">
    <div class="CollapsibleHeader"><div class="ArrowExpand"></div> <dx:ASPxLabel ID="lblCATitle" runat="server" Text="<%$ Resources:EPEP_Scorecards, CA_Title %>" /></div>
    <div class="CollapsibleContent" style="display: none">
    <p><asp:Literal runat="server" Text="<%$ Resources:EPEP_Scorecards, CA_InstructionalText %>" /></p>
    <asp:Panel ID="pnlCA" runat="server">
        <asp:Repeater ID="rptCAQuestions" runat="server">
            <ItemTemplate>
                <uc:QnA ID="ucQnA" runat="server" QuestionID='<%# Eval("ID") %>' Type='<%# Eval("Type") %>' TitleText='<%# Eval("TitleText") %>'
                QuestionText='<%# Eval("QuestionText") %>' Tag='<%# Eval("Tag") %>' Answer='<%# Eval("Answer") %>'
                PossibleAnswers='<%# Eval("PossibleAnswers") %>' IsChild='<%# Eval("IsChild") %>' />
            </ItemTemplate>
        </asp:Repeater>
    </asp:Panel>
    <dx:ASPxButton ID="btnResetCA" runat="server" Text="<%$ Resources:EPEP_Scorecards, Reset %>" CausesValidation="false" OnClick="btnResetCA_Click" />
    </div>
    <div class="Spacer"></div>
</div>
<div id="divPC" runat="server" class="CollapsibleContainer">
    <div class="CollapsibleHeader"><div class="ArrowExpand"></div> <dx:ASPxLabel ID="lblPCTitle" runat="server" Text="<%$ Resources:EPEP_Scorecards, PC_Title %>" /></div>
    <div class="CollapsibleContent" style="display: none">
    <p><asp:Literal runat="server" Text="<%$ Resources:EPEP_Scorecards, PC_InstructionalText %>" /></p>
    <asp:Panel ID="pnlPC" runat="server">
        <asp:Repeater ID="rptPCQuestions" runat="server">
            <ItemTemplate>
                <uc:QnA ID="ucQnA" runat="server" QuestionID='<%# Eval("ID") %>' Type='<%# Eval("Type") %>' TitleText='<%# Eval("TitleText") %>'
                QuestionText='<%# Eval("QuestionText") %>' Tag='<%# Eval("Tag") %>' Answer='<%# Eval("Answer") %>'
                PossibleAnswers='<%# Eval("PossibleAnswers") %>' IsChild='<%# Eval("IsChild") %>' OnDataBinding="ucQnA_PC_DataBinding" />
            </ItemTemplate>
        </asp:Repeater>
    </asp:Panel>
    <dx:ASPxButton ID="btnResetPC" runat="server" Text="<%$ Resources:EPEP_Scorecards, Reset %>" CausesValidation="false" OnClick="btnResetPC_Click" />
    </div>
    <div class="Spacer"></div>
</div>
<div id="divPH" runat="server" class="CollapsibleContainer">
    <div class="CollapsibleHeader"><div class="ArrowExpand"></div> <dx:ASPxLabel ID="lblPHTitle" runat="server" Text="<%$ Resources:EPEP_Scorecards, PH_Title %>" /></div>
    <div class="CollapsibleContent" style="display: none">
    <p><asp:Literal runat="server" Text="<%$ Resources:EPEP_Scorecards, PH_InstructionalText %>" /></p>
    <asp:Panel ID="pnlPH" runat="server">
        <asp:Repeater ID="rptPHQuestions" runat="server">
            <ItemTemplate>
                <uc:QnA ID="ucQnA" runat="server" QuestionID='<%# Eval("ID") %>' Type='<%# Eval("Type") %>' TitleText='<%# Eval("TitleText") %>'
                QuestionText='<%# Eval("QuestionText") %>' Tag='<%# Eval("Tag") %>' Answer='<%# Eval("Answer") %>'
                PossibleAnswers='<%# Eval("PossibleAnswers") %>' IsChild='<%# Eval("IsChild") %>' OnDataBinding="ucQnA_PH_DataBinding" />
            </ItemTemplate>
        </asp:Repeater>
    </asp:Panel>
    <dx:ASPxButton ID="btnResetPH" runat="server" Text="<%$ Resources:EPEP_Scorecards, Reset %>" CausesValidation="false" OnClick="btnResetPH_Click" />
    </div>
    <div class="Spacer"></div>
</div>
<div id="divPumps" runat="server" class="CollapsibleContainer">
    <div class="CollapsibleHeader"><div class="ArrowExpand"></div> <dx:ASPxLabel ID="lblPumpsTitle" runat="server" Text="<%$ Resources:EPEP_Scorecards, Pumps_Title %>" /></div>
    <div class="CollapsibleContent" style="display: none">
    <p><asp:Literal runat="server" Text="<%$ Resources:EPEP_Scorecards, Pumps_InstructionalText %>" /></p>
    <asp:Panel ID="pnlPumps" runat="server">
        <asp:Repeater ID="rptPumpsQuestions" runat="server">
            <ItemTemplate>
                <uc:QnA ID="ucQnA" runat="server" QuestionID='<%# Eval("ID") %>' Type='<%# Eval("Type") %>' TitleText='<%# Eval("TitleText") %>'
                QuestionText='<%# Eval("QuestionText") %>' Tag='<%# Eval("Tag") %>' Answer='<%# Eval("Answer") %>'
                PossibleAnswers='<%# Eval("PossibleAnswers") %>' IsChild='<%# Eval("IsChild") %>' OnDataBinding="ucQnA_Pumps_DataBinding" />
            </ItemTemplate>
        </asp:Repeater>
    </asp:Panel>
    <dx:ASPxButton ID="btnResetPumps" runat="server" Text="<%$ Resources:EPEP_Scorecards, Reset %>" CausesValidation="false" OnClick="btnResetPumps_Click" />
    </div>
    <div class="Spacer"></div>
</div>
<div id="divSGE" runat="server" class="CollapsibleContainer">
    <div class="CollapsibleHeader"><div class="ArrowExpand"></div> <dx:ASPxLabel ID="lblSGETitle" runat="server" Text="<%$ Resources:EPEP_Scorecards, SGE_Title %>" /></div>
    <div class="CollapsibleContent" style="display: none">
    <p><asp:Literal runat="server" Text="<%$ Resources:EPEP_Scorecards, SGE_InstructionalText %>" /></p>
    <asp:Panel ID="pnlSGE" runat="server">
        <asp:Repeater ID="rptSGEQuestions" runat="server">
            <ItemTemplate>
                <uc:QnA ID="ucQnA" runat="server" QuestionID='<%# Eval("ID") %>' Type='<%# Eval("Type") %>' TitleText='<%# Eval("TitleText") %>'
                QuestionText='<%# Eval("QuestionText") %>' Tag='<%# Eval("Tag") %>' Answer='<%# Eval("Answer") %>'
                PossibleAnswers='<%# Eval("PossibleAnswers") %>' IsChild='<%# Eval("IsChild") %>' OnDataBinding="ucQnA_SGE_DataBinding" />
            </ItemTemplate>
        </asp:Repeater>
    </asp:Panel>
    <dx:ASPxButton ID="btnResetSGE" runat="server" Text="<%$ Resources:EPEP_Scorecards, Reset %>" CausesValidation="false" OnClick="btnResetSGE_Click" />
    </div>
    <div class="Spacer"></div>
</div>
<div class="Buttons">
    <dx:ASPxButton ID="btnPrev" runat="server" Text="<%$ Resources:EPEP_CaseInformation, Previous %>" CausesValidation="false" OnClick="btnPrev_Click" />
    <dx:ASPxButton ID="btnSaveXML" runat="server" Text="<%$ Resources:EPEP_CaseInformation, SaveToFile %>" OnClick="btnSaveXML_Click" />
    <dx:ASPxButton ID="btnNext" runat="server" Text="<%$ Resources:EPEP_CaseInformation, SaveAndContinue %>" OnClick="btnNext_Click" />
</div>
</div>
</form>
</body>
</html>
