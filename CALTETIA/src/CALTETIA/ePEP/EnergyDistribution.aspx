<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="EnergyDistribution.aspx.cs" Inherits="CALTETIA.ePEP.EnergyDistribution" %>
<%@ Register Src="Controls/StepNavigator.ascx" TagName="StepNavigator" TagPrefix="uc" %>
<%@ Register Src="Controls/CaseInfoDisplay.ascx" TagName="CaseInfoDisplay" TagPrefix="uc" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
    <title>ePEP - Energy distribution</title>
    <link href="../Styles/ePEP.css" rel="stylesheet" type="text/css" />
    <link href="../node_modules/jquery.fancybox/source/jquery.fancybox.css" rel="stylesheet" type="text/css" />
    <script type="text/javascript" src="../node_modules/jquery/tmp/jquery.js"></script>
    <script type="text/javascript" src="../node_modules/jquery.fancybox/source/jquery.fancybox.pack.js"></script>
    <script type="text/javascript">
        // A usage or percent box changed: the editor's panel recalculates its pair and Other ("streamID,boxID").
        function distChanged(s, box) { if (s.Validate()) cbpnlEditor.PerformCallback(distStreamID + ',' + box); }
    </script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<div class="Tooltip">
    <div id="offline"><asp:Literal ID="litToolTip00" runat="server" Text="<%$ Resources:EPEP_TooltipResource, Offline %>" /></div>
    <div id="s6_allitems"><asp:Literal ID="litTooltip01" runat="server" Text="<%$ Resources:EPEP_TooltipResource, s6_allitems %>" /></div>
</div>
<div class="Page">
<div class="Header"><h1>ePEP</h1></div>
<uc:StepNavigator ID="stepNav" runat="server" OnStepChanged="stepNav_StepChanged" />
<uc:CaseInfoDisplay ID="caseInfo" runat="server" />
<p><dx:ASPxLabel ID="lblStepInstructions" runat="server" Text="<%$ Resources:EPEP_EnergyUseDistributionResource, Instructions %>" /></p>
<p><dx:ASPxLabel ID="lblAdditionalInfo" runat="server" Text="<%$ Resources:EPEP_EnergyUseDistributionResource, AdditionalInfo %>" />
   <dx:ASPxLabel ID="lblClickForInfo" runat="server" Text="<%$ Resources:EPEP_EnergyUseDistributionResource, ClickForInfo %>" />
   <a class="tooltip" href="#s6_allitems"><asp:Image ID="imgTooltip01" runat="server" ImageUrl="Images/i_tooltip.png" Width="16" Height="16" AlternateText="<%$ Resources:EPEP_TooltipResource, AltText %>" /></a></p>
<dx:ASPxGridView ID="gridMaster" runat="server" ClientInstanceName="gridMaster" KeyFieldName="CaseEnergyStreamID" Width="100%">
    <SettingsDetail ShowDetailRow="true" AllowOnlyOneMasterRowExpanded="true" />
    <SettingsText EmptyDataRow="<%$ Resources:EPEP_EnergyUseDistributionResource, NoStreams %>" />
    <Columns>
        <dx:GridViewDataTextColumn FieldName="CaseEnergyStreamName" Caption="<%$ Resources:EPEP_EnergyUseDistributionResource, EnergyStream %>" />
        <dx:GridViewDataTextColumn FieldName="TotalAnnualQuantity" Caption="<%$ Resources:EPEP_EnergyUseDistributionResource, AnnualUse %>">
            <DataItemTemplate><%# Eval("TotalAnnualQuantity", "{0:N2}") %> <%# GetLookupName(Eval("AnnualQuantityUnitID")) %></DataItemTemplate>
        </dx:GridViewDataTextColumn>
    </Columns>
    <Templates>
        <DetailRow>
            <dx:ASPxGridView ID="gridEnergyDist" runat="server" KeyFieldName="CaseEnergyStreamID" Width="100%"
                OnBeforePerformDataSelect="gridEnergyDist_DataSelect" OnRowUpdating="gridEnergyStream_RowUpdating" OnRowValidating="gridEnergyDist_RowValidating">
                <Columns>
                    <dx:GridViewCommandColumn><EditButton Visible="true" /></dx:GridViewCommandColumn>
                    <dx:GridViewDataTextColumn FieldName="CombinedHeatAndPower" Caption="<%$ Resources:ePEPReportResource, CombinedHeatPower %>"><PropertiesTextEdit DisplayFormatString="{0:N0}" /></dx:GridViewDataTextColumn>
                    <dx:GridViewDataTextColumn FieldName="CompressedAir" Caption="<%$ Resources:ePEPReportResource, CompressedAir %>"><PropertiesTextEdit DisplayFormatString="{0:N0}" /></dx:GridViewDataTextColumn>
                    <dx:GridViewDataTextColumn FieldName="ElectrochemicalProcesses" Caption="<%$ Resources:ePEPReportResource, Electrochemical %>"><PropertiesTextEdit DisplayFormatString="{0:N0}" /></dx:GridViewDataTextColumn>
                    <dx:GridViewDataTextColumn FieldName="FansAndBlowers" Caption="<%$ Resources:ePEPReportResource, Fans %>"><PropertiesTextEdit DisplayFormatString="{0:N0}" /></dx:GridViewDataTextColumn>
                    <dx:GridViewDataTextColumn FieldName="IndustrialFacilities" Caption="<%$ Resources:ePEPReportResource, Industrial %>"><PropertiesTextEdit DisplayFormatString="{0:N0}" /></dx:GridViewDataTextColumn>
                    <dx:GridViewDataTextColumn FieldName="MaterialsHandling" Caption="<%$ Resources:ePEPReportResource, MaterialsHandling %>"><PropertiesTextEdit DisplayFormatString="{0:N0}" /></dx:GridViewDataTextColumn>
                    <dx:GridViewDataTextColumn FieldName="MaterialsProcessing" Caption="<%$ Resources:ePEPReportResource, MaterialsProcessing %>"><PropertiesTextEdit DisplayFormatString="{0:N0}" /></dx:GridViewDataTextColumn>
                    <dx:GridViewDataTextColumn FieldName="ProcessCooling" Caption="<%$ Resources:ePEPReportResource, ProcessCooling %>"><PropertiesTextEdit DisplayFormatString="{0:N0}" /></dx:GridViewDataTextColumn>
                    <dx:GridViewDataTextColumn FieldName="ProcessHeating" Caption="<%$ Resources:ePEPReportResource, ProcessHeating %>"><PropertiesTextEdit DisplayFormatString="{0:N0}" /></dx:GridViewDataTextColumn>
                    <dx:GridViewDataTextColumn FieldName="Pumps" Caption="<%$ Resources:ePEPReportResource, Pumps %>"><PropertiesTextEdit DisplayFormatString="{0:N0}" /></dx:GridViewDataTextColumn>
                    <dx:GridViewDataTextColumn FieldName="SteamGeneration" Caption="<%$ Resources:ePEPReportResource, SteamGen %>"><PropertiesTextEdit DisplayFormatString="{0:N0}" /></dx:GridViewDataTextColumn>
                    <dx:GridViewDataTextColumn FieldName="Other" Caption="<%$ Resources:ePEPReportResource, Other %>"><PropertiesTextEdit DisplayFormatString="{0:N0}" /></dx:GridViewDataTextColumn>
                </Columns>
                <Templates>
                    <EditForm>
                        <dx:ASPxCallbackPanel ID="cbpnlEditor" runat="server" ClientInstanceName="cbpnlEditor" OnCallback="cbpnlEditor_Callback">
                        <script type="text/javascript">var distStreamID = '<asp:Literal ID="litStreamID" runat="server" Text='<%# Eval("CaseEnergyStreamID") %>' />';</script>
                        <table cellpadding="2">
                        <tr><th></th><th><dx:ASPxLabel ID="lblUsage" runat="server" Text="<%$ Resources:EPEP_EnergyUseDistributionResource, Usage %>" /> (<asp:Literal ID="litUnit" runat="server" Text='<%# GetLookupName(Eval("AnnualQuantityUnitID")) %>' />)</th>
                            <th><dx:ASPxLabel ID="lblPercent" runat="server" Text="<%$ Resources:EPEP_EnergyUseDistributionResource, Percent %>" /></th></tr>
                        <asp:PlaceHolder ID="phCHP" runat="server" Visible='<%# SystemSelected("CombinedHeatAndPower") %>'>
                        <tr><td><dx:ASPxLabel ID="lblCHP" runat="server" Text="<%$ Resources:ePEPReportResource, CombinedHeatPower %>" /></td>
                            <td><dx:ASPxTextBox ID="txtCHPUsage" runat="server" Width="110px" Value='<%# Eval("CombinedHeatAndPower") %>' ClientSideEvents-TextChanged="function(s,e){ distChanged(s, 'txtCHPUsage'); }">
                                    <ValidationSettings ErrorText="<%$ Resources:EPEP_EnergyUseDistributionResource, NumberRequired %>"><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" /></ValidationSettings></dx:ASPxTextBox></td>
                            <td><dx:ASPxTextBox ID="txtCHPPercent" runat="server" Width="70px" Value='<%# string.Format("{0:0.##}", CalculatePercent(Eval("CombinedHeatAndPower"), Eval("TotalAnnualQuantity"))) %>' ClientSideEvents-TextChanged="function(s,e){ distChanged(s, 'txtCHPPercent'); }">
                                    <ValidationSettings ErrorText="<%$ Resources:EPEP_EnergyUseDistributionResource, NumberRequired %>"><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" /></ValidationSettings></dx:ASPxTextBox></td></tr>
                        </asp:PlaceHolder>
                        <asp:PlaceHolder ID="phCA" runat="server" Visible='<%# SystemSelected("CompressedAir") %>'>
                        <tr><td><dx:ASPxLabel ID="lblCA" runat="server" Text="<%$ Resources:ePEPReportResource, CompressedAir %>" /></td>
                            <td><dx:ASPxTextBox ID="txtCAUsage" runat="server" Width="110px" Value='<%# Eval("CompressedAir") %>' ClientSideEvents-TextChanged="function(s,e){ distChanged(s, 'txtCAUsage'); }">
                                    <ValidationSettings ErrorText="<%$ Resources:EPEP_EnergyUseDistributionResource, NumberRequired %>"><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" /></ValidationSettings></dx:ASPxTextBox></td>
                            <td><dx:ASPxTextBox ID="txtCAPercent" runat="server" Width="70px" Value='<%# string.Format("{0:0.##}", CalculatePercent(Eval("CompressedAir"), Eval("TotalAnnualQuantity"))) %>' ClientSideEvents-TextChanged="function(s,e){ distChanged(s, 'txtCAPercent'); }">
                                    <ValidationSettings ErrorText="<%$ Resources:EPEP_EnergyUseDistributionResource, NumberRequired %>"><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" /></ValidationSettings></dx:ASPxTextBox></td></tr>
                        </asp:PlaceHolder>
                        <asp:PlaceHolder ID="phECP" runat="server" Visible='<%# SystemSelected("ElectrochemicalProcesses") %>'>
                        <tr><td><dx:ASPxLabel ID="lblECP" runat="server" Text="<%$ Resources:ePEPReportResource, Electrochemical %>" /></td>
                            <td><dx:ASPxTextBox ID="txtECPUsage" runat="server" Width="110px" Value='<%# Eval("ElectrochemicalProcesses") %>' ClientSideEvents-TextChanged="function(s,e){ distChanged(s, 'txtECPUsage'); }">
                                    <ValidationSettings ErrorText="<%$ Resources:EPEP_EnergyUseDistributionResource, NumberRequired %>"><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" /></ValidationSettings></dx:ASPxTextBox></td>
                            <td><dx:ASPxTextBox ID="txtECPPercent" runat="server" Width="70px" Value='<%# string.Format("{0:0.##}", CalculatePercent(Eval("ElectrochemicalProcesses"), Eval("TotalAnnualQuantity"))) %>' ClientSideEvents-TextChanged="function(s,e){ distChanged(s, 'txtECPPercent'); }">
                                    <ValidationSettings ErrorText="<%$ Resources:EPEP_EnergyUseDistributionResource, NumberRequired %>"><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" /></ValidationSettings></dx:ASPxTextBox></td></tr>
                        </asp:PlaceHolder>
                        <asp:PlaceHolder ID="phFans" runat="server" Visible='<%# SystemSelected("FansAndBlowers") %>'>
                        <tr><td><dx:ASPxLabel ID="lblFans" runat="server" Text="<%$ Resources:ePEPReportResource, Fans %>" /></td>
                            <td><dx:ASPxTextBox ID="txtFansUsage" runat="server" Width="110px" Value='<%# Eval("FansAndBlowers") %>' ClientSideEvents-TextChanged="function(s,e){ distChanged(s, 'txtFansUsage'); }">
                                    <ValidationSettings ErrorText="<%$ Resources:EPEP_EnergyUseDistributionResource, NumberRequired %>"><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" /></ValidationSettings></dx:ASPxTextBox></td>
                            <td><dx:ASPxTextBox ID="txtFansPercent" runat="server" Width="70px" Value='<%# string.Format("{0:0.##}", CalculatePercent(Eval("FansAndBlowers"), Eval("TotalAnnualQuantity"))) %>' ClientSideEvents-TextChanged="function(s,e){ distChanged(s, 'txtFansPercent'); }">
                                    <ValidationSettings ErrorText="<%$ Resources:EPEP_EnergyUseDistributionResource, NumberRequired %>"><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" /></ValidationSettings></dx:ASPxTextBox></td></tr>
                        </asp:PlaceHolder>
                        <asp:PlaceHolder ID="phIF" runat="server" Visible='<%# SystemSelected("IndustrialFacilities") %>'>
                        <tr><td><dx:ASPxLabel ID="lblIF" runat="server" Text="<%$ Resources:ePEPReportResource, Industrial %>" /></td>
                            <td><dx:ASPxTextBox ID="txtIFUsage" runat="server" Width="110px" Value='<%# Eval("IndustrialFacilities") %>' ClientSideEvents-TextChanged="function(s,e){ distChanged(s, 'txtIFUsage'); }">
                                    <ValidationSettings ErrorText="<%$ Resources:EPEP_EnergyUseDistributionResource, NumberRequired %>"><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" /></ValidationSettings></dx:ASPxTextBox></td>
                            <td><dx:ASPxTextBox ID="txtIFPercent" runat="server" Width="70px" Value='<%# string.Format("{0:0.##}", CalculatePercent(Eval("IndustrialFacilities"), Eval("TotalAnnualQuantity"))) %>' ClientSideEvents-TextChanged="function(s,e){ distChanged(s, 'txtIFPercent'); }">
                                    <ValidationSettings ErrorText="<%$ Resources:EPEP_EnergyUseDistributionResource, NumberRequired %>"><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" /></ValidationSettings></dx:ASPxTextBox></td></tr>
                        </asp:PlaceHolder>
                        <asp:PlaceHolder ID="phMH" runat="server" Visible='<%# SystemSelected("MaterialsHandling") %>'>
                        <tr><td><dx:ASPxLabel ID="lblMH" runat="server" Text="<%$ Resources:ePEPReportResource, MaterialsHandling %>" /></td>
                            <td><dx:ASPxTextBox ID="txtMHUsage" runat="server" Width="110px" Value='<%# Eval("MaterialsHandling") %>' ClientSideEvents-TextChanged="function(s,e){ distChanged(s, 'txtMHUsage'); }">
                                    <ValidationSettings ErrorText="<%$ Resources:EPEP_EnergyUseDistributionResource, NumberRequired %>"><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" /></ValidationSettings></dx:ASPxTextBox></td>
                            <td><dx:ASPxTextBox ID="txtMHPercent" runat="server" Width="70px" Value='<%# string.Format("{0:0.##}", CalculatePercent(Eval("MaterialsHandling"), Eval("TotalAnnualQuantity"))) %>' ClientSideEvents-TextChanged="function(s,e){ distChanged(s, 'txtMHPercent'); }">
                                    <ValidationSettings ErrorText="<%$ Resources:EPEP_EnergyUseDistributionResource, NumberRequired %>"><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" /></ValidationSettings></dx:ASPxTextBox></td></tr>
                        </asp:PlaceHolder>
                        <asp:PlaceHolder ID="phMP" runat="server" Visible='<%# SystemSelected("MaterialsProcessing") %>'>
                        <tr><td><dx:ASPxLabel ID="lblMP" runat="server" Text="<%$ Resources:ePEPReportResource, MaterialsProcessing %>" /></td>
                            <td><dx:ASPxTextBox ID="txtMPUsage" runat="server" Width="110px" Value='<%# Eval("MaterialsProcessing") %>' ClientSideEvents-TextChanged="function(s,e){ distChanged(s, 'txtMPUsage'); }">
                                    <ValidationSettings ErrorText="<%$ Resources:EPEP_EnergyUseDistributionResource, NumberRequired %>"><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" /></ValidationSettings></dx:ASPxTextBox></td>
                            <td><dx:ASPxTextBox ID="txtMPPercent" runat="server" Width="70px" Value='<%# string.Format("{0:0.##}", CalculatePercent(Eval("MaterialsProcessing"), Eval("TotalAnnualQuantity"))) %>' ClientSideEvents-TextChanged="function(s,e){ distChanged(s, 'txtMPPercent'); }">
                                    <ValidationSettings ErrorText="<%$ Resources:EPEP_EnergyUseDistributionResource, NumberRequired %>"><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" /></ValidationSettings></dx:ASPxTextBox></td></tr>
                        </asp:PlaceHolder>
                        <asp:PlaceHolder ID="phPC" runat="server" Visible='<%# SystemSelected("ProcessCooling") %>'>
                        <tr><td><dx:ASPxLabel ID="lblPC" runat="server" Text="<%$ Resources:ePEPReportResource, ProcessCooling %>" /></td>
                            <td><dx:ASPxTextBox ID="txtPCUsage" runat="server" Width="110px" Value='<%# Eval("ProcessCooling") %>' ClientSideEvents-TextChanged="function(s,e){ distChanged(s, 'txtPCUsage'); }">
                                    <ValidationSettings ErrorText="<%$ Resources:EPEP_EnergyUseDistributionResource, NumberRequired %>"><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" /></ValidationSettings></dx:ASPxTextBox></td>
                            <td><dx:ASPxTextBox ID="txtPCPercent" runat="server" Width="70px" Value='<%# string.Format("{0:0.##}", CalculatePercent(Eval("ProcessCooling"), Eval("TotalAnnualQuantity"))) %>' ClientSideEvents-TextChanged="function(s,e){ distChanged(s, 'txtPCPercent'); }">
                                    <ValidationSettings ErrorText="<%$ Resources:EPEP_EnergyUseDistributionResource, NumberRequired %>"><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" /></ValidationSettings></dx:ASPxTextBox></td></tr>
                        </asp:PlaceHolder>
                        <asp:PlaceHolder ID="phPH" runat="server" Visible='<%# SystemSelected("ProcessHeating") %>'>
                        <tr><td><dx:ASPxLabel ID="lblPH" runat="server" Text="<%$ Resources:ePEPReportResource, ProcessHeating %>" /></td>
                            <td><dx:ASPxTextBox ID="txtPHUsage" runat="server" Width="110px" Value='<%# Eval("ProcessHeating") %>' ClientSideEvents-TextChanged="function(s,e){ distChanged(s, 'txtPHUsage'); }">
                                    <ValidationSettings ErrorText="<%$ Resources:EPEP_EnergyUseDistributionResource, NumberRequired %>"><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" /></ValidationSettings></dx:ASPxTextBox></td>
                            <td><dx:ASPxTextBox ID="txtPHPercent" runat="server" Width="70px" Value='<%# string.Format("{0:0.##}", CalculatePercent(Eval("ProcessHeating"), Eval("TotalAnnualQuantity"))) %>' ClientSideEvents-TextChanged="function(s,e){ distChanged(s, 'txtPHPercent'); }">
                                    <ValidationSettings ErrorText="<%$ Resources:EPEP_EnergyUseDistributionResource, NumberRequired %>"><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" /></ValidationSettings></dx:ASPxTextBox></td></tr>
                        </asp:PlaceHolder>
                        <asp:PlaceHolder ID="phPumps" runat="server" Visible='<%# SystemSelected("Pumps") %>'>
                        <tr><td><dx:ASPxLabel ID="lblPumps" runat="server" Text="<%$ Resources:ePEPReportResource, Pumps %>" /></td>
                            <td><dx:ASPxTextBox ID="txtPumpsUsage" runat="server" Width="110px" Value='<%# Eval("Pumps") %>' ClientSideEvents-TextChanged="function(s,e){ distChanged(s, 'txtPumpsUsage'); }">
                                    <ValidationSettings ErrorText="<%$ Resources:EPEP_EnergyUseDistributionResource, NumberRequired %>"><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" /></ValidationSettings></dx:ASPxTextBox></td>
                            <td><dx:ASPxTextBox ID="txtPumpsPercent" runat="server" Width="70px" Value='<%# string.Format("{0:0.##}", CalculatePercent(Eval("Pumps"), Eval("TotalAnnualQuantity"))) %>' ClientSideEvents-TextChanged="function(s,e){ distChanged(s, 'txtPumpsPercent'); }">
                                    <ValidationSettings ErrorText="<%$ Resources:EPEP_EnergyUseDistributionResource, NumberRequired %>"><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" /></ValidationSettings></dx:ASPxTextBox></td></tr>
                        </asp:PlaceHolder>
                        <asp:PlaceHolder ID="phSGE" runat="server" Visible='<%# SystemSelected("SteamGenerationEquipment") %>'>
                        <tr><td><dx:ASPxLabel ID="lblSGE" runat="server" Text="<%$ Resources:ePEPReportResource, SteamGen %>" /></td>
                            <td><dx:ASPxTextBox ID="txtSGEUsage" runat="server" Width="110px" Value='<%# Eval("SteamGeneration") %>' ClientSideEvents-TextChanged="function(s,e){ distChanged(s, 'txtSGEUsage'); }">
                                    <ValidationSettings ErrorText="<%$ Resources:EPEP_EnergyUseDistributionResource, NumberRequired %>"><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" /></ValidationSettings></dx:ASPxTextBox></td>
                            <td><dx:ASPxTextBox ID="txtSGEPercent" runat="server" Width="70px" Value='<%# string.Format("{0:0.##}", CalculatePercent(Eval("SteamGeneration"), Eval("TotalAnnualQuantity"))) %>' ClientSideEvents-TextChanged="function(s,e){ distChanged(s, 'txtSGEPercent'); }">
                                    <ValidationSettings ErrorText="<%$ Resources:EPEP_EnergyUseDistributionResource, NumberRequired %>"><RegularExpression ValidationExpression="[0-9]*\.?[0-9]+" /></ValidationSettings></dx:ASPxTextBox></td></tr>
                        </asp:PlaceHolder>
                        <tr><td><dx:ASPxLabel ID="lblOther" runat="server" Text="<%$ Resources:ePEPReportResource, Other %>" /></td>
                            <td><dx:ASPxLabel ID="lblOtherUsage" runat="server" Text='<%# Eval("Other", "{0:N2}") %>' /></td>
                            <td><dx:ASPxLabel ID="lblOtherPercent" runat="server" Text='<%# string.Format("{0:P1}", CalculatePercent(Eval("Other"), Eval("TotalAnnualQuantity")) / 100) %>' /></td></tr>
                        <tr><td><dx:ASPxLabel ID="lblTotal" runat="server" Text="<%$ Resources:EPEP_EnergyUseDistributionResource, Total %>" /></td>
                            <td colspan="2"><asp:Literal ID="litTotal" runat="server" Text='<%# Eval("TotalAnnualQuantity", "{0:N2}") %>' />
                                <dx:ASPxLabel ID="lblHiddenTotal" runat="server" ClientVisible="false" Text='<%# Eval("TotalAnnualQuantity") %>' /></td></tr>
                        </table>
                        </dx:ASPxCallbackPanel>
                        <dx:ASPxButton ID="btnReset" runat="server" Text="<%$ Resources:EPEP_EnergyUseDistributionResource, Reset %>" AutoPostBack="false" CausesValidation="false"
                            ClientSideEvents-Click="function(s,e){ cbpnlEditor.PerformCallback(distStreamID + ',RESET'); }" />
                        <dx:ASPxGridViewTemplateReplacement ID="btnUpdate" runat="server" ReplacementType="EditFormUpdateButton" />
                        <dx:ASPxGridViewTemplateReplacement ID="btnCancel" runat="server" ReplacementType="EditFormCancelButton" />
                    </EditForm>
                </Templates>
            </dx:ASPxGridView>
        </DetailRow>
    </Templates>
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
