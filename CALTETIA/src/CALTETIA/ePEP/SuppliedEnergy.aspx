<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SuppliedEnergy.aspx.cs" Inherits="CALTETIA.ePEP.SuppliedEnergy" %>
<%@ Register Src="Controls/StepNavigator.ascx" TagName="StepNavigator" TagPrefix="uc" %>
<%@ Register Src="Controls/CaseInfoDisplay.ascx" TagName="CaseInfoDisplay" TagPrefix="uc" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
    <title>ePEP - Supplied energy</title>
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
    <div id="s3_sef"><asp:Literal ID="litTooltip01" runat="server" Text="<%$ Resources:EPEP_TooltipResource, s3_sef %>" /></div>
</div>
<div class="Page">
<div class="Header"><h1>ePEP</h1></div>
<uc:StepNavigator ID="stepNav" runat="server" OnStepChanged="stepNav_StepChanged" />
<uc:CaseInfoDisplay ID="caseInfo" runat="server" />
<p><dx:ASPxLabel ID="lblStepInstructions" runat="server" Text="<%$ Resources:EPEP_SuppliedEnergyResource, Instructions %>" /></p>
<p><dx:ASPxLabel ID="lblAdditionalInfo" runat="server" Text="<%$ Resources:EPEP_SuppliedEnergyResource, AdditionalInfo %>" />
   <dx:ASPxLabel ID="lblClickForInto" runat="server" Text="<%$ Resources:EPEP_SuppliedEnergyResource, ClickForInfo %>" /></p>
<p><dx:ASPxHyperLink ID="lnkNew" runat="server" Text="<%$ Resources:EPEP_SuppliedEnergyResource, AddStream %>" NavigateUrl="javascript:gridEnergyStream.AddNewRow();" /></p>
<dx:ASPxGridView ID="gridEnergyStream" runat="server" ClientInstanceName="gridEnergyStream" KeyFieldName="CaseEnergyStreamID" Width="100%"
    OnRowInserting="gridEnergyStream_RowInserting" OnRowUpdating="gridEnergyStream_RowUpdating" OnRowDeleting="gridEnergyStream_RowDeleting"
    OnRowValidating="gridEnergyStream_RowValidating" OnCustomCallback="gridEnergyStream_Callback">
    <SettingsText EmptyDataRow="<%$ Resources:EPEP_SuppliedEnergyResource, NoStreams %>" />
    <Columns>
        <dx:GridViewCommandColumn Width="80px"><EditButton Visible="true" /><DeleteButton Visible="true" /></dx:GridViewCommandColumn>
        <dx:GridViewDataTextColumn FieldName="EnergyStreamName" Caption="<%$ Resources:EPEP_SuppliedEnergyResource, StreamName %>" />
        <dx:GridViewDataTextColumn FieldName="EnergyStreamTypeID" Caption="<%$ Resources:EPEP_SuppliedEnergyResource, EnergyType %>">
            <DataItemTemplate><%# GetEnergyName(Eval("EnergyStreamTypeID")) %></DataItemTemplate>
        </dx:GridViewDataTextColumn>
        <dx:GridViewDataTextColumn FieldName="UsePerPeriod" Caption="<%$ Resources:EPEP_SuppliedEnergyResource, UsePerPeriod %>">
            <DataItemTemplate><%# Eval("UsePerPeriod", "{0:N2}") %> <%# GetLookupName(Eval("UsePerPeriodUnitID")) %></DataItemTemplate>
        </dx:GridViewDataTextColumn>
        <dx:GridViewDataTextColumn FieldName="Period" Caption="<%$ Resources:EPEP_SuppliedEnergyResource, Period %>">
            <DataItemTemplate><%# GetLookupName(Eval("Period")) %></DataItemTemplate>
        </dx:GridViewDataTextColumn>
        <dx:GridViewDataTextColumn FieldName="CostPerPeriod" Caption="<%$ Resources:EPEP_SuppliedEnergyResource, CostPerPeriod %>">
            <DataItemTemplate><%# GetLookupName(Eval("CostPerPeriodUnitID")) %> <%# Eval("CostPerPeriod", "{0:N2}") %></DataItemTemplate>
        </dx:GridViewDataTextColumn>
        <dx:GridViewDataTextColumn FieldName="FuelType" Caption="<%$ Resources:EPEP_SuppliedEnergyResource, FuelType %>">
            <DataItemTemplate><%# GetFuelName(Eval("FuelType")) %></DataItemTemplate>
        </dx:GridViewDataTextColumn>
        <dx:GridViewDataTextColumn FieldName="HeatingValue" Caption="<%$ Resources:EPEP_SuppliedEnergyResource, HeatingValue %>">
            <DataItemTemplate><%# Eval("HeatingValue") %> <%# GetLookupName(Eval("HeatingValueUnitID")) %></DataItemTemplate>
        </dx:GridViewDataTextColumn>
        <dx:GridViewDataTextColumn FieldName="SteamPressure" Caption="<%$ Resources:EPEP_SuppliedEnergyResource, SteamConditions %>">
            <DataItemTemplate><%# Eval("SteamPressure") %> <%# GetLookupName(Eval("SteamPressureUnitID")) %>
                <%# Eval("SteamTemperature", "{0:0.#}") %> <%# GetLookupName(Eval("SteamTemperatureUnitID")) %></DataItemTemplate>
        </dx:GridViewDataTextColumn>
        <dx:GridViewDataTextColumn FieldName="SourceEnergyFactor" Caption="<%$ Resources:EPEP_SuppliedEnergyResource, SourceEnergyFactor %>" />
        <dx:GridViewDataTextColumn Caption=" " Visible="false" />
    </Columns>
    <Templates>
        <EditForm>
            <table cellpadding="2">
                <tr><td><dx:ASPxLabel ID="lblStreamName" runat="server" Text="<%$ Resources:EPEP_SuppliedEnergyResource, StreamName %>" /></td>
                    <td colspan="2"><dx:ASPxTextBox ID="txtStreamName" runat="server" Width="240px" MaxLength="100" Value='<%# Bind("EnergyStreamName") %>'>
                            <ValidationSettings ValidationGroup="Stream"><RequiredField IsRequired="true" ErrorText="<%$ Resources:EPEP_SuppliedEnergyResource, NameRequired %>" /></ValidationSettings>
                        </dx:ASPxTextBox></td></tr>
                <tr><td><dx:ASPxLabel ID="lblEnergyType" runat="server" Text="<%$ Resources:EPEP_SuppliedEnergyResource, EnergyType %>" /></td>
                    <td colspan="2"><dx:ASPxComboBox ID="ddlEnergyType" runat="server" ClientInstanceName="ddlEnergyType" ValueType="System.Int32" Width="240px"
                            Value='<%# Bind("EnergyStreamTypeID") %>' OnDataBound="ddlEnergyType_DataBound">
                            <Items>
                                <dx:ListEditItem Text="<%$ Resources:EPEP_SuppliedEnergyResource, Electricity %>" Value="5" />
                                <dx:ListEditItem Text="<%$ Resources:EPEP_SuppliedEnergyResource, Fuel %>" Value="6" />
                                <dx:ListEditItem Text="<%$ Resources:EPEP_SuppliedEnergyResource, Steam %>" Value="7" />
                            </Items>
                            <ClientSideEvents SelectedIndexChanged="function(s,e){ gridEnergyStream.PerformCallback('ddlEnergyType'); }" />
                        </dx:ASPxComboBox></td></tr>
                <tr><td><dx:ASPxLabel ID="lblFuelType" runat="server" ClientInstanceName="lblFuelType" Text="<%$ Resources:EPEP_SuppliedEnergyResource, FuelType %>" /></td>
                    <td colspan="2"><dx:ASPxComboBox ID="ddlFuelType" runat="server" ClientInstanceName="ddlFuelType" ValueType="System.Int32" Width="240px"
                            DataSourceID="dsLookupFuel" TextField="Name" ValueField="Fuel_Type_ID" Value='<%# Eval("FuelType") %>' OnDataBound="ddlGeneric_DataBound">
                            <ClientSideEvents SelectedIndexChanged="function(s,e){ gridEnergyStream.PerformCallback('ddlFuelType'); }" />
                        </dx:ASPxComboBox></td></tr>
                <tr><td><dx:ASPxLabel ID="lblUsePerPeriod" runat="server" Text="<%$ Resources:EPEP_SuppliedEnergyResource, UsePerPeriod %>" /></td>
                    <td><dx:ASPxTextBox ID="txtUsePerPeriod" runat="server" Width="120px" Value='<%# Bind("UsePerPeriod") %>'>
                            <ValidationSettings ValidationGroup="Stream" ErrorText="<%$ Resources:EPEP_SuppliedEnergyResource, NumberRequired %>">
                                <RequiredField IsRequired="true" /><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" />
                            </ValidationSettings>
                        </dx:ASPxTextBox></td>
                    <td><dx:ASPxComboBox ID="ddlUsageUnit" runat="server" ClientInstanceName="ddlUsageUnit" ValueType="System.Int32" Width="110px"
                            DataSourceID="dsLookupUnits" TextField="Name" ValueField="Unit_ID" Value='<%# Eval("UsePerPeriodUnitID") %>' OnDataBound="ddlUsage_DataBound">
                            <ClientSideEvents SelectedIndexChanged="function(s,e){ gridEnergyStream.PerformCallback('ddlUsageUnit'); }" />
                        </dx:ASPxComboBox>
                        <dx:ASPxComboBox ID="ddlPeriod" runat="server" ValueType="System.Int32" Width="110px"
                            DataSourceID="dsLookupPeriod" TextField="Long_Name" ValueField="Unit_ID" Value='<%# Bind("Period") %>' OnDataBound="ddlGeneric_DataBound" /></td></tr>
                <tr><td><dx:ASPxLabel ID="lblHHV" runat="server" ClientInstanceName="lblHHV" Text="<%$ Resources:EPEP_SuppliedEnergyResource, HeatingValue %>" /></td>
                    <td><dx:ASPxTextBox ID="txtHHV" runat="server" ClientInstanceName="txtHHV" Width="120px" Value='<%# Eval("HeatingValue") %>' OnDataBound="txtHHV_DataBound">
                            <ValidationSettings ValidationGroup="Stream" ErrorText="<%$ Resources:EPEP_SuppliedEnergyResource, NumberRequired %>">
                                <RequiredField IsRequired="true" /><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" />
                            </ValidationSettings>
                        </dx:ASPxTextBox></td>
                    <td><dx:ASPxComboBox ID="ddlHHV" runat="server" ClientInstanceName="ddlHHV" ValueType="System.Int32" Width="110px"
                            DataSourceID="dsLookupHHV" TextField="Name" ValueField="Unit_ID" Value='<%# Eval("HeatingValueUnitID") %>' OnDataBound="ddlHHV_DataBound">
                            <ClientSideEvents SelectedIndexChanged="function(s,e){ gridEnergyStream.PerformCallback('ddlHHV'); }" />
                        </dx:ASPxComboBox></td></tr>
                <tr><td colspan="3"><dx:ASPxLabel ID="lblUnitMismatch" runat="server" CssClass="Error" Visible="false" Text="<%$ Resources:EPEP_SuppliedEnergyResource, UnitMismatch %>" /></td></tr>
                <tr><td><dx:ASPxLabel ID="lblSteamTemperature" runat="server" ClientInstanceName="lblSteamTemperature" Text="<%$ Resources:EPEP_SuppliedEnergyResource, SteamTemperature %>" /></td>
                    <td><dx:ASPxTextBox ID="txtSteamTemperature" runat="server" ClientInstanceName="txtSteamTemperature" Width="120px" Value='<%# Eval("SteamTemperature") %>'>
                            <ValidationSettings ValidationGroup="Stream" ErrorText="<%$ Resources:EPEP_SuppliedEnergyResource, SteamRequired %>">
                                <RequiredField IsRequired="true" /><RegularExpression ValidationExpression="-?[0-9]*\.?[0-9]+" />
                            </ValidationSettings>
                        </dx:ASPxTextBox></td>
                    <td><dx:ASPxComboBox ID="ddlTemperatureUnit" runat="server" ClientInstanceName="ddlTemperatureUnit" ValueType="System.Int32" Width="110px"
                            DataSourceID="dsLookupTemperature" TextField="Name" ValueField="Unit_ID" Value='<%# Bind("SteamTemperatureUnitID") %>' OnDataBound="ddlGeneric_DataBound" /></td></tr>
                <tr><td><dx:ASPxLabel ID="lblSteamPressure" runat="server" ClientInstanceName="lblSteamPressure" Text="<%$ Resources:EPEP_SuppliedEnergyResource, SteamPressure %>" /></td>
                    <td><dx:ASPxTextBox ID="txtSteamPressure" runat="server" ClientInstanceName="txtSteamPressure" Width="120px" Value='<%# Eval("SteamPressure") %>'>
                            <ValidationSettings ValidationGroup="Stream" ErrorText="<%$ Resources:EPEP_SuppliedEnergyResource, SteamRequired %>">
                                <RequiredField IsRequired="true" /><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" />
                            </ValidationSettings>
                        </dx:ASPxTextBox></td>
                    <td><dx:ASPxComboBox ID="ddlSteamPressure" runat="server" ClientInstanceName="ddlSteamPressure" ValueType="System.Int32" Width="110px"
                            DataSourceID="dsLookupPressure" TextField="Name" ValueField="Unit_ID" Value='<%# Bind("SteamPressureUnitID") %>' OnDataBound="ddlGeneric_DataBound" /></td></tr>
                <tr><td><dx:ASPxLabel ID="lblCostPerPeriod" runat="server" Text="<%$ Resources:EPEP_SuppliedEnergyResource, CostPerPeriod %>" /></td>
                    <td><dx:ASPxTextBox ID="txtCostPerPeriod" runat="server" Width="120px" Value='<%# Bind("CostPerPeriod") %>'>
                            <ValidationSettings ValidationGroup="Stream" ErrorText="<%$ Resources:EPEP_SuppliedEnergyResource, NumberRequired %>">
                                <RequiredField IsRequired="true" /><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" />
                            </ValidationSettings>
                        </dx:ASPxTextBox></td>
                    <td><dx:ASPxComboBox ID="ddlCostUnit" runat="server" ValueType="System.Int32" Width="110px"
                            DataSourceID="dsLookupCost" TextField="Name" ValueField="Unit_ID" Value='<%# Eval("CostPerPeriodUnitID") %>' OnDataBound="ddlGeneric_DataBound" /></td></tr>
                <tr><td><dx:ASPxLabel ID="lblSourceEnergyFactor" runat="server" Text="<%$ Resources:EPEP_SuppliedEnergyResource, SourceEnergyFactor %>" />
                        <a class="tooltip" href="#s3_sef"><asp:Image ID="imgTooltip01" runat="server" ImageUrl="Images/i_tooltip.png" Width="16" Height="16" AlternateText="<%$ Resources:EPEP_TooltipResource, AltText %>" /></a></td>
                    <td colspan="2"><dx:ASPxTextBox ID="txtSourceEnergyFactor" runat="server" Width="120px" Value='<%# Bind("SourceEnergyFactor") %>' OnDataBound="txtSourceEnergyFactor_DataBound">
                            <ValidationSettings ValidationGroup="Stream" ErrorText="<%$ Resources:EPEP_SuppliedEnergyResource, NumberRequired %>">
                                <RequiredField IsRequired="true" /><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" />
                            </ValidationSettings>
                        </dx:ASPxTextBox></td></tr>
                <tr><td colspan="3">
                    <dx:ASPxGridViewTemplateReplacement ID="btnUpdate" runat="server" ReplacementType="EditFormUpdateButton" />
                    <dx:ASPxGridViewTemplateReplacement ID="btnCancel" runat="server" ReplacementType="EditFormCancelButton" /></td></tr>
            </table>
        </EditForm>
    </Templates>
</dx:ASPxGridView>
<div class="Buttons">
    <dx:ASPxButton ID="btnPrev" runat="server" Text="<%$ Resources:EPEP_CaseInformation, Previous %>" CausesValidation="false" OnClick="btnPrev_Click" />
    <dx:ASPxButton ID="btnSaveXML" runat="server" Text="<%$ Resources:EPEP_CaseInformation, SaveToFile %>" CausesValidation="false" OnClick="btnSaveXML_Click" />
    <dx:ASPxButton ID="btnNext" runat="server" Text="<%$ Resources:EPEP_CaseInformation, SaveAndContinue %>" CausesValidation="false" OnClick="btnNext_Click" />
</div>
</div>
<asp:ObjectDataSource ID="dsLookupUnits" runat="server" TypeName="CALTETIA.ePEP.Data.Lookups" SelectMethod="Unit">
    <SelectParameters><asp:Parameter Name="ToolID" Type="Int32" /><asp:Parameter Name="UnitTypeName" Type="String" /></SelectParameters>
</asp:ObjectDataSource>
<asp:ObjectDataSource ID="dsLookupCost" runat="server" TypeName="CALTETIA.ePEP.Data.Lookups" SelectMethod="Unit">
    <SelectParameters><asp:Parameter Name="ToolID" Type="Int32" /><asp:Parameter Name="UnitTypeName" Type="String" DefaultValue="Cost" /></SelectParameters>
</asp:ObjectDataSource>
<asp:ObjectDataSource ID="dsLookupPeriod" runat="server" TypeName="CALTETIA.ePEP.Data.Lookups" SelectMethod="Unit">
    <SelectParameters><asp:Parameter Name="ToolID" Type="Int32" /><asp:Parameter Name="UnitTypeName" Type="String" DefaultValue="Period" /></SelectParameters>
</asp:ObjectDataSource>
<asp:ObjectDataSource ID="dsLookupFuel" runat="server" TypeName="CALTETIA.ePEP.Data.Lookups" SelectMethod="Fuel">
    <SelectParameters><asp:Parameter Name="ToolID" Type="Int32" /></SelectParameters>
</asp:ObjectDataSource>
<asp:ObjectDataSource ID="dsLookupHHV" runat="server" TypeName="CALTETIA.ePEP.Data.Lookups" SelectMethod="Unit">
    <SelectParameters><asp:Parameter Name="ToolID" Type="Int32" /><asp:Parameter Name="UnitTypeName" Type="String" DefaultValue="HeatingValue" /></SelectParameters>
</asp:ObjectDataSource>
<asp:ObjectDataSource ID="dsLookupTemperature" runat="server" TypeName="CALTETIA.ePEP.Data.Lookups" SelectMethod="Unit">
    <SelectParameters><asp:Parameter Name="ToolID" Type="Int32" /><asp:Parameter Name="UnitTypeName" Type="String" DefaultValue="Temperature" /></SelectParameters>
</asp:ObjectDataSource>
<asp:ObjectDataSource ID="dsLookupPressure" runat="server" TypeName="CALTETIA.ePEP.Data.Lookups" SelectMethod="Unit">
    <SelectParameters><asp:Parameter Name="ToolID" Type="Int32" /><asp:Parameter Name="UnitTypeName" Type="String" DefaultValue="Pressure" /></SelectParameters>
</asp:ObjectDataSource>
</form>
</body>
</html>
