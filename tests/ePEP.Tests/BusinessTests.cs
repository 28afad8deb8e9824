using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CALTETIA.ePEP.Business;
using Xunit;

namespace ePEP.Tests
{
    /// <summary>The business layer in offline mode, on the database built from CALTETIA.ePEP.Data/sql.</summary>
    public class BusinessTests
    {
        public BusinessTests()
        {
            ResxResources.Install();
        }

        /// <summary>
        /// A chemicals plant with compressed air, process heating and pumps ticked, and one stream
        /// of each type as step 5 stores them; step 6's defaults come from SyncDistributionRow.
        /// </summary>
        static CaseFile TypedInCase()
        {
            CaseFile c = new CaseFile(0, "jsmith");
            c.CaseName = "Boiler house";
            c.IndustryID = 1;
            DataRow systems = c.EnergySystems.NewRow();
            foreach (DataColumn column in c.EnergySystems.Columns)
                systems[column] = 0;
            systems["ToolID"] = 4;
            systems["CompressedAir"] = 1;
            systems["ProcessHeating"] = 1;
            systems["Pumps"] = 1;
            systems["Other"] = 1;
            c.EnergySystems.Rows.Add(systems);

            // 100,000 kWh and $8,000 a month; 500 Mcf of natural gas at 1.03 MMBtu/Mcf and $4,000 a
            // month; 2,000 klb of steam at 150 psig and 193.33 °C (380 °F), $20,000 a year.
            AddStream(c, 1, 5, "Grid", 100000, 71, 62, 8000, 3.14);
            AddStream(c, 2, 6, "Gas", 500, 81, 62, 4000, 1.05, r => { r["FuelType"] = 1; r["HeatingValue"] = 1.03; r["HeatingValueUnitID"] = 88; });
            AddStream(c, 3, 7, "Steam", 2000, 85, 61, 20000, 1.35, r => { r["SteamPressure"] = 150; r["SteamPressureUnitID"] = 94; r["SteamTemperature"] = 193.3333333; r["SteamTemperatureUnitID"] = 93; });
            foreach (DataRow stream in c.SuppliedEnergy.Rows)
                c.SyncDistributionRow(Convert.ToInt32(stream["CaseEnergyStreamID"]));
            return c;
        }

        static void AddStream(CaseFile c, int id, int type, string name, double use, int unit, int period, double cost, double factor, Action<DataRow> more = null)
        {
            DataRow row = c.SuppliedEnergy.NewRow();
            row["CaseID"] = c.CaseID;
            row["ToolID"] = 4;
            row["CaseEnergyStreamID"] = id;
            row["EnergyStreamTypeID"] = type;
            row["EnergyStreamName"] = name;
            row["UsePerPeriod"] = use;
            row["UsePerPeriodUnitID"] = unit;
            row["Period"] = period;
            row["CostPerPeriod"] = cost;
            row["CostPerPeriodUnitID"] = 66;
            row["SourceEnergyFactor"] = factor;
            if (more != null) more(row);
            c.SuppliedEnergy.Rows.Add(row);
        }

        static DataRow Row(DataTable table, string column, object value)
        {
            return table.Rows.Cast<DataRow>().Single(r => Equals(Convert.ToString(r[column]), Convert.ToString(value)));
        }

        [Fact]
        public void CaseFromTypedInValuesGivesAnnualUseSavingsCO2AndNextSteps()
        {
            CaseFile c = TypedInCase();

            // Electricity: 1,200,000 kWh * 0.003412 = 4,094.4 MMBtu. Gas: 6,000 Mcf * 1,000 cf *
            // 1.03 * 0.001 = 6,180 MMBtu. Steam: 2,000,000 lb * 0.0012211 MMBtu/lb = 2,442.2 MMBtu.
            DataTable annual = c.CalculateAnnualValues();
            Assert.Equal(new[] { "Electricity", "Fuel", "Steam" }, annual.Rows.Cast<DataRow>().Select(r => (string)r["EnergyStream"]));
            Assert.Equal(4094.4, (double)annual.Rows[0]["AnnualUsage"], 6);
            Assert.Equal(96000, (double)annual.Rows[0]["AnnualCost"], 6);
            Assert.Equal(12856.416, (double)annual.Rows[0]["PrimaryUsage"], 6);
            Assert.Equal(6180, (double)annual.Rows[1]["AnnualUsage"], 6);
            Assert.Equal(6489, (double)annual.Rows[1]["PrimaryUsage"], 6);
            Assert.Equal(2442.2, (double)annual.Rows[2]["AnnualUsage"], 6);
            Assert.Equal(20000, (double)annual.Rows[2]["AnnualCost"], 6);

            // Industry defaults, only for ticked systems: 15 % of the electricity to compressed air.
            DataRow gridShares = Row(c.EnergyDistribution, "CaseEnergyStreamID", 1);
            Assert.Equal(1200000, (double)gridShares["TotalAnnualQuantity"]);
            Assert.Equal(180000, (double)gridShares["CompressedAir"]);
            Assert.Equal(0, (double)gridShares["IndustrialFacilities"]);
            Assert.Equal(60000, (double)gridShares["Other"]);

            // With no answers and no chosen opportunity a system scores 60: the medium band, which
            // saves 12.5 % of compressed air (614.16 MMBtu), 7.5 % of process heating (2,781 from
            // gas + 1,098.99 from steam) and 10 % of pumps (614.16).
            DataTable savings = c.CalculateSavings();
            DataRow air = Row(savings, "SystemID", 3);
            Assert.Equal(614.16, (double)air["TotalUsage"], 6);
            Assert.Equal(76.77, (double)air["UsageSavings"], 6);
            Assert.Equal("Medium", air["OppScore"]);
            Assert.Equal(290.99925, (double)Row(savings, "SystemID", 10)["UsageSavings"], 6);
            Assert.Equal(61.416, (double)Row(savings, "SystemID", 11)["UsageSavings"], 6);
            Assert.Equal(0, (double)Row(savings, "SystemID", 13)["UsageSavings"]);
            Assert.Equal("", Row(savings, "SystemID", 13)["OppScore"]);

            // Electricity (76.77 + 61.416) * 293.0711 * 1.29966; steam 290.99925 * 1,098.99 / 3,879.99
            // * 174.05; gas 290.99925 * 2,781 / 3,879.99 * 53.06 kg * 2.20462.
            DataRow co2 = c.CalculateCO2Savings().Rows[0];
            Assert.Equal(52634.0505, (double)co2["Electricity"], 2);
            Assert.Equal(14345.9407, (double)co2["Steam"], 2);
            Assert.Equal(24398.5064, (double)co2["Fuel"], 2);
            Assert.False((bool)co2["FuelError"]);

            // No answers anywhere: every card scores 0, in the high band.
            Assert.Equal(new[] { 131, 133, 141, 143, 161, 163, 171, 173 }, c.GetNextSteps().Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["Action_ID"])));
        }

        [Fact]
        public void ProductionSharesTheRestOfTheEnergyAmongStreamsWithoutAPercent()
        {
            CaseFile c = new CaseFile(0);
            c.ProductionTable.Rows.Add(0, 4, "1", "Line A", "Resin", 1000.0, "t", 61, 40.0);
            c.ProductionTable.Rows.Add(0, 4, "2", "Line B", "Film", 500.0, "t", 61, null);
            c.ProductionTable.Rows.Add(0, 4, "3", "Line C", "Sheet", 0.0, "t", 61, null);

            DataTable production = c.CalculateProductionValues(10000);

            Assert.Equal("Line A (t)", production.Rows[0]["StreamName"]);
            Assert.Equal(4000, (double)production.Rows[0]["EnergyUse"]);
            Assert.Equal(4, (double)production.Rows[0]["UsePerUnit"]);
            Assert.Equal("30", production.Rows[1]["PercentConsumption"]);
            Assert.Equal(6, (double)production.Rows[1]["UsePerUnit"]);
            Assert.Equal("1", production.Rows[2]["ConsumptionCalculated"]);

            // IDs are text in the table: after stream 10 comes 11, not 3.
            c.ProductionTable.Rows[2]["CaseProductionStreamID"] = "10";
            Assert.Equal(11, c.GenerateProductionStreamID());

            // A stream saved with no period keeps it empty.
            ProdInfo p = new ProdInfo();
            p.UpdateRow(0, 4, 4, "Line D", "Foil", 10, "t", null, null);
            Assert.Equal(DBNull.Value, p.ProdTable.Rows[0]["PeriodID"]);
        }

        [Fact]
        public void UnitConversionAppliesFactorAndShift()
        {
            Assert.Equal(212, Calculator.ConvertToBase(93, 100), 9);
            Assert.Equal(79, Calculator.GetBaseUnit(81));
            Assert.Equal(9999, Calculator.GetBaseUnit(9999));
            Assert.Equal(0, Calculator.ConvertToBase(9999, 100));
            // 147 psig and 389 °F read the grid point 150 / 380.
            Assert.Equal(0.0012211, Calculator.GetSteamHeatingValue(147, 389), 10);

            double co2;
            Assert.True(Calculator.ComputeFuelSavingsCO2(10, 1, out co2));
            Assert.Equal(10 * 53.06 * 2.20462, co2, 6);
            Assert.False(Calculator.ComputeFuelSavingsCO2(10, 5, out co2));
            Assert.Equal(0, co2);
        }

        [Fact]
        public void FuelUsageNeedsMatchingBaseUnitsUnlessGivenInEnergy()
        {
            CaseFile c = new CaseFile(0);
            // Gallons with a heating value per Mcf: the base units differ, so no usage is computed.
            AddStream(c, 1, 6, "Oil", 100, 82, 61, 400, 1.05, r => { r["FuelType"] = 2; r["HeatingValue"] = 1.03; r["HeatingValueUnitID"] = 88; });
            Assert.Equal(0, c.CalculateAnnualValues().Rows.Count);

            // Gallons with a heating value per gallon: 100 * 0.1385.
            c.SuppliedEnergy.Rows[0]["HeatingValue"] = 0.1385;
            c.SuppliedEnergy.Rows[0]["HeatingValueUnitID"] = 89;
            Assert.Equal(13.85, (double)c.CalculateAnnualValues().Rows[0]["AnnualUsage"], 9);

            // Therms are energy (base unit 76): converted directly, the heating value unused.
            c.SuppliedEnergy.Rows[0]["UsePerPeriodUnitID"] = 77;
            Assert.Equal(10, (double)c.CalculateAnnualValues().Rows[0]["AnnualUsage"], 9);

            // Gas without a heating value is taken as given by the savings, as by the annual values:
            // process heating gets 45 % of 6,000,000 cf plus 1,098.99 MMBtu of steam, and saves 7.5 %.
            CaseFile typed = TypedInCase();
            DataRow gas = Row(typed.SuppliedEnergy, "CaseEnergyStreamID", 2);
            gas["HeatingValue"] = DBNull.Value;
            gas["HeatingValueUnitID"] = DBNull.Value;
            Assert.Equal(6000000, (double)typed.CalculateAnnualValues().Rows[1]["AnnualUsage"], 6);
            Assert.Equal(0.075 * (2700000 + 1098.99), (double)Row(typed.CalculateSavings(), "SystemID", 10)["UsageSavings"], 2);
        }

        [Fact]
        public void ScoreCardsScoreEveryAnswerTypeAndTheirSpecialCases()
        {
            CaseFile c = new CaseFile(0);

            // Yes (10) + informal policy (5) + three meters (12, capped at 10), out of 30.
            var gm = c.GeneralManagementScorecard;
            gm.SetAnswerForQuestion(1302, "1");
            gm.SetAnswerForQuestion(1303, 202);
            gm.SetAnswerForQuestion(1304, new List<string> { "204", "205", "206" });
            gm.SetAnswerForQuestion(1305, "40");
            Assert.Equal(25.0 / 30 * 100, gm.CalculateScore(), 9);
            Assert.Equal(80, gm.PercentComplete());

            // 50 % of 20 + 25 % of 10 + no throttling (10), out of 40.
            var pumps = c.PumpsScorecard;
            pumps.SetAnswerForQuestion(1702, "50");
            pumps.SetAnswerForQuestion(1703, "25");
            pumps.SetAnswerForQuestion(1704, 0);
            Assert.Equal(22.5 / 40 * 100, pumps.CalculateScore(), 9);

            // HRSG with a condensing turbine (10), 2 trips (6 * 5), 98 % stream factor (100 / 2),
            // exhaust for process heating (5), two of three NOx controls (0), out of 242.
            var chp = c.CHPScorecard;
            chp.SetAnswerForQuestion(1802, new List<string> { "293", "296" });
            chp.SetAnswerForQuestion(1818, "2");
            chp.SetAnswerForQuestion(1817, "98");
            chp.SetAnswerForQuestion(1819, new List<string> { "299" });
            chp.SetAnswerForQuestion(1820, new List<string> { "324", "325" });
            Assert.Equal(95.0 / 242 * 100, chp.CalculateScore(), 9);

            // Flue gas recovery: air preheat with load preheat scores 67, load preheat alone 25.
            var heating = c.ProcessHeatingScorecard;
            heating.SetAnswerForQuestion(1603, new List<string> { "343", "344" });
            Assert.Equal(67.0 / 95 * 100, heating.CalculateScore(), 9);
            heating.SetAnswerForQuestion(1603, new List<string> { "344" });
            Assert.Equal(25.0 / 95 * 100, heating.CalculateScore(), 9);

            // Intermittent supply counts only with both answers.
            var air = c.CompressedAirScorecard;
            air.SetAnswerForQuestion(1404, new List<string> { "341" });
            Assert.Equal(0, air.CalculateScore());
            air.SetAnswerForQuestion(1404, new List<string> { "341", "342" });
            Assert.Equal(10.0 / 40 * 100, air.CalculateScore(), 9);

            // GM scores 83.3: the low band's tracking step only.
            Assert.Equal(new[] { "133" }, gm.GetNextSteps().Rows.Cast<DataRow>().Select(r => Convert.ToString(r["Action_ID"])));
            Assert.Throws<IndexOutOfRangeException>(() => gm.SetAnswerForQuestion(1401, "1"));
        }

        [Fact]
        public void XmlRoundTripKeepsEveryStepAndAnswersOfEveryType()
        {
            CaseFile c = TypedInCase();
            c.CaseID = 12;
            c.Company = "Acme & Sons <East>";
            c.StateRegion = 3;
            c.County = 302;
            c.ContactEmail = "j.smith@acme.test";
            c.GeneralManagementScorecard.SetAnswerForQuestion(1302, 1);
            c.GeneralManagementScorecard.SetAnswerForQuestion(1303, 203);
            c.GeneralManagementScorecard.SetAnswerForQuestion(1304, new List<string> { "204", "206" });
            c.GeneralManagementScorecard.SetAnswerForQuestion(1305, "45.5");
            c.ProcessCoolingScorecard.SetAnswerForQuestion(1504, "30");
            c.CHPScorecard.SetAnswerForQuestion(1802, new List<string> { "291", "297" });
            c.ProductionTable.Rows.Add(12, 4, "1", "Line A", "Resin", 1000.0, "t", 61, 40.0);
            c.PopulateSavingOpportunity();
            c.SavingsOpportunities.Rows[0]["SavingOpportunityScore"] = (int)Savings.Low;

            CaseFile back = new CaseFile(0);
            back.LoadFromXml(c.ConvertToXml());

            Assert.Equal(12, back.CaseID);
            Assert.Equal("jsmith", back.Username);
            Assert.Equal("Acme & Sons <East>", back.Company);
            Assert.Equal(302, back.County);
            Assert.Equal(1, back.IndustryID);
            Assert.Equal(1, back.EnergySystems.Rows[0]["Pumps"]);
            Assert.Equal("1", Convert.ToString(back.GeneralManagementScorecard.GetAnswerForQuestion(1302)));
            Assert.Equal("203", Convert.ToString(back.GeneralManagementScorecard.GetAnswerForQuestion(1303)));
            Assert.Equal(new List<string> { "204", "206" }, back.GeneralManagementScorecard.GetAnswerForQuestion(1304));
            Assert.Equal("45.5", back.GeneralManagementScorecard.GetAnswerForQuestion(1305));
            Assert.Equal(c.GeneralManagementScorecard.CalculateScore(), back.GeneralManagementScorecard.CalculateScore(), 9);
            Assert.Equal(c.ProcessCoolingScorecard.CalculateScore(), back.ProcessCoolingScorecard.CalculateScore(), 9);
            Assert.Equal(new List<string> { "291", "297" }, back.CHPScorecard.GetAnswerForQuestion(1802));
            Assert.Equal("Resin", back.ProductionTable.Rows[0]["ProductName"]);
            Assert.Equal(3, back.SuppliedEnergy.Rows.Count);
            Assert.Equal(193.3333333, (double)Row(back.SuppliedEnergy, "CaseEnergyStreamID", 3)["SteamTemperature"]);
            Assert.Equal(180000, (double)Row(back.EnergyDistribution, "CaseEnergyStreamID", 1)["CompressedAir"]);
            Assert.Equal((int)Savings.Low, back.SavingsOpportunities.Rows[0]["SavingOpportunityScore"]);
            Assert.Equal(c.CalculateSavings().Rows.Cast<DataRow>().Select(r => r["UsageSavings"]), back.CalculateSavings().Rows.Cast<DataRow>().Select(r => r["UsageSavings"]));

            // A question also comes back through binary serialization, with its answer.
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using (var stream = new System.IO.MemoryStream())
            {
                formatter.Serialize(stream, new Question(1302, "Is energy metered?", 2, Question.AnswerType.YesNo, "1"));
                stream.Position = 0;
                Question question = (Question)formatter.Deserialize(stream);
                Assert.Equal(new object[] { 1302, "Is energy metered?", 2.0, Question.AnswerType.YesNo, "1" },
                    new object[] { question.ID, question.QuestionText, question.DisplayOrder, question.Type, question.Answer });
            }
        }

        [Fact]
        public void DistributionRowsFollowTheStreams()
        {
            CaseFile c = TypedInCase();

            // A changed stream is synced again from the industry defaults.
            Row(c.SuppliedEnergy, "CaseEnergyStreamID", 1)["UsePerPeriod"] = 50000.0;
            c.SyncDistributionRow(1);
            Assert.Equal(90000, (double)Row(c.EnergyDistribution, "CaseEnergyStreamID", 1)["CompressedAir"]);

            // A deleted stream loses its row; a new one gets a row with the next ID.
            c.SuppliedEnergy.Rows.Remove(Row(c.SuppliedEnergy, "CaseEnergyStreamID", 2));
            c.SyncDistributionRow(2);
            Assert.Equal(new[] { "1", "3" }, c.EnergyDistribution.Rows.Cast<DataRow>().Select(r => Convert.ToString(r["CaseEnergyStreamID"])));
            Assert.Equal(4, c.GenerateStreamID());
            AddStream(c, 4, 6, "Coal", 10, 83, 61, 900, 1.05, r => { r["FuelType"] = 4; r["HeatingValue"] = 24.93; r["HeatingValueUnitID"] = 90; });
            c.SyncDistributionRow(4);
            Assert.Equal(4.5, (double)Row(c.EnergyDistribution, "CaseEnergyStreamID", 4)["ProcessHeating"], 9);

            // IDs are text in the table: after stream 10 comes 11, not 4.
            Row(c.SuppliedEnergy, "CaseEnergyStreamID", 4)["CaseEnergyStreamID"] = "10";
            Assert.Equal(11, c.GenerateStreamID());
        }

        [Fact]
        public void SavingsOpportunitiesFollowTheTickedSystemsAndDriveNextSteps()
        {
            CaseFile c = TypedInCase();
            c.EnergySystems.Rows[0]["FansAndBlowers"] = 1;

            c.PopulateSavingOpportunity();
            Assert.Equal(new[] { 3, 6, 10, 11 }, c.SavingsOpportunities.Rows.Cast<DataRow>().Select(r => (int)r["EnergyUseSystemID"]));
            Assert.All(c.SavingsOpportunities.Rows.Cast<DataRow>(), r => Assert.Equal((int)Savings.High, r["SavingOpportunityScore"]));

            // Compressed air set to low: its savings use a score of 99 and the low band's step only.
            Row(c.SavingsOpportunities, "EnergyUseSystemID", 3)["SavingOpportunityScore"] = (int)Savings.Low;
            Assert.Equal(99, c.GetOpportunityScore(3));
            Assert.Equal(614.16 * 0.0625, (double)Row(c.CalculateSavings(), "SystemID", 3)["UsageSavings"], 6);
            Assert.Equal("Low", Row(c.CalculateSavings(), "SystemID", 3)["OppScore"]);
            Assert.Equal(new[] { 131, 133, 143, 161, 163, 171, 173 }, c.GetNextSteps().Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["Action_ID"])));

            // Answers replace the chosen score: pumps drop out of the list (fans, with no score
            // card, stay), the choice for compressed air is kept, and the next steps of pumps come from their answers.
            c.PumpsScorecard.SetAnswerForQuestion(1702, "100");
            c.PumpsScorecard.SetAnswerForQuestion(1703, "100");
            c.SetSavingsOpportunityRows();
            Assert.Equal(new[] { 3, 6, 10 }, c.SavingsOpportunities.Rows.Cast<DataRow>().Select(r => (int)r["EnergyUseSystemID"]));
            Assert.Equal((int)Savings.Low, Row(c.SavingsOpportunities, "EnergyUseSystemID", 3)["SavingOpportunityScore"]);
            Assert.Equal(new[] { 131, 133, 143, 161, 163, 172, 173 }, c.GetNextSteps().Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["Action_ID"])));
        }
    }
}
