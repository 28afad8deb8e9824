/*
 * Drives steps 5 and 6 in offline mode through the grids' callbacks. OpenCase builds a case file
 * in memory with some systems ticked, uploads and saves it, and opens step 5. AddElectricity fills
 * the stream grid's edit form. Saved downloads the case as XML and parses it back, so the tests
 * check stored rows and not just page text. Grid actions are sent as event arguments such as
 * "ADDNEW", "STARTEDIT|n", "DELETE|n" and "CB|...".
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using CALTETIA.ePEP.Business;
using Xunit;

namespace ePEP.Tests
{
    /// <summary>Steps 5 (supplied energy) and 6 (energy distribution) of the running app (offline), driven over HTTP.</summary>
    [Collection("web")]
    public class WebStepsFiveSixTests
    {
        /// <summary>
        /// Grid is the stream grid's control name, and Form prefixes the field names of its edit
        /// form.
        /// </summary>
        const string Grid = "gridEnergyStream", Form = "gridEnergyStream$ef$";
        /// <summary>
        /// Dist is the nested distribution grid in gridMaster's first detail row, and Editor is the
        /// callback panel in its edit form.
        /// </summary>
        const string Dist = "gridMaster$dr0$gridEnergyDist", Editor = "gridMaster$dr0$gridEnergyDist$ef$cbpnlEditor";
        readonly WebApp _app;

        public WebStepsFiveSixTests(WebApp app)
        {
            _app = app;
            ResxResources.Install();
        }

        /// <summary>A chemicals case with compressed air, process heating and pumps ticked, opened from a file; at step 5.</summary>
        static Browser OpenCase(WebApp app)
        {
            CaseFile file = new CaseFile(0);
            file.CaseName = "Boiler house";
            file.IndustryID = 1;
            DataRow systems = file.EnergySystems.NewRow();
            foreach (DataColumn column in file.EnergySystems.Columns)
                systems[column] = new[] { "CompressedAir", "ProcessHeating", "Pumps", "Other" }.Contains(column.ColumnName) ? 1 : 0;
            file.EnergySystems.Rows.Add(systems);
            Browser b = new Browser(app).Get("/").Post("btnOpenLocal");
            // The hidden trigger makes the page process the uploaded file, and btnSave saves it;
            // step 5 is then requested directly.
            b.Upload("uploadCase", "uploadCase", "case.ePEP", Encoding.UTF8.GetBytes(file.ConvertToXml())).Post("btnHiddenUpdateTrigger").Post("btnSave");
            return b.Get("/ePEP/SuppliedEnergy.aspx");
        }

        static void AddElectricity(Browser b, string name, string kWhPerMonth)
        {
            b.Post(Grid, "ADDNEW").Post(Grid, "UPDATEEDIT", Form + "txtStreamName", name, Form + "txtUsePerPeriod", kWhPerMonth,
                Form + "ddlPeriod", "62", Form + "txtCostPerPeriod", "8000");
        }

        static CaseFile Saved(Browser b)
        {
            b.Post("btnSaveXML");
            // Offline, the download is always named OfflineCase.EPEP.
            Assert.Equal("OfflineCase.EPEP", b.FileName);
            CaseFile saved = new CaseFile(0);
            saved.LoadFromXml(Encoding.UTF8.GetString(b.File));
            return saved;
        }

        [Fact]
        public void StreamsAreAddedEditedAndDeletedWithListsAndDefaultsFollowingTheType()
        {
            Browser b = OpenCase(_app);
            Assert.Contains("Step 5: Supplied energy", b.Text);

            // A new stream starts as electricity in kWh with its source energy factor.
            b.Post(Grid, "ADDNEW");
            Assert.Equal("5", b.Field(Form + "ddlEnergyType"));
            Assert.Equal("71", b.Field(Form + "ddlUsageUnit"));
            Assert.Equal("3.14", b.Field(Form + "txtSourceEnergyFactor"));

            // Fuel: fuel units, the first fuel's heating value and unit, the fuel factor.
            b.Post(Grid, "CB|ddlEnergyType", Form + "ddlEnergyType", "6");
            Assert.Equal("76", b.Field(Form + "ddlUsageUnit"));
            Assert.Equal("1", b.Field(Form + "ddlFuelType"));
            Assert.Equal("1.03", b.Field(Form + "txtHHV"));
            Assert.Equal("88", b.Field(Form + "ddlHHV"));
            Assert.Equal("1.05", b.Field(Form + "txtSourceEnergyFactor"));

            // The mismatch note: gallons against MMBtu/Mcf; not for Mcf, nor for energy units (base unit 76).
            const string mismatch = "cannot be converted to energy";
            Assert.DoesNotContain(mismatch, b.Text);
            Assert.Contains(mismatch, b.Post(Grid, "CB|ddlUsageUnit", Form + "ddlUsageUnit", "82").Text);
            Assert.DoesNotContain(mismatch, b.Post(Grid, "CB|ddlUsageUnit", Form + "ddlUsageUnit", "81").Text);
            Assert.DoesNotContain(mismatch, b.Post(Grid, "CB|ddlUsageUnit", Form + "ddlUsageUnit", "77").Text);
            // Choosing another fuel replaces the heating value with that fuel's value. The next
            // post sets fuel 1 and the Mcf unit back before the stream is saved.
            Assert.Equal("0.1385", b.Post(Grid, "CB|ddlFuelType", Form + "ddlFuelType", "2").Field(Form + "txtHHV"));
            b.Post(Grid, "CB|ddlFuelType", Form + "ddlFuelType", "1", Form + "ddlUsageUnit", "81");
            b.Post(Grid, "UPDATEEDIT", Form + "txtStreamName", "Gas", Form + "txtUsePerPeriod", "500", Form + "ddlPeriod", "62", Form + "txtCostPerPeriod", "4000");
            // Usage is shown with two decimals and the unit's name.
            Assert.Contains("500.00 Mcf", b.Text);
            Assert.Contains("Natural gas", b.Text);

            AddElectricity(b, "Utility power", "100000");
            Assert.Contains("100,000.00 kWh", b.Text);

            // Steam: steam units and factor; in klb it needs its pressure, in MMBtu it does not.
            b.Post(Grid, "ADDNEW").Post(Grid, "CB|ddlEnergyType", Form + "ddlEnergyType", "7");
            Assert.Equal("84", b.Field(Form + "ddlUsageUnit"));
            Assert.Equal("1.35", b.Field(Form + "txtSourceEnergyFactor"));
            string[] steam = { Form + "txtStreamName", "Steam", Form + "txtUsePerPeriod", "2000", Form + "txtCostPerPeriod", "20000",
                Form + "ddlUsageUnit", "85", Form + "txtSteamTemperature", "380", Form + "txtSteamPressure", "" };
            // With the pressure blank the update is refused, and the edit form stays open with the
            // entered values.
            b.Post(Grid, "UPDATEEDIT", steam);
            Assert.Contains("Enter the steam temperature and pressure.", b.Text);
            Assert.Equal("Steam", b.Field(Form + "txtStreamName"));
            // Only the unit is changed here, because Post re-sends the open form's other fields as
            // the page holds them.
            b.Post(Grid, "UPDATEEDIT", Form + "ddlUsageUnit", "86");
            Assert.Contains("2,000.00 MMBtu", b.Text);

            // Edit the gas, delete the electricity: the distribution rows follow.
            b.Post(Grid, "STARTEDIT|0");
            Assert.Equal("Gas", b.Field(Form + "txtStreamName"));
            b.Post(Grid, "UPDATEEDIT", Form + "txtUsePerPeriod", "600");
            Assert.Contains("600.00 Mcf", b.Text);
            b.Post(Grid, "DELETE|1");
            Assert.DoesNotContain("Utility power", b.Text);

            CaseFile saved = Saved(b);
            Assert.Equal(new[] { "Gas", "Steam" }, saved.SuppliedEnergy.Rows.Cast<DataRow>().Select(r => (string)r["EnergyStreamName"]));
            // The distribution rows are linked to streams 1 and 3; the row of deleted stream 2
            // went with it.
            Assert.Equal(new[] { "1", "3" }, saved.EnergyDistribution.Rows.Cast<DataRow>().Select(r => Convert.ToString(r["CaseEnergyStreamID"])));
            // 600 Mcf a month; process heating's default share for fuel is 45 %.
            Assert.Equal(7200 * 0.45, (double)saved.EnergyDistribution.Rows[0]["ProcessHeating"], 6);
            // The blank pressure is saved as DBNull.
            Assert.Equal(DBNull.Value, saved.SuppliedEnergy.Rows[1]["SteamPressure"]);
        }

        [Fact]
        public void EachStreamIsSharedFromTheIndustryDefaultsWithOtherTakingTheRest()
        {
            Browser b = OpenCase(_app);
            AddElectricity(b, "Utility power", "100000");
            AddElectricity(b, "Lighting feed", "50000");
            b.Post("btnNext");
            Assert.EndsWith("/EnergyDistribution.aspx", b.Url.AbsolutePath);

            // 1,200,000 kWh a year: compressed air and pumps 15 % each by default, the rest Other.
            Assert.Contains("1,200,000.00 kWh", b.Text);
            b.Post(Dist, "STARTEDIT|0");
            Assert.Equal("180000", b.Field(Editor + "$txtCAUsage"));
            Assert.Equal("15", b.Field(Editor + "$txtCAPercent"));
            Assert.Contains("840,000.00", b.Text);

            // A usage gives its percent, a percent its usage; Other follows.
            b.Post(Editor, "CB|1,txtCAUsage", Editor + "$txtCAUsage", "300000");
            Assert.Equal("25", b.Field(Editor + "$txtCAPercent"));
            Assert.Contains("720,000.00", b.Text);
            // 30 % of 1,200,000 is 360,000, and Other becomes 1,200,000 − 300,000 − 360,000 =
            // 540,000.
            b.Post(Editor, "CB|1,txtPumpsPercent", Editor + "$txtPumpsPercent", "30");
            Assert.Equal("360000", b.Field(Editor + "$txtPumpsUsage"));
            Assert.Contains("540,000.00", b.Text);

            // More than the total is refused; reset brings the defaults back.
            b.Post(Editor, "CB|1,txtPHUsage", Editor + "$txtPHUsage", "900000").Post(Dist, "UPDATEEDIT");
            Assert.Contains("The shares add up to more than the stream's total.", b.Text);
            Assert.Equal("900000", b.Field(Editor + "$txtPHUsage"));
            b.Post(Editor, "CB|1,RESET");
            Assert.Equal("180000", b.Field(Editor + "$txtCAUsage"));
            Assert.Equal("0", b.Field(Editor + "$txtPHUsage"));

            // After the reset: 180,000 + 180,000 + 240,000 leaves Other 600,000. The update closes
            // the editor, so its fields are gone.
            b.Post(Editor, "CB|1,txtPHUsage", Editor + "$txtPHUsage", "240000").Post(Dist, "UPDATEEDIT");
            Assert.Null(b.Field(Editor + "$txtCAUsage"));
            Assert.Contains("600,000", b.Text);
            DataRow row = Saved(b).EnergyDistribution.Rows[0];
            Assert.Equal(240000.0, row["ProcessHeating"]);
            Assert.Equal(600000.0, row["Other"]);

            // Previous goes to step 5; Next saves an edit open on another stream than the first.
            Assert.EndsWith("/SuppliedEnergy.aspx", b.Post("btnPrev").Url.AbsolutePath);
            // EXPAND|1 opens the second stream's detail row, whose nested grid is named with dr1.
            b.Post("btnNext").Post("gridMaster", "EXPAND|1");
            b.Post("gridMaster$dr1$gridEnergyDist", "STARTEDIT|0");
            // The changed usage goes in the same post as Next, so leaving the step commits the
            // open edit.
            b.Post("btnNext", "", "gridMaster$dr1$gridEnergyDist$ef$cbpnlEditor$txtPumpsUsage", "100000");
            Assert.EndsWith("/SavingOps.aspx", b.Url.AbsolutePath);
            // Step 6 is loaded again before the case is downloaded. Rows[1] is the second stream's
            // distribution.
            Assert.Equal(100000.0, Saved(b.Get("/ePEP/EnergyDistribution.aspx")).EnergyDistribution.Rows[1]["Pumps"]);
        }
    }
}
