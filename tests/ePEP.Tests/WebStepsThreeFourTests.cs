using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using CALTETIA.ePEP.Business;
using Xunit;

namespace ePEP.Tests
{
    /// <summary>Steps 3 (score cards) and 4 (production streams) of the running app (offline), driven over HTTP.</summary>
    [Collection("web")]
    public class WebStepsThreeFourTests
    {
        /// <summary>
        /// Control-name prefixes of the three scorecard repeaters and the stream edit form. The CHP
        /// component checkbox is the first CHP question, ctl01.
        /// </summary>
        const string GM = "rptGMQuestions$", PC = "rptPCQuestions$", CHP = "pnlCHP2$rptCHPQuestions$", Components = CHP + "ctl01$ucQnA$chkAnswer";
        const string Form = "gridProductInfo$ef$";
        readonly WebApp _app;

        public WebStepsThreeFourTests(WebApp app)
        {
            _app = app;
            ResxResources.Install();
        }

        /// <summary>A new case with CHP and process cooling ticked, at step 3.</summary>
        static Browser StepThree(WebApp app)
        {
            // Ticking CHP and process cooling at step 2 is what brings their scorecards onto step
            // 3.
            Browser b = WebStepsOneTwoTests.NewCase(app).Post("btnNext", "", "chkCHP", "C", "chkPC", "C");
            Assert.EndsWith("/Scorecards.aspx", b.Url.AbsolutePath);
            return b;
        }

        static CaseFile Saved(Browser b)
        {
            CaseFile saved = new CaseFile(0);
            // The downloaded case file is read back as UTF-8 XML, so the asserts check what would
            // reach disk and not page state.
            saved.LoadFromXml(Encoding.UTF8.GetString(b.File));
            return saved;
        }

        [Fact]
        public void AnswersOfEveryTypeAreKeptAcrossStepsAndSavedToFile()
        {
            Browser b = StepThree(_app);
            b.Post("btnNext", "", GM + "ctl01$ucQnA$rdAnswer", "1", GM + "ctl02$ucQnA$rdAnswer", "203", GM + "ctl03$ucQnA$chkAnswer", "206",
                GM + "ctl04$ucQnA$txtAnswer", "35", PC + "ctl01$ucQnA$rdAnswer", "225", PC + "ctl02$ucQnA$chkAnswer", "221",
                PC + "ctl03$ucQnA$txtAnswer", "20", PC + "ctl04$ucQnA$rdAnswer", "0");
            Assert.EndsWith("/ProductionInfo.aspx", b.Url.AbsolutePath);

            // Going back and reading the fields shows the answers were kept across steps, not just
            // echoed from the last post.
            b.Post("btnPrev");
            Assert.Equal(new[] { "1", "203", "206", "35", "225", "221", "20", "0" }, new[]
            {
                GM + "ctl01$ucQnA$rdAnswer", GM + "ctl02$ucQnA$rdAnswer", GM + "ctl03$ucQnA$chkAnswer", GM + "ctl04$ucQnA$txtAnswer",
                PC + "ctl01$ucQnA$rdAnswer", PC + "ctl02$ucQnA$chkAnswer", PC + "ctl03$ucQnA$txtAnswer", PC + "ctl04$ucQnA$rdAnswer"
            }.Select(b.Field));

            CaseFile saved = Saved(b.Post("btnSaveXML", "", Components, "293"));
            Assert.Equal("35", saved.GeneralManagementScorecard.GetAnswerForQuestion(1305));
            // Checkbox answers come back as a list, while radio and text answers come back as
            // single strings.
            Assert.Equal(new List<string> { "206" }, saved.GeneralManagementScorecard.GetAnswerForQuestion(1304));
            Assert.Equal("225", saved.ProcessCoolingScorecard.GetAnswerForQuestion(1502));
            Assert.Equal(new List<string> { "293" }, saved.CHPScorecard.GetAnswerForQuestion(1802));
        }

        [Fact]
        public void ChpComponentsAndExportShowAndHideTheirQuestionsByCallback()
        {
            Browser b = StepThree(_app);
            // The component checkbox's client handler calls back on pnlCHP2. The test posts "CB|"
            // to that panel to act as that callback.
            Assert.Contains("function(s,e){ pnlCHP2.PerformCallback(); }", b.Html);
            Assert.DoesNotContain("steam pressure levels", b.Text);
            Assert.Contains("run at low load", b.Text);

            b.Post("pnlCHP2", "CB|", Components, "293");
            Assert.Contains("steam pressure levels", b.Text);
            Assert.Contains("HRSG stack temperature", b.Text);
            Assert.DoesNotContain("supplementary firing temperature", b.Text);

            b.Post("pnlCHP2", "CB|", Components, "294");
            Assert.Contains("supplementary firing temperature", b.Text);
            Assert.Contains("in the HRSG or in both", b.Text);
            Assert.Contains("run at low load", b.Text);

            b.Post("pnlCHP2", "CB|", Components, "297");
            Assert.DoesNotContain("run at low load", b.Text);
            Assert.DoesNotContain("condensing pressure", b.Text);
            Assert.DoesNotContain("steam pressure levels", b.Text);
            Assert.DoesNotContain("imported power cost", b.Text);

            b.Post("pnlCHP2", "CB|", Components, null, CHP + "ctl13$ucQnA$rdAnswer", "1");
            Assert.Contains("imported power cost", b.Text);
            Assert.Contains("condensing pressure", b.Text);

            // Reset leaves no component ticked: only the questions of a fresh load show.
            b.Post("btnResetCHP");
            Assert.DoesNotContain("imported power cost", b.Text);
            Assert.DoesNotContain("supplementary firing temperature", b.Text);
            Assert.DoesNotContain("steam pressure levels", b.Text);
            Assert.Contains("run at low load", b.Text);
        }

        [Fact]
        public void BadNumbersAreRefusedAndResetClearsOneSection()
        {
            Browser b = StepThree(_app);
            // Three bad numbers are posted at once. Next is refused and each one gets its own
            // message.
            b.Post("btnNext", "", CHP + "ctl15$ucQnA$txtAnswer", "150", CHP + "ctl17$ucQnA$txtAnswer", "2.5", PC + "ctl03$ucQnA$txtAnswer", "abc",
                GM + "ctl04$ucQnA$txtAnswer", "35");
            Assert.EndsWith("/Scorecards.aspx", b.Url.AbsolutePath);
            Assert.Contains("Enter a percent from 0 to 100.", b.Text);
            Assert.Contains("Enter a whole number.", b.Text);
            Assert.Contains("Enter a number from 0 to 100.", b.Text);

            // Only the process cooling section is cleared. The CHP values are posted again,
            // corrected, so that the following Next can pass. The general management answer stays
            // without being posted again.
            b.Post("btnResetPC", "", CHP + "ctl15$ucQnA$txtAnswer", "50", CHP + "ctl17$ucQnA$txtAnswer", "3");
            Assert.Equal("", b.Field(PC + "ctl03$ucQnA$txtAnswer"));
            Assert.Equal("50", b.Field(CHP + "ctl15$ucQnA$txtAnswer"));
            Assert.Equal("35", b.Field(GM + "ctl04$ucQnA$txtAnswer"));
            Assert.EndsWith("/ProductionInfo.aspx", b.Post("btnNext").Url.AbsolutePath);
        }

        [Fact]
        public void ProductionStreamsAreAddedEditedAndDeletedWithTheQuantityRequired()
        {
            // Opening step 4 with no case open sends the browser back to step 1.
            Assert.EndsWith("/CaseInformation.aspx", new Browser(_app).Get("/ePEP/ProductionInfo.aspx").Url.AbsolutePath);
            Browser b = StepThree(_app).Post("btnNext").Post("gridProductInfo", "ADDNEW");
            // The new stream lacks a product and a quantity, so Next is refused with "Required".
            b.Post("btnNext", "", Form + "txtProductionStreamName", "Line 1", Form + "txtUnits", "ton", Form + "cbPeriod", "61");
            Assert.EndsWith("/ProductionInfo.aspx", b.Url.AbsolutePath);
            Assert.Contains("Required", b.Text);

            // Completing the pending row keeps the fields already posted with the refused Next.
            b.Post("gridProductInfo", "UPDATEEDIT", Form + "txtProductName", "Boxes", Form + "txtAverageQuantity", "1200", Form + "txtPercentConsumption", "60");
            b.Post("gridProductInfo", "ADDNEW").Post("gridProductInfo", "UPDATEEDIT", Form + "txtProductionStreamName", "Line 2",
                Form + "txtAverageQuantity", "35.5", Form + "txtUnits", "ton", Form + "cbPeriod", "62");
            Assert.Contains("month", b.Text);
            b.Post("gridProductInfo", "STARTEDIT|0");
            Assert.Equal("1200", b.Field(Form + "txtAverageQuantity"));
            b.Post("gridProductInfo", "UPDATEEDIT", Form + "txtAverageQuantity", "1500").Post("gridProductInfo", "DELETE|1");
            Assert.DoesNotContain("Line 2", b.Text);

            DataRow row = Saved(b.Post("btnSaveXML")).ProductionTable.Rows.Cast<DataRow>().Single();
            // The saved types differ by column: the ID is text, quantity and percent are doubles,
            // and the period is an int.
            Assert.Equal(new object[] { "1", "Line 1", "Boxes", 1500.0, "ton", 61, 60.0 },
                new[] { "CaseProductionStreamID", "ProductionStreamName", "ProductName", "AverageQuantity", "Units", "PeriodID", "PercentConsumption" }.Select(c => row[c]));
        }

        /// <summary>
        /// IDs are stored as text, and "9" orders after "10" as text. Ten existing rows make the
        /// next ID depend on numeric order.
        /// </summary>
        [Fact]
        public void AStreamAddedAfterTenGetsANewNumber()
        {
            CaseFile file = new CaseFile(0);
            file.CaseName = "Mill";
            file.IndustryID = 1;
            for (int i = 1; i <= 10; i++)
                file.ProductionTable.Rows.Add(0, 4, i.ToString(), "Line " + i, "Paper", 1.0, "ton", 61, DBNull.Value);
            Browser b = new Browser(_app).Get("/").Post("btnOpenLocal");
            b.Upload("uploadCase", "uploadCase", "mill.ePEP", Encoding.UTF8.GetBytes(file.ConvertToXml())).Post("btnHiddenUpdateTrigger").Post("btnSave");

            b.Get("/ePEP/ProductionInfo.aspx").Post("gridProductInfo", "ADDNEW").Post("gridProductInfo", "UPDATEEDIT", Form + "txtProductionStreamName", "Line 11",
                Form + "txtAverageQuantity", "2", Form + "txtUnits", "ton", Form + "cbPeriod", "61");
            DataTable saved = Saved(b.Post("btnSaveXML")).ProductionTable;
            // Existing rows keep their order, and the new stream is appended last.
            Assert.Equal(Enumerable.Range(1, 11).Select(i => "Line " + i), saved.Rows.Cast<DataRow>().Select(r => (string)r["ProductionStreamName"]));
            Assert.Equal("11", saved.Rows[10]["CaseProductionStreamID"]);
        }
    }
}
