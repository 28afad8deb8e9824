<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SavingOps.aspx.cs" Inherits="CALTETIA.ePEP.SavingOps" %>
<%@ Register Src="Controls/StepNavigator.ascx" TagName="StepNavigator" TagPrefix="uc" %>
<%@ Register Src="Controls/CaseInfoDisplay.ascx" TagName="CaseInfoDisplay" TagPrefix="uc" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>ePEP - Savings opportunities</title>
    <link href="../Styles/ePEP.css" rel="stylesheet" type="text/css" />
    <link href="../node_modules/jquery.fancybox/source/jquery.fancybox.css" rel="stylesheet" type="text/css" />
    <script type="text/javascript" src="../node_modules/jquery/tmp/jquery.js"></script>
    <script type="text/javascript" src="../node_modules/jquery.fancybox/source/jquery.fancybox.pack.js"></script>
</head>
<body>
<form id="form2" runat="server">
<asp:ScriptManager ID="ScriptManager2" runat="server" />
<div class="Tooltip">
    <div id="offline"><asp:Literal ID="litToolTip00" runat="server" Text="<%$ Resources:EPEP_TooltipResource, Offline %>" /></div>
</div>
<div class="Page">
<div class="Header"><h1>ePEP</h1></div>
<uc:StepNavigator ID="stepNav" runat="server" />
<uc:CaseInfoDisplay ID="caseInfo" runat="server" />
<p><dx:ASPxLabel ID="lblStepInstructions" runat="server" Text="<%$ Resources:EPEP_SavingOps, Instruction %>" /></p>
<asp:ObjectDataSource ID="odsOpportunity" runat="server" TypeName="CALTETIA.ePEP.Data.Lookups" SelectMethod="Savings_Opportunity">
    <SelectParameters>
        <asp:Parameter Name="toolID" Type="Int32" DefaultValue="4" />
    </SelectParameters>
</asp:ObjectDataSource>
<dx:ASPxGridView ID="gvOpportunities" runat="server" KeyFieldName="EnergyUseSystemID" Width="600px">
    <Columns>
        <dx:GridViewDataTextColumn FieldName="EnergyUseSystem" Caption="<%$ Resources:EPEP_SavingOps, EnergyUseSystem %>" />
        <dx:GridViewDataTextColumn FieldName="SavingOpportunityScore" Caption="<%$ Resources:EPEP_SavingOps, AssessmentLevel %>" Width="180px">
            <DataItemTemplate>
                <dx:ASPxComboBox ID="cbOpportunity" runat="server" DataSourceID="odsOpportunity" TextField="Answer" ValueField="Answer_ID"
                    ValueType="System.Int32" Width="160px" />
            </DataItemTemplate>
        </dx:GridViewDataTextColumn>
    </Columns>
</dx:ASPxGridView>
<div class="Buttons">
    <dx:ASPxButton ID="btnPrev" runat="server" Text="<%$ Resources:EPEP_CaseInformation, Previous %>" CausesValidation="false" OnClick="btnPrev_Click" />
    <dx:ASPxButton ID="btnSaveXML" runat="server" Text="<%$ Resources:EPEP_CaseInformation, SaveToFile %>" CausesValidation="false" OnClick="btnSaveXML_Click" />
    <dx:ASPxButton ID="btnNext" runat="server" Text="<%$ Resources:EPEP_CaseInformation, SaveAndContinue %>" CausesValidation="false" OnClick="btnNext_Click" />
</div>
</div>
</form>
</body>
</html>
