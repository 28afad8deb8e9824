using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using CALTETIA.ePEP.Business;
using Xunit;

namespace ePEP.Tests
{
    /// <summary>Steps 7 and 8 of the running app (offline), driven over HTTP on a case opened from a file.</summary>
    [Collection("web")]
    public class WebStepsSevenEightTests
    {
        const string Choice = "gvOpportunities$c0_1$cbOpportunity";
        readonly WebApp _app;

        public WebStepsSevenEightTests(WebApp app)
        {
            _app = app;
            ResxResources.Install();
        }

        /// <summary>
        /// A chemicals plant with compressed air (answered: 37.5, the high band) and pumps (no answers)
        /// ticked; 100,000 kWh and $8,000 a month, 500 Mcf of gas a month, 2,000 klb of steam a year,
        /// shared out by the industry defaults; one production stream without a percent.
        /// </summary>
        static CaseFile PlantCase()
        {
            CaseFile c = new CaseFile(0);
            c.CaseName = "Boiler house";
            c.IndustryID = 1;
            c.StateRegion = 3;
            c.County = 302;
            Tick(c, "CompressedAir", "Pumps");
            c.GeneralManagementScorecard.SetAnswerForQuestion(1302, "1");
            c.GeneralManagementScorecard.SetAnswerForQuestion(1303, "203");
            c.CompressedAirScorecard.SetAnswerForQuestion(1402, "214");
            c.CompressedAirScorecard.SetAnswerForQuestion(1405, "0");
            Stream(c, 1, 5, 100000, 71, 62, 8000, 3.14);
            Stream(c, 2, 6, 500, 81, 62, 4000, 1.05, r => { r["FuelType"] = 1; r["HeatingValue"] = 1.03; r["HeatingValueUnitID"] = 88; });
            Stream(c, 3, 7, 2000, 85, 61, 20000, 1.35, r => { r["SteamPressure"] = 150; r["SteamPressureUnitID"] = 94; r["SteamTemperature"] = 193.3333333; r["SteamTemperatureUnitID"] = 93; });
            c.ProductionTable.Rows.Add(0, 4, "1", "Line A", "Resin", 1000.0, "t", 61, null);
            return c;
        }

        static void Tick(CaseFile c, params string[] systems)
        {
            DataRow row = c.EnergySystems.NewRow();
            foreach (DataColumn column in c.EnergySystems.Columns)
                row[column] = systems.Contains(column.ColumnName) ? 1 : 0;
            row["ToolID"] = 4;
            row["Other"] = 1;
            c.EnergySystems.Rows.Add(row);
        }

        static void Stream(CaseFile c, int id, int type, double use, int unit, int period, double cost, double factor, Action<DataRow> more = null)
        {
            DataRow row = c.SuppliedEnergy.NewRow();
            row["CaseID"] = 0;
            row["ToolID"] = 4;
            row["CaseEnergyStreamID"] = id;
            row["EnergyStreamTypeID"] = type;
            row["EnergyStreamName"] = "Stream " + id;
            row["UsePerPeriod"] = use;
            row["UsePerPeriodUnitID"] = unit;
            row["Period"] = period;
            row["CostPerPeriod"] = cost;
            row["CostPerPeriodUnitID"] = 66;
            row["SourceEnergyFactor"] = factor;
            if (more != null) more(row);
            c.SuppliedEnergy.Rows.Add(row);
            c.SyncDistributionRow(id);
        }

        /// <summary>Step 1: the file opened and saved; then the step button.</summary>
        Browser Open(CaseFile c, string step)
        {
            Browser b = new Browser(_app).Get("/").Post("btnOpenLocal");
            b.Upload("uploadCase", "uploadCase", "plant.ePEP", Encoding.UTF8.GetBytes(c.ConvertToXml())).Post("btnHiddenUpdateTrigger").Post("btnSave");
            return b.Post("stepNav$lnkStep0" + step);
        }

        static string Text(Browser b)
        {
            return Regex.Replace(b.Text, @"\s+", " ");
        }

        [Fact]
        public void ChosenOpportunityGoesToTheFileAndTheReport()
        {
            Assert.EndsWith("/CaseInformation.aspx", new Browser(_app).Get("/ePEP/SavingOps.aspx").Url.AbsolutePath);
            Assert.EndsWith("/CaseInformation.aspx", new Browser(_app).Get("/ePEP/Report.aspx").Url.AbsolutePath);

            Browser b = Open(PlantCase(), "7");
            Assert.EndsWith("/SavingOps.aspx", b.Url.AbsolutePath);
            // Only the system without answers is offered, High to begin with.
            Assert.Contains("Pumps", Text(b));
            Assert.DoesNotContain("Compressed air", Text(b));
            Assert.Equal("346", b.Field(Choice));

            b.Post("btnSaveXML", "", Choice, "348");
            CaseFile saved = new CaseFile(0);
            saved.LoadFromXml(Encoding.UTF8.GetString(b.File));
            Assert.Equal("OfflineCase.EPEP", b.FileName);
            Assert.Equal(348, saved.SavingsOpportunities.Rows.Cast<DataRow>().Single()["SavingOpportunityScore"]);

            b.Post("btnNext", "", Choice, "348");
            Assert.EndsWith("/Report.aspx", b.Url.AbsolutePath);
            Assert.Contains("Pumps 614.2 Low 5.0 30.7", Text(b));
            Assert.Contains("Track pumps", Text(b));
            Assert.DoesNotContain("Assess pumps", Text(b));

            // Back on step 7 the choice is kept; High brings the assessment back.
            b.Post("btnPrev");
            Assert.Equal("348", b.Field(Choice));
            b.Post("btnNext", "", Choice, "346");
            Assert.Contains("Pumps 614.2 High 20.0 122.8", Text(b));
            Assert.Contains("Assess pumps", Text(b));

            b.Post("btnSaveXML");
            Assert.Contains("<SavingOpportunityScore>346</SavingOpportunityScore>", Encoding.UTF8.GetString(b.File));
        }

        /// <summary>
        /// Checked by hand: electricity 1,200,000 kWh * 0.003412 = 4,094.4 MMBtu, $96,000, primary * 3.14
        /// = 12,856.4; compressed air gets the default 15 % of it (614.16), its answers score 37.5 (high:
        /// 25 %, 153.54); pumps likewise 614.16 at the chosen low (5 %, 30.708); electricity CO2 (153.54 +
        /// 30.708) * 293.0711 * 1.29966 = 70,179 lb; fuel and steam feed neither system. The production
        /// stream takes the whole 12,716.6 MMBtu, 12.717 a tonne, its share shown as calculated.
        /// </summary>
        [Fact]
        public void ReportShowsTheCaseFiguresAndNextStepsFromAnswersBeforeChosenScores()
        {
            CaseFile c = PlantCase();
            // A choice left in the file for compressed air, from before it was answered, and low for pumps.
            c.SavingsOpportunities.Rows.Add(0, 4, 3, "Compressed air", (int)Savings.Low);
            c.SavingsOpportunities.Rows.Add(0, 4, 11, "Pumps", (int)Savings.Low);

            Browser b = Open(c, "8");
            string text = Text(b);
            Assert.Contains("Case name: Boiler house", text);
            Assert.Contains("County: Franklin", text);
            Assert.Contains("Industry: Chemicals", text);
            Assert.Contains("Electricity 4,094.4 96,000 12,856.4", text);
            Assert.Contains("Fuel 6,180.0 48,000 6,489.0", text);
            Assert.Contains("Line A (t) 1,000 100 12,716.6 12.717", text);
            Assert.Contains("color:Gray", b.Html);
            Assert.Contains("Compressed air 614.2 High 25.0 153.5", text);
            Assert.Contains("Pumps 614.2 Low 5.0 30.7", text);
            // The savings chart draws the usage savings.
            Assert.Contains(">153.54</text>", b.Html);
            Assert.Contains("Electricity: 70,179 lb CO2 a year", text);
            Assert.Contains("Fuel: 0 lb CO2 a year", text);
            // Energy management (66.7: medium) and compressed air from their answers, pumps from the choice.
            Assert.Equal(new[] { "Tune energy management", "Track energy management", "Assess compressed air", "Track compressed air", "Track pumps" },
                Regex.Matches(text, @"(Assess|Tune|Track) [a-z ]+?(?= (Have|Review|Meter))").Cast<Match>().Select(m => m.Value));
        }

        /// <summary>0.01 t of wood and 100 kWh a year: values under 1 get three decimals, and wood has no CO2 factor.</summary>
        [Fact]
        public void ReportShowsSmallValuesWithThreeDecimalsAndNoFuelCO2WithoutAFactor()
        {
            CaseFile c = new CaseFile(0);
            c.CaseName = "Kiln";
            c.IndustryID = 1;
            Tick(c, "CompressedAir", "ProcessHeating");
            Stream(c, 1, 5, 100, 71, 61, 10, 3.14);
            Stream(c, 2, 6, 0.01, 83, 61, 1, 1.05, r => { r["FuelType"] = 5; r["HeatingValue"] = 15.38; r["HeatingValueUnitID"] = 90; });

            string text = Text(Open(c, "8"));
            Assert.Contains("Electricity 0.341 10 1.1", text);
            Assert.Contains("Fuel 0.154 1 0.161", text);
            Assert.Contains("Compressed air 0.051 Medium 12.5 0.006", text);
            Assert.Contains("Fuel: not computed, a fuel of the case has no CO2 factor", text);
            Assert.Contains("Electricity: 2 lb CO2 a year", text);
        }
    }
}
