/*
 * Online-mode tests that run the data and business layers against a local SQL Server process.
 * `OnlineServer` copies the built database to a uniquely named temp file and starts
 * `stubs/SqlServer` on a free loopback port. It points both connection strings at that server, and
 * `Dispose` puts them back and tears the server down. xUnit creates the fixture once for all tests
 * of `OnlineTests`. Each test runs inside `Online`, which sets the `Online` appSetting to true and
 * back to false afterwards. The tests cover raw `SqlHelper` calls, lookups and score cards, and
 * the case life cycle. Quick assessment import and transfer, partial saves and read-only cases are
 * covered too.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ALMELIX.Utilities.Data;
using CALTETIA.ePEP.Business;
using CALTETIA.ePEP.Data;
using Xunit;

namespace ePEP.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in (stubs/SqlServer) on a copy of the built database and points both
    /// connection strings the online code uses at it, for the tests of one class.
    /// </summary>
    public class OnlineServer : IDisposable
    {
        /// <summary>
        /// Both names are rewritten, since the online code reads either connection string.
        /// </summary>
        static readonly string[] Names = { "ePEPConnectionString", "ConnectionStringNew" };
        /// <summary>
        /// Holds each name's previous connection string, or null when there was none, so that
        /// `Dispose` removes an entry it had added instead of re-adding it.
        /// </summary>
        readonly Dictionary<string, string> saved = new Dictionary<string, string>();
        readonly Process process;
        /// <summary>
        /// The GUID in "N" form makes each fixture's database file name unique.
        /// </summary>
        readonly string db = Path.Combine(Path.GetTempPath(), "ePEP.Online." + Guid.NewGuid().ToString("N") + ".db");

        public OnlineServer()
        {
            // Three directories up from the test output is the repository root, from which the
            // built database and the server executable are found.
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));
            File.Copy(Path.Combine(root, "CALTETIA.ePEP.Data", "bin", "ePEP.db"), db);
            // Binding to port 0 lets the OS pick a free port; the listener is stopped again so the
            // server process can bind that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            process = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\"", Path.Combine(root, "stubs", "SqlServer", "bin", "SqlServer.exe"), port, db))
            {
                // Redirecting the output streams requires `UseShellExecute` to be false.
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // Standard error is drained asynchronously; only the first line of standard output is
            // read, as the ready signal.
            process.BeginErrorReadLine();
            // The stand-in prints its first line once it listens.
            if (process.StandardOutput.ReadLine() == null) throw new InvalidOperationException("The SQL Server stand-in did not start.");
            foreach (string name in Names)
            {
                // Reads the current value through `ConfigurationManager` before
                // `Config.SetConnectionString` overwrites and reloads it.
                ConnectionStringSettings current = ConfigurationManager.ConnectionStrings[name];
                saved[name] = current == null ? null : current.ConnectionString;
                // "host,port" in `Data Source` is the SqlClient form for a server on a given TCP
                // port.
                Config.SetConnectionString(name, "Data Source=127.0.0.1," + port + ";Initial Catalog=ePEP;User ID=epep;Password=epep");
            }
            ResxResources.Install();
        }

        public void Dispose()
        {
            // Connection strings are restored first; clearing the pools then closes the pooled
            // connections to this server before it is killed.
            foreach (string name in Names) Config.SetConnectionString(name, saved[name]);
            SqlConnection.ClearAllPools();
            process.Kill();
            // The process has to exit before its database file can be deleted.
            process.WaitForExit();
            File.Delete(db);
        }
    }

    public class OnlineTests : IClassFixture<OnlineServer>
    {
        const string Db = "ePEPConnectionString";
        const string User = "PLANT\\online";

        /// <summary>
        /// The finally block resets `Online` to false even when the test throws, so the shared
        /// configuration does not leak into other tests.
        /// </summary>
        static void Online(Action test)
        {
            Config.Set("Online", "true");
            try { test(); }
            finally { Config.Set("Online", "false"); }
        }

        /// <summary>
        /// Takes name/value pairs, so `nameValues` must have an even length; an odd length throws
        /// when `nameValues[i + 1]` is read.
        /// </summary>
        static List<SqlParameter> Params(params object[] nameValues)
        {
            List<SqlParameter> list = new List<SqlParameter>();
            for (int i = 0; i < nameValues.Length; i += 2) list.Add(SqlHelper.ConvertToParameter((string)nameValues[i], nameValues[i + 1]));
            return list;
        }

        /// <summary>A case with every step filled as the pages fill them, not yet saved.</summary>
        static CaseFile NewCase(string user, string name)
        {
            // Case ID 0 marks a case the server has not yet stored; `SaveToServer` assigns the
            // real ID.
            CaseFile c = new CaseFile(0, user)
            {
                CaseName = name, Company = "Acme Foods", StateRegion = 2, County = 201, IndustryID = 2,
                ClimateZone = "3A", ContactName = "J. Smith", ContactEmail = "js@plant.test",
            };
            c.EnergySystems.Rows.Add(0, 4, 0, 1, 0, 0, 0, 0, 0, 0, 0, 1, 0);
            // A single answer is set as a string, while a multi-select answer takes a list of
            // answer IDs.
            c.GeneralManagementScorecard.SetAnswerForQuestion(1303, "202");
            c.CompressedAirScorecard.SetAnswerForQuestion(1403, new List<string> { "215", "217" });
            c.CompressedAirScorecard.SetAnswerForQuestion(1406, "95.5");
            c.ProductionTable.Rows.Add(0, 4, "1", "Line 1", "Juice", 1200.5, "cases", 62, 40.0);
            c.SuppliedEnergy.Rows.Add(0, 4, "1", 5, "Grid power", 50000.0, 71, 62, 4000.0, 66, 3.14);
            // Fills the energy distribution row for stream 1, which is later compared with the
            // server's `CompressedAirQuantity` column.
            c.SyncDistributionRow(1);
            c.SavingsOpportunities.Rows.Add(0, 4, 3, "Compressed air", 347);
            return c;
        }

        /// <summary>
        /// Loading an ID that does not exist leaves `CaseID` at 0, which is how the deleted copy is
        /// detected.
        /// </summary>
        static CaseFile Load(int caseID)
        {
            CaseFile c = new CaseFile(caseID, User);
            c.LoadFromServer();
            return c;
        }

        /// <summary>
        /// Returns null when the user's list lacks the case; `SingleOrDefault` throws if the case
        /// is listed twice.
        /// </summary>
        static DataRow Listed(string user, int caseID)
        {
            return CaseInformation.ListUserCases(4, user).Select("CaseID = " + caseID).SingleOrDefault();
        }

        [Fact]
        public void SqlHelperRunsStatementsAndProceduresOnTheServer()
        {
            using (SqlDataReader reader = SqlHelper.GetDataReader(Db, "SELECT County_ID, County_Name FROM Ref_County WHERE State_ID = @StateID ORDER BY County_ID", Params("@StateID", 2), CommandType.Text))
            {
                Assert.True(reader.Read());
                Assert.Equal(201, reader.GetInt32(0));
                Assert.Equal("Fulton", reader["County_Name"]);
            }
            // `ExecuteScalar` returns the first column of the first row, here a boxed int that
            // must equal 2.
            Assert.Equal(2, SqlHelper.ExecuteScalar(Db, "SELECT COUNT(*) FROM Ref_County WHERE State_ID = @StateID", Params("@StateID", 2), CommandType.Text));
            SqlHelper.ExecuteNonQuery(Db, "INSERT INTO QuickPEP_User (Username, Pwd) VALUES (@Username, @Pwd)", Params("@Username", "helper", "@Pwd", "x"), CommandType.Text);
            Assert.Equal("x", SqlHelper.GetDataSet(Db, "SELECT Pwd FROM QuickPEP_User WHERE Username = 'helper'", CommandType.Text).Tables[0].Rows[0]["Pwd"]);

            // The overloads without a `CommandType` run the name as a stored procedure.
            DataSet defaults = SqlHelper.GetDataSet(Db, "sp_Industry_Default_Distribution_SELECT_XTAB", Params("@ToolID", 4, "@IndustryID", 2, "@StreamTypeID", 6));
            Assert.Equal(45.0, defaults.Tables[0].Rows[0]["ProcessHeating"]);
            // For the crosstab procedure, the first column of the first row is the industry name.
            Assert.Equal("Food and beverage", SqlHelper.ExecuteScalar(Db, "sp_Industry_Default_Distribution_SELECT_XTAB", Params("@ToolID", 4, "@IndustryID", 2, "@StreamTypeID", 6)));
            // Stream type 9 has no defaults, so the procedure returns no rows.
            using (SqlDataReader reader = SqlHelper.GetDataReader(Db, "sp_Industry_Default_Distribution_SELECT_XTAB", Params("@ToolID", 4, "@IndustryID", 2, "@StreamTypeID", 9)))
                Assert.False(reader.Read());
            // An unknown procedure or an unknown column surfaces as a `SqlException` from both the
            // data set and reader paths.
            Assert.Throws<SqlException>(() => SqlHelper.GetDataSet(Db, "sp_No_Such_Procedure", null));
            Assert.Throws<SqlException>(() => SqlHelper.GetDataReader(Db, "SELECT No_Such_Column FROM Ref_State", CommandType.Text));
        }

        [Fact]
        public void LookupsAndScoreCardQueriesReadTheServerWhenOnline()
        {
            Online(() =>
            {
                using (IDataReader states = Lookups.StateRegion())
                {
                    // When online, the lookups hand back a `SqlDataReader` from the server rather
                    // than the offline reader.
                    Assert.IsType<SqlDataReader>(states);
                    Assert.True(states.Read());
                    Assert.Equal(1, states.GetInt32(0));
                }
                using (IDataReader units = Lookups.Unit(4, "Electricity"))
                {
                    Assert.True(units.Read());
                    Assert.Equal("kWh", units["Name"]);
                }
                Assert.Equal(347, Scorecard.GetOpportunityByScore(14, 60));
                // More calls than the connection pool holds: each must give its connection back.
                for (int i = 0; i < 101; i++)
                {
                    Assert.Equal(12.5, ReportLookups.GetSavingsByScorecard(2, 3, 60));
                    Assert.Equal(0.0012211, ReportLookups.Steam_Heating_Value(150, 380), 10);
                }
                using (IDataReader defaults = CaseInformation.SelectDefaultDistributionsCrosstab(4, 2, 5))
                {
                    Assert.True(defaults.Read());
                    Assert.Equal("IndustryName", defaults.GetName(0));
                    Assert.Equal(15.0, defaults["CompressedAir"]);
                }
                // The score cards take their questions, answers and scores from the server.
                Assert.Contains(new CompressedAirScoreCard().Questions, q => q.ID == 1403 && q.PossibleAnswers.Any(a => a.Value.Equals(215) && a.Weight == 5));
            });
        }

        [Fact]
        public void CasesAreSavedListedLoadedCopiedAndDeletedOnTheServer()
        {
            Online(() =>
            {
                CaseFile saved = NewCase(User, "Boiler house");
                int id = saved.SaveToServer();
                // `SaveToServer` both returns the new ID and stores it on the case.
                Assert.True(id > 0);
                Assert.Equal(id, saved.CaseID);
                Assert.Equal("Boiler house", Listed(User, id)["CaseName"]);
                Assert.Equal("0", Listed(User, id)["ReadOnly"].ToString());

                // Every step comes back as it was saved, also after the save and reload a step page does
                // (the opportunities keep the CaseID they were given in memory, the server files them under the case).
                saved.SavingsOpportunities.Rows[0]["CaseID"] = id;
                CaseFile loaded = Load(id);
                // Comparing the XML form checks every step of the case at once.
                Assert.Equal(saved.ConvertToXml(), loaded.ConvertToXml());
                Assert.Equal(new List<string> { "215", "217" }, loaded.CompressedAirScorecard.GetAnswerForQuestion(1403));
                // The second save updates the same case in place, and the reload must still match
                // the first save.
                loaded.SaveToServer();
                loaded.LoadFromServer();
                Assert.Equal(saved.ConvertToXml(), loaded.ConvertToXml());

                int copy = CaseInformation.CopyCase(4, id, User);
                Assert.NotEqual(id, copy);
                // The copy must equal the original except for its `CaseID` element.
                Assert.Equal(saved.ConvertToXml().Replace("<CaseID>" + id + "<", "<CaseID>" + copy + "<"), Load(copy).ConvertToXml());
                CaseInformation.DeleteCase(4, copy);
                Assert.Null(Listed(User, copy));
                // After deletion, the case is neither listed nor loadable, so the loaded `CaseID`
                // stays 0.
                Assert.Equal(0, Load(copy).CaseID);

                Assert.Equal(saved.EnergyDistribution.Rows[0]["CompressedAir"], CaseInformation.SelectCaseDistributions(4, id).Rows[0]["CompressedAirQuantity"]);
                // Deleting stream 1 removes the production row, the supplied energy row and the
                // distribution row, while the savings opportunity stays.
                CaseInformation.DeleteCaseProductionStream(4, id, 1);
                CaseInformation.DeleteCaseEnergyStream(4, id, 1);
                CaseFile emptied = Load(id);
                Assert.Equal(0, emptied.ProductionTable.Rows.Count);
                Assert.Equal(0, emptied.SuppliedEnergy.Rows.Count);
                Assert.Equal(0, emptied.EnergyDistribution.Rows.Count);
                Assert.Equal("Compressed air", CaseInformation.SelectCaseOpportunities(4, id).Rows[0]["EnergyUseSystem"]);
            });
        }

        [Fact]
        public void QuickAssessmentFilesImportAndAccountsTransferWithTheirPassword()
        {
            Online(() =>
            {
                // The file belongs to another user; the import files it under `User` and returns
                // the new case ID.
                string file = NewCase("someone else", "Quick look").ConvertToXml();
                int imported = CaseInformation.ImportQuickPEP(4, User, file);
                Assert.Equal("Quick look", Listed(User, imported)["CaseName"]);
                Assert.Equal(new List<string> { "215", "217" }, Load(imported).CompressedAirScorecard.GetAnswerForQuestion(1403));
                // Input without a case, or a truncated file, imports nothing and returns 0.
                Assert.Equal(0, CaseInformation.ImportQuickPEP(4, User, "<html><body>no case</body></html>"));
                Assert.Equal(0, CaseInformation.ImportQuickPEP(4, User, "<ePEPStepOne>"));

                SqlHelper.ExecuteNonQuery(Db, "INSERT INTO QuickPEP_User (Username, Pwd) VALUES ('quick:demo', 'secret')", null, CommandType.Text);
                int quick = CaseInformation.ImportQuickPEP(4, "quick:demo", file);
                // The password differs only in letter case, yet the transfer returns 0 and the
                // case stays with the quick account, so the comparison is case-sensitive.
                Assert.Equal(0, CaseInformation.TransferQuickPEP(4, User, "quick:demo", "Secret"));
                Assert.NotNull(Listed("quick:demo", quick));
                Assert.Null(Listed(User, quick));

                // With the right password, the transfer returns 1 and moves the case to `User`.
                Assert.Equal(1, CaseInformation.TransferQuickPEP(4, User, "quick:demo", "secret"));
                Assert.Null(Listed("quick:demo", quick));
                Assert.NotNull(Listed(User, quick));
            });
        }

        [Fact]
        public void PartialSavesKeepTheOtherStepsAndNumberNewStreams()
        {
            Online(() =>
            {
                CaseFile c = NewCase(User, "Partial");
                int id = c.SaveToServer();
                // Each save of a new case gets its own ID.
                Assert.NotEqual(id, NewCase(User, "Another").SaveToServer());

                // The supplied energy page online: the new stream goes with no key; steps 1, 5 and 6 are sent.
                c.SuppliedEnergy.Rows.Add(id, 4, null, 6, "Natural gas", 900.0, 81, 62, 7000.0, 66, 1.05, 1, 1.03, 88);
                c.InsertEnergyStreamsToServer();

                CaseFile back = Load(id);
                // Only the new stream is sent, yet the reload still has stream 1 and all other
                // steps as first saved.
                Assert.Equal(new[] { "1", "2" }, back.SuppliedEnergy.AsEnumerable().Select(r => r["CaseEnergyStreamID"].ToString()));
                Assert.Equal(new[] { "1", "2" }, back.EnergyDistribution.AsEnumerable().Select(r => r["CaseEnergyStreamID"].ToString()));
                Assert.Equal("Juice", back.ProductionTable.Rows[0]["ProductName"]);
                Assert.Equal("202", back.GeneralManagementScorecard.GetAnswerForQuestion(1303));
                Assert.Equal("1", back.EnergySystems.Rows[0]["CompressedAir"].ToString());
                Assert.Equal(1, back.SavingsOpportunities.Rows.Count);
            });
        }

        [Fact]
        public void ReadOnlyCasesAreNeitherSavedNorDeleted()
        {
            Online(() =>
            {
                int id = NewCase(User, "Locked").SaveToServer();
                // The flag is set directly in the table, since the tests do not go through any
                // call that locks a case.
                SqlHelper.ExecuteNonQuery(Db, "UPDATE Case_Information SET ReadOnly = 1 WHERE CaseID = @CaseID", Params("@CaseID", id), CommandType.Text);
                Assert.Equal("1", Listed(User, id)["ReadOnly"].ToString());

                CaseFile locked = Load(id);
                locked.CaseName = "Changed";
                // Saving and both kinds of deletion are refused with a `SqlException` for a
                // read-only case.
                Assert.Throws<SqlException>(() => locked.SaveToServer());
                Assert.Throws<SqlException>(() => CaseInformation.DeleteCase(4, id));
                Assert.Throws<SqlException>(() => CaseInformation.DeleteCaseProductionStream(4, id, 1));
                // The reload shows the name and the production row unchanged after the refused
                // calls.
                CaseFile kept = Load(id);
                Assert.Equal("Locked", kept.CaseName);
                Assert.Equal(1, kept.ProductionTable.Rows.Count);
            });
        }
    }
}
