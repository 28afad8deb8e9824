/*
 * Unit tests for the utility helpers. They cover XML conversion of DataSets and tagged strings,
 * null-tolerant value conversion, table transposition, mail sending and SQLite access. The mail
 * tests open an SmtpSink around each send so the captured messages can be inspected. The SQLite
 * test builds, fills and queries one table in order, so its steps depend on each other.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ALMELIX.Utilities.Business;
using ALMELIX.Utilities.Data;
using ALMELIX.Utilities.Models;
using Xunit;

namespace ePEP.Tests
{
    public class XmlHelperTests
    {
        [Fact]
        public void DataSetRoundTripsThroughXmlAsText()
        {
            DataSet ds = new DataSet("Case");
            DataTable t = ds.Tables.Add("Stream");
            t.Columns.Add("ID", typeof(int));
            t.Columns.Add("Name", typeof(string));
            t.Rows.Add(7, "Boiler & <feed>");

            // The assertions show what a round trip keeps: the set's name is kept, the int ID
            // comes back as the string "7", and the markup characters in Name survive escaping.
            DataSet back = XmlHelper.ConvertXmlToDataSet(XmlHelper.ConvertDataSetToXml(ds));

            Assert.Equal("Case", back.DataSetName);
            Assert.Equal("7", back.Tables["Stream"].Rows[0]["ID"]);
            Assert.Equal("Boiler & <feed>", back.Tables["Stream"].Rows[0]["Name"]);

            // Text written by an XmlWriter to a string declares UTF-16; its characters all come back.
            back = XmlHelper.ConvertXmlToDataSet("<?xml version=\"1.0\" encoding=\"utf-16\"?><Case><Stream><Name>Chaudière Nº 2</Name></Stream></Case>");
            Assert.Equal("Chaudière Nº 2", back.Tables["Stream"].Rows[0]["Name"]);
        }

        [Fact]
        public void TagWrapAndSubsection()
        {
            int CaseID = 12;
            // The tag name is taken from the variable captured by the lambda, which is why the
            // local is named CaseID.
            Assert.Equal("<CaseID>12</CaseID>", XmlHelper.XmlTagWrap(() => CaseID));

            string xml = "<ePEPStepOne><a>1</a></ePEPStepOne><ePEPStepTwo>2</ePEPStepTwo>";
            // The input has two top-level elements, so the helper must work on a fragment. It
            // returns the inner XML of the named element, and an empty string when none matches.
            Assert.Equal("<a>1</a>", XmlHelper.GetXmlSubsection(xml, "ePEPStepOne"));
            Assert.Equal(string.Empty, XmlHelper.GetXmlSubsection(xml, "ePEPStepThree"));
        }

        [Fact]
        public void GeneratedXmlIsEscapedAndReadBackAsNodes()
        {
            // The value holds <, & and quotes, and the attribute holds an apostrophe, so escaping
            // is exercised for both element text and attribute values.
            NodeWrapper q = new NodeWrapper { Name = "Question", Value = "a<b & \"c\"", Attributes = new List<XAttribute> { new XAttribute("ID", "5'") } };
            NodeWrapper empty = new NodeWrapper { Name = "Question", Attributes = new List<XAttribute> { new XAttribute("ID", 6) } };

            string xml = XmlHelper.GenerateXml("Card", q, empty);

            List<NodeWrapper> nodes = XmlHelper.GetNodesFromXml(xml, "Question").Cast<NodeWrapper>().ToList();
            Assert.Equal(2, nodes.Count);
            Assert.Equal("a<b & \"c\"", nodes[0].Value);
            Assert.Equal("5'", nodes[0].Attributes.Single().Value);
            // A node built without a Value reads back as an empty string, not null.
            Assert.Equal(string.Empty, nodes[1].Value);
            Assert.Equal("a<b & \"c\"", XmlHelper.GetSingleValueFromXml(xml, "Question"));
            // Attribute values come back in document order, wrapped as DropdownItem<string>.
            Assert.Equal(new[] { "5'", "6" }, XmlHelper.GetAttributesFromXml(xml, "Question", "ID").Cast<DropdownItem<string>>().Select(i => i.Value));
            Assert.Null(XmlHelper.EscapeXmlChars(null));
            // Escaping is not idempotent: the & of an existing entity is escaped again, so "&lt;"
            // becomes "&amp;lt;".
            Assert.Equal("&amp;lt;", XmlHelper.EscapeXmlChars("&lt;"));
        }

        [Fact]
        public void DescendantsComeFromTheNamedChildOfTheRoot()
        {
            string xml = "<ePEPStepOne><CaseInformation><CaseID>3</CaseID><CaseName>Plant</CaseName></CaseInformation></ePEPStepOne>";

            List<NodeWrapper> nodes = XmlHelper.GetDescendantsFromXml(xml, "CaseInformation").Cast<NodeWrapper>().ToList();

            Assert.Equal(new[] { "CaseID", "CaseName" }, nodes.Select(n => n.Name));
            Assert.Equal("Plant", nodes[1].Value);
            // The lambda covers both the call and ToList, so the test holds whether the missing
            // child fails at the call or only when the result is enumerated.
            Assert.Throws<NullReferenceException>(() => XmlHelper.GetDescendantsFromXml(xml, "Missing").Cast<NodeWrapper>().ToList());
        }
    }

    public class UtilTests
    {
        [Fact]
        public void GetValueOrNullTreatsBlankAsNoValue()
        {
            // Null, DBNull and "" all mean no value. "5" is parsed, a decimal is converted to
            // double, and text that is not a number throws FormatException instead of returning
            // null.
            Assert.Null(((object)null).GetValueOrNull<int>());
            Assert.Null(DBNull.Value.GetValueOrNull<int>());
            Assert.Null("".GetValueOrNull<double>());
            Assert.Equal(5, "5".GetValueOrNull<int>());
            Assert.Equal(2.5, ((object)2.5m).GetValueOrNull<double>());
            Assert.Throws<FormatException>(() => "abc".GetValueOrNull<int>());
        }

        [Fact]
        public void TransposedTableTurnsRowsIntoColumns()
        {
            DataTable input = new DataTable();
            input.Columns.Add("System");
            input.Columns.Add("Usage");
            input.Columns.Add("Cost");
            input.Rows.Add("Pumps", "10", "1.5");
            input.Rows.Add("Fans", "20", "3");

            // The first column's name stays as the first column. Each input row's first cell
            // becomes a column name ("Pumps", "Fans"), and each remaining input column becomes a
            // row led by its name, e.g. "Usage", "10", "20".
            DataTable output = Util.GenerateTransposedTable(input);

            Assert.Equal(new[] { "System", "Pumps", "Fans" }, output.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(2, output.Rows.Count);
            Assert.Equal(new object[] { "Usage", "10", "20" }, output.Rows[0].ItemArray);
            Assert.Equal(new object[] { "Cost", "1.5", "3" }, output.Rows[1].ItemArray);
        }
    }

    public class MailHelperTests
    {
        /// <summary>
        /// The sink exists only while send runs, so each call gets a fresh listener on the fixed
        /// port, and the mails captured by then are copied out before it is disposed.
        /// </summary>
        static string[] SendAndCollect(Func<bool> send, out bool sent)
        {
            using (SmtpSink sink = new SmtpSink())
            {
                sent = send();
                return sink.Mails.ToArray();
            }
        }

        [Fact]
        public void SmtpHandsTheMessageToTheConfiguredServer()
        {
            bool sent;
            string[] mails = SendAndCollect(() => MailHelper.SendViaSMTP("Case saved", "Your case", false, "tool@plant.test", "user@plant.test", "boss@plant.test", ""), out sent);

            Assert.True(sent);
            string mail = Assert.Single(mails);
            Assert.Contains("Subject: Case saved", mail);
            // The third address given to SendViaSMTP shows up in the captured message.
            Assert.Contains("boss@plant.test", mail);

            // An address with no @ makes the send report false instead of throwing.
            SendAndCollect(() => MailHelper.SendViaSMTP("x", "y", false, "tool@plant.test", "user@plant.test", "boss at plant", ""), out sent);
            Assert.False(sent);
        }

        [Fact]
        public void SharePointSendsOnlyForASignedInUser()
        {
            bool sent;
            try
            {
                // The user set here is what SharePointLogin reports. The finally block clears it
                // so the rest of the test, and other tests, run with no signed-in user.
                Config.Set("SharePointUser", "PLANT\\jsmith");
                string[] mails = SendAndCollect(() => MailHelper.SendViaSharePoint("Report", "<b>Done</b>", true, "tool@plant.test", "user@plant.test"), out sent);
                Assert.True(sent);
                // Passing true for the HTML flag sends the body as text/html.
                Assert.Contains("text/html", Assert.Single(mails));

                string user;
                Assert.True(Util.SharePointLogin(out user));
                Assert.Equal("PLANT\\jsmith", user);
            }
            finally
            {
                Config.Set("SharePointUser", "");
            }

            // With the user cleared, sending is refused and RunningInSharePoint is false.
            SendAndCollect(() => MailHelper.SendViaSharePoint("Report", "x", false, "tool@plant.test", "user@plant.test"), out sent);
            Assert.False(sent);
            Assert.False(Util.RunningInSharePoint());
        }
    }

    public class SqliteHelperTests
    {
        [Fact]
        public void RunsStatementsAndParameterisedQueries()
        {
            // File.Delete does nothing when the file is absent.
            File.Delete("ePEP.Tests.sqlite");
            SqliteHelper.ExecuteNonQuery("TestSqlite", "CREATE TABLE Fuel (Fuel_ID INT, Name TEXT, HHV FLOAT)", null, CommandType.Text);
            // The third row has a blank name and a null HHV.
            foreach (object[] row in new[] { new object[] { 1, "Natural gas", 1.03 }, new object[] { 2, "Coal", 24.9 }, new object[] { 3, " ", null } })
            {
                var p = new List<System.Data.SQLite.SQLiteParameter>
                {
                    SqliteHelper.ConvertToParameter("@ID", row[0]),
                    SqliteHelper.ConvertToParameter("@Name", row[1]),
                    SqliteHelper.ConvertToParameter("@HHV", row[2]),
                };
                SqliteHelper.ExecuteNonQuery("TestSqlite", "INSERT INTO Fuel VALUES (@ID, @Name, @HHV)", p, CommandType.Text);
            }

            var byID = new List<System.Data.SQLite.SQLiteParameter> { SqliteHelper.ConvertToParameter("@ID", 2) };
            using (IDataReader reader = SqliteHelper.GetDataReader("TestSqlite", "SELECT Fuel_ID, Name, HHV FROM Fuel WHERE Fuel_ID = @ID", byID, CommandType.Text))
            {
                Assert.True(reader.Read());
                Assert.Equal(2, reader.GetInt32(0));
                Assert.Equal("Coal", reader["Name"]);
                Assert.False(reader.Read());
            }

            // SQLite returns COUNT as a long, hence 2L. Only two rows count, so the blank " " name
            // was stored as NULL, which the DataSet check below also shows.
            Assert.Equal(2L, SqliteHelper.ExecuteScalar("TestSqlite", "SELECT COUNT(*) FROM Fuel WHERE Name IS NOT NULL", null, CommandType.Text));
            DataSet ds = SqliteHelper.GetDataSet("TestSqlite", "SELECT Name FROM Fuel ORDER BY Fuel_ID", CommandType.Text);
            Assert.Equal(DBNull.Value, ds.Tables[0].Rows[2]["Name"]);
            // Assert.Throws needs the exact type, so the helper refuses TableDirect with a plain
            // Exception.
            Assert.Throws<Exception>(() => SqliteHelper.GetDataReader("TestSqlite", "Fuel", CommandType.TableDirect));
        }
    }
}
