/*
 * Runs the app in online mode on a temporary copy of the built SQLite database, and checks through
 * the pages and direct SQL that cases are saved, listed, copied, deleted, locked and imported for
 * the signed-in user. The copy is made while the base constructor's arguments are evaluated, so it
 * exists before run.sh starts. All tests in the collection share one server and database, so each
 * works on its own case name and finds its case ID by that name.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace ePEP.Tests
{
    /// <summary>The app online (run.sh serve), on a copy of the built database, jsmith signed in.</summary>
    public sealed class OnlineWebApp : WebApp
    {
        /// <summary>
        /// Static, so Copy and Scalar use the same path for the whole run; the GUID keeps each
        /// run's copy apart.
        /// </summary>
        public static readonly string Database = Path.Combine(Path.GetTempPath(), "ePEP.Web." + Guid.NewGuid().ToString("N") + ".db");

        public OnlineWebApp() : base("online", Copy())
        {
        }

        static string Copy()
        {
            File.Copy(Path.Combine(Root, "CALTETIA.ePEP.Data/bin/ePEP.db"), Database);
            return Database;
        }

        public static object Scalar(string sql)
        {
            // Each call opens a new connection on the copy. Scalar is also used for UPDATE
            // statements, whose result is ignored.
            using (var connection = new SQLiteConnection("Data Source=" + Database))
            {
                connection.Open();
                return new SQLiteCommand(sql, connection).ExecuteScalar();
            }
        }
    }

    [CollectionDefinition("web online")]
    public class WebOnlineCollection : ICollectionFixture<OnlineWebApp>
    {
    }

    /// <summary>Step 1 signed in: the user's cases on the server.</summary>
    [Collection("web online")]
    public class WebOnlineTests
    {
        readonly OnlineWebApp _app;

        public WebOnlineTests(OnlineWebApp app)
        {
            _app = app;
            // xUnit builds a new instance for each test method, so the factory is set again before
            // every test.
            ResxResources.Install();
        }

        static int CaseID(string name)
        {
            // MAX picks the newest case with that name, so right after a copy it returns the
            // copy's ID.
            return Convert.ToInt32(OnlineWebApp.Scalar("SELECT MAX(CaseID) FROM Case_Information WHERE CaseName = '" + name + "'"));
        }

        [Fact]
        public void SignedInUserSavesOpensCopiesAndDeletesCases()
        {
            Browser b = WebStepsOneTwoTests.NewCase(_app, "Online plant");
            Assert.Contains("Status: Online (saved on the server)", b.Text);
            int id = CaseID("Online plant");
            Assert.Equal("jsmith", OnlineWebApp.Scalar("SELECT Username FROM Case_Information WHERE CaseID = " + id));

            // Next on step 2 saves the ticked systems on the server.
            b.Post("btnNext", "", "chkPumps", "C");
            Assert.Equal(1, Convert.ToInt32(OnlineWebApp.Scalar("SELECT Pumps FROM Case_Information WHERE CaseID = " + id)));

            b = new Browser(_app).Get("/");
            Assert.Contains(">Online plant<", b.Html);
            // Posting the case ID as the list's value selects that case, as clicking it would.
            b.Post("btnModify", "", "lbExistingCases", id.ToString());
            Assert.Equal("Online plant", b.Field("txtCaseName"));

            b.Post("btnCopy", "", "lbExistingCases", id.ToString());
            int copy = CaseID("Online plant");
            Assert.NotEqual(id, copy);
            // The copy keeps the name, so the list now shows it twice.
            Assert.Equal(2, Regex.Matches(b.Html, ">Online plant<").Count);
            // Delete with no case picked deletes nothing.
            Assert.Equal(2, Regex.Matches(new Browser(_app).Get("/").Post("btnDelete").Html, ">Online plant<").Count);
            b.Post("btnDelete", "", "lbExistingCases", copy.ToString());
            Assert.Equal(1, Regex.Matches(b.Html, ">Online plant<").Count);
            // Once the copy is deleted, the newest case with the name is the original again.
            Assert.Equal(id, CaseID("Online plant"));
        }

        [Fact]
        public void EveryStepSavesTheCaseOnTheServer()
        {
            Browser b = WebStepsOneTwoTests.NewCase(_app, "Saved plant");
            string id = CaseID("Saved plant").ToString();
            Func<string, int> count = table => Convert.ToInt32(OnlineWebApp.Scalar("SELECT COUNT(*) FROM " + table + " WHERE CaseID = " + id));

            // Industrial facilities stays ticked, as a new case has it.
            b.Post("btnNext", "", "chkCA", "C", "chkPH", "C");
            Assert.Equal(1, Convert.ToInt32(OnlineWebApp.Scalar("SELECT ProcessHeating FROM Case_Information WHERE CaseID = " + id)));
            // The value of the chosen radio button is stored as the answer text.
            b.Post("btnNext", "", "rptGMQuestions$ctl02$ucQnA$rdAnswer", "203");
            Assert.Equal("203", OnlineWebApp.Scalar("SELECT a.Answer FROM Case_Scorecard_Answer a JOIN Case_Scorecard c ON a.Case_Scorecard_ID = c.Case_Scorecard_ID WHERE a.Scorecard_Question_ID = 1303 AND c.Case_ID = " + id));

            // ADDNEW opens the grid's edit form, and UPDATEEDIT posts it back with the listed
            // fields filled.
            b.Post("gridProductInfo", "ADDNEW").Post("gridProductInfo", "UPDATEEDIT", "gridProductInfo$ef$txtProductionStreamName", "Line 1",
                "gridProductInfo$ef$txtAverageQuantity", "1200", "gridProductInfo$ef$txtUnits", "ton", "gridProductInfo$ef$cbPeriod", "61");
            b.Post("btnNext");
            Assert.Equal(1, count("Case_Production_Stream"));

            b.Post("gridEnergyStream", "ADDNEW").Post("gridEnergyStream", "UPDATEEDIT", "gridEnergyStream$ef$txtStreamName", "Grid",
                "gridEnergyStream$ef$txtUsePerPeriod", "100000", "gridEnergyStream$ef$ddlPeriod", "62", "gridEnergyStream$ef$txtCostPerPeriod", "8000");
            b.Post("btnNext");
            Assert.Equal(1, count("Case_Energy_Stream"));
            // 180,000 is 15 % of 100,000 × 12, the share shown for compressed air in the steps 5
            // and 6 tests.
            Assert.Equal(180000.0, OnlineWebApp.Scalar("SELECT CompressedAir FROM Case_Energy_Distribution WHERE CaseID = " + id));

            b.Post("btnNext").Post("btnNext");
            Assert.Equal(3, count("Case_Saving_Opportunity"));
            // Two more Next posts pass step 6 and the saving opportunities and reach the report.
            Assert.EndsWith("/Report.aspx", b.Url.AbsolutePath);
        }

        [Fact]
        public void ReadOnlyCaseIsMarkedAndNeitherDeletedNorOverwritten()
        {
            Browser b = WebStepsOneTwoTests.NewCase(_app, "Locked plant");
            int id = CaseID("Locked plant");
            // btnSaveXML answers with a download, so b.File holds the case file while b keeps the
            // step page.
            b.Post("btnPrev").Post("btnSaveXML");
            byte[] file = b.File;
            OnlineWebApp.Scalar("UPDATE Case_Information SET ReadOnly = 1 WHERE CaseID = " + id);

            b = new Browser(_app).Get("/");
            // A read-only case is listed in italics.
            Assert.Contains("<i>Locked plant</i>", b.Html);
            b.Post("btnDelete", "", "lbExistingCases", id.ToString());
            // The delete is refused: the case ID is still found by its name.
            Assert.Equal(id, CaseID("Locked plant"));

            // The upload only sends the file; the hidden trigger then makes the page process it.
            b.Post("btnOpenLocal").Upload("uploadCase", "uploadCase", "Locked.ePEP", file).Post("btnHiddenUpdateTrigger");
            Assert.Contains("This case is read-only in your account.", b.Text);
            b.Post("btnImportOverwrite");
            // The overwrite is refused, so there is still a single case with that name.
            Assert.Equal(1L, OnlineWebApp.Scalar("SELECT COUNT(*) FROM Case_Information WHERE CaseName = 'Locked plant'"));
        }

        [Fact]
        public void DownloadedFileImportsAsACopyOrOverwritesTheSavedCase()
        {
            Browser b = WebStepsOneTwoTests.NewCase(_app, "Filed plant");
            int id = CaseID("Filed plant");
            // The plant name is changed only in the form that is saved, so the file differs from
            // the stored case.
            b.Post("btnPrev").Post("btnSaveXML", "", "txtPlantName", "Changed in file");
            byte[] file = b.File;

            b.Post("btnOpenLocal").Upload("uploadCase", "uploadCase", "Filed.ePEP", file).Post("btnHiddenUpdateTrigger");
            Assert.Contains("This case is already saved in your account.", b.Text);
            b.Post("btnImportCopy");
            Assert.Equal(2L, OnlineWebApp.Scalar("SELECT COUNT(*) FROM Case_Information WHERE CaseName = 'Filed plant'"));

            b.Post("btnOpenLocal").Upload("uploadCase", "uploadCase", "Filed.ePEP", file).Post("btnHiddenUpdateTrigger").Post("btnImportOverwrite");
            // Overwriting writes the file's plant name into the Company column of the original
            // case and adds no row.
            Assert.Equal("Changed in file", OnlineWebApp.Scalar("SELECT Company FROM Case_Information WHERE CaseID = " + id));
            Assert.Equal(2L, OnlineWebApp.Scalar("SELECT COUNT(*) FROM Case_Information WHERE CaseName = 'Filed plant'"));
        }

        [Fact]
        public void QuickAssessmentFileBecomesANewCaseOfTheUser()
        {
            var quick = new CALTETIA.ePEP.Business.CaseFile(0, "quick");
            quick.CaseName = "Quick plant";
            quick.IndustryID = 5;

            Browser b = new Browser(_app).Get("/").Post("btnOpenLocal");
            // A .QPEP file is offered as a quick assessment import.
            b.Upload("uploadCase", "uploadCase", "assessment.QPEP", Encoding.UTF8.GetBytes(quick.ConvertToXml())).Post("btnHiddenUpdateTrigger");
            Assert.Contains("Import quick assessment cases", b.Text);
            b.Post("btnImportQuickPEP");

            Assert.Equal("Quick plant", b.Field("txtCaseName"));
            // The imported case belongs to the signed-in user.
            Assert.Equal("jsmith", OnlineWebApp.Scalar("SELECT Username FROM Case_Information WHERE CaseID = " + CaseID("Quick plant")));
            Assert.Contains(">Quick plant<", b.Get("/").Html);
        }
    }
}
