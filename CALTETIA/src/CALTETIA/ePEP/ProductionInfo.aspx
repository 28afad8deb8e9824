<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ProductionInfo.aspx.cs" Inherits="CALTETIA.ePEP.ProductionInfo" %>
<%@ Register Src="Controls/StepNavigator.ascx" TagName="StepNavigator" TagPrefix="uc" %>
<%@ Register Src="Controls/CaseInfoDisplay.ascx" TagName="CaseInfoDisplay" TagPrefix="uc" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>ePEP - Production</title>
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
    <div id="s4_consumption"><asp:Literal ID="litConsumption" runat="server" Text="<%$ Resources:EPEP_TooltipResource, s4_consumption %>" /></div>
</div>
<div class="Page">
<div class="Header"><h1>ePEP</h1></div>
<uc:StepNavigator ID="stepNav" runat="server" />
<uc:CaseInfoDisplay ID="caseInfo" runat="server" />
<p><dx:ASPxLabel ID="lblStepInstructions" runat="server" Text="<%$ Resources:EPEP_ProductInformation, Instruction %>" /></p>
<asp:ObjectDataSource ID="dsPeriod" runat="server" TypeName="CALTETIA.ePEP.Data.Lookups" SelectMethod="Unit">
    <SelectParameters>
        <asp:Parameter Name="ToolID" Type="Int32" DefaultValue="4" />
        <asp:Parameter Name="UnitTypeName" Type="String" DefaultValue="Period" />
    </SelectParameters>
</asp:ObjectDataSource>
<dx:ASPxGridView ID="gridProductInfo" runat="server" ClientInstanceName="gridProductInfo" KeyFieldName="CaseProductionStreamID" Width="900px"
    OnRowInserting="gridProductInfo_RowInserting" OnRowUpdating="gridProductInfo_RowUpdating" OnRowDeleting="gridProductInfo_RowDeleting">
    <SettingsText EmptyDataRow="<%$ Resources:EPEP_ProductInformation, EmptyDataRow %>" CommandUpdate="<%$ Resources:EPEP_ProductInformation, Update %>"
        CommandCancel="<%$ Resources:EPEP_ProductInformation, Cancel %>" />
    <Columns>
        <dx:GridViewDataTextColumn FieldName="ProductionStreamName" Caption="<%$ Resources:EPEP_ProductInformation, ProductionStreamName %>" />
        <dx:GridViewDataTextColumn FieldName="ProductName" Caption="<%$ Resources:EPEP_ProductInformation, ProductName %>" />
        <dx:GridViewDataTextColumn FieldName="AverageQuantity" Caption="<%$ Resources:EPEP_ProductInformation, AverageQuantity %>" Width="110px">
            <PropertiesTextEdit DisplayFormatString="N2" />
        </dx:GridViewDataTextColumn>
        <dx:GridViewDataTextColumn FieldName="Units" Caption="<%$ Resources:EPEP_ProductInformation, Units %>" Width="100px" />
        <dx:GridViewDataComboBoxColumn FieldName="PeriodID" Caption="<%$ Resources:EPEP_ProductInformation, Period %>" Width="90px">
            <PropertiesComboBox DataSourceID="dsPeriod" TextField="Name" ValueField="Unit_ID" ValueType="System.Int32" />
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataTextColumn FieldName="PercentConsumption" Caption="<%$ Resources:EPEP_ProductInformation, PercentConsumption %>" Width="120px" />
        <dx:GridViewCommandColumn Width="110px">
            <EditButton Visible="true" Text="<%$ Resources:EPEP_ProductInformation, Edit %>" />
            <DeleteButton Visible="true" Text="<%$ Resources:EPEP_ProductInformation, Delete %>" />
        </dx:GridViewCommandColumn>
    </Columns>
    <Templates>
        <EditForm>
            <table>
                <tr><td><asp:Literal runat="server" Text="<%$ Resources:EPEP_ProductInformation, ProductionStreamName %>" />:</td>
                    <td><dx:ASPxTextBox ID="txtProductionStreamName" runat="server" Width="250px" MaxLength="100" Value='<%# Bind("ProductionStreamName") %>'>
                        <ValidationSettings ValidationGroup="ProductInfo"><RequiredField IsRequired="true" ErrorText="<%$ Resources:EPEP_CaseInformation, RequiredField %>" /></ValidationSettings>
                    </dx:ASPxTextBox></td></tr>
                <tr><td><asp:Literal runat="server" Text="<%$ Resources:EPEP_ProductInformation, ProductName %>" />:</td>
                    <td><dx:ASPxTextBox ID="txtProductName" runat="server" Width="250px" MaxLength="100" Value='<%# Bind("ProductName") %>'>
                        <ValidationSettings ValidationGroup="ProductInfo" />
                    </dx:ASPxTextBox></td></tr>
                <tr><td><asp:Literal runat="server" Text="<%$ Resources:EPEP_ProductInformation, AverageQuantity %>" />:</td>
                    <td><dx:ASPxTextBox ID="txtAverageQuantity" runat="server" Width="120px" Value='<%# Bind("AverageQuantity") %>'>
                        <ValidationSettings ValidationGroup="ProductInfo">
                            <RequiredField IsRequired="true" ErrorText="<%$ Resources:EPEP_CaseInformation, RequiredField %>" />
                            <RegularExpression ValidationExpression="^\d*\.?\d+$" ErrorText="<%$ Resources:EPEP_CaseInformation, NumericRequired %>" />
                        </ValidationSettings>
                    </dx:ASPxTextBox></td></tr>
                <tr><td><asp:Literal runat="server" Text="<%$ Resources:EPEP_ProductInformation, Units %>" />:</td>
                    <td><dx:ASPxTextBox ID="txtUnits" runat="server" Width="120px" MaxLength="50" Value='<%# Bind("Units") %>'>
                        <ValidationSettings ValidationGroup="ProductInfo"><RequiredField IsRequired="true" ErrorText="<%$ Resources:EPEP_CaseInformation, RequiredField %>" /></ValidationSettings>
                    </dx:ASPxTextBox></td></tr>
                <tr><td><asp:Literal runat="server" Text="<%$ Resources:EPEP_ProductInformation, Period %>" />:</td>
                    <td><dx:ASPxComboBox ID="cbPeriod" runat="server" Width="120px" DataSourceID="dsPeriod" TextField="Name" ValueField="Unit_ID" ValueType="System.Int32"
                        Value='<%# Bind("PeriodID") %>'>
                        <ValidationSettings ValidationGroup="ProductInfo"><RequiredField IsRequired="true" ErrorText="<%$ Resources:EPEP_CaseInformation, RequiredField %>" /></ValidationSettings>
                    </dx:ASPxComboBox></td></tr>
                <tr><td><asp:Literal runat="server" Text="<%$ Resources:EPEP_ProductInformation, PercentConsumption %>" />:
                        <a class="tooltip" href="#s4_consumption"><img src="Images/i_tooltip.png" width="16" height="16" alt="" /></a></td>
                    <td><dx:ASPxTextBox ID="txtPercentConsumption" runat="server" Width="120px" Value='<%# Bind("PercentConsumption") %>'>
                        <ValidationSettings ValidationGroup="ProductInfo">
                            <RegularExpression ValidationExpression="^(100)|((\d{1,2})?(\.\d+)?)$" ErrorText="<%$ Resources:EPEP_Err, Err_Percent %>" />
                        </ValidationSettings>
                    </dx:ASPxTextBox></td></tr>
                <tr><td colspan="2">
                    <dx:ASPxGridViewTemplateReplacement ID="btnUpdate" runat="server" ReplacementType="EditFormUpdateButton" />
                    <dx:ASPxGridViewTemplateReplacement ID="btnCancel" runat="server" ReplacementType="EditFormCancelButton" />
                </td></tr>
            </table>
        </EditForm>
    </Templates>
</dx:ASPxGridView>
<p><dx:ASPxHyperLink ID="lnkNew" runat="server" Text="<%$ Resources:EPEP_ProductInformation, New %>" NavigateUrl="javascript:gridProductInfo.AddNewRow();" /></p>
<div class="Buttons">
    <dx:ASPxButton ID="btnPrev" runat="server" Text="<%$ Resources:EPEP_CaseInformation, Previous %>" CausesValidation="false" OnClick="btnPrev_Click" />
    <dx:ASPxButton ID="btnSaveXML" runat="server" Text="<%$ Resources:EPEP_CaseInformation, SaveToFile %>" CausesValidation="false" OnClick="btnSaveXML_Click" />
    <dx:ASPxButton ID="btnNext" runat="server" Text="<%$ Resources:EPEP_CaseInformation, SaveAndContinue %>" ValidationGroup="ProductInfo" OnClick="btnNext_Click" />
</div>
</div>
</form>
</body>
</html>
