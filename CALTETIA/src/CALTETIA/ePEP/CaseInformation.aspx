<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CaseInformation.aspx.cs" Inherits="CALTETIA.ePEP.CaseInformation" %>
<%@ Register Src="Controls/StepNavigator.ascx" TagName="StepNavigator" TagPrefix="uc" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>ePEP - Case information</title>
    <link href="../Styles/ePEP.css" rel="stylesheet" type="text/css" />
    <link href="../node_modules/jquery.fancybox/source/jquery.fancybox.css" rel="stylesheet" type="text/css" />
    <script type="text/javascript" src="../node_modules/jquery/tmp/jquery.js"></script>
    <script type="text/javascript" src="../node_modules/jquery.fancybox/source/jquery.fancybox.pack.js"></script>
</head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<div class="Tooltip">
    <div id="offline"><asp:Literal ID="litToolTip00" runat="server" Text="<%$ Resources:EPEP_TooltipResource, Offline %>" /></div>
    <div id="s1_Name"><asp:Literal ID="litToolTip01" runat="server" Text="<%$ Resources:EPEP_TooltipResource, s1_Name %>" /></div>
    <div id="s1_CaseName"><asp:Literal ID="litToolTip02" runat="server" Text="<%$ Resources:EPEP_TooltipResource, s1_CaseName %>" /></div>
    <div id="s1_Industry"><asp:Literal ID="litToolTip03" runat="server" Text="<%$ Resources:EPEP_TooltipResource, s1_Industry %>" /></div>
</div>
<div class="Page">
<div class="Header"><h1>ePEP</h1></div>
<asp:UpdatePanel ID="upnlMain" runat="server">
<Triggers>
    <asp:PostBackTrigger ControlID="btnSaveXML" />
</Triggers>
<ContentTemplate>
    <dx:ASPxTextBox ID="tbUsername" runat="server" ClientInstanceName="tbUsername" ClientVisible="false" />
    <uc:StepNavigator ID="stepNav" runat="server" />
    <dx:ASPxLoadingPanel ID="loadMain" runat="server" ClientInstanceName="loadMain" Modal="true" />

    <asp:Panel ID="pnlExistingCases" runat="server">
        <dx:ASPxLoadingPanel ID="loadExistingCases" runat="server" ClientInstanceName="loadExistingCases" />
        <p><dx:ASPxLabel ID="lblWelcomeText" runat="server" /></p>
        <table id="tblExistingCases" runat="server">
            <tr>
                <td colspan="3">
                    <dx:ASPxLabel ID="lblExistingCases" runat="server" Text="<%$ Resources:EPEP_CaseInformation, OpenSavedCaseText %>" />
                </td>
            </tr>
            <tr>
                <td>
                    <dx:ASPxListBox ID="lbExistingCases" runat="server" ClientInstanceName="lbExistingCases" Width="320px" Height="120px"
                        ValueType="System.Int32" EncodeHtml="false" AutoPostBack="true" OnInit="lbExistingCases_Init"
                        OnDataBound="lbExistingCases_DataBound" OnSelectedIndexChanged="lbExistingCases_SelectedIndexChanged">
                        <ClientSideEvents SelectedIndexChanged="function(s,e){ loadExistingCases.Show(); }" />
                    </dx:ASPxListBox>
                    <dx:ASPxLabel ID="lblReadOnlyCase" runat="server" Visible="false" CssClass="Error" Text="<%$ Resources:EPEP_CaseInformation, ReadOnly %>" />
                </td>
                <td>
                    <dx:ASPxButton ID="btnModify" runat="server" Text="<%$ Resources:EPEP_CaseInformation, ButtonOpenCase %>" CausesValidation="false" OnClick="btnModify_Click" ClientSideEvents-Click="function(s,e){ loadMain.Show(); }" /><br />
                    <dx:ASPxButton ID="btnDelete" runat="server" Text="<%$ Resources:EPEP_CaseInformation, ButtonDelete %>" CausesValidation="false" OnClick="btnDelete_Click" /><br />
                    <dx:ASPxButton ID="btnCopy" runat="server" Text="<%$ Resources:EPEP_CaseInformation, ButtonCopy %>" CausesValidation="false" OnClick="btnCopy_Click" />
                </td>
            </tr>
        </table>
        <div class="Buttons">
            <dx:ASPxButton ID="btnNew" runat="server" Text="<%$ Resources:EPEP_CaseInformation, ButtonStartNew %>" CausesValidation="false" OnClick="btnNew_Click" />
            <dx:ASPxLabel ID="lblOr" runat="server" Text="<%$ Resources:EPEP_CaseInformation, Or %>" />
            <dx:ASPxButton ID="btnOpenLocal" runat="server" Text="<%$ Resources:EPEP_CaseInformation, OpenFromFile %>" CausesValidation="false" OnClick="btnOpenLocal_Click" />
        </div>
        <table>
            <tr id="rowImport" runat="server">
                <td><dx:ASPxLabel ID="lblImport" runat="server" Text="<%$ Resources:EPEP_CaseInformation, ImportText %>" /></td>
            </tr>
        </table>
    </asp:Panel>

    <asp:Panel ID="pnlOpenFromFile" runat="server" Visible="false">
        <h3><dx:ASPxLabel ID="lblOpenFileHeader" runat="server" Text="<%$ Resources:EPEP_CaseInformation, OpenFromFile %>" /></h3>
        <p><dx:ASPxLabel ID="lblOpenFileInstructions" runat="server" Text="<%$ Resources:EPEP_CaseInformation, OpenLocalFileInstruction %>" /></p>
        <dx:ASPxUploadControl ID="uploadCase" runat="server" ClientInstanceName="uploadCase" ShowUploadButton="true" OnFileUploadComplete="uploadCase_FileUploadComplete"
            ClientSideEvents-FileUploadComplete="function(s,e){ if (e.isValid) btnHiddenUpdateTrigger.DoClick(); }">
            <UploadButton Text="<%$ Resources:EPEP_CaseInformation, ButtonOpenCase %>" />
        </dx:ASPxUploadControl>
        <dx:ASPxButton ID="btnHiddenUpdateTrigger" runat="server" ClientInstanceName="btnHiddenUpdateTrigger" ClientVisible="false" CausesValidation="false" OnClick="btnHiddenUpdateTrigger_Click" />
    </asp:Panel>

    <asp:Panel ID="pnlQuickPEP" runat="server" Visible="false">
        <h3><dx:ASPxLabel ID="lblImportQuickPEP" runat="server" Text="<%$ Resources:EPEP_CaseInformation, ImportTitle %>" /></h3>
        <p><dx:ASPxLabel ID="lblLoginError" runat="server" CssClass="Error" Visible="false" Text="<%$ Resources:EPEP_CaseInformation, ImportLoginWarning %>" /></p>
        <dx:ASPxButton ID="btnImportQuickPEP" runat="server" Text="<%$ Resources:EPEP_CaseInformation, ImportLabel %>" CausesValidation="false" OnClick="btnImportQuickPEP_Click" />
    </asp:Panel>

    <asp:Panel ID="pnlImportOffline" runat="server" Visible="false">
        <p><dx:ASPxLabel ID="lblImportOffline" runat="server" /></p>
        <div class="Buttons">
            <dx:ASPxButton ID="btnContinueOffline" runat="server" Text="<%$ Resources:EPEP_CaseInformation, ButtonOffline %>" CausesValidation="false" OnClick="btnContinueOffline_Click" />
            <dx:ASPxButton ID="btnImportCopy" runat="server" Text="<%$ Resources:EPEP_CaseInformation, ButtonCopyFile %>" CausesValidation="false" OnClick="btnImportCopy_Click" />
            <dx:ASPxButton ID="btnImportOverwrite" runat="server" Text="<%$ Resources:EPEP_CaseInformation, ButtonOverwrite %>" CausesValidation="false" OnClick="btnImportOverwrite_Click" />
        </div>
    </asp:Panel>

    <asp:Panel ID="pnlCaseInfo" runat="server" Visible="false">
        <h3><dx:ASPxLabel ID="lblCaseInfoInstructions" runat="server" Text="<%$ Resources:EPEP_CaseInformation, EnterACaseNameText %>" /></h3>
        <dx:ASPxValidationSummary ID="vldCaseInfo" runat="server" ValidationGroup="CaseInfo" HeaderText="<%$ Resources:EPEP_CaseInformation, ErrorList %>" />
        <table>
            <tr>
                <td><dx:ASPxLabel ID="lblCaseName" runat="server" Text="<%$ Resources:EPEP_CaseInformation, CaseName %>" />
                    <a class="tooltip" href="#s1_CaseName"><asp:Image ID="imgTooltip02" runat="server" ImageUrl="Images/i_tooltip.png" Width="16" Height="16" AlternateText="<%$ Resources:EPEP_TooltipResource, AltText %>" /></a></td>
                <td><dx:ASPxTextBox ID="txtCaseName" runat="server" Width="300px" MaxLength="100">
                        <ValidationSettings ValidationGroup="CaseInfo"><RequiredField IsRequired="true" ErrorText="<%$ Resources:EPEP_CaseInformation, CaseNameRequired %>" /></ValidationSettings>
                    </dx:ASPxTextBox></td>
            </tr>
            <tr>
                <td><dx:ASPxLabel ID="lblPlantName" runat="server" Text="<%$ Resources:EPEP_CaseInformation, PlantName %>" /></td>
                <td><dx:ASPxTextBox ID="txtPlantName" runat="server" Width="300px" MaxLength="100" /></td>
            </tr>
            <tr>
                <td><dx:ASPxLabel ID="lblStateRegion" runat="server" Text="<%$ Resources:EPEP_CaseInformation, State_Region %>" /></td>
                <td><dx:ASPxComboBox ID="ddlStateRegion" runat="server" ClientInstanceName="ddlStateRegion" ValueType="System.Int32" Width="300px">
                        <ClientSideEvents SelectedIndexChanged="function(s,e){ ddlCounty.PerformCallback(s.GetValue()); }" />
                    </dx:ASPxComboBox></td>
            </tr>
            <tr>
                <td><dx:ASPxLabel ID="lblCounty" runat="server" Text="<%$ Resources:EPEP_CaseInformation, County %>" /></td>
                <td><dx:ASPxComboBox ID="ddlCounty" runat="server" ClientInstanceName="ddlCounty" ValueType="System.Int32" Width="300px" OnCallback="ddlCounty_Callback" /></td>
            </tr>
            <tr>
                <td><dx:ASPxLabel ID="lblIndustry" runat="server" Text="<%$ Resources:EPEP_CaseInformation, Industry %>" />
                    <a class="tooltip" href="#s1_Industry"><asp:Image ID="imgTooltip03" runat="server" ImageUrl="Images/i_tooltip.png" Width="16" Height="16" AlternateText="<%$ Resources:EPEP_TooltipResource, AltText %>" /></a></td>
                <td><dx:ASPxComboBox ID="ddlIndustry" runat="server" ValueType="System.Int32" Width="300px">
                        <ValidationSettings ValidationGroup="CaseInfo"><RequiredField IsRequired="true" ErrorText="<%$ Resources:EPEP_CaseInformation, IndustryRequired %>" /></ValidationSettings>
                    </dx:ASPxComboBox></td>
            </tr>
            <tr>
                <td><dx:ASPxLabel ID="lblContactName" runat="server" Text="<%$ Resources:EPEP_CaseInformation, ContactName %>" /></td>
                <td><dx:ASPxTextBox ID="txtContactName" runat="server" Width="300px" MaxLength="100" /></td>
            </tr>
            <tr>
                <td><dx:ASPxLabel ID="lblContactEmail" runat="server" Text="<%$ Resources:EPEP_CaseInformation, ContactEmail %>" /></td>
                <td><dx:ASPxTextBox ID="txtContactEmail" runat="server" Width="300px" MaxLength="100" /></td>
            </tr>
        </table>
        <div class="Buttons">
            <dx:ASPxButton ID="btnSaveXML" runat="server" Text="<%$ Resources:EPEP_CaseInformation, SaveToFile %>" ValidationGroup="CaseInfo" OnClick="btnSaveXML_Click" />
            <dx:ASPxButton ID="btnSave" runat="server" Text="<%$ Resources:EPEP_CaseInformation, SaveAndContinue %>" ValidationGroup="CaseInfo" OnClick="btnSave_Click" ClientSideEvents-Click="function(s,e){ if (ASPxClientEdit.ValidateGroup('CaseInfo')) loadMain.Show(); }" />
        </div>
    </asp:Panel>
</ContentTemplate>
</asp:UpdatePanel>
</div>
</form>
</body>
</html>
