/*
 * Builds the final report page for the current case from the case XML the base page holds,
 * rebuilding a CaseFile on every request and then filling the case details, annual energy use and
 * production grids, the cost and usage charts, the potential savings grid and chart, the CO2
 * savings text and the next-steps grid. The bind methods share state through _currentCase,
 * _savingsTable and _usageTable, so their order in Page_Load matters. Event handlers format small
 * usage values, gray out calculated percentages, send the user back to step seven through the step
 * navigator, and stream the case XML to the client as a download.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;
using CALTETIA.ePEP.Business;
using CALTETIA.ePEP.Data;
using CALTETIA.ePEP.Controls;
using DevExpress.XtraCharts;

using ALMELIX.Utilities.Business;

namespace CALTETIA.ePEP
{
	public partial class Report : BasePage
	{
		protected System.Web.UI.HtmlControls.HtmlHead Head1;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.ScriptManager ScriptManager1;
		protected CALTETIA.ePEP.Controls.StepNavigator stepNav;
		protected DevExpress.Web.ASPxEditors.ASPxLabel lblStepInstructions;
		protected System.Web.UI.WebControls.HyperLink lnkPrint;
		protected DevExpress.Web.ASPxEditors.ASPxLabel lblPCTitle;
		protected System.Web.UI.WebControls.Panel pnlCaseInfo;
		protected DevExpress.Web.ASPxEditors.ASPxLabel ASPxLabel1;
		protected DevExpress.Web.ASPxEditors.ASPxLabel lblCase;
		protected DevExpress.Web.ASPxEditors.ASPxLabel ASPxLabel3;
		protected DevExpress.Web.ASPxEditors.ASPxLabel lblPlantName;
		protected DevExpress.Web.ASPxEditors.ASPxLabel ASPxLabel5;
		protected DevExpress.Web.ASPxEditors.ASPxLabel lblState;
		protected DevExpress.Web.ASPxEditors.ASPxLabel ASPxLabel7;
		protected DevExpress.Web.ASPxEditors.ASPxLabel lblCounty;
		protected DevExpress.Web.ASPxEditors.ASPxLabel ASPxLabel9;
		protected DevExpress.Web.ASPxEditors.ASPxLabel lblIndustry;
		protected DevExpress.Web.ASPxEditors.ASPxLabel ASPxLabel11;
		protected DevExpress.Web.ASPxEditors.ASPxLabel lblContactName;
		protected DevExpress.Web.ASPxEditors.ASPxLabel ASPxLabel2;
		protected DevExpress.Web.ASPxEditors.ASPxLabel lblContactEmail;
		protected DevExpress.Web.ASPxEditors.ASPxLabel ASPxLabel4;
		protected System.Web.UI.WebControls.Panel pnlEnergyUse;
		protected DevExpress.Web.ASPxGridView.ASPxGridView gvAnnualUse;
		protected DevExpress.XtraCharts.Web.WebChartControl dxChartAnnualCost;
		protected DevExpress.XtraCharts.Web.WebChartControl dxChartAnnualUsage;
		protected DevExpress.Web.ASPxEditors.ASPxLabel ASPxLabel10;
		protected System.Web.UI.WebControls.Panel pnlProduction;
		protected DevExpress.Web.ASPxGridView.ASPxGridView gvProduction;
		protected DevExpress.Web.ASPxEditors.ASPxLabel ASPxLabel6;
		protected System.Web.UI.WebControls.Panel pnlSavings;
		protected System.Web.UI.WebControls.Literal ltlLinkSavings;
		protected DevExpress.Web.ASPxGridView.ASPxGridView gvPotentialSavings;
		protected DevExpress.XtraCharts.Web.WebChartControl dxChartSavings;
		protected DevExpress.Web.ASPxEditors.ASPxLabel lblCO2SavingsHeader;
		protected System.Web.UI.WebControls.Panel pnlCO2Savings;
		protected DevExpress.Web.ASPxEditors.ASPxLabel lblCO2Explanation;
		protected DevExpress.Web.ASPxEditors.ASPxLabel lblCO2Footnote;
		protected DevExpress.Web.ASPxEditors.ASPxLabel lblCO2Savings_Electricity;
		protected DevExpress.Web.ASPxEditors.ASPxLabel lblCO2Savings_Fuel;
		protected DevExpress.Web.ASPxEditors.ASPxLabel lblCO2Savings_Steam;
		protected DevExpress.Web.ASPxEditors.ASPxLabel ASPxLabel8;
		protected System.Web.UI.WebControls.Panel pnlNextSteps;
		protected System.Web.UI.WebControls.Literal ltlPortfolioLink;
		protected DevExpress.Web.ASPxGridView.ASPxGridView gvNextSteps;
		protected DevExpress.Web.ASPxEditors.ASPxButton btnPrev;
		protected DevExpress.Web.ASPxEditors.ASPxButton btnSaveXML;

		/// <summary>
		/// Rebuilt in Page_Load from CurrentCaseXML on each request; every Bind method reads from
		/// it.
		/// </summary>
		private CaseFile _currentCase;
		/// <summary>
		/// Set by BindEnergySavings and read later by BindNextSteps, so it is null until
		/// BindEnergySavings has run.
		/// </summary>
		private DataTable _savingsTable;
		/// <summary>
		/// Annual values per energy stream, set by BindEnergyUse and shared by the use grid and
		/// both charts.
		/// </summary>
		private DataTable _usageTable;
		
		/// <summary>
		/// Runs on first load and on every postback, so the grids, charts and labels are rebuilt
		/// from the case each time.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e) {
			// make sure this guy is logged in
			this.SessionExpiredRedirect();
			
			// The case is created from the current ID and user name, then its contents are filled
			// from the XML held by the base page.
			_currentCase = new CaseFile(CurrentCaseID.Value, Username);
			_currentCase.LoadFromXml(CurrentCaseXML);
			
			BindCaseInfo();
			
			BindEnergyUse();
			
			// Must stay before BindNextSteps, which sorts and walks _savingsTable; if the order
			// were swapped that field would still be null.
			BindEnergySavings();
			
			BindCO2Savings();
			
			BindNextSteps();

			// expand collapsed panels if needed
			ScriptManager.RegisterStartupScript(this.Page, typeof(string), 
				"CollapsePanel", ScriptCollapsiblePanel(), true);

			// scroll to top
			if (!IsPostBack) {
				// Scrolling to the top is registered only on the first request, not on postbacks
				// such as the save button.
				ScriptManager.RegisterStartupScript(this.Page, typeof(string), "ScrollUp",
					ScriptScrollToTop(), true);
			}
		}
		
		private void BindEnergyUse() {
			// One row per energy stream; the grid and charts below rely on its EnergyStream,
			// AnnualCost and AnnualUsage columns.
			_usageTable = _currentCase.CalculateAnnualValues();
			
			gvAnnualUse.DataSource = _usageTable;
			gvAnnualUse.DataBind();		
			
			// fill in production info
			double? totalUsage = ALMELIX.Utilities.Business.Util.GetValueOrNull<double>(_usageTable.Compute("SUM(AnnualUsage)", ""));
			// Compute returns DBNull for an empty table or an all-null column; when no total
			// results, the production grid is not bound at all.
			if (totalUsage.HasValue) {
				// Production values are derived from the total annual usage of all streams, e.g.
				// streams of 40 and 60 give a total of 100.
				DataTable productionTable = _currentCase.CalculateProductionValues(totalUsage.Value);
				
				gvProduction.DataSource = productionTable;
				gvProduction.DataBind();
			}
			
			// data bind charts
			dxChartAnnualCost.Series["Cost"].DataSource = _usageTable;
			// Each energy stream is an X-axis argument and its annual cost the Y value.
			dxChartAnnualCost.Series["Cost"].ArgumentDataMember = "EnergyStream";
			dxChartAnnualCost.Series["Cost"].ValueDataMembers.AddRange(new string[] { "AnnualCost" });
			dxChartAnnualCost.DataBind();
			
			dxChartAnnualUsage.Series["Usage"].DataSource = _usageTable;
			dxChartAnnualUsage.Series["Usage"].ArgumentDataMember = "EnergyStream";
			dxChartAnnualUsage.Series["Usage"].ValueDataMembers.AddRange(new string[] { "AnnualUsage" });
			
			double? sumUsage = ALMELIX.Utilities.Business.Util.GetValueOrNull<double>(_usageTable.Compute("Sum(AnnualUsage)", ""));
	
			if (sumUsage.HasValue) {
				// A total usage below 10, e.g. 7.5, gets one decimal on the usage Y-axis labels so
				// small values stay distinct; a total of 10 or more gets whole numbers.
				if (sumUsage.Value < 10) {
					((XYDiagram)dxChartAnnualUsage.Diagram).AxisY.NumericOptions.Precision = 1;
				}
				else {
					((XYDiagram)dxChartAnnualUsage.Diagram).AxisY.NumericOptions.Precision = 0;
				}
							
				
			}
			
			dxChartAnnualUsage.DataBind();
			
			// do strings for chart axis titles
			((XYDiagram)dxChartAnnualCost.Diagram).AxisY.Title.Text = Resources.ePEPReportResource.AnnualCost;
			((XYDiagram)dxChartAnnualCost.Diagram).AxisX.Title.Text = Resources.ePEPReportResource.EnergyType;
			((XYDiagram)dxChartAnnualUsage.Diagram).AxisY.Title.Text = Resources.ePEPReportResource.AnnualEnergyUse;
			((XYDiagram)dxChartAnnualUsage.Diagram).AxisX.Title.Text = Resources.ePEPReportResource.EnergyType;
		}
		
		/// <summary>
		/// Fills _savingsTable with the potential savings per system, named for display, and binds
		/// the savings grid and chart to it.
		/// </summary>
		private void BindEnergySavings() {
			// The returned table carries at least SystemID, TotalUsage and UsageSavings, which the
			// grid, chart and BindNextSteps use.
			_savingsTable = _currentCase.CalculateSavings();
			// Must run before binding, because the chart below takes its arguments from the
			// FormattedSystemName column this adds.
			AddFormattedNames();
			
			gvPotentialSavings.DataSource = _savingsTable;
			gvPotentialSavings.DataBind();
			
			dxChartSavings.Series["Savings"].DataSource = _savingsTable;
			dxChartSavings.Series["Savings"].ArgumentDataMember = "FormattedSystemName";
			dxChartSavings.Series["Savings"].ValueDataMembers.AddRange(new string[] { "UsageSavings" });
			dxChartSavings.DataBind();
		}
		
		private void BindCaseInfo() {
			lblCase.Text = _currentCase.CaseName;
			lblContactEmail.Text = _currentCase.ContactEmail;
			lblContactName.Text = _currentCase.ContactName;
			// County and state IDs may be null; the lookups then give an empty string instead of a
			// name.
			lblCounty.Text = GetCountyName(_currentCase.County);
			lblState.Text = GetStateName(_currentCase.StateRegion);
			lblPlantName.Text = _currentCase.Company;
			lblIndustry.Text = GetIndustryName(_currentCase.IndustryID);
		}
		
		private void BindCO2Savings() {
			DataTable carbonTable = _currentCase.CalculateCO2Savings();
			
			// Only the first row is read; with no rows the three CO2 labels keep whatever text the
			// markup gives them.
			if (carbonTable.Rows.Count > 0) {
				lblCO2Savings_Electricity.Text = 
					string.Format(Resources.ePEPReportResource.PotentialCO2_Electricity, carbonTable.Rows[0]["Electricity"]);
					
				lblCO2Savings_Steam.Text = 
					string.Format(Resources.ePEPReportResource.PotentialCO2_Steam, carbonTable.Rows[0]["Steam"]);
					
				// The direct cast needs FuelError to hold a bool; a DBNull there would throw
				// InvalidCastException. When it is true, the error text replaces the fuel figure.
				if ((bool)carbonTable.Rows[0]["FuelError"]) {
					lblCO2Savings_Fuel.Text = Resources.ePEPReportResource.PotentialCO2_Fuel_Error;
				}
				else {
					lblCO2Savings_Fuel.Text = 
						string.Format(Resources.ePEPReportResource.PotentialCO2_Fuel, carbonTable.Rows[0]["Fuel"]);
				}
			}
		}
		
		private void BindNextSteps() {
			// dataview and sort
			DataView dv = _savingsTable.DefaultView;
			// Sorting the view and copying it with ToTable gives the savings rows largest
			// TotalUsage first, so system next steps are merged in that order.
			dv.Sort = "TotalUsage DESC";
			DataTable resultTable = dv.ToTable();
			
			// General management next steps form the base table that the system scorecards' steps
			// are merged into.
			DataTable nextSteps = _currentCase.GeneralManagementScorecard.GetNextSteps();
			
			// gets the datarow of the first record because it's the only one
			if (_currentCase.EnergySystems.Rows.Count > 0) {
				DataRow enSystem = _currentCase.EnergySystems.Rows[0];
	
				int? systemState;
				
				// SystemID picks the scorecard: 2 combined heat and power, 3 compressed air, 9
				// process cooling, 10 process heating, 11 pumps, 12 steam generation; any other ID
				// adds nothing. A system adds steps only when its flag column in the energy system
				// row equals 1.
				foreach (DataRow dr in resultTable.Rows) {
					if (dr["SystemID"].ToString() == "2") {
						systemState = Util.GetValueOrNull<int>(enSystem["CombinedHeatAndPower"]);
						if (systemState.HasValue && systemState.Value == 1) {
							// A scorecard with answers supplies its own next steps; without
							// answers GetNextSteps is given the case's opportunity score for that
							// system ID instead.
							if (_currentCase.CHPScorecard.HasAnswers()) {
								// DataTable.Merge appends the rows, or updates rows whose primary
								// key already exists if the tables define one.
								nextSteps.Merge(_currentCase.CHPScorecard.GetNextSteps());
							}
							else {
								nextSteps.Merge(_currentCase.CHPScorecard.GetNextSteps(
									_currentCase.GetOpportunityScore(2)));
							}
						}
					}
					else if (dr["SystemID"].ToString() == "3") {
						systemState = Util.GetValueOrNull<int>(enSystem["CompressedAir"]);
						if (systemState.HasValue && systemState.Value == 1) {
							if (_currentCase.CompressedAirScorecard.HasAnswers()) {
								nextSteps.Merge(_currentCase.CompressedAirScorecard.GetNextSteps());
							}
							else {
								nextSteps.Merge(_currentCase.CompressedAirScorecard.GetNextSteps(
									_currentCase.GetOpportunityScore(3)));
							}
						}
					}
					else if (dr["SystemID"].ToString() == "9") {
						systemState = Util.GetValueOrNull<int>(enSystem["ProcessCooling"]);
						if (systemState.HasValue && systemState.Value == 1) {
							if (_currentCase.ProcessCoolingScorecard.HasAnswers()) {
								nextSteps.Merge(_currentCase.ProcessCoolingScorecard.GetNextSteps());
							}
							else {
								nextSteps.Merge(_currentCase.ProcessCoolingScorecard.GetNextSteps(
									_currentCase.GetOpportunityScore(9)));
							}
						}
					}
					else if (dr["SystemID"].ToString() == "10") {
						systemState = Util.GetValueOrNull<int>(enSystem["ProcessHeating"]);
						if (systemState.HasValue && systemState.Value == 1) {
							if (_currentCase.ProcessHeatingScorecard.HasAnswers()) {
								nextSteps.Merge(_currentCase.ProcessHeatingScorecard.GetNextSteps());
							}
							else {
								nextSteps.Merge(_currentCase.ProcessHeatingScorecard.GetNextSteps(
									_currentCase.GetOpportunityScore(10)));
							}
						}
					}
					else if (dr["SystemID"].ToString() == "11") {
						systemState = ALMELIX.Utilities.Business.Util.GetValueOrNull<int>(enSystem["Pumps"]);
						if (systemState.HasValue && systemState.Value == 1) {
							if (_currentCase.PumpsScorecard.HasAnswers()) {
								nextSteps.Merge(_currentCase.PumpsScorecard.GetNextSteps());
							}
							else {
								nextSteps.Merge(_currentCase.PumpsScorecard.GetNextSteps(
									_currentCase.GetOpportunityScore(11)));
							}
						}
					}
					else if (dr["SystemID"].ToString() == "12") {
						systemState = Util.GetValueOrNull<int>(enSystem["SteamGenerationEquipment"]);
						if (systemState.HasValue && systemState.Value == 1) {
							if (_currentCase.SteamGenerationScorecard.HasAnswers()) {
								nextSteps.Merge(_currentCase.SteamGenerationScorecard.GetNextSteps());
							}
							else {
								nextSteps.Merge(_currentCase.SteamGenerationScorecard.GetNextSteps(
									_currentCase.GetOpportunityScore(12)));
							}
						}
					}
				}
			}
			
			gvNextSteps.DataSource = nextSteps;
			gvNextSteps.DataBind();
		}


		/// <summary>
		/// Returns the County_Name of the lookup's first row, or an empty string when the ID is
		/// null or no row comes back; the using block disposes the reader on both paths.
		/// </summary>
		protected string GetCountyName(int? countyID) {
			if (countyID.HasValue) {
				using (System.Data.IDataReader dr = CALTETIA.ePEP.Data.Lookups.CountyName(countyID.Value)) {
					if (dr.Read()) {
						return Convert.ToString(dr["County_Name"]);
					}
				}
			}

			return string.Empty;
		}

		protected string GetStateName(int? stateID) {
			if (stateID.HasValue) {
				using (System.Data.IDataReader dr = CALTETIA.ePEP.Data.Lookups.StateName(stateID.Value)) {
					if (dr.Read()) {
						return Convert.ToString(dr["State_Name"]);
					}
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// The industry ID is not nullable, so the lookup always runs and only a missing row yields
		/// an empty string.
		/// </summary>
		protected string GetIndustryName(int industryID) {
			using (System.Data.IDataReader dr = CALTETIA.ePEP.Data.Lookups.IndustryName(industryID)) {
				if (dr.Read()) {
					return Convert.ToString(dr["Name"]);
				}
			}

			return string.Empty;
		}


		protected void AddFormattedNames() {
			// Columns.Add with just a name creates a string column that holds the display text for
			// each system.
			_savingsTable.Columns.Add("FormattedSystemName");
			
			foreach (DataRow dr in _savingsTable.Rows) {

				// A null or DBNull SystemID, and any ID outside 2 to 12, e.g. 1, gets the Other
				// label.
				int? systemID = ALMELIX.Utilities.Business.Util.GetValueOrNull<int>(dr["SystemID"]);

				if (systemID.HasValue) {
					switch (systemID.Value) {
						case 2:
							dr["FormattedSystemName"] = Resources.ePEPReportResource.CombinedHeatPower;
							break;
						case 3:
							dr["FormattedSystemName"] = Resources.ePEPReportResource.CompressedAir;
							break;
						case 4:
							dr["FormattedSystemName"] = Resources.ePEPReportResource.Electrochemical;
							break;
						case 5:
							dr["FormattedSystemName"] = Resources.ePEPReportResource.Industrial;
							break;
						case 6:
							dr["FormattedSystemName"] = Resources.ePEPReportResource.Fans;
							break;
						case 7:
							dr["FormattedSystemName"] = Resources.ePEPReportResource.MaterialsHandling;
							break;
						case 8:
							dr["FormattedSystemName"] = Resources.ePEPReportResource.MaterialsProcessing;
							break;
						case 9:
							dr["FormattedSystemName"] = Resources.ePEPReportResource.ProcessCooling;
							break;
						case 10:
							dr["FormattedSystemName"] = Resources.ePEPReportResource.ProcessHeating;
							break;
						case 11:
							dr["FormattedSystemName"] = Resources.ePEPReportResource.Pumps;
							break;
						case 12:
							dr["FormattedSystemName"] = Resources.ePEPReportResource.SteamGen;
							break;
						default:
							dr["FormattedSystemName"] = Resources.ePEPReportResource.Other;
							break;

					}
				}
				else {
					dr["FormattedSystemName"] = Resources.ePEPReportResource.Other;
				}
			}

			// Adds a further column named by the Other resource text; no row is given a value for
			// it here.
			_savingsTable.Columns.Add(Resources.ePEPReportResource.Other);

		}

		
		#region Event Handlers
		protected void btnPrev_Click(object sender, EventArgs e)
		{
			// ChangeStep raises StepChanged with null sender and arguments, then redirects to
			// SavingOps.aspx.
			stepNav.ChangeStep(StepNavigator.Step.Seven);
		}


		protected void btnSaveXML_Click(object sender, EventArgs e)
		{
			// Sends the case XML the base page holds as a download named OfflineCase.EPEP.
			Util.StreamFileToClient(CurrentCaseXML, "OfflineCase.EPEP");
		}


		protected void gvProduction_HtmlPrepared(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewTableDataCellEventArgs e) {
			// if the primary pct of consumption was used, gray it out
			if (e.DataColumn.FieldName == "PercentConsumption" &&
				e.GetValue("ConsumptionCalculated").ToString() == "1") {
				e.Cell.ForeColor = Color.Gray;
			}
		}

		
		protected void gvAnnualUse_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewColumnDisplayTextEventArgs e) {
			if (e.Column.FieldName == "AnnualUsage" || e.Column.FieldName == "PrimaryUsage") {
				double? Usage = Util.GetValueOrNull<double>(e.Value);
				// Nonzero values strictly between -1 and 1, e.g. 0.0456, show three decimals as
				// 0.046; others, e.g. 12.34, show one decimal as 12.3. A null fails the lifted
				// comparisons, falls to the else branch and formats as an empty string.
				if (Usage > -1.0 && Usage < 1.0 && Usage != 0.0 && Usage != null) {
					e.DisplayText = String.Format("{0:N3}", Usage);
				}
				else {
					e.DisplayText = String.Format("{0:N1}", Usage);
				}
			}
		}
		
		protected void gvPotentialSavings_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewColumnDisplayTextEventArgs e) {
			// Same display rule as the annual use grid, applied to the total usage and usage
			// savings columns.
			if (e.Column.FieldName == "TotalUsage" || e.Column.FieldName == "UsageSavings") {
				double? Usage = Util.GetValueOrNull<double>(e.Value);
				if (Usage > -1.0 && Usage < 1.0 && Usage != 0.0 && Usage != null) {
					e.DisplayText = String.Format("{0:N3}", Usage);
				}
				else {
					e.DisplayText = String.Format("{0:N1}", Usage);
				}
			}
		}
		
		protected void dxChartAnnualUsage_CustomDrawSeriesPoint(object sender, DevExpress.XtraCharts.CustomDrawSeriesPointEventArgs e) {
			// The point's first value is its usage; labels follow the same three-decimal rule for
			// small nonzero values as the grids.
			double? Usage = Util.GetValueOrNull<double>(e.SeriesPoint.Values[0]);
			if (Usage > -1.0 && Usage < 1.0 && Usage != 0.0 && Usage != null) {
				e.LabelText = String.Format("{0:N3}", Usage);
			}
			else {
				e.LabelText = String.Format("{0:N1}", Usage);
			}
		}
		#endregion

		protected void lnkPrint_Load(object sender, EventArgs e)
		{
		}
	}
}
