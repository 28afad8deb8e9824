<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="StepNavigator.ascx.cs" Inherits="CALTETIA.ePEP.Controls.StepNavigator" %>
<div class="StepNavigator">
    <asp:ImageButton ID="lnkStep01" runat="server" CommandArgument="1" OnCommand="lnkStep_Click" CausesValidation="false" Width="100" Height="24" AlternateText="1" ToolTip="Step 1: Case information" />
    <asp:ImageButton ID="lnkStep02" runat="server" CommandArgument="2" OnCommand="lnkStep_Click" CausesValidation="false" Width="100" Height="24" AlternateText="2" ToolTip="Step 2: Energy systems" />
    <asp:ImageButton ID="lnkStep03" runat="server" CommandArgument="3" OnCommand="lnkStep_Click" CausesValidation="false" Width="100" Height="24" AlternateText="3" ToolTip="Step 3: Score cards" />
    <asp:ImageButton ID="lnkStep04" runat="server" CommandArgument="4" OnCommand="lnkStep_Click" CausesValidation="false" Width="100" Height="24" AlternateText="4" ToolTip="Step 4: Production" />
    <asp:ImageButton ID="lnkStep05" runat="server" CommandArgument="5" OnCommand="lnkStep_Click" CausesValidation="false" Width="100" Height="24" AlternateText="5" ToolTip="Step 5: Supplied energy" />
    <asp:ImageButton ID="lnkStep06" runat="server" CommandArgument="6" OnCommand="lnkStep_Click" CausesValidation="false" Width="100" Height="24" AlternateText="6" ToolTip="Step 6: Energy distribution" />
    <asp:ImageButton ID="lnkStep07" runat="server" CommandArgument="7" OnCommand="lnkStep_Click" CausesValidation="false" Width="100" Height="24" AlternateText="7" ToolTip="Step 7: Savings opportunities" />
    <asp:ImageButton ID="lnkStep08" runat="server" CommandArgument="8" OnCommand="lnkStep_Click" CausesValidation="false" Width="100" Height="24" AlternateText="8" ToolTip="Step 8: Report" />
    <asp:Label ID="lblStepTitle" runat="server" CssClass="StepTitle" />
</div>
