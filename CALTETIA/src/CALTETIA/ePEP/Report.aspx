<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Report.aspx.cs" Inherits="CALTETIA.ePEP.Report" %>
<%@ Register Src="Controls/StepNavigator.ascx" TagName="StepNavigator" TagPrefix="uc" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>ePEP - Report</title>
    <link href="../Styles/ePEP.css" rel="stylesheet" type="text/css" />
    <link href="../node_modules/jquery.fancybox/source/jquery.fancybox.css" rel="stylesheet" type="text/css" />
    <script type="text/javascript" src="../node_modules/jquery/tmp/jquery.js"></script>
    <script type="text/javascript" src="../node_modules/jquery.fancybox/source/jquery.fancybox.pack.js"></script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<div class="Page">
<div class="Header"><h1>ePEP</h1></div>
<uc:StepNavigator ID="stepNav" runat="server" />
<p><dx:ASPxLabel ID="lblStepInstructions" runat="server" Text="<%$ Resources:ePEPReportResource, Instructions %>" />
    <asp:HyperLink ID="lnkPrint" runat="server" NavigateUrl="javascript:window.print();" OnLoad="lnkPrint_Load" Text="<%$ Resources:ePEPReportResource, Print %>" /></p>

<div class="CollapsibleContainer">
    <div class="CollapsibleHeader"><div class="ArrowClose"></div><dx:ASPxLabel ID="lblPCTitle" runat="server" Text="<%$ Resources:ePEPReportResource, CaseInformation %>" /></div>
    <asp:Panel ID="pnlCaseInfo" runat="server" CssClass="CollapsibleContent">
        <table>
            <tr><td><dx:ASPxLabel ID="ASPxLabel1" runat="server" Text="<%$ Resources:ePEPReportResource, CaseName %>" /></td><td><dx:ASPxLabel ID="lblCase" runat="server" /></td></tr>
            <tr><td><dx:ASPxLabel ID="ASPxLabel3" runat="server" Text="<%$ Resources:ePEPReportResource, PlantName %>" /></td><td><dx:ASPxLabel ID="lblPlantName" runat="server" /></td></tr>
            <tr><td><dx:ASPxLabel ID="ASPxLabel5" runat="server" Text="<%$ Resources:ePEPReportResource, State %>" /></td><td><dx:ASPxLabel ID="lblState" runat="server" /></td></tr>
            <tr><td><dx:ASPxLabel ID="ASPxLabel7" runat="server" Text="<%$ Resources:ePEPReportResource, County %>" /></td><td><dx:ASPxLabel ID="lblCounty" runat="server" /></td></tr>
            <tr><td><dx:ASPxLabel ID="ASPxLabel9" runat="server" Text="<%$ Resources:ePEPReportResource, Industry %>" /></td><td><dx:ASPxLabel ID="lblIndustry" runat="server" /></td></tr>
            <tr><td><dx:ASPxLabel ID="ASPxLabel11" runat="server" Text="<%$ Resources:ePEPReportResource, ContactName %>" /></td><td><dx:ASPxLabel ID="lblContactName" runat="server" /></td></tr>
            <tr><td><dx:ASPxLabel ID="ASPxLabel2" runat="server" Text="<%$ Resources:ePEPReportResource, ContactEmail %>" /></td><td><dx:ASPxLabel ID="lblContactEmail" runat="server" /></td></tr>
        </table>
    </asp:Panel>
    <div class="Spacer" style="display:none"></div>
</div>

<div class="CollapsibleContainer">
    <div class="CollapsibleHeader"><div class="ArrowClose"></div><dx:ASPxLabel ID="ASPxLabel4" runat="server" Text="<%$ Resources:ePEPReportResource, EnergyUseTitle %>" /></div>
    <asp:Panel ID="pnlEnergyUse" runat="server" CssClass="CollapsibleContent">
        <dx:ASPxGridView ID="gvAnnualUse" runat="server" OnCustomColumnDisplayText="gvAnnualUse_CustomColumnDisplayText">
            <Columns>
                <dx:GridViewDataTextColumn FieldName="EnergyStream" Caption="<%$ Resources:ePEPReportResource, EnergyType %>" />
                <dx:GridViewDataTextColumn FieldName="AnnualUsage" Caption="<%$ Resources:ePEPReportResource, AnnualEnergyUse %>" CellStyle-HorizontalAlign="Right" />
                <dx:GridViewDataTextColumn FieldName="AnnualCost" Caption="<%$ Resources:ePEPReportResource, AnnualCost %>" CellStyle-HorizontalAlign="Right">
                    <PropertiesTextEdit DisplayFormatString="{0:N0}" />
                </dx:GridViewDataTextColumn>
                <dx:GridViewDataTextColumn FieldName="PrimaryUsage" Caption="<%$ Resources:ePEPReportResource, PrimaryEnergyUse %>" CellStyle-HorizontalAlign="Right" />
            </Columns>
        </dx:ASPxGridView>
        <table><tr>
            <td><dxc:WebChartControl ID="dxChartAnnualCost" runat="server" Width="460px" Height="300px">
                <Series><dxc:Series Name="Cost" /></Series>
            </dxc:WebChartControl></td>
            <td><dxc:WebChartControl ID="dxChartAnnualUsage" runat="server" Width="460px" Height="300px" OnCustomDrawSeriesPoint="dxChartAnnualUsage_CustomDrawSeriesPoint">
                <Series><dxc:Series Name="Usage" Color="#9bbb59" /></Series>
            </dxc:WebChartControl></td>
        </tr></table>
    </asp:Panel>
    <div class="Spacer" style="display:none"></div>
</div>

<div class="CollapsibleContainer">
    <div class="CollapsibleHeader"><div class="ArrowClose"></div><dx:ASPxLabel ID="ASPxLabel10" runat="server" Text="<%$ Resources:ePEPReportResource, ProductionTitle %>" /></div>
    <asp:Panel ID="pnlProduction" runat="server" CssClass="CollapsibleContent">
        <dx:ASPxGridView ID="gvProduction" runat="server" OnHtmlDataCellPrepared="gvProduction_HtmlPrepared">
            <SettingsText EmptyDataRow="<%$ Resources:ePEPReportResource, NoProduction %>" />
            <Columns>
                <dx:GridViewDataTextColumn FieldName="StreamName" Caption="<%$ Resources:ePEPReportResource, ProductionStream %>" />
                <dx:GridViewDataTextColumn FieldName="Quantity" Caption="<%$ Resources:ePEPReportResource, Quantity %>" CellStyle-HorizontalAlign="Right">
                    <PropertiesTextEdit DisplayFormatString="{0:N0}" />
                </dx:GridViewDataTextColumn>
                <dx:GridViewDataTextColumn FieldName="PercentConsumption" Caption="<%$ Resources:ePEPReportResource, PercentConsumption %>" CellStyle-HorizontalAlign="Right" />
                <dx:GridViewDataTextColumn FieldName="EnergyUse" Caption="<%$ Resources:ePEPReportResource, ProductionEnergyUse %>" CellStyle-HorizontalAlign="Right">
                    <PropertiesTextEdit DisplayFormatString="{0:N1}" />
                </dx:GridViewDataTextColumn>
                <dx:GridViewDataTextColumn FieldName="UsePerUnit" Caption="<%$ Resources:ePEPReportResource, UsePerUnit %>" CellStyle-HorizontalAlign="Right">
                    <PropertiesTextEdit DisplayFormatString="{0:N3}" />
                </dx:GridViewDataTextColumn>
            </Columns>
        </dx:ASPxGridView>
    </asp:Panel>
    <div class="Spacer" style="display:none"></div>
</div>

<div class="CollapsibleContainer">
    <div class="CollapsibleHeader"><div class="ArrowClose"></div><dx:ASPxLabel ID="ASPxLabel6" runat="server" Text="<%$ Resources:ePEPReportResource, SavingsTitle %>" /></div>
    <asp:Panel ID="pnlSavings" runat="server" CssClass="CollapsibleContent">
        <p><asp:Literal ID="ltlLinkSavings" runat="server" Text="<%$ Resources:ePEPReportResource, LinkSavings %>" /></p>
        <dx:ASPxGridView ID="gvPotentialSavings" runat="server" OnCustomColumnDisplayText="gvPotentialSavings_CustomColumnDisplayText">
            <Columns>
                <dx:GridViewDataTextColumn FieldName="FormattedSystemName" Caption="<%$ Resources:ePEPReportResource, EnergySystem %>" />
                <dx:GridViewDataTextColumn FieldName="TotalUsage" Caption="<%$ Resources:ePEPReportResource, SystemEnergyUse %>" CellStyle-HorizontalAlign="Right" />
                <dx:GridViewDataTextColumn FieldName="OppScore" Caption="<%$ Resources:ePEPReportResource, SavingsOpportunity %>" />
                <dx:GridViewDataTextColumn FieldName="PercentSavings" Caption="<%$ Resources:ePEPReportResource, PercentSavings %>" CellStyle-HorizontalAlign="Right">
                    <PropertiesTextEdit DisplayFormatString="{0:N1}" />
                </dx:GridViewDataTextColumn>
                <dx:GridViewDataTextColumn FieldName="UsageSavings" Caption="<%$ Resources:ePEPReportResource, UsageSavings %>" CellStyle-HorizontalAlign="Right" />
            </Columns>
        </dx:ASPxGridView>
        <dxc:WebChartControl ID="dxChartSavings" runat="server" Width="920px" Height="320px">
            <Series><dxc:Series Name="Savings" Color="#c0504d" /></Series>
            <Diagram>
                <AxisX><Title Text="<%$ Resources:ePEPReportResource, EnergySystem %>" /></AxisX>
                <AxisY><Title Text="<%$ Resources:ePEPReportResource, UsageSavings %>" /></AxisY>
            </Diagram>
        </dxc:WebChartControl>
    </asp:Panel>
    <div class="Spacer" style="display:none"></div>
</div>

<div class="CollapsibleContainer">
    <div class="CollapsibleHeader"><div class="ArrowClose"></div><dx:ASPxLabel ID="lblCO2SavingsHeader" runat="server" Text="<%$ Resources:ePEPReportResource, CO2Title %>" /></div>
    <asp:Panel ID="pnlCO2Savings" runat="server" CssClass="CollapsibleContent">
        <p><dx:ASPxLabel ID="lblCO2Explanation" runat="server" Text="<%$ Resources:ePEPReportResource, CO2Explanation %>" /></p>
        <ul>
            <li><dx:ASPxLabel ID="lblCO2Savings_Electricity" runat="server" /></li>
            <li><dx:ASPxLabel ID="lblCO2Savings_Fuel" runat="server" /></li>
            <li><dx:ASPxLabel ID="lblCO2Savings_Steam" runat="server" /></li>
        </ul>
        <p><dx:ASPxLabel ID="lblCO2Footnote" runat="server" Font-Size="Smaller" Text="<%$ Resources:ePEPReportResource, CO2Footnote %>" /></p>
    </asp:Panel>
    <div class="Spacer" style="display:none"></div>
</div>

<div class="CollapsibleContainer">
    <div class="CollapsibleHeader"><div class="ArrowClose"></div><dx:ASPxLabel ID="ASPxLabel8" runat="server" Text="<%$ Resources:ePEPReportResource, NextStepsTitle %>" /></div>
    <asp:Panel ID="pnlNextSteps" runat="server" CssClass="CollapsibleContent">
        <p><asp:Literal ID="ltlPortfolioLink" runat="server" Text="<%$ Resources:ePEPReportResource, PortfolioLink %>" /></p>
        <dx:ASPxGridView ID="gvNextSteps" runat="server">
            <Columns>
                <dx:GridViewDataTextColumn FieldName="Action_Category" Caption="<%$ Resources:ePEPReportResource, ActionCategory %>" />
                <dx:GridViewDataTextColumn FieldName="Action_Title" Caption="<%$ Resources:ePEPReportResource, ActionTitle %>" />
                <dx:GridViewDataTextColumn FieldName="Action_Description" Caption="<%$ Resources:ePEPReportResource, ActionDescription %>" />
            </Columns>
        </dx:ASPxGridView>
    </asp:Panel>
    <div class="Spacer" style="display:none"></div>
</div>

<div class="Buttons">
    <dx:ASPxButton ID="btnPrev" runat="server" Text="<%$ Resources:EPEP_CaseInformation, Previous %>" CausesValidation="false" OnClick="btnPrev_Click" />
    <dx:ASPxButton ID="btnSaveXML" runat="server" Text="<%$ Resources:EPEP_CaseInformation, SaveToFile %>" CausesValidation="false" OnClick="btnSaveXML_Click" />
</div>
</div>
</form>
</body>
</html>
