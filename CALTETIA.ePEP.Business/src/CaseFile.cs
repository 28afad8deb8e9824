/*
 * Holds one energy-assessment case in memory and moves it between XML, the database and computed
 * report tables. The case header lives in plain properties, the step data in DataTables created by
 * BuildTables plus seven scorecard objects, and row 0 of EnergySystems carries the per-system
 * flags that the calculations read. ConvertToXml and LoadFromXml mirror each other section by
 * section, while SaveToServer, LoadFromServer and InsertEnergyStreamsToServer exchange the same
 * data through CaseInformation calls. SyncDistributionRow keeps EnergyDistribution rows in step
 * with SuppliedEnergy streams, and CalculateSavings and CalculateCO2Savings merge copies of both,
 * convert them to base units and score each enabled system. Setting CaseID restamps rows, so the
 * tables must exist before the property is first set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Linq;
using ALMELIX.Utilities.Business;
using ALMELIX.Utilities.Data;
using ALMELIX.Utilities.Models;
using CALTETIA.ePEP.Data;
namespace CALTETIA.ePEP.Business
{
    /// <summary>
    /// Each instance owns its tables and scorecards. Some methods swap the object behind a property
    /// (SetSavingsOpportunityRows replaces SavingsOpportunities, LoadFromServer replaces every
    /// scorecard), so callers should read the property again after such calls instead of holding on
    /// to an earlier reference.
    /// </summary>
    public class CaseFile
    {
        /// <summary>
        /// LoadFromXml and LoadFromServer write this field directly, bypassing the setter, so
        /// assigning the id there does not restamp any rows at that moment.
        /// </summary>
        private int _caseID;

        /// <summary>
        /// Username is written into step one and restored by LoadFromXml; LoadFromServer does not
        /// read or change it.
        /// </summary>
        public string Username { get; set; }
        /// <summary>
        /// Setting the id also writes it into the CaseID column of every row of EnergySystems,
        /// ProductionTable, SuppliedEnergy and EnergyDistribution through UpdateCaseID.
        /// SavingsOpportunities rows are not touched. The setter therefore needs BuildTables to
        /// have run first, because UpdateCaseID walks those four tables.
        /// </summary>
        public int CaseID
        {
            get
            {
                return _caseID;
            }
            set
            {
                _caseID = value;
                UpdateCaseID();
            }
        }
        /// <summary>
        /// The header values from here to ContactEmail are written into step one by
        /// GetCaseInformationXml and read back by name in LoadFromXml and by column in
        /// LoadFromServer.
        /// </summary>
        public String CaseName { get; set; }
        public String Company { get; set; }
        /// <summary>
        /// StateRegion and County stay null until a load finds a value for them;
        /// GetCaseInformationXml writes them out whatever they hold, null included.
        /// </summary>
        public int? StateRegion { get; set; }
        public int? County { get; set; }
        /// <summary>
        /// IndustryID selects the default distribution percentages in SyncDistributionRow and the
        /// savings percentage looked up in FillRow, so changing it changes both calculations.
        /// </summary>
        public int IndustryID { get; set; }
        public String ClimateZone { get; set; }
        public String ContactName { get; set; }
        public String ContactEmail { get; set; }

        #region Public Properties

        /// <summary>
        /// Readers only ever look at Rows[0], comparing each flag column with 1 or
        /// TrueFalseOptions.True to decide whether a system is present. Column order matters:
        /// ConvertToBaseUnits skips the first two columns and treats every later column as a system
        /// flag whose name also names a column in the merged calculation table.
        /// </summary>
        public DataTable EnergySystems { get; set; }

        /// <summary>
        /// CHP, compressed air, process cooling, process heating, pumps and steam generation
        /// scorecards feed GetNextSteps, SetSavingsOpportunityRows and CalculateSavings; the
        /// general management scorecard only supplies the base set of next steps here.
        /// </summary>
        public GeneralManagementScoreCard GeneralManagementScorecard { get; set; }
        public CHPScoreCard CHPScorecard { get; set; }
        public CompressedAirScoreCard CompressedAirScorecard { get; set; }
        public ProcessCoolingScoreCard ProcessCoolingScorecard { get; set; }
        public ProcessHeatingScoreCard ProcessHeatingScorecard { get; set; }
        public PumpsScoreCard PumpsScorecard { get; set; }
        public SteamGenerationScoreCard SteamGenerationScorecard { get; set; }

        /// <summary>
        /// One row per production stream; CalculateProductionValues splits a total energy figure
        /// among these rows by PercentConsumption.
        /// </summary>
        public DataTable ProductionTable { get; set; }
        /// <summary>
        /// One row per purchased energy stream; EnergyStreamTypeID 5, 6 and 7 are handled as
        /// electricity, fuel and steam by the calculations below, and other type ids are skipped by
        /// them.
        /// </summary>
        public DataTable SuppliedEnergy { get; set; }
        /// <summary>
        /// One row per CaseEnergyStreamID giving the stream's annual amount split across systems;
        /// SyncDistributionRow creates, refills and removes these rows to follow SuppliedEnergy.
        /// </summary>
        public DataTable EnergyDistribution { get; set; }
        /// <summary>
        /// Stored opportunity ratings per EnergyUseSystemID, used in place of a scorecard score for
        /// any system whose scorecard has no answers or that has no scorecard at all.
        /// </summary>
        public DataTable SavingsOpportunities { get; set; }

        #endregion

        #region Constructors
        /// <summary>
        /// Creates empty scorecards and tables, then sets CaseID last; that order is required
        /// because the CaseID setter walks the tables that BuildTables creates. No data is loaded
        /// here; a later LoadFromXml or LoadFromServer call fills the case.
        /// </summary>
        public CaseFile(int caseID)
        {
            GeneralManagementScorecard = new GeneralManagementScoreCard();
            CHPScorecard = new CHPScoreCard();
            CompressedAirScorecard = new CompressedAirScoreCard();
            ProcessCoolingScorecard = new ProcessCoolingScoreCard();
            ProcessHeatingScorecard = new ProcessHeatingScoreCard();
            PumpsScorecard = new PumpsScoreCard();
            SteamGenerationScorecard = new SteamGenerationScoreCard();
            
            BuildTables();
            CaseID = caseID; //the property handles updates to the tables
        }

        /// <summary>
        /// Same setup as the single-argument constructor, with Username set first so it is included
        /// when step one is written.
        /// </summary>
        public CaseFile(int caseID, string username)
        {
            Username = username;
            
            GeneralManagementScorecard = new GeneralManagementScoreCard();
            CHPScorecard = new CHPScoreCard();
            CompressedAirScorecard = new CompressedAirScoreCard();
            ProcessCoolingScorecard = new ProcessCoolingScoreCard();
            ProcessHeatingScorecard = new ProcessHeatingScoreCard();
            PumpsScorecard = new PumpsScoreCard();
            SteamGenerationScorecard = new SteamGenerationScoreCard();

            BuildTables();
            CaseID = caseID; //the property handles updates to the tables
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Serializes the whole case as sibling sections ePEPStepOne to ePEPStepSeven followed by
        /// ePEPReport, with no single enclosing root element. LoadFromXml cuts each step back out
        /// by its tag name, so the section names written here and the names looked up there must
        /// stay identical.
        /// </summary>
        public string ConvertToXml()
        {
            StringBuilder retVal = new StringBuilder();

            //Step One
            retVal.AppendLine("<ePEPStepOne>");
            retVal.AppendLine(GetCaseInformationXml());
            retVal.AppendLine("</ePEPStepOne>");

            //Step Two
            retVal.AppendLine("<ePEPStepTwo>");
            using (StringWriter dataWriter = new StringWriter())
            {
                // WriteSchema puts the table's schema inline ahead of its rows, so ReadXml on the
                // loading side receives column definitions together with the data.
                EnergySystems.WriteXml(dataWriter, XmlWriteMode.WriteSchema);
                retVal.Append(dataWriter.ToString());
            }
            retVal.AppendLine("</ePEPStepTwo>");

            //Step Three
            retVal.AppendLine("<ePEPStepThree>");
            // Step three carries the case id alongside the scorecard elements, which each
            // scorecard writes under its own root element.
            retVal.AppendLine(XmlHelper.XmlTagWrap(() => CaseID));
            // The scorecards are written in a fixed order, but LoadFromXml locates each one by
            // element name, so that order is not relied upon when reading.
            retVal.AppendLine(GeneralManagementScorecard.ConvertToXml());
            retVal.AppendLine(CHPScorecard.ConvertToXml());
            retVal.AppendLine(CompressedAirScorecard.ConvertToXml());
            retVal.AppendLine(ProcessCoolingScorecard.ConvertToXml());
            retVal.AppendLine(ProcessHeatingScorecard.ConvertToXml());
            retVal.AppendLine(PumpsScorecard.ConvertToXml());
            retVal.AppendLine(SteamGenerationScorecard.ConvertToXml());
            retVal.AppendLine("</ePEPStepThree>");

            //Step Four
            retVal.AppendLine("<ePEPStepFour>");
            using (StringWriter dataWriter = new StringWriter())
            {
                ProductionTable.WriteXml(dataWriter, XmlWriteMode.WriteSchema);
                retVal.Append(dataWriter.ToString());
            }
            retVal.AppendLine("</ePEPStepFour>");

            //Step Five
            retVal.AppendLine("<ePEPStepFive>");
            using (StringWriter dataWriter = new StringWriter())
            {
                SuppliedEnergy.WriteXml(dataWriter, XmlWriteMode.WriteSchema);
                retVal.Append(dataWriter.ToString());
            }
            retVal.AppendLine("</ePEPStepFive>");

            //Step Six
            retVal.AppendLine("<ePEPStepSix>");
            using (StringWriter dataWriter = new StringWriter())
            {
                EnergyDistribution.WriteXml(dataWriter, XmlWriteMode.WriteSchema);
                retVal.Append(dataWriter.ToString());
            }
            retVal.AppendLine("</ePEPStepSix>");

            //Step Seven
            retVal.AppendLine("<ePEPStepSeven>");
            using (StringWriter dataWriter = new StringWriter())
            {
                SavingsOpportunities.WriteXml(dataWriter, XmlWriteMode.WriteSchema);
                retVal.Append(dataWriter.ToString());
            }
            retVal.AppendLine("</ePEPStepSeven>");

            // The report section holds the case id and the ids of the recommended actions from
            // GetActionsXml; LoadFromXml reads no ePEPReport section back, so this part is output
            // only.
            retVal.Append("<ePEPReport>");
            using (StringWriter dataWriter = new StringWriter())
            {
 
            retVal.AppendLine(XmlHelper.XmlTagWrap(() => CaseID));
                retVal.AppendLine(GetActionsXml());
            }
            retVal.Append("</ePEPReport>");

            return retVal.ToString();
        }

         /// <summary>
         /// Builds the step-one body by hand in a DocumentElement/CaseInformation shape, one
         /// element per header value. LoadFromXml looks these elements up by the literal names
         /// CaseID, Username, CaseName and so on, ignoring case, so the two methods have to agree
         /// on those names.
         /// </summary>
         string GetCaseInformationXml()
        {
            StringBuilder retVal = new StringBuilder();
            retVal.AppendLine("\t<DocumentElement>");
            retVal.AppendLine("\t\t<CaseInformation>");

            
            // Each value goes on its own tab-indented line; null values are still passed to
            // XmlTagWrap, and on reading LoadFromXml skips any element whose value comes back
            // empty.
            retVal.AppendFormat("\t\t\t{0}", XmlHelper.XmlTagWrap(() => this.Username));
            retVal.AppendFormat("\r\n\t\t\t{0}", XmlHelper.XmlTagWrap(() => this.CaseID));
            retVal.AppendFormat("\r\n\t\t\t{0}", XmlHelper.XmlTagWrap(() => this.CaseName));
            retVal.AppendFormat("\r\n\t\t\t{0}", XmlHelper.XmlTagWrap(() => this.Company));
            retVal.AppendFormat("\r\n\t\t\t{0}", XmlHelper.XmlTagWrap(() => this.StateRegion));
            retVal.AppendFormat("\r\n\t\t\t{0}", XmlHelper.XmlTagWrap(() => this.County));
            retVal.AppendFormat("\r\n\t\t\t{0}", XmlHelper.XmlTagWrap(() => this.IndustryID));
            retVal.AppendFormat("\r\n\t\t\t{0}", XmlHelper.XmlTagWrap(() => this.ClimateZone));
            retVal.AppendFormat("\r\n\t\t\t{0}", XmlHelper.XmlTagWrap(() => this.ContactName));
            retVal.AppendFormat("\r\n\t\t\t{0}", XmlHelper.XmlTagWrap(() => this.ContactEmail));
            retVal.Append("\r\n\t\t</CaseInformation>");
            retVal.Append("\r\n\t</DocumentElement>");

            return retVal.ToString();
        }

        /// <summary>
        /// Lists the ActionID of every next-step row inside a CaseActions element; with no next
        /// steps the element is written empty. The tables returned by the scorecards must carry an
        /// Action_ID column, or the row indexer throws.
        /// </summary>
        string GetActionsXml()
        {
            StringBuilder retVal = new StringBuilder();
            retVal.AppendLine("\t<DocumentElement>");
            retVal.AppendLine("\t\t<CaseActions>");

            // Next steps are recomputed every time the XML is built, so the action list reflects
            // the current flags, scorecard answers and stored ratings at that moment.
            DataTable nextSteps = GetNextSteps();
            foreach (DataRow row in nextSteps.Rows)
            {
                retVal.AppendFormat("\r\n\t\t\t<ActionID>{0}</ActionID>", row["Action_ID"]);                
            }

            retVal.Append("\r\n\t\t</CaseActions>");
            retVal.AppendFormat("\r\n\t</DocumentElement>");

            return retVal.ToString();
        }

        #region Private Load and Save Xml methods
        /// <summary>
        /// Fills the case from XML in the ConvertToXml layout; null or empty input returns with
        /// nothing changed. When GetXmlSubsection gives null or empty text for a table section,
        /// that table is left as it was, while every scorecard is reset and then loaded from
        /// whatever step three holds. Tables are not cleared before reading, so rows read are added
        /// to the rows already present. The case id is applied to all rows only once, through
        /// UpdateCaseID at the end.
        /// </summary>
        public void LoadFromXml(string xmlData)
        {
            #region Confirm the data is set.
            if (string.IsNullOrEmpty(xmlData))
            {
                //if there is nothing to parse then return
                return;
            }
            #endregion

            #region Step One
            string step1XmlData = XmlHelper.GetXmlSubsection(xmlData, "ePEPStepOne");

            // Collects the child nodes of CaseInformation. Each value below is found by name,
            // ignoring case, and only applied when the node exists and its value is a non-empty
            // string, so absent or blank elements keep the current property value.
            List<NodeWrapper> XmlCaseInfo = new List<NodeWrapper>(XmlHelper.GetDescendantsFromXml(step1XmlData, "CaseInformation").Cast<NodeWrapper>());

            NodeWrapper XmlCaseId;
            NodeWrapper XmlUsername;
            NodeWrapper XmlCaseName;
            NodeWrapper XmlCompany;
            NodeWrapper XmlStateRegion;
            NodeWrapper XmlCounty;
            NodeWrapper XmlContactName;
            NodeWrapper XmlContactEmail;
            NodeWrapper XmlIndustryId;
            NodeWrapper XmlClimateZone;

            if (XmlCaseInfo != null && XmlCaseInfo.Count > 0)
            {
                XmlCaseId = XmlCaseInfo.Find(n => n.Name.Equals("CaseID", StringComparison.CurrentCultureIgnoreCase));
                // The value is cast to string before comparison, so each node value is expected to
                // arrive as text.
                if (XmlCaseId != null && XmlCaseId.Value != null && (string)XmlCaseId.Value != string.Empty)
                {
                    // Writing the field rather than CaseID defers restamping the rows until
                    // UpdateCaseID runs at the end, after the tables have been read.
                    _caseID = Convert.ToInt32(XmlCaseId.Value);
                }

                XmlUsername = XmlCaseInfo.Find(n => n.Name.Equals("Username", StringComparison.CurrentCultureIgnoreCase));
                if (XmlUsername != null && XmlUsername.Value != null && (string)XmlUsername.Value != string.Empty)
                {
                    Username = Convert.ToString(XmlUsername.Value);
                }

                XmlCaseName = XmlCaseInfo.Find(n => n.Name.Equals("CaseName", StringComparison.CurrentCultureIgnoreCase));
                if (XmlCaseName != null && XmlCaseName.Value != null && (string)XmlCaseName.Value != string.Empty)
                {
                    CaseName = Convert.ToString(XmlCaseName.Value);
                }

                XmlCompany = XmlCaseInfo.Find(n => n.Name.Equals("Company", StringComparison.CurrentCultureIgnoreCase));
                if (XmlCompany != null && XmlCompany.Value != null && (string)XmlCompany.Value != string.Empty)
                {
                    Company = Convert.ToString(XmlCompany.Value);
                }

                XmlStateRegion = XmlCaseInfo.Find(n => n.Name.Equals("StateRegion", StringComparison.CurrentCultureIgnoreCase));
                if (XmlStateRegion != null && XmlStateRegion.Value != null && (string)XmlStateRegion.Value != string.Empty)
                {
                    // Convert.ToInt32 throws a FormatException if the element holds anything other
                    // than integer text; there is no fallback for the numeric fields.
                    StateRegion = Convert.ToInt32(XmlStateRegion.Value);
                }

                XmlCounty = XmlCaseInfo.Find(n => n.Name.Equals("County", StringComparison.CurrentCultureIgnoreCase));
                if (XmlCounty != null && XmlCounty.Value != null && (string)XmlCounty.Value != string.Empty)
                {
                    County = Convert.ToInt32(XmlCounty.Value);
                }

                XmlContactName = XmlCaseInfo.Find(n => n.Name.Equals("ContactName", StringComparison.CurrentCultureIgnoreCase));
                if (XmlContactName != null && XmlContactName.Value != null && (string)XmlContactName.Value != string.Empty)
                {
                    ContactName = Convert.ToString(XmlContactName.Value);
                }

                XmlContactEmail = XmlCaseInfo.Find(n => n.Name.Equals("ContactEmail", StringComparison.CurrentCultureIgnoreCase));
                if (XmlContactEmail != null && XmlContactEmail.Value != null && (string)XmlContactEmail.Value != string.Empty)
                {
                    ContactEmail = Convert.ToString(XmlContactEmail.Value);
                }

                XmlIndustryId = XmlCaseInfo.Find(n => n.Name.Equals("IndustryID", StringComparison.CurrentCultureIgnoreCase));
                if (XmlIndustryId != null && XmlIndustryId.Value != null && (string)XmlIndustryId.Value != string.Empty)
                {
                    IndustryID = Convert.ToInt32(XmlIndustryId.Value);
                }

                XmlClimateZone = XmlCaseInfo.Find(n => n.Name.Equals("ClimateZone", StringComparison.CurrentCultureIgnoreCase));
                if (XmlClimateZone != null && XmlClimateZone.Value != null && (string)XmlClimateZone.Value != string.Empty)
                {
                    ClimateZone = Convert.ToString(XmlClimateZone.Value);
                }
            }
            #endregion

            #region Step Two
            string step2XmlData = XmlHelper.GetXmlSubsection(xmlData, "ePEPStepTwo");
            // The section text is encoded as UTF-8 bytes and read through a memory stream, letting
            // ReadXml use the inline schema that ConvertToXml wrote.
            if (!String.IsNullOrEmpty(step2XmlData)) 
                using (MemoryStream stream = new MemoryStream(new UTF8Encoding().GetBytes(step2XmlData)))
                    EnergySystems.ReadXml(stream);
            
            #endregion

            #region Step Three
            // step3XmlData may hold all seven scorecards; each one is cut out by its element name
            // and wrapped again in that same element before its own LoadFromXml receives it.
            string step3XmlData = XmlHelper.GetXmlSubsection(xmlData, "ePEPStepThree");

            //General Management
            string generalManagementXml = String.Format( 
                "<GeneralManagementScoreCard>{0}</GeneralManagementScoreCard>",
                XmlHelper.GetXmlSubsection(step3XmlData, "GeneralManagementScoreCard"));
            // ResetAnswers runs before each LoadFromXml, so every load starts from the reset state
            // rather than from answers left by an earlier load, including when the scorecard is
            // missing from the XML.
            GeneralManagementScorecard.ResetAnswers();
            GeneralManagementScorecard.LoadFromXml(generalManagementXml);

            //CHP
            string xmlCHP = String.Format(
                "<CHPScoreCard>{0}</CHPScoreCard>",
                XmlHelper.GetXmlSubsection(step3XmlData, "CHPScoreCard"));
            CHPScorecard.ResetAnswers();
            CHPScorecard.LoadFromXml(xmlCHP);

            //Compressed Air
            string xmlComprAir = String.Format(
                "<CompressedAirScoreCard>{0}</CompressedAirScoreCard>",
                XmlHelper.GetXmlSubsection(step3XmlData, "CompressedAirScoreCard"));
            CompressedAirScorecard.ResetAnswers();
            CompressedAirScorecard.LoadFromXml(xmlComprAir);

            // Process Cooling
            string xmlProcessCooling = String.Format(
                "<ProcessCoolingScoreCard>{0}</ProcessCoolingScoreCard>",
                XmlHelper.GetXmlSubsection(step3XmlData, "ProcessCoolingScoreCard"));
            ProcessCoolingScorecard.ResetAnswers();
            ProcessCoolingScorecard.LoadFromXml(xmlProcessCooling);

            // Process Heating
            string xmlProcessHeating = String.Format(
                "<ProcessHeatingScoreCard>{0}</ProcessHeatingScoreCard>",
                XmlHelper.GetXmlSubsection(step3XmlData, "ProcessHeatingScoreCard"));
            ProcessHeatingScorecard.ResetAnswers();
            ProcessHeatingScorecard.LoadFromXml(xmlProcessHeating);

            // Pumps
            string xmlPumps = String.Format(
                "<PumpsScoreCard>{0}</PumpsScoreCard>",
                XmlHelper.GetXmlSubsection(step3XmlData, "PumpsScoreCard"));
            PumpsScorecard.ResetAnswers();
            PumpsScorecard.LoadFromXml(xmlPumps);

            // Steam Generation
            string xmlSteamGen = String.Format(
                "<SteamGenerationScoreCard>{0}</SteamGenerationScoreCard>",
                XmlHelper.GetXmlSubsection(step3XmlData, "SteamGenerationScoreCard"));
            SteamGenerationScorecard.ResetAnswers();
            SteamGenerationScorecard.LoadFromXml(xmlSteamGen);
            #endregion

            #region Step Four
            string step4XmlData = XmlHelper.GetXmlSubsection(xmlData, "ePEPStepFour");
            if (!String.IsNullOrEmpty(step4XmlData))
                using (MemoryStream stream = new MemoryStream(new UTF8Encoding().GetBytes(step4XmlData)))
                    ProductionTable.ReadXml(stream);            
            #endregion

            #region Step Five 
            string step5XmlData = XmlHelper.GetXmlSubsection(xmlData, "ePEPStepFive");
            if (!String.IsNullOrEmpty(step5XmlData))
                using (MemoryStream stream = new MemoryStream(new UTF8Encoding().GetBytes(step5XmlData)))
                    SuppliedEnergy.ReadXml(stream);
            

            #endregion

            #region Step six
            string step6XmlData = XmlHelper.GetXmlSubsection(xmlData, "ePEPStepSix");
            if (!String.IsNullOrEmpty(step6XmlData))
                using (MemoryStream stream = new MemoryStream(new UTF8Encoding().GetBytes(step6XmlData)))
                    EnergyDistribution.ReadXml(stream);
                       
            #endregion

            #region Step seven
            string step7XmlData = XmlHelper.GetXmlSubsection(xmlData, "ePEPStepSeven");
            if (!String.IsNullOrEmpty(step7XmlData))
            {
                using (MemoryStream stream = new MemoryStream(new UTF8Encoding().GetBytes(step7XmlData)))
                    SavingsOpportunities.ReadXml(stream);
                
                // After reading, every opportunity row gets ToolID 4, the same fixed value that
                // SetSavingsOpportunityRows and PopulateSavingOpportunity write into the rows they
                // create.
                foreach (DataRow row in SavingsOpportunities.Rows)
                {
                    row["ToolID"] = 4;
                }
            }

            // Stamps the id read from step one into every row just loaded, overriding whatever
            // CaseID the XML rows carried; it has to stay after all the reads to cover every
            // table.
            UpdateCaseID();
            #endregion

        }
        #endregion
        /// <summary>
        /// Sends the full ConvertToXml document to CaseInformation.UpdateCase and adopts the id it
        /// returns through the CaseID setter, which restamps all rows; for a case saved for the
        /// first time this is how the rows learn their id. The method returns that same id.
        /// </summary>
        public int SaveToServer()
        {
            String CaseInfo = ConvertToXml();
            CaseID = CaseInformation.UpdateCase(Data.Properties.Settings.Default.ToolID, CaseInfo);
            return CaseID;
        }

        /// <summary>
        /// Rebuilds the case from the database for the current CaseID. The header row is read first
        /// and its CaseID replaces _caseID, so every later query uses the id the server reported.
        /// Each table is cleared before its reload, every scorecard is replaced by a new instance,
        /// and the opportunity rows come from a stored procedure rather than a CaseInformation
        /// call.
        /// </summary>
        public void LoadFromServer()
        {
            DataRow caseInfoRow = CaseInformation.SelectCase(Data.Properties.Settings.Default.ToolID, CaseID);

            // A null CaseID on the header row resets the id to 0, and the queries below then run
            // with that 0.
            if (!caseInfoRow.IsNull("CaseID"))
                _caseID = Convert.ToInt32(caseInfoRow["CaseID"]);
            else
                _caseID = 0;

            // Header values whose column is null keep their current values rather than being
            // cleared.
            if (!caseInfoRow.IsNull("CaseName"))
                CaseName = Convert.ToString(caseInfoRow["CaseName"]);

            if (!caseInfoRow.IsNull("Company"))
                Company = Convert.ToString(caseInfoRow["Company"]);

            if (!caseInfoRow.IsNull("StateRegion"))
                StateRegion = Convert.ToInt32(caseInfoRow["StateRegion"]);

            if (!caseInfoRow.IsNull("County"))
                County = Convert.ToInt32(caseInfoRow["County"]);

            if (!caseInfoRow.IsNull("ClimateZone"))
                ClimateZone = Convert.ToString(caseInfoRow["ClimateZone"]);

            if (!caseInfoRow.IsNull("ContactEmail"))
                ContactEmail = Convert.ToString(caseInfoRow["ContactEmail"]);

            if (!caseInfoRow.IsNull("ContactName"))
                ContactName = Convert.ToString(caseInfoRow["ContactName"]);

            if (!caseInfoRow.IsNull("IndustryID"))
                IndustryID = Convert.ToInt32(caseInfoRow["IndustryID"]);

            // EnergySystems is rebuilt as exactly one row from the header row's flag columns, with
            // null flags stored as 0 and ToolID fixed at 4; the Other flag is not set here and
            // stays DBNull.
            EnergySystems.Clear();
            DataRow Energy = EnergySystems.NewRow();
            Energy["CaseID"] = CaseID;
            Energy["ToolID"] = 4;
            Energy["CombinedHeatAndPower"] = caseInfoRow.IsNull("CombinedHeatAndPower") ? 0 : Convert.ToInt32(caseInfoRow["CombinedHeatAndPower"]);
            Energy["CompressedAir"] = caseInfoRow.IsNull("CompressedAir") ? 0 : Convert.ToInt32(caseInfoRow["CompressedAir"]);
            Energy["ElectroChemicalProcesses"] = caseInfoRow.IsNull("ElectroChemicalProcesses") ? 0 : Convert.ToInt32(caseInfoRow["ElectroChemicalProcesses"]);
            Energy["IndustrialFacilities"] = caseInfoRow.IsNull("IndustrialFacilities") ? 0 : Convert.ToInt32(caseInfoRow["IndustrialFacilities"]);
            Energy["FansAndBlowers"] = caseInfoRow.IsNull("FansAndBlowers") ? 0 : Convert.ToInt32(caseInfoRow["FansAndBlowers"]);
            Energy["MaterialsHandling"] = caseInfoRow.IsNull("MaterialsHandling") ? 0 : Convert.ToInt32(caseInfoRow["MaterialsHandling"]);
            Energy["MaterialsProcessing"] = caseInfoRow.IsNull("MaterialsProcessing") ? 0 : Convert.ToInt32(caseInfoRow["MaterialsProcessing"]);
            Energy["ProcessCooling"] = caseInfoRow.IsNull("ProcessCooling") ? 0 : Convert.ToInt32(caseInfoRow["ProcessCooling"]);
            Energy["ProcessHeating"] = caseInfoRow.IsNull("ProcessHeating") ? 0 : Convert.ToInt32(caseInfoRow["ProcessHeating"]);
            Energy["Pumps"] = caseInfoRow.IsNull("Pumps") ? 0 : Convert.ToInt32(caseInfoRow["Pumps"]);
            Energy["SteamGenerationEquipment"] = caseInfoRow.IsNull("SteamGenerationEquipment") ? 0 : Convert.ToInt32(caseInfoRow["SteamGenerationEquipment"]);
            EnergySystems.Rows.Add(Energy);

            // Each scorecard is a fresh instance loaded by id, so no earlier answers linger in it;
            // references to the previous scorecard objects keep their old state.
            GeneralManagementScorecard = new GeneralManagementScoreCard();
            GeneralManagementScorecard.LoadFromServer(CaseID);

            CHPScorecard = new CHPScoreCard();
            CHPScorecard.LoadFromServer(CaseID);

            CompressedAirScorecard = new CompressedAirScoreCard();
            CompressedAirScorecard.LoadFromServer(CaseID);

            ProcessCoolingScorecard = new ProcessCoolingScoreCard();
            ProcessCoolingScorecard.LoadFromServer(CaseID);

            ProcessHeatingScorecard = new ProcessHeatingScoreCard();
            ProcessHeatingScorecard.LoadFromServer(CaseID);

            PumpsScorecard = new PumpsScoreCard();
            PumpsScorecard.LoadFromServer(CaseID);

            SteamGenerationScorecard = new SteamGenerationScoreCard();
            SteamGenerationScorecard.LoadFromServer(CaseID);

            ProductionTable.Clear();
            // Load fills the schema BuildTables created from the reader, and the using block
            // closes each reader once its table has been filled.
            using (SqlDataReader reader = CaseInformation.SelectCaseProductionStreams(Data.Properties.Settings.Default.ToolID, CaseID))
                ProductionTable.Load(reader);

            SuppliedEnergy.Clear();
            using (IDataReader reader = CaseInformation.SelectCaseEnergyStreams(Data.Properties.Settings.Default.ToolID, CaseID))
                SuppliedEnergy.Load(reader);
            
            EnergyDistribution.Clear();
            using (SqlDataReader reader = CaseInformation.SelectCaseDistributionsCrosstab(Data.Properties.Settings.Default.ToolID, CaseID))
            {
                EnergyDistribution.Load(reader);

                // Each crosstab row gets TotalAnnualQuantity recomputed from Period and
                // UsePerPeriod through Calculator.ConvertToBase; rows missing either value keep
                // whatever the reader supplied. The row count is read once before the loop, which
                // holds because the loop adds no rows.
                for (int i = 0, n = EnergyDistribution.Rows.Count; i < n; i++)
                {
                    var usePerPeriod = EnergyDistribution.Rows[i]["UsePerPeriod"].GetValueOrNull<double>();
                    var period = EnergyDistribution.Rows[i]["Period"].GetValueOrNull<int>();

                    if (period != null && usePerPeriod != null)
                        EnergyDistribution.Rows[i]["TotalAnnualQuantity"] = Calculator.ConvertToBase(
                            period.Value, usePerPeriod.Value);
                }
            }

            // The opportunity rows come from sp_Case_Opportunities_SELECT on the
            // ConnectionStringNew connection, filtered by tool and case id; the table is cleared
            // inside the using block just before the load.
            List<SqlParameter> sqlParams = new List<SqlParameter>();
            
            sqlParams.Add(SqlHelper.ConvertToParameter("@ToolID", Data.Properties.Settings.Default.ToolID));

            sqlParams.Add(SqlHelper.ConvertToParameter("@CaseID", CaseID));

            using (SqlDataReader reader = SqlHelper.GetDataReader("ConnectionStringNew",
                "sp_Case_Opportunities_SELECT",
                sqlParams))
            {
                SavingsOpportunities.Clear();
                SavingsOpportunities.Load(reader);
            }
        }

       
        /// <summary>
        /// Saves the energy streams and then their distribution rows in two UpdateCase calls. The
        /// order matters: streams are saved first and read back so the rows carry the stream ids
        /// the server holds, and only then are missing distribution rows created for those ids by
        /// SyncDistributionRow before step six is sent. Both requests include step one, so the
        /// header goes with each.
        /// </summary>
        public void InsertEnergyStreamsToServer()
        {

            StringBuilder retVal = new StringBuilder();

            retVal.AppendLine("<ePEPStepOne>");
            retVal.AppendLine(GetCaseInformationXml());
            retVal.AppendLine("</ePEPStepOne>");

            retVal.AppendLine("<ePEPStepFive>");
            using (StringWriter dataWriter = new StringWriter())
            {
                SuppliedEnergy.WriteXml(dataWriter, XmlWriteMode.WriteSchema);
                retVal.Append(dataWriter.ToString());
            }
            retVal.AppendLine("</ePEPStepFive>");
            // The returned id goes through the CaseID setter, restamping all rows before the
            // read-back below queries with it.
            CaseID = CaseInformation.UpdateCase(Data.Properties.Settings.Default.ToolID, retVal.ToString());

            // Clearing and reloading replaces any locally generated stream ids with those the
            // server returns, which SyncDistributionRow then matches on.
            SuppliedEnergy.Clear();
            using (IDataReader reader = CaseInformation.SelectCaseEnergyStreams(Data.Properties.Settings.Default.ToolID, CaseID))
                SuppliedEnergy.Load(reader);

            // Only streams that have no distribution row are synced; existing distribution rows
            // are left as they are here, even if their stream's amounts have changed.
            foreach (DataRow row in SuppliedEnergy.Rows)
            {
                DataRow[] rows = EnergyDistribution.Select(String.Format("CaseEnergyStreamID = {0}", row["CaseEnergyStreamID"]));
                if (rows.Count() == 0)
                    SyncDistributionRow(row["CaseEnergyStreamID"].GetValueOrNull<int>());
            }

            // A fresh builder is used so the second request holds only the header and step six,
            // not the streams sent before.
            retVal = new StringBuilder();

            retVal.AppendLine("<ePEPStepOne>");
            retVal.AppendLine(GetCaseInformationXml());
            retVal.AppendLine("</ePEPStepOne>");
            retVal.AppendLine("<ePEPStepSix>");
            using (StringWriter dataWriter = new StringWriter())
            {       
                EnergyDistribution.WriteXml(dataWriter, XmlWriteMode.WriteSchema);
                retVal.Append(dataWriter.ToString());
            }
            retVal.AppendLine("</ePEPStepSix>");
            CaseID = CaseInformation.UpdateCase(Data.Properties.Settings.Default.ToolID, retVal.ToString());
        }

        /// <summary>
        /// Returns one more than the largest stream id present, or 1 for an empty table; for ids 3,
        /// 10 and 9 it returns 11. Gaps left by removed rows are not reused, and an id that is not
        /// integer text makes Convert.ToInt32 throw.
        /// </summary>
        public int GenerateStreamID()
        {
            if (SuppliedEnergy.Rows.Count == 0)
                return 1;

            // The ID column holds text, so the IDs are compared as numbers ("10" > "9").
            var query = from row in SuppliedEnergy.AsEnumerable()
                        select Convert.ToInt32(row["CaseEnergyStreamID"]);

            return query.Max() + 1;
        }

        /// <summary>
        /// Returns a table with EnergyDistribution's columns holding a copy of the first row for
        /// the stream, or no rows when none matches; the copy is separate from EnergyDistribution,
        /// so edits to it do not flow back.
        /// </summary>
        public DataTable GetSingleDistroRow(int streamID)
        {
            DataTable result = EnergyDistribution.Clone();
            DataRow[] rows = EnergyDistribution.Select("CaseEnergyStreamID = " + streamID);

            if (rows.Count() > 0)
                result.ImportRow(rows[0]);

            return result;
                
        }

        /// <summary>
        /// Same rule as GenerateStreamID for production streams: empty table gives 1, otherwise the
        /// largest numeric id plus one, so ids 2, 7 and 4 give 8.
        /// </summary>
        public int GenerateProductionStreamID()
        {
            if (ProductionTable.Rows.Count == 0)
                return 1;

            // The ID column holds text, so the IDs are compared as numbers ("10" > "9").
            var query = from row in ProductionTable.AsEnumerable() 
                        select Convert.ToInt32(row["CaseProductionStreamID"]);

            return query.Max() + 1;
        }

        /// <summary>
        /// Brings the EnergyDistribution row for one stream in line with its SuppliedEnergy row; a
        /// null id matches rows whose id IS NULL. When the stream exists, its distribution row,
        /// found or newly created, is reset to zeros and, when both Period and UsePerPeriod are
        /// set, refilled from the industry's default percentages. When the stream no longer exists,
        /// its distribution row is removed.
        /// </summary>
        public void SyncDistributionRow(int? CaseEnergyStreamID)
        {
            // The id is formatted straight into the filter text: for 7 the expression reads
            // CaseEnergyStreamID = 7, for null it reads CaseEnergyStreamID IS NULL.
            DataRow[] suppliedRows = 
                SuppliedEnergy.Select(String.Format("CaseEnergyStreamID {0} {1}",
                        (CaseEnergyStreamID != null) ? "=" : "IS",
                        (CaseEnergyStreamID != null) ? CaseEnergyStreamID.ToString() : "NULL" ));

            DataRow[] distRows = 
                EnergyDistribution.Select(String.Format("CaseEnergyStreamID {0} {1}",
                        (CaseEnergyStreamID != null) ? "=" : "IS",
                        (CaseEnergyStreamID != null) ? CaseEnergyStreamID.ToString() : "NULL"));

            // Only the first match in each table is used; any further rows with the same stream id
            // are left alone.
            if (suppliedRows.Count() > 0)
            {
                DataRow suppliedRow = suppliedRows[0];

                if (distRows.Count() > 0)
                {
                    DataRow dRow = distRows[0];

                    // Header values are copied from the supplied row and every system column is
                    // zeroed before defaults are applied, so any split already in the row is
                    // overwritten.
                    dRow["CaseID"] = CaseID;
                    dRow["CaseEnergyStreamName"] = suppliedRow["EnergyStreamName"];
                    dRow["CaseEnergyStreamID"] = suppliedRow["CaseEnergyStreamID"];
                    dRow["AnnualQuantityUnitID"] = suppliedRow["UsePerPeriodUnitID"];
                    dRow["CombinedHeatAndPower"] = 0;
                    dRow["CompressedAir"] = 0;
                    dRow["ElectrochemicalProcesses"] = 0;
                    dRow["FansAndBlowers"] = 0;
                    dRow["IndustrialFacilities"] = 0;
                    dRow["MaterialsHandling"] = 0;
                    dRow["MaterialsProcessing"] = 0;
                    dRow["ProcessCooling"] = 0;
                    dRow["ProcessHeating"] = 0;
                    dRow["Pumps"] = 0;
                    dRow["SteamGeneration"] = 0;
                    dRow["Other"] = 0;
                    // GetValueOrNull yields null for DBNull, and the defaults step below runs only
                    // when both values are present.
                    double? usePerPeriod = suppliedRow["UsePerPeriod"].GetValueOrNull<double>();
                    int? period = suppliedRow["Period"].GetValueOrNull<int>();

                    if (usePerPeriod != null && period != null)
                    {
                        // total is the stream's annual amount from Period and UsePerPeriod; each
                        // default column below is taken as a percentage of it.
                        double total = Calculator.ConvertToBase(period.Value, usePerPeriod.Value);
                        dRow["TotalAnnualQuantity"] = total;

                        // The defaults are looked up by tool, this case's IndustryID and the
                        // stream's EnergyStreamTypeID; only the first row of the result is read.
                        using (IDataReader reader = CaseInformation.SelectDefaultDistributionsCrosstab(
                            Data.Properties.Settings.Default.ToolID, 
                            this.IndustryID,
                            Convert.ToInt32(suppliedRow["EnergyStreamTypeID"])))
                        {
                            if (reader.Read())
                            {
                                // Column 0 of the crosstab is skipped, and every later non-null
                                // column is treated as a system percentage; nothing is distributed
                                // when EnergySystems has no row.
                                for (int i = 1; i < reader.FieldCount; i++)
                                {
                                    if (!reader.IsDBNull(i) && EnergySystems.Rows.Count > 0)
                                    {
                                        // A column that is also an EnergySystems flag only gets
                                        // its share when that flag reads 1; for example a default
                                        // of 25 on a total of 2000 gives 25 * 2000 / 100 = 500, or
                                        // stays 0 if the system is off.
                                        if (EnergySystems.Columns.Contains(reader.GetName(i)))
                                        {
                                            string value = Convert.ToString(EnergySystems.Rows[0][reader.GetName(i)]);
                                            if (value == "1")
                                            {
                                                dRow[reader.GetName(i)] = Convert.ToDouble(reader[i]) * total / 100.0;
                                            }
                                        }
                                        else if (reader.GetName(i) == "SteamGeneration")
                                        {
                                            // There is no flag column named SteamGeneration, so
                                            // that share is gated by the SteamGenerationEquipment
                                            // flag instead.
                                            if (Convert.ToString(EnergySystems.Rows[0]["SteamGenerationEquipment"]) == "1")
                                            {
                                                dRow[reader.GetName(i)] = Convert.ToDouble(reader[i]) * total / 100.0;
                                            }
                                        }
                                        else
                                        {
                                            // Columns with no matching flag, such as Other,
                                            // receive their share unconditionally.
                                            dRow[reader.GetName(i)] = Convert.ToDouble(reader[i]) * total / 100.0;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Period and UsePerPeriod are copied even when null, so the row mirrors the
                    // stream; in that case an existing row keeps its previous TotalAnnualQuantity,
                    // while a new row leaves it DBNull.
                    dRow["Period"] = suppliedRow["Period"];
                    dRow["UsePerPeriod"] = suppliedRow["UsePerPeriod"];
                }
                else
                {
                    // This branch repeats the same filling steps on a fresh row and adds the row
                    // to the table only after it is complete.
                    DataRow dRow = EnergyDistribution.NewRow();

                    dRow["CaseID"] = CaseID;
                    dRow["CaseEnergyStreamName"] = suppliedRow["EnergyStreamName"];
                    dRow["CaseEnergyStreamID"] = suppliedRow["CaseEnergyStreamID"];
                    dRow["AnnualQuantityUnitID"] = suppliedRow["UsePerPeriodUnitID"];
                    dRow["CombinedHeatAndPower"] = 0;
                    dRow["CompressedAir"] = 0;
                    dRow["ElectrochemicalProcesses"] = 0;
                    dRow["FansAndBlowers"] = 0;
                    dRow["IndustrialFacilities"] = 0;
                    dRow["MaterialsHandling"] = 0;
                    dRow["MaterialsProcessing"] = 0;
                    dRow["ProcessCooling"] = 0;
                    dRow["ProcessHeating"] = 0;
                    dRow["Pumps"] = 0;
                    dRow["SteamGeneration"] = 0;
                    dRow["Other"] = 0;

                    int? period = suppliedRow["Period"].GetValueOrNull<int>();
                    double? usePerPeriod = suppliedRow["UsePerPeriod"].GetValueOrNull<double>();

                    if (usePerPeriod != null && period != null)
                    {
                        double total = Calculator.ConvertToBase(period.Value, usePerPeriod.Value);
                        dRow["TotalAnnualQuantity"] = total;

                        using (IDataReader reader = CaseInformation.SelectDefaultDistributionsCrosstab(
                            Data.Properties.Settings.Default.ToolID,
                            this.IndustryID,
                            Convert.ToInt32(suppliedRow["EnergyStreamTypeID"])))
                        {
                            if (reader.Read())
                            {
                                for (int i = 1; i < reader.FieldCount; i++)
                                {
                                    if (!reader.IsDBNull(i) && EnergySystems.Rows.Count > 0)
                                    {
                                        if (EnergySystems.Columns.Contains(reader.GetName(i)))
                                        {
                                            string value = Convert.ToString(EnergySystems.Rows[0][reader.GetName(i)]);
                                            if (value == "1")
                                            {
                                                dRow[reader.GetName(i)] = Convert.ToDouble(reader[i]) * total / 100.0;
                                            }
                                        }
                                        else if (reader.GetName(i) == "SteamGeneration")
                                        {
                                            if (Convert.ToString(EnergySystems.Rows[0]["SteamGenerationEquipment"]) == "1")
                                            {
                                                dRow[reader.GetName(i)] = Convert.ToDouble(reader[i]) * total / 100.0;
                                            }
                                        }
                                        else
                                        {
                                            dRow[reader.GetName(i)] = Convert.ToDouble(reader[i]) * total / 100.0;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    dRow["Period"] = suppliedRow["Period"];
                    dRow["UsePerPeriod"] = suppliedRow["UsePerPeriod"];

                    EnergyDistribution.Rows.Add(dRow);
                }
            }
            else
            {
                //delete the row, it isn't in use any more
                if (distRows.Count() > 0)
                {
                    // Rows.Remove takes the row out of the table entirely rather than marking it
                    // deleted, so no deleted row remains to be written out later.
                    EnergyDistribution.Rows.Remove(distRows[0]);
                }
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Defines the schema of the five case tables. Columns added without a type hold strings,
        /// which is why stream and production ids are parsed with Convert.ToInt32 in the id
        /// generators. EnergyDistribution's system columns must share names with the EnergySystems
        /// flags and with the default crosstab columns, except SteamGeneration, which the other
        /// methods map to SteamGenerationEquipment.
        /// </summary>
        void BuildTables()
        {
            //General Info
            EnergySystems = new DataTable("CaseSystems");
            // CaseID and ToolID are the first two columns; ConvertToBaseUnits starts at index 2,
            // so any non-flag column added after these two would be read there as a system flag.
            EnergySystems.Columns.Add("CaseID", typeof(int));
            EnergySystems.Columns.Add("ToolID", typeof(int));
            EnergySystems.Columns.Add("CombinedHeatAndPower", typeof(int));
            EnergySystems.Columns.Add("CompressedAir", typeof(int));
            EnergySystems.Columns.Add("ElectrochemicalProcesses", typeof(int));
            EnergySystems.Columns.Add("FansAndBlowers", typeof(int));
            EnergySystems.Columns.Add("IndustrialFacilities", typeof(int));
            EnergySystems.Columns.Add("MaterialsHandling", typeof(int));
            EnergySystems.Columns.Add("MaterialsProcessing", typeof(int));
            EnergySystems.Columns.Add("ProcessCooling", typeof(int));
            EnergySystems.Columns.Add("ProcessHeating", typeof(int));
            EnergySystems.Columns.Add("Pumps", typeof(int));
            EnergySystems.Columns.Add("SteamGenerationEquipment", typeof(int));
            EnergySystems.Columns.Add("Other", typeof(int));

            ProductionTable = new DataTable("ProductionStream");
            ProductionTable.Columns.Add("CaseID", typeof(int));
            ProductionTable.Columns.Add("ToolID", typeof(int));
            // CaseProductionStreamID holds text, as GenerateProductionStreamID notes when it
            // compares ids as numbers.
            ProductionTable.Columns.Add("CaseProductionStreamID");
            ProductionTable.Columns.Add("ProductionStreamName", typeof(String));
            ProductionTable.Columns.Add("ProductName", typeof(String));
            ProductionTable.Columns.Add("AverageQuantity", typeof(double));
            ProductionTable.Columns.Add("Units", typeof(String));
            ProductionTable.Columns.Add("PeriodID", typeof(int));
            ProductionTable.Columns.Add("PercentConsumption", typeof(double));

            //Supplied Energy
            SuppliedEnergy = new DataTable("SuppliedEnergy");
            SuppliedEnergy.Columns.Add("CaseID", typeof(int));
            SuppliedEnergy.Columns.Add("ToolID", typeof(int));
            // CaseEnergyStreamID holds text; it links a stream to its EnergyDistribution row and
            // is made the primary key when the two tables are merged for calculations.
            SuppliedEnergy.Columns.Add("CaseEnergyStreamID");
            SuppliedEnergy.Columns.Add("EnergyStreamTypeID", typeof(int));
            SuppliedEnergy.Columns.Add("EnergyStreamName", typeof(String));
            SuppliedEnergy.Columns.Add("UsePerPeriod", typeof(double));
            SuppliedEnergy.Columns.Add("UsePerPeriodUnitID", typeof(int));
            SuppliedEnergy.Columns.Add("Period", typeof(int));
            SuppliedEnergy.Columns.Add("CostPerPeriod", typeof(double));
            SuppliedEnergy.Columns.Add("CostPerPeriodUnitID", typeof(int));
            SuppliedEnergy.Columns.Add("SourceEnergyFactor", typeof(double));
            SuppliedEnergy.Columns.Add("FuelType", typeof(int));
            SuppliedEnergy.Columns.Add("HeatingValue", typeof(double));
            SuppliedEnergy.Columns.Add("HeatingValueUnitID", typeof(int));
			SuppliedEnergy.Columns.Add("SteamTemperature", typeof(double));
            SuppliedEnergy.Columns.Add("SteamTemperatureUnitID", typeof(int));
			SuppliedEnergy.Columns.Add("SteamPressure", typeof(double));
            SuppliedEnergy.Columns.Add("SteamPressureUnitID", typeof(int));

            //Energy Distribution
            EnergyDistribution = new DataTable("EnergyDistribution");
            // Apart from SteamGeneration, the system column names here match the EnergySystems
            // flags, so one name can index both tables and the merged table.
            EnergyDistribution.Columns.Add("CaseID", typeof(int));
            EnergyDistribution.Columns.Add("CaseEnergyStreamID");
            EnergyDistribution.Columns.Add("CaseEnergyStreamTypeID", typeof(int));
            EnergyDistribution.Columns.Add("CaseEnergyStreamName", typeof(String));
            EnergyDistribution.Columns.Add("CombinedHeatAndPower", typeof(double));
            EnergyDistribution.Columns.Add("CompressedAir", typeof(double));
            EnergyDistribution.Columns.Add("ElectrochemicalProcesses", typeof(double));
            EnergyDistribution.Columns.Add("FansAndBlowers", typeof(double));
            EnergyDistribution.Columns.Add("IndustrialFacilities", typeof(double));
            EnergyDistribution.Columns.Add("MaterialsHandling", typeof(double));
            EnergyDistribution.Columns.Add("MaterialsProcessing", typeof(double));
            EnergyDistribution.Columns.Add("ProcessCooling", typeof(double));
            EnergyDistribution.Columns.Add("ProcessHeating", typeof(double));
            EnergyDistribution.Columns.Add("SteamGeneration", typeof(double));
            EnergyDistribution.Columns.Add("Pumps", typeof(double));
            EnergyDistribution.Columns.Add("Other", typeof(double));
            EnergyDistribution.Columns.Add("AnnualQuantityUnitID", typeof(int));
            EnergyDistribution.Columns.Add("TotalAnnualQuantity", typeof(double));
            EnergyDistribution.Columns.Add("Period", typeof(int));
            EnergyDistribution.Columns.Add("UsePerPeriod", typeof(double));
            
            // EnergyUseSystemID uses the ids 2 to 12 written by SetSavingsOpportunityRows and
            // PopulateSavingOpportunity, and SavingOpportunityScore holds a Savings value.
            SavingsOpportunities = new DataTable("SavingOpportunity");
            SavingsOpportunities.Columns.Add("CaseID", typeof(int));
            SavingsOpportunities.Columns.Add("ToolID", typeof(int));
            SavingsOpportunities.Columns.Add("EnergyUseSystemID", typeof(int));
            SavingsOpportunities.Columns.Add("EnergyUseSystem");
            SavingsOpportunities.Columns.Add("SavingOpportunityScore", typeof(int));
        }

        /// <summary>
        /// Maps the stored rating for one system to the score given to an unanswered scorecard:
        /// High 0, Medium 50, Low 99, anything else 0, and 0 when no row matches. The loop does not
        /// stop at a match, so when several rows share the id the last one with a rating wins; a
        /// single Medium row for system 3 returns 50.
        /// </summary>
        public int GetOpportunityScore(int systemID) 
        {
            int result = 0;

            if (SavingsOpportunities.Rows.Count > 0)
            {
                foreach (DataRow row in SavingsOpportunities.Rows)
                {
                    var systemIDRow = row["EnergyUseSystemID"].GetValueOrNull<int>();
                    if (systemIDRow == systemID && systemIDRow != null)
                    {
                        var scoreVal = row["SavingOpportunityScore"].GetValueOrNull<int>();
                        if (scoreVal != null)
                        {
                            switch (scoreVal.GetValueOrDefault())
                            {
                                //high
                                case (int)Savings.High:
                                    result = 0;
                                    break;
                                //medium
                                case (int)Savings.Medium:
                                    result = 50;
                                    break;
                                //low
                                case (int)Savings.Low:
                                    result = 99;
                                    break;
                                default:
                                    result = 0;
                                    break;
                            }
                        }
                    }

                }
            }
            return result;
        }


        /// <summary>
        /// Starts from the general management next steps and merges in those of each enabled system
        /// that has a scorecard, using system ids CHP 2, compressed air 3, process cooling 9,
        /// process heating 10, pumps 11 and steam generation 12. Systems without a scorecard add
        /// nothing, and without an EnergySystems row only the general management steps are
        /// returned.
        /// </summary>
        public DataTable GetNextSteps()
        {
            DataTable retVal = GeneralManagementScorecard.GetNextSteps();

            if (EnergySystems.Rows.Count > 0)
            {
                DataRow energySystems = EnergySystems.Rows[0];

                // A null flag counts as the system not being selected.
                int? systemFlag = energySystems["CombinedHeatAndPower"].GetValueOrNull<int>();
                
                if (systemFlag != null && systemFlag.Value == (int)TrueFalseOptions.True) //CHP
                {
                    // An answered scorecard gives steps from its answers; an unanswered one is
                    // handed the rating-derived score from GetOpportunityScore for this system id
                    // instead.
                    if (CHPScorecard.HasAnswers())
                    {
                        retVal.Merge(CHPScorecard.GetNextSteps());
                    }
                    else
                    {
                        retVal.Merge(CHPScorecard.GetNextSteps(GetOpportunityScore(2)));
                    }
                    
                }

                systemFlag = energySystems["CompressedAir"].GetValueOrNull<int>();
                if (systemFlag != null && systemFlag.Value == (int)TrueFalseOptions.True) //Compressed air
                {
                    if (CompressedAirScorecard.HasAnswers())
                    {
                        retVal.Merge(CompressedAirScorecard.GetNextSteps());
                    }
                    else
                    {
                        retVal.Merge(CompressedAirScorecard.GetNextSteps(GetOpportunityScore(3)));
                    }
                }

                systemFlag = energySystems["ProcessCooling"].GetValueOrNull<int>();
                if (systemFlag != null && systemFlag.Value == (int)TrueFalseOptions.True) //Process Cooling
                {
                    if (ProcessCoolingScorecard.HasAnswers())
                    {
                        retVal.Merge(ProcessCoolingScorecard.GetNextSteps());
                    }
                    else
                    {
                        retVal.Merge(ProcessCoolingScorecard.GetNextSteps(GetOpportunityScore(9)));
                    }
                }

                systemFlag = energySystems["ProcessHeating"].GetValueOrNull<int>();
                if (systemFlag != null && systemFlag.Value == (int)TrueFalseOptions.True) //Process Heating
                {
                    if (ProcessHeatingScorecard.HasAnswers())
                    {
                        retVal.Merge(ProcessHeatingScorecard.GetNextSteps());
                    }
                    else
                    {
                        retVal.Merge(ProcessHeatingScorecard.GetNextSteps(GetOpportunityScore(10)));
                    }
                }

                systemFlag = energySystems["Pumps"].GetValueOrNull<int>();
                if (systemFlag != null && systemFlag.Value == (int)TrueFalseOptions.True) //Pumps
                {
                    if (PumpsScorecard.HasAnswers())
                    {
                        retVal.Merge(PumpsScorecard.GetNextSteps());
                    }
                    else
                    {
                        retVal.Merge(PumpsScorecard.GetNextSteps(GetOpportunityScore(11)));
                    }
                }

                systemFlag = energySystems["SteamGenerationEquipment"].GetValueOrNull<int>();
                if (systemFlag != null && systemFlag.Value == (int)TrueFalseOptions.True) //Steam Generation Equipment
                {
                    if (SteamGenerationScorecard.HasAnswers())
                    {
                        retVal.Merge(SteamGenerationScorecard.GetNextSteps());
                    }
                    else
                    {
                        retVal.Merge(SteamGenerationScorecard.GetNextSteps(GetOpportunityScore(12)));
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Rebuilds SavingsOpportunities so it holds one row per enabled system that still needs a
        /// rating; a system with a scorecard is left out once that scorecard has answers. For each
        /// system kept, the first existing row with its id is copied, preserving its rating,
        /// otherwise a new High row is created. Nothing happens when EnergySystems has no row.
        /// </summary>
        public void SetSavingsOpportunityRows()
        {
            if (EnergySystems.Rows.Count > 0)
            {
                // Clone copies only the schema, so the rebuilt table starts empty and gets rows
                // solely from the branches below; rows for disabled systems and duplicate rows are
                // dropped this way.
                DataTable copyTable = SavingsOpportunities.Clone();

                DataRow systemRow = EnergySystems.Rows[0];

                int? systemFlag = systemRow["CombinedHeatAndPower"].GetValueOrNull<int>();
                    
                // The CHP row is only needed while the CHP scorecard is unanswered; once it has
                // answers, no row is carried into the rebuilt table.
                if (systemFlag != null && systemFlag.GetValueOrDefault() == (int)TrueFalseOptions.True 
                    && systemFlag != null
                    && !CHPScorecard.HasAnswers())
                {//CHP
                        if(SavingsOpportunities.Select("EnergyUseSystemID = 2").Count() > 0)
                        {
                            // ImportRow copies the existing row with its rating and other values
                            // into the new table.
                            copyTable.ImportRow(SavingsOpportunities.Select("EnergyUseSystemID = 2")[0]);
                        }
                        else
                        {
                            DataRow saveRow = copyTable.NewRow();
                            saveRow["CaseID"] = CaseID;
                            saveRow["ToolID"] = 4;
                            saveRow["EnergyUseSystemID"] = 2;
                            saveRow["EnergyUseSystem"] = "Combined heat and power (cogeneration)";
                            saveRow["SavingOpportunityScore"] = (int)Savings.High;
                            copyTable.Rows.Add(saveRow);
                        }
                }

                systemFlag = systemRow["CompressedAir"].GetValueOrNull<int>();
                if (systemFlag != null && systemFlag.GetValueOrDefault() == (int)TrueFalseOptions.True &&
                    systemFlag != null &&
                    !CompressedAirScorecard.HasAnswers())
                {//Compressed air
                        if(SavingsOpportunities.Select("EnergyUseSystemID = 3").Count() > 0)
                        {
                            copyTable.ImportRow(SavingsOpportunities.Select("EnergyUseSystemID = 3")[0]);
                        }
                        else
                        {
                            DataRow saveRow = copyTable.NewRow();
                            saveRow["CaseID"] = CaseID;
                            saveRow["ToolID"] = 4;
                            saveRow["EnergyUseSystemID"] = 3;
                            saveRow["EnergyUseSystem"] = "Compressed air";
                            saveRow["SavingOpportunityScore"] = (int)Savings.High;
                            copyTable.Rows.Add(saveRow);
                        }
                }

                // Electrochemical processes, industrial facilities, fans and blowers and the two
                // materials systems have no scorecard check, so their row is kept whenever the
                // flag is set.
                systemFlag = systemRow["ElectrochemicalProcesses"].GetValueOrNull<int>();
                if (systemFlag != null && systemFlag.GetValueOrDefault() == (int)TrueFalseOptions.True
                    && systemFlag != null)
                {
                    if(SavingsOpportunities.Select("EnergyUseSystemID = 4").Count() > 0)
                    {
                        copyTable.ImportRow(SavingsOpportunities.Select("EnergyUseSystemID = 4")[0]);
                    }
                    else
                    {

                        DataRow saveRow = copyTable.NewRow();
                        saveRow["CaseID"] = CaseID;
                        saveRow["ToolID"] = 4;
                        saveRow["EnergyUseSystemID"] = 4;
                        saveRow["EnergyUseSystem"] = "Electrochemical processes";
                        saveRow["SavingOpportunityScore"] = (int)Savings.High;
                        copyTable.Rows.Add(saveRow);
                    }
                }

                systemFlag = systemRow["IndustrialFacilities"].GetValueOrNull<int>();
                if (systemFlag != null && systemFlag.GetValueOrDefault() == (int)TrueFalseOptions.True
                    && systemFlag != null)
                {
                    if (SavingsOpportunities.Select("EnergyUseSystemID = 5").Count() > 0)
                    {
                        copyTable.ImportRow(SavingsOpportunities.Select("EnergyUseSystemID = 5")[0]);
                    }
                    else
                    {
                        DataRow saveRow = copyTable.NewRow();
                        saveRow["CaseID"] = CaseID;
                        saveRow["ToolID"] = 4;
                        saveRow["EnergyUseSystemID"] = 5;
                        saveRow["EnergyUseSystem"] = "Industrial Facilities (Lighting, HVAC and Facility Support)";
                        saveRow["SavingOpportunityScore"] = (int)Savings.High;
                        copyTable.Rows.Add(saveRow);
                    }
                }

                systemFlag = systemRow["FansAndBlowers"].GetValueOrNull<int>();
                if (systemFlag != null && systemFlag.GetValueOrDefault() == (int)TrueFalseOptions.True
                    && systemFlag != null)
                {
                    if (SavingsOpportunities.Select("EnergyUseSystemID = 6").Count() > 0)
                    {
                        copyTable.ImportRow(SavingsOpportunities.Select("EnergyUseSystemID = 6")[0]);
                    }
                    else
                    {
                        DataRow saveRow = copyTable.NewRow();
                        saveRow["CaseID"] = CaseID;
                        saveRow["ToolID"] = 4;
                        saveRow["EnergyUseSystemID"] = 6;
                        saveRow["EnergyUseSystem"] = "Fans and Blowers";
                        saveRow["SavingOpportunityScore"] = (int)Savings.High;
                        copyTable.Rows.Add(saveRow);
                    }
                   
                }

                systemFlag = systemRow["MaterialsHandling"].GetValueOrNull<int>();
                if (systemFlag != null && systemFlag.GetValueOrDefault() == (int)TrueFalseOptions.True
                    && systemFlag != null)
                {
                    if (SavingsOpportunities.Select("EnergyUseSystemID = 7").Count() > 0)
                    {
                        copyTable.ImportRow(SavingsOpportunities.Select("EnergyUseSystemID = 7")[0]);
                    }
                    else
                    {
                        DataRow saveRow = copyTable.NewRow();
                        saveRow["CaseID"] = CaseID;
                        saveRow["ToolID"] = 4;
                        saveRow["EnergyUseSystemID"] = 7;
                        saveRow["EnergyUseSystem"] = "Materials handling";
                        saveRow["SavingOpportunityScore"] = (int)Savings.High;
                        copyTable.Rows.Add(saveRow);
                    }
                }

                systemFlag = systemRow["MaterialsProcessing"].GetValueOrNull<int>();
                if (systemFlag != null && systemFlag.GetValueOrDefault() == (int)TrueFalseOptions.True
                    && systemFlag != null)
                {
                    if (SavingsOpportunities.Select("EnergyUseSystemID = 8").Count() > 0)
                    {
                        copyTable.ImportRow(SavingsOpportunities.Select("EnergyUseSystemID = 8")[0]);
                    }
                    else
                    {
                        DataRow saveRow = copyTable.NewRow();
                        saveRow["CaseID"] = CaseID;
                        saveRow["ToolID"] = 4;
                        saveRow["EnergyUseSystemID"] = 8;
                        saveRow["EnergyUseSystem"] = "Materials processing";
                        saveRow["SavingOpportunityScore"] = (int)Savings.High;
                        copyTable.Rows.Add(saveRow);
                    }
                }

                systemFlag = systemRow["ProcessCooling"].GetValueOrNull<int>();
                if (systemFlag != null && systemFlag.GetValueOrDefault() == (int)TrueFalseOptions.True &&
                    systemFlag != null &&
                    !ProcessCoolingScorecard.HasAnswers())
                {
                    if (SavingsOpportunities.Select("EnergyUseSystemID = 9").Count() > 0)
                    {
                        copyTable.ImportRow(SavingsOpportunities.Select("EnergyUseSystemID = 9")[0]);
                    }
                    else
                    {
                        DataRow saveRow = copyTable.NewRow();
                        saveRow["CaseID"] = CaseID;
                        saveRow["ToolID"] = 4;
                        saveRow["EnergyUseSystemID"] = 9;
                        saveRow["EnergyUseSystem"] = "Process cooling and refrigeration";
                        saveRow["SavingOpportunityScore"] = (int)Savings.High;
                        copyTable.Rows.Add(saveRow);
                    }
                }

                systemFlag = systemRow["ProcessHeating"].GetValueOrNull<int>();
                if (systemFlag != null && systemFlag.GetValueOrDefault() == (int)TrueFalseOptions.True &&
                    systemFlag != null &&
                    !ProcessHeatingScorecard.HasAnswers())
                {
                    if (SavingsOpportunities.Select("EnergyUseSystemID = 10").Count() > 0)
                    {
                        copyTable.ImportRow(SavingsOpportunities.Select("EnergyUseSystemID = 10")[0]);
                    }
                    else
                    {
                        DataRow saveRow = copyTable.NewRow();
                        saveRow["CaseID"] = CaseID;
                        saveRow["ToolID"] = 4;
                        saveRow["EnergyUseSystemID"] = 10;
                        saveRow["EnergyUseSystem"] = "Process heating";
                        saveRow["SavingOpportunityScore"] = (int)Savings.High;
                        copyTable.Rows.Add(saveRow);
                    }
                   
                }

                systemFlag = systemRow["Pumps"].GetValueOrNull<int>();
                if (systemFlag != null && systemFlag.GetValueOrDefault() == (int)TrueFalseOptions.True &&
                    systemFlag != null &&
                    !PumpsScorecard.HasAnswers())
                {
                    if (SavingsOpportunities.Select("EnergyUseSystemID = 11").Count() > 0)
                    {
                        copyTable.ImportRow(SavingsOpportunities.Select("EnergyUseSystemID = 11")[0]);
                    }
                    else
                    {
                        DataRow saveRow = copyTable.NewRow();
                        saveRow["CaseID"] = CaseID;
                        saveRow["ToolID"] = 4;
                        saveRow["EnergyUseSystemID"] = 11;
                        saveRow["EnergyUseSystem"] = "Pumps";
                        saveRow["SavingOpportunityScore"] = (int)Savings.High;
                        copyTable.Rows.Add(saveRow);
                    }
                }

                systemFlag = systemRow["SteamGenerationEquipment"].GetValueOrNull<int>();
                if (systemFlag != null && systemFlag.GetValueOrDefault() == (int)TrueFalseOptions.True &&
                    systemFlag != null &&
                    !SteamGenerationScorecard.HasAnswers())
                {
                    if (SavingsOpportunities.Select("EnergyUseSystemID = 12").Count() > 0)
                    {
                        copyTable.ImportRow(SavingsOpportunities.Select("EnergyUseSystemID = 12")[0]);
                    }
                    else
                    {
                        DataRow saveRow = copyTable.NewRow();
                        saveRow["CaseID"] = CaseID;
                        saveRow["ToolID"] = 4;
                        saveRow["EnergyUseSystemID"] = 12;
                        saveRow["EnergyUseSystem"] = "Steam Generation Equipment";
                        saveRow["SavingOpportunityScore"] = (int)Savings.High;
                        copyTable.Rows.Add(saveRow);
                    }
                }

                // This replaces the table object; references to SavingsOpportunities taken before
                // the call still point at the old rows.
                SavingsOpportunities = copyTable;
            }
        }

        /// <summary>
        /// Resets SavingsOpportunities to new High rows for every enabled system under the same
        /// scorecard rules as SetSavingsOpportunityRows, but discards any ratings already chosen
        /// and keeps the same table object. The table is cleared even when EnergySystems has no
        /// row, leaving it empty.
        /// </summary>
        public void PopulateSavingOpportunity()
        {
            SavingsOpportunities.Clear();
            
            if (EnergySystems.Rows.Count > 0)
            {
                DataRow systemRow = EnergySystems.Rows[0];

                if (systemRow["CombinedHeatAndPower"] != null &&
                    (int)systemRow["CombinedHeatAndPower"] == (int)TrueFalseOptions.True
                    && !CHPScorecard.HasAnswers())
                {//CHP
                    DataRow saveRow = SavingsOpportunities.NewRow();
                    saveRow["CaseID"] = CaseID;
                    saveRow["ToolID"] = 4;
                    saveRow["EnergyUseSystemID"] = 2;
                    saveRow["EnergyUseSystem"] = "Combined heat and power (cogeneration)";
                    saveRow["SavingOpportunityScore"] = (int)Savings.High;
                    SavingsOpportunities.Rows.Add(saveRow);
                }

                if (systemRow["CompressedAir"] != null &&
                    (int)systemRow["CompressedAir"] == (int)TrueFalseOptions.True
                    && !CompressedAirScorecard.HasAnswers())
                {//Compressed air
                    DataRow saveRow = SavingsOpportunities.NewRow();
                    saveRow["CaseID"] = CaseID;
                    saveRow["ToolID"] = 4;
                    saveRow["EnergyUseSystemID"] = 3;
                    saveRow["EnergyUseSystem"] = "Compressed air";
                    saveRow["SavingOpportunityScore"] = (int)Savings.High;
                    SavingsOpportunities.Rows.Add(saveRow);
                }

                // Rows for systems without a scorecard are added whenever their flag is set, as in
                // SetSavingsOpportunityRows.
                if (systemRow["ElectrochemicalProcesses"] != null &&
                    (int)systemRow["ElectrochemicalProcesses"] == (int)TrueFalseOptions.True)
                {
                    DataRow saveRow = SavingsOpportunities.NewRow();
                    saveRow["CaseID"] = CaseID;
                    saveRow["ToolID"] = 4;
                    saveRow["EnergyUseSystemID"] = 4;
                    saveRow["EnergyUseSystem"] = "Electrochemical Processes";
                    saveRow["SavingOpportunityScore"] = (int)Savings.High;
                    SavingsOpportunities.Rows.Add(saveRow);
                }

                if (systemRow["FansAndBlowers"] != null &&
                    (int)systemRow["FansAndBlowers"] == (int)TrueFalseOptions.True)
                {
                    DataRow saveRow = SavingsOpportunities.NewRow();
                    saveRow["CaseID"] = CaseID;
                    saveRow["ToolID"] = 4;
                    saveRow["EnergyUseSystemID"] = 6;
                    saveRow["EnergyUseSystem"] = "Fans and Blowers";
                    saveRow["SavingOpportunityScore"] = (int)Savings.High;
                    SavingsOpportunities.Rows.Add(saveRow);
                }

                if (systemRow["IndustrialFacilities"] != null &&
                    (int)systemRow["IndustrialFacilities"] == (int)TrueFalseOptions.True)
                {
                    DataRow saveRow = SavingsOpportunities.NewRow();
                    saveRow["CaseID"] = CaseID;
                    saveRow["ToolID"] = 4;
                    saveRow["EnergyUseSystemID"] = 5;
                    saveRow["EnergyUseSystem"] = "Industrial Facilities (Lighting, HVAC and Facility Support)";
                    saveRow["SavingOpportunityScore"] = (int)Savings.High;
                    SavingsOpportunities.Rows.Add(saveRow);
                }

                if (systemRow["MaterialsHandling"] != null &&
                    (int)systemRow["MaterialsHandling"] == (int)TrueFalseOptions.True)
                {
                    DataRow saveRow = SavingsOpportunities.NewRow();
                    saveRow["CaseID"] = CaseID;
                    saveRow["ToolID"] = 4;
                    saveRow["EnergyUseSystemID"] = 7;
                    saveRow["EnergyUseSystem"] = "Materials handling";
                    saveRow["SavingOpportunityScore"] = (int)Savings.High;
                    SavingsOpportunities.Rows.Add(saveRow);
                }

                if (systemRow["MaterialsProcessing"] != null &&
                    (int)systemRow["MaterialsProcessing"] == (int)TrueFalseOptions.True)
                {
                    DataRow saveRow = SavingsOpportunities.NewRow();
                    saveRow["CaseID"] = CaseID;
                    saveRow["ToolID"] = 4;
                    saveRow["EnergyUseSystemID"] = 8;
                    saveRow["EnergyUseSystem"] = "Materials processing";
                    saveRow["SavingOpportunityScore"] = (int)Savings.High;
                    SavingsOpportunities.Rows.Add(saveRow);
                }

                if (systemRow["ProcessCooling"] != null &&
                    (int)systemRow["ProcessCooling"] == (int)TrueFalseOptions.True
                    && !ProcessCoolingScorecard.HasAnswers())
                {
                    DataRow saveRow = SavingsOpportunities.NewRow();
                    saveRow["CaseID"] = CaseID;
                    saveRow["ToolID"] = 4;
                    saveRow["EnergyUseSystemID"] = 9;
                    saveRow["EnergyUseSystem"] = "Process cooling and refrigeration";
                    saveRow["SavingOpportunityScore"] = (int)Savings.High;
                    SavingsOpportunities.Rows.Add(saveRow);
                }

                if (systemRow["ProcessHeating"] != null &&
                    (int)systemRow["ProcessHeating"] == (int)TrueFalseOptions.True
                    && !ProcessHeatingScorecard.HasAnswers())
                {
                    DataRow saveRow = SavingsOpportunities.NewRow();
                    saveRow["CaseID"] = CaseID;
                    saveRow["ToolID"] = 4;
                    saveRow["EnergyUseSystemID"] = 10;
                    saveRow["EnergyUseSystem"] = "Process heating";
                    saveRow["SavingOpportunityScore"] = (int)Savings.High;
                    SavingsOpportunities.Rows.Add(saveRow);
                }

                if (systemRow["Pumps"] != null &&
                    (int)systemRow["Pumps"] == (int)TrueFalseOptions.True
                    && !PumpsScorecard.HasAnswers())
                {
                    DataRow saveRow = SavingsOpportunities.NewRow();
                    saveRow["CaseID"] = CaseID;
                    saveRow["ToolID"] = 4;
                    saveRow["EnergyUseSystemID"] = 11;
                    saveRow["EnergyUseSystem"] = "Pumps";
                    saveRow["SavingOpportunityScore"] = (int)Savings.High;
                    SavingsOpportunities.Rows.Add(saveRow);
                }

                if (systemRow["SteamGenerationEquipment"] != null &&
                    (int)systemRow["SteamGenerationEquipment"] == (int)TrueFalseOptions.True
                    && !SteamGenerationScorecard.HasAnswers())
                {
                    DataRow saveRow = SavingsOpportunities.NewRow();
                    saveRow["CaseID"] = CaseID;
                    saveRow["ToolID"] = 4;
                    saveRow["EnergyUseSystemID"] = 12;
                    saveRow["EnergyUseSystem"] = "Steam Generation Equipment";
                    saveRow["SavingOpportunityScore"] = (int)Savings.High;
                    SavingsOpportunities.Rows.Add(saveRow);
                }

            }
        }

        /// <summary>
        /// Splits TotalMMBtu among production streams by PercentConsumption and reports energy per
        /// unit of product. Rows with a percentage use it as given; rows without one share the
        /// remainder of 100 equally. With TotalMMBtu 1000 and four rows where two carry 30 and 20,
        /// each of the other two gets (100 - 50) / 2 = 25 percent, that is 250, and such a row with
        /// quantity 125 gets 2 per unit.
        /// </summary>
        public DataTable CalculateProductionValues(double TotalMMBtu)
        {
            // PercentConsumption and ConsumptionCalculated are declared without a type here, so
            // the result holds their values as text.
            DataTable retVal = new DataTable();
            retVal.Columns.Add("StreamName");
            retVal.Columns.Add("Quantity", typeof(double));
            retVal.Columns.Add("EnergyUse", typeof(double));
            retVal.Columns.Add("UsePerUnit", typeof(double));
            retVal.Columns.Add("PercentConsumption");
            retVal.Columns.Add("ConsumptionCalculated");
            // The Sum aggregate covers only rows that have a value; when no row has one the result
            // is null, which the loop below treats as 0.
            double? totalUsageKnown = ProductionTable.Compute("Sum(PercentConsumption)", "").GetValueOrNull<double>();
            
            foreach (DataRow row in ProductionTable.Rows)
            {
                DataRow retRow = retVal.NewRow();
                // StreamName combines ProductionStreamName with Units in parentheses.
                retRow["StreamName"] = row["ProductionStreamName"] + " (" + row["Units"] + ")";
                retRow["Quantity"] = row["AverageQuantity"];
                
                var percentConsumptionVal = row["PercentConsumption"].GetValueOrNull<double>();
                var avgQuanVal = row["AverageQuantity"].GetValueOrNull<double>();
                if (percentConsumptionVal != null)
                {
                    // ConsumptionCalculated is 0 for a given share and 1 for a share derived in
                    // the branch below, so callers can tell the two apart.
                    retRow["ConsumptionCalculated"] = 0;
                    retRow["PercentConsumption"] = percentConsumptionVal.Value;

                    retRow["EnergyUse"] = (percentConsumptionVal.Value / 100) * TotalMMBtu;
                    if (avgQuanVal != null)
                    {
                        // UsePerUnit stays empty when AverageQuantity is missing; a quantity of 0
                        // yields an infinite or NaN double rather than an exception.
                        retRow["UsePerUnit"] = ((percentConsumptionVal.Value / 100) * TotalMMBtu) / avgQuanVal.Value;
                    }
                }
                else
                {
                    if (totalUsageKnown == null)
                        totalUsageKnown = 0.0;

                    // When the given shares add up to more than 100, the remainder is clamped to
                    // 0, so rows without a share get 0 percent instead of a negative one.
                    double totalUsageUnknown = 100.0 - totalUsageKnown.Value;

                    if (totalUsageUnknown < 0.0)
                        totalUsageUnknown = 0;

                    // These counts are recomputed for each row without a share and give the same
                    // result each time, since the table does not change inside the loop.
                    int countUsageKnown = Convert.ToInt32(ProductionTable.Compute("Count(PercentConsumption)", ""));
                    int countUsageUnknown = ProductionTable.Rows.Count - countUsageKnown;
                    double usage = (countUsageUnknown > 0) ? (totalUsageUnknown / countUsageUnknown) : (0);

                    retRow["ConsumptionCalculated"] = 1;
                    retRow["PercentConsumption"] = usage;

                    // The derived share feeds EnergyUse and UsePerUnit in the same way a given
                    // share does.
                    retRow["EnergyUse"] = (usage / 100) * TotalMMBtu;
                    if (avgQuanVal != null)
                    {
                        retRow["UsePerUnit"] = ((usage / 100) * TotalMMBtu) / avgQuanVal.Value;
                    }
                }

                retVal.Rows.Add(retRow);
            }
            return retVal;
        }

        /// <summary>
        /// Totals annual usage, cost and primary energy per energy form across SuppliedEnergy and
        /// returns at most three rows, Electricity, Fuel and Steam, each present only when its
        /// total usage is above 0. Rows whose stream type is not 5, 6 or 7 are ignored.
        /// </summary>
        public DataTable CalculateAnnualValues()
        {
            DataTable retVal = new DataTable();
            retVal.Columns.Add("EnergyStream");
            retVal.Columns.Add("AnnualUsage", typeof(double));
            retVal.Columns.Add("AnnualCost", typeof(double));
            retVal.Columns.Add("PrimaryUsage", typeof(double));

            double elecUsage = 0;
            double elecCost = 0;
            double elecPrim = 0;

            double fuelUsage = 0;
            double fuelCost = 0;
            double fuelPrim = 0;

            double steamUsage = 0;
            double steamCost = 0;
            double steamPrim = 0;

            foreach (DataRow row in SuppliedEnergy.Rows)
            {
                // These six values are unboxed with direct casts, so every supplied row needs all
                // of them set with the column's declared type.
                int costPerPeriodID = (int)row["CostPerPeriodUnitID"];
                int period = (int)row["Period"];
                int usePerPeriodID = (int)row["UsePerPeriodUnitID"];
                double costPerPeriod = (double)row["CostPerPeriod"];
                double usePerPeriod = (double)row["UsePerPeriod"];
                double sourceFactor = (double)row["SourceEnergyFactor"];

                switch ((int)row["EnergyStreamTypeID"])
                {
                    case 5: //electricity
                        // Cost receives only the period conversion, while usage receives the
                        // period conversion followed by a conversion from its unit.
                        elecCost += Calculator.ConvertToBase(period, costPerPeriod);
                        double tempUsage = Calculator.ConvertToBase(period, usePerPeriod);
                        tempUsage = Calculator.ConvertToBase(usePerPeriodID, tempUsage);
                        elecUsage += tempUsage;
                        // Primary usage is derived from the converted usage and the row's
                        // SourceEnergyFactor.
                        elecPrim += Calculator.ConvertEnergyPrimary(tempUsage, sourceFactor);

                        break;
                    case 6: //fuel

                        fuelCost += Calculator.ConvertToBase(period, costPerPeriod);
                        var heatValueVar = row["HeatingValue"].GetValueOrNull<double>();
                        var heatingValueUnitIdVar = row["HeatingValueUnitID"].GetValueOrNull<int>();

                        // Fuel usage is annualised by period first and then converted by one of
                        // the two routes below.
                        double tempFuelUsage = Calculator.ConvertToBase(period, usePerPeriod);
                        
                        // ComputeFuelUsage with the heating value is used only when the use unit's
                        // base unit is not 76 and both heating value fields are set; otherwise a
                        // plain unit conversion is applied.
                        if (Calculator.GetBaseUnit(usePerPeriodID) != 76 && heatingValueUnitIdVar != null && heatValueVar != null)
                            tempFuelUsage = Calculator.ComputeFuelUsage(usePerPeriodID, 
                                tempFuelUsage, heatValueVar.Value, heatingValueUnitIdVar.Value);
                        else
                            tempFuelUsage = Calculator.ConvertToBase(usePerPeriodID, tempFuelUsage);

                        fuelUsage += tempFuelUsage;
                        fuelPrim += Calculator.ConvertEnergyPrimary(tempFuelUsage, sourceFactor);

                        break;
                    case 7: //steam

                        steamCost += Calculator.ConvertToBase(period, costPerPeriod);
                        var steamTemperature = row["SteamTemperature"].GetValueOrNull<double>();
                        var steamPressureDouble = row["SteamPressure"].GetValueOrNull<double>();
                        var steamPressureUnitId = row["SteamPressureUnitID"].GetValueOrNull<int>();
                        var steamTemperatureUnitId = row["SteamTemperatureUnitID"].GetValueOrNull<int>();

                        double tempSteamUsage = Calculator.ConvertToBase(period, usePerPeriod);
                        
                        // Steam takes the pressure and temperature route whenever the base unit is
                        // not 76; that route reads all four steam values through .Value, so they
                        // must all be set.
                        if (Calculator.GetBaseUnit(usePerPeriodID) != 76)
                            tempSteamUsage = Calculator.ComputeSteamUsage(usePerPeriodID,
                                tempSteamUsage,
                                steamPressureDouble.Value,
                                steamPressureUnitId.Value,
                                steamTemperature.Value,
                                steamTemperatureUnitId.Value);
                        else
                            tempSteamUsage = Calculator.ConvertToBase(usePerPeriodID, tempSteamUsage);

                        steamUsage += tempSteamUsage;
                        steamPrim += Calculator.ConvertEnergyPrimary(tempSteamUsage, sourceFactor);

                        break;
                }
            }

            // An energy form whose total usage is 0 is left out even if it has cost recorded.
            if (elecUsage > 0)
            {
                DataRow row = retVal.NewRow();
                row["EnergyStream"] = "Electricity";
                row["AnnualUsage"] = elecUsage;
                row["AnnualCost"] = elecCost;
                row["PrimaryUsage"] = elecPrim;
                retVal.Rows.Add(row);
            }

            if (fuelUsage > 0)
            {
                DataRow row = retVal.NewRow();
                row["EnergyStream"] = "Fuel";
                row["AnnualUsage"] = fuelUsage;
                row["AnnualCost"] = fuelCost;
                row["PrimaryUsage"] = fuelPrim;
                retVal.Rows.Add(row);
            }

            if (steamUsage > 0)
            {
                DataRow row = retVal.NewRow();
                row["EnergyStream"] = "Steam";
                row["AnnualUsage"] = steamUsage;
                row["AnnualCost"] = steamCost;
                row["PrimaryUsage"] = steamPrim;
                retVal.Rows.Add(row);
            }

            return retVal;
        }

        void ConvertToBaseUnitsOther()
        {

        }
        /// <summary>
        /// Converts a merged supplied-plus-distribution table to base units in place: first each
        /// enabled system's column using the stream's UsePerPeriodUnitID, then TotalAnnualQuantity
        /// using AnnualQuantityUnitID. Fuel and steam follow the same heating-value and
        /// steam-property routes as CalculateAnnualValues. The ref parameter is never reassigned;
        /// the rows themselves are changed. Without an EnergySystems row nothing at all is
        /// converted.
        /// </summary>
        void ConvertToBaseUnits(ref DataTable mergeTable)
        {
            if (EnergySystems.Rows.Count == 0)
            {
                return;
            }
            // Index 2 onward are the system flag columns, and each flag's name is used directly as
            // a column of the merged row, which is why callers rename SteamGeneration before
            // calling this.
            for (int i = 2; i < EnergySystems.Columns.Count; i++)
            {
                // Only systems flagged 1 are converted; the columns of disabled systems keep their
                // raw amounts.
                if (Convert.ToString(EnergySystems.Rows[0][i]) == "1")
                {
                    foreach (DataRow row in mergeTable.Rows)
                    {
                        var unitVar = row["UsePerPeriodUnitID"].GetValueOrNull<int>();
                        var useVar = row[EnergySystems.Columns[i].ColumnName].GetValueOrNull<double>();

                        if (unitVar != null && useVar != null)
                        {
                            // Rows whose EnergyStreamTypeID is not 5, 6 or 7 keep their values
                            // unchanged.
                            switch ((int)row["EnergyStreamTypeID"])
                            {
                                case 5: //electricity
                                    row[EnergySystems.Columns[i].ColumnName] = Calculator.ConvertToBase(unitVar.Value, useVar.Value);
                                    break;
                                case 6: //fuel
                                    var heatValueVar = row["HeatingValue"].GetValueOrNull<double>();
                                    var heatingValueUnitIdVar = row["HeatingValueUnitID"].GetValueOrNull<int>();
                                    
                                    if (Calculator.GetBaseUnit(unitVar.Value) != 76 && heatingValueUnitIdVar != null && heatValueVar != null)
                                        row[EnergySystems.Columns[i].ColumnName] = Calculator.ComputeFuelUsage(unitVar.Value, useVar.Value, heatValueVar.Value, heatingValueUnitIdVar.Value);
                                    else
                                        row[EnergySystems.Columns[i].ColumnName] = Calculator.ConvertToBase(unitVar.Value, useVar.Value);
                                    break;
                                case 7: //steam
                                    var steamTemperature = row["SteamTemperature"].GetValueOrNull<double>();
                                    var steamPressure = row["SteamPressure"].GetValueOrNull<double>();
                                    var steamPressureUnitId = row["SteamPressureUnitID"].GetValueOrNull<int>();
                                    var steamTemperatureUnitId = row["SteamTemperatureUnitID"].GetValueOrNull<int>();

                                    // Steam amounts go through ComputeSteamUsage with pressure and
                                    // temperature unless the base unit is 76, in which case a
                                    // plain conversion is enough.
                                    if (Calculator.GetBaseUnit(unitVar.Value) != 76)
                                        row[EnergySystems.Columns[i].ColumnName] = Calculator.ComputeSteamUsage(unitVar.Value,
                                            useVar.Value,
                                            steamPressure.Value,
                                            steamPressureUnitId.Value,
                                            steamTemperature.Value,
                                            steamTemperatureUnitId.Value);
                                    else
                                        row[EnergySystems.Columns[i].ColumnName] = Calculator.ConvertToBase(unitVar.Value, useVar.Value);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }

            // TotalAnnualQuantity is converted for every row regardless of the system flags.
            foreach(DataRow row in mergeTable.Rows)
            {
                int? unitVar = row["AnnualQuantityUnitID"].GetValueOrNull<int>();

                var totalAnnual = row["TotalAnnualQuantity"].GetValueOrNull<double>();

                if (unitVar != null && totalAnnual != null)
                {
                    // The stream type and the fuel and steam properties come from the
                    // supplied-energy side of the merged row, so a distribution row only picks
                    // them up when it shares its stream id with a supplied row.
                    switch ((int)row["EnergyStreamTypeID"])
                    {
                        case 5: //electricity
                            row["TotalAnnualQuantity"] = Calculator.ConvertToBase(unitVar.Value, totalAnnual.Value);
                            break;
                        case 6: //fuel
                            var heatValueVar = row["HeatingValue"].GetValueOrNull<double>();
                            var heatingValueUnitIdVar = row["HeatingValueUnitID"].GetValueOrNull<int>();
                            
                            if (Calculator.GetBaseUnit(unitVar.Value) != 76 && heatingValueUnitIdVar != null && heatValueVar != null)
                                row["TotalAnnualQuantity"] = Calculator.ComputeFuelUsage(unitVar.Value, totalAnnual.Value, heatValueVar.Value, heatingValueUnitIdVar.Value);
                            else
                                row["TotalAnnualQuantity"] = Calculator.ConvertToBase(unitVar.Value, totalAnnual.Value);
                                
                            break;
                        case 7: //steam
                            var steamTemperature = row["SteamTemperature"].GetValueOrNull<double>();
                            var steamPressure = row["SteamPressure"].GetValueOrNull<double>();
                            var steamPressureUnitId = row["SteamPressureUnitID"].GetValueOrNull<int>();
                            var steamTemperatureUnitId = row["SteamTemperatureUnitID"].GetValueOrNull<int>();

                            if (Calculator.GetBaseUnit(unitVar.Value) != 76)
                                row["TotalAnnualQuantity"] = Calculator.ComputeSteamUsage(unitVar.Value,
                                    totalAnnual.Value,
                                    steamPressure.Value,
                                    steamPressureUnitId.Value,
                                    steamTemperature.Value,
                                    steamTemperatureUnitId.Value);
                            else
                                row["TotalAnnualQuantity"] = Calculator.ConvertToBase(unitVar.Value, totalAnnual.Value);
                            
                            break;
                        default:
                            break;
                    }
                }
            }

        }

        /// <summary>
        /// Produces one result row per enabled system plus an Other row, with total usage, savings
        /// percentage and amount, and an opportunity label. Each system's score comes from its
        /// scorecard when answered, otherwise from the stored rating (High 0, Medium 50, Low 99),
        /// or 60 when neither gives a value. Without an EnergySystems row the table is returned
        /// empty.
        /// </summary>
        public DataTable CalculateSavings()
        {
            // Copy takes schema and rows, so the merge and conversions below never alter the
            // case's own tables.
            DataTable copySupplied = SuppliedEnergy.Copy();
            DataTable copyDist = this.EnergyDistribution.Copy();

            // With CaseEnergyStreamID as the key on both copies, the second Merge fills the
            // distribution columns into the row of the same stream instead of appending a separate
            // row.
            copySupplied.PrimaryKey = new DataColumn[] { copySupplied.Columns["CaseEnergyStreamID"] };
            copyDist.PrimaryKey = new DataColumn[] { copyDist.Columns["CaseEnergyStreamID"] };

            // The empty target takes its columns from the first merged table and gains the
            // distribution columns on the second merge.
            DataTable mergeTable = new DataTable();

            mergeTable.Merge(copySupplied);
            mergeTable.Merge(copyDist);
            // The rename makes the merged column match the SteamGenerationEquipment flag name that
            // ConvertToBaseUnits and FillRow index with.
            mergeTable.Columns["SteamGeneration"].ColumnName = "SteamGenerationEquipment";

            // Conversion has to finish before any FillRow call, because FillRow sums the converted
            // system columns.
            ConvertToBaseUnits(ref mergeTable);
            ConvertToBaseUnitsOther();

            DataTable retVal = new DataTable();
            retVal.Columns.Add("SystemName");
            retVal.Columns.Add("SystemID");
            retVal.Columns.Add("TotalUsage", typeof(double));
            retVal.Columns.Add("PercentSavings", typeof(double));
            retVal.Columns.Add("UsageSavings", typeof(double));
            retVal.Columns.Add("CostSavings", typeof(double));
            retVal.Columns.Add("OppScore");
            retVal.Columns.Add("NormalScore",typeof(double));

            if (EnergySystems.Rows.Count > 0)
            {
                if ((int)EnergySystems.Rows[0]["CombinedHeatAndPower"] == (int)TrueFalseOptions.True) //CHP
                {
                    // oppScore stays null when the scorecard has answers, and FillRow then derives
                    // the label from the calculated score rather than a stored rating.
                    int? oppScore = default(Nullable<int>);
                    double CHP_score = 60; // high oppt.
                    if (CHPScorecard.HasAnswers())
                    {
                        CHP_score = CHPScorecard.CalculateScore();
                    }
                    else
                    {
                        DataRow[] rows = SavingsOpportunities.Select("EnergyUseSystemID = 2");
                        if (rows.Count() > 0)
                        {
                            oppScore = rows[0]["SavingOpportunityScore"].GetValueOrNull<int>();

                            // The three checks cannot overlap, so at most one assignment applies;
                            // a rating outside High, Medium and Low leaves the score at 60.
                            if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.High
                                && oppScore != null)
                            {
                                CHP_score = 0;
                            }

                            if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.Medium
                                && oppScore != null)
                            {
                                CHP_score = 50;
                            }

                            if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.Low
                                && oppScore != null)
                            {
                                CHP_score = 99;
                            }
                        }
                    }
                    // System id 2 matches the id used by the opportunity rows, and the scorecard's
                    // ID is passed for FillRow's score-to-label lookup.
                    FillRow(ref retVal, ref mergeTable, "CombinedHeatAndPower", 2, CHP_score, CHPScorecard.ID, oppScore);
                }

                if ((int)EnergySystems.Rows[0]["CompressedAir"] == (int)TrueFalseOptions.True) //Compressed air
                {
                    int? oppScore = default(Nullable<int>);
                    double CompressedAir_score = 60; //high
                    // Compressed air follows the CHP pattern; its rating checks are nested in else
                    // branches but give the same mapping.
                    if (CompressedAirScorecard.HasAnswers())
                    {
                        CompressedAir_score = CompressedAirScorecard.CalculateScore();
                    }
                    else
                    {
                        DataRow[] rows = SavingsOpportunities.Select("EnergyUseSystemID = 3");
                        if (rows.Count() > 0)
                        {
                            oppScore = rows[0]["SavingOpportunityScore"].GetValueOrNull<int>();
                            if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.High
                                && oppScore != null)
                            {
                                CompressedAir_score = 0;
                            }
                            else
                            {
                                if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.Medium
                                    && oppScore != null)
                                {
                                    CompressedAir_score = 50;
                                }
                                else
                                {
                                    if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.Low
                                        && oppScore != null)
                                    {
                                        CompressedAir_score = 99;
                                    }
                                }
                            }
                        }

                    }
                    FillRow(ref retVal, ref mergeTable, "CompressedAir", 3, CompressedAir_score, CompressedAirScorecard.ID, oppScore);
                }

                if ((int)EnergySystems.Rows[0]["ElectrochemicalProcesses"] == (int)TrueFalseOptions.True) //Electrochemical Processes
                {
                    int? oppScore = default(Nullable<int>);
                    double Electro_score = 60; //high
                    // Electrochemical processes have no scorecard, so the stored rating is the
                    // only input, and 22 is passed as the scorecard id for FillRow's lookup.
                    DataRow[] rows = SavingsOpportunities.Select("EnergyUseSystemID = 4");
                    if (rows.Count() > 0)
                    {
                        oppScore = rows[0]["SavingOpportunityScore"].GetValueOrNull<int>();
                        if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.High
                           && oppScore != null)
                        {
                            Electro_score = 0;
                        }
                        else
                        {
                            if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.Medium
                                && oppScore != null)
                            {
                                Electro_score = 50;
                            }
                            else
                            {
                                if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.Low
                                    && oppScore != null)
                                {
                                    Electro_score = 99;
                                }
                            }
                        }
                    }
                    FillRow(ref retVal, ref mergeTable, "ElectrochemicalProcesses", 4, Electro_score, 22, oppScore);
                }

                if ((int)EnergySystems.Rows[0]["FansAndBlowers"] == (int)TrueFalseOptions.True) //Fans and Blowers
                {
                    int? oppScore = default(Nullable<int>);
                    // Fans and blowers, and the facilities and materials systems after them, are
                    // likewise scored from the stored rating only, each passing its own fixed
                    // scorecard id to FillRow.
                    double Fans_score = 60; //high
                   
                    DataRow[] rows = SavingsOpportunities.Select("EnergyUseSystemID = 6");
                    if (rows.Count() > 0)
                    {
                        oppScore = rows[0]["SavingOpportunityScore"].GetValueOrNull<int>();
                        if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.High
                            && oppScore != null)
                        {
                            Fans_score = 0;
                        }
                        else
                        {
                            if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.Medium
                                && oppScore != null)
                            {
                                Fans_score = 50;
                            }
                            else
                            {
                                if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.Low
                                    && oppScore != null)
                                {
                                    Fans_score = 99;
                                }
                            }
                        }
                    }
                    FillRow(ref retVal, ref mergeTable, "FansAndBlowers", 6, Fans_score, 24, oppScore);
                }

                if ((int)EnergySystems.Rows[0]["IndustrialFacilities"] == (int)TrueFalseOptions.True) //Industrial Facilities
                {
                    int? oppScore = default(Nullable<int>);
                    double Ind_Fac_score = 60; //high
                    DataRow[] rows = SavingsOpportunities.Select("EnergyUseSystemID = 5");
                    if (rows.Count() > 0)
                    {
                        oppScore = rows[0]["SavingOpportunityScore"].GetValueOrNull<int>();
                        if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.High
                            && oppScore != null)
                        {
                            Ind_Fac_score = 0;
                        }
                        else
                        {
                            if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.Medium
                                && oppScore != null)
                            {
                                Ind_Fac_score = 50;
                            }
                            else
                            {
                                if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.Low
                                    && oppScore != null)
                                {
                                    Ind_Fac_score = 99;
                                }
                            }
                        }
                    }
                    FillRow(ref retVal, ref mergeTable, "IndustrialFacilities", 5, Ind_Fac_score, 27, oppScore);
                }

                if ((int)EnergySystems.Rows[0]["MaterialsHandling"] == (int)TrueFalseOptions.True) //Materials Handling
                {
                    int? oppScore = default(Nullable<int>);
                    double Material_Hand_score = 60; //high
                    DataRow[] rows = SavingsOpportunities.Select("EnergyUseSystemID = 7");
                    if (rows.Count() > 0)
                    {
                        oppScore = rows[0]["SavingOpportunityScore"].GetValueOrNull<int>();
                        if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.High
                            && oppScore != null)
                        {
                            Material_Hand_score = 0;
                        }
                        else
                        {
                            if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.Medium
                                && oppScore != null)
                            {
                                Material_Hand_score = 50;
                            }
                            else
                            {
                                if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.Low
                                    && oppScore != null)
                                {
                                    Material_Hand_score = 99;
                                }
                            }
                        }
                    }
                    FillRow(ref retVal, ref mergeTable, "MaterialsHandling", 7, Material_Hand_score, 25, oppScore);
                }

                if ((int)EnergySystems.Rows[0]["MaterialsProcessing"] == (int)TrueFalseOptions.True) //Materials Processing
                {
                    int? oppScore = default(Nullable<int>);
                    double Material_Proc_score = 60; //high
                    DataRow[] rows = SavingsOpportunities.Select("EnergyUseSystemID = 8");
                    if (rows.Count() > 0)
                    {
                        oppScore = rows[0]["SavingOpportunityScore"].GetValueOrNull<int>();
                        if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.High
                            && oppScore != null)
                        {
                            Material_Proc_score = 0;
                        }
                        else
                        {
                            if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.Medium
                                && oppScore != null)
                            {
                                Material_Proc_score = 50;
                            }
                            else
                            {
                                if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.Low
                                    && oppScore != null)
                                {
                                    Material_Proc_score = 99;
                                }
                            }
                        }
                    }
                    FillRow(ref retVal, ref mergeTable, "MaterialsProcessing", 8, Material_Proc_score, 26, oppScore);
                }

                if ((int)EnergySystems.Rows[0]["ProcessCooling"] == (int)TrueFalseOptions.True) //Process Cooling
                {
                    int? oppScore = default(Nullable<int>);
                    double Proc_Cool_score = 60; //high
                    if (ProcessCoolingScorecard.HasAnswers())
                    {
                        Proc_Cool_score = ProcessCoolingScorecard.CalculateScore();
                    }
                    else
                    {
                        DataRow[] rows = SavingsOpportunities.Select("EnergyUseSystemID = 9");
                        if (rows.Count() > 0)
                        {
                            oppScore = rows[0]["SavingOpportunityScore"].GetValueOrNull<int>();
                            if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.High
                                && oppScore != null)
                            {
                                Proc_Cool_score = 0;
                            }
                            else
                            {
                                if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.Medium
                                    && oppScore != null)
                                {
                                    Proc_Cool_score = 50;
                                }
                                else
                                {
                                    if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.Low
                                        && oppScore != null)
                                    {
                                        Proc_Cool_score = 99;
                                    }
                                }
                            }
                        }

                    }
                    // Process cooling, heating, pumps and steam generation use their scorecard's
                    // calculated score when answered, as CHP does.
                    FillRow(ref retVal, ref mergeTable, "ProcessCooling", 9, Proc_Cool_score, ProcessCoolingScorecard.ID, oppScore);
                }

                if ((int)EnergySystems.Rows[0]["ProcessHeating"] == (int)TrueFalseOptions.True) //Process Heating
                {
                    int? oppScore = default(Nullable<int>);
                    double Proc_Heat_score = 60; //high
                    if (ProcessHeatingScorecard.HasAnswers())
                    {
                        Proc_Heat_score = ProcessHeatingScorecard.CalculateScore();
                    }
                    else
                    {
                        DataRow[] rows = SavingsOpportunities.Select("EnergyUseSystemID = 10");
                        if (rows.Count() > 0)
                        {
                            oppScore = rows[0]["SavingOpportunityScore"].GetValueOrNull<int>();
                            if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.High
                                && oppScore != null)
                            {
                                Proc_Heat_score = 0;
                            }
                            else
                            {
                                if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.Medium
                                    && oppScore != null)
                                {
                                    Proc_Heat_score = 50;
                                }
                                else
                                {
                                    if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.Low
                                        && oppScore != null)
                                    {
                                        Proc_Heat_score = 99;
                                    }
                                }
                            }
                        }

                    }
                    FillRow(ref retVal, ref mergeTable, "ProcessHeating", 10, Proc_Heat_score, ProcessHeatingScorecard.ID, oppScore);
                }

                if ((int)EnergySystems.Rows[0]["Pumps"] == (int)TrueFalseOptions.True) //Pumps
                {
                    int? oppScore = default(Nullable<int>);
                    double Pumps_score = 60; //high
                    if (PumpsScorecard.HasAnswers())
                    {
                        Pumps_score = PumpsScorecard.CalculateScore();
                    }
                    else
                    {
                        DataRow[] rows = SavingsOpportunities.Select("EnergyUseSystemID = 11");
                        if (rows.Count() > 0)
                        {
                            oppScore = rows[0]["SavingOpportunityScore"].GetValueOrNull<int>();
                            if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.High
                                && oppScore != null)
                            {
                                Pumps_score = 0;
                            }
                            else
                            {
                                if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.Medium
                                    && oppScore != null)
                                {
                                    Pumps_score = 50;
                                }
                                else
                                {
                                    if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.Low
                                        && oppScore != null)
                                    {
                                        Pumps_score = 99;
                                    }
                                }
                            }
                        }

                    }
                    FillRow(ref retVal, ref mergeTable, "Pumps", 11, Pumps_score, PumpsScorecard.ID, oppScore);
                }

                if ((int)EnergySystems.Rows[0]["SteamGenerationEquipment"] == (int)TrueFalseOptions.True) //Steam Generation
                {
                    int? oppScore = default(Nullable<int>);
                    double Steam_Gen_score = 60; //high
                    if (SteamGenerationScorecard.HasAnswers())
                    {
                        Steam_Gen_score = SteamGenerationScorecard.CalculateScore();
                    }
                    else
                    {
                        DataRow[] rows = SavingsOpportunities.Select("EnergyUseSystemID = 12");
                        if (rows.Count() > 0)
                        {
                            oppScore = rows[0]["SavingOpportunityScore"].GetValueOrNull<int>();
                            if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.High
                                && oppScore != null)
                            {
                                Steam_Gen_score = 0;
                            }
                            else
                            {
                                if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.Medium
                                    && oppScore != null)
                                {
                                    Steam_Gen_score = 50;
                                }
                                else
                                {
                                    if(oppScore != null && oppScore.GetValueOrDefault() == (int)Savings.Low
                                        && oppScore != null)
                                    {
                                        Steam_Gen_score = 99;
                                    }
                                }
                            }
                        }

                    }
                    FillRow(ref retVal, ref mergeTable, "SteamGenerationEquipment", 12, Steam_Gen_score, SteamGenerationScorecard.ID, oppScore);
                }
                //Other
                FillRow(ref retVal, ref mergeTable, "Other", 13, 0, 0, (int)Savings.None); 
                
            }
            // Whenever EnergySystems has a row, the Other row is added last with id 13, score 0
            // and Savings.None, so its label is blank.
            return retVal;
        }

        /// <summary>
        /// Converts each system's usage savings from CalculateSavings into CO2 by energy form. A
        /// system's saving is split in proportion to how much of that system's base-unit use comes
        /// from electricity, from steam and from each fuel row. Electricity and steam shares are
        /// summed and converted once at the end; fuel is converted row by row by fuel type, and
        /// FuelError turns true if any of those conversions reports failure.
        /// </summary>
        public DataTable CalculateCO2Savings()
        {
            DataTable results = new DataTable();
            results.Columns.Add("Electricity", typeof(double));
            results.Columns.Add("Steam", typeof(double));
            results.Columns.Add("Fuel", typeof(double));
            results.Columns.Add("FuelError", typeof(Boolean));

            DataTable copySupplied = SuppliedEnergy.Copy();
            DataTable copyDist = this.EnergyDistribution.Copy();

            copySupplied.PrimaryKey = new DataColumn[] { copySupplied.Columns["CaseEnergyStreamID"] };
            copyDist.PrimaryKey = new DataColumn[] { copyDist.Columns["CaseEnergyStreamID"] };

            // This merge and conversion repeat the ones inside CalculateSavings, so both methods
            // split usage in the same base units.
            DataTable mergeTable = new DataTable();

            mergeTable.Merge(copySupplied);
            mergeTable.Merge(copyDist);
            mergeTable.Columns["SteamGeneration"].ColumnName = "SteamGenerationEquipment";
            ConvertToBaseUnits(ref mergeTable);

            // Fuel rows are selected after conversion, so their per-system amounts are already in
            // base units.
            DataRow[] fuelRows = mergeTable.Select("EnergyStreamTypeID = 6");

            // CalculateSavings builds its own merged copy; only its SystemName and UsageSavings
            // columns are used here.
            DataTable savingsTable = CalculateSavings();

            double elecCO2 = 0;
            double steamCO2 = 0;
            double fuelCO2 = 0;
            bool FuelError = false;

            foreach (DataRow saving in savingsTable.Rows)
            {
                // SystemName holds a column name of the merged table, so the Sum expression is
                // built from it; Other and the renamed SteamGenerationEquipment both exist as
                // columns.
                double? elecTotal = mergeTable.Compute("Sum(" + Convert.ToString(saving["SystemName"]) + ")", "EnergyStreamTypeID = 5").GetValueOrNull<double>();
                double? steamTotal = mergeTable.Compute("Sum(" + Convert.ToString(saving["SystemName"]) + ")", "EnergyStreamTypeID = 7").GetValueOrNull<double>();

                double? totalSystem = mergeTable.Compute("Sum(" + Convert.ToString(saving["SystemName"]) + ")", "").GetValueOrNull<double>();

                double SavingsValue = Convert.ToDouble(saving["UsageSavings"]);

                // Systems with no recorded use contribute nothing, which also keeps the divisions
                // below from dividing by zero. With a system total of 1000 of which 600 is
                // electricity and 100 steam, a saving of 200 adds 120 to the electricity amount
                // and 20 to the steam amount.
                if (totalSystem != null && totalSystem.Value > 0.0)
                {
                    double elecPerc = (elecTotal != null ? elecTotal.Value : 0.0) / totalSystem.Value;
                    double steamPerc = (steamTotal != null ? steamTotal.Value : 0.0) / totalSystem.Value;

                    elecCO2 += SavingsValue * elecPerc;
                    steamCO2 += SavingsValue * steamPerc;

                    if (fuelRows != null)
                    {

                        foreach (DataRow fuel in fuelRows)
                        {
                            // Each fuel row gets its own share: a fuel row holding 300 of that
                            // 1000 passes 200 * 0.3 = 60 to ComputeFuelSavingsCO2 with its
                            // FuelType.
                            double? fuelTotal = fuel[Convert.ToString(saving["SystemName"])].GetValueOrNull<double>();
                            var fuelType = fuel["FuelType"].GetValueOrNull<int>();

                            // Fuel rows without a value for the system or without a FuelType are
                            // skipped and cannot set FuelError.
                            if (fuelTotal != null && fuelType != null)
                            {
                                double fuelPercent = (fuelTotal != null ? fuelTotal.Value : 0.0) / totalSystem.Value;
                                double nextFuel = 0.0;

                                double trySavingVal = SavingsValue * fuelPercent;

                                // The || keeps FuelError true once any conversion fails, and
                                // nextFuel from the out parameter is added either way.
                                FuelError = FuelError || !Calculator.ComputeFuelSavingsCO2(trySavingVal, fuelType.Value, out nextFuel);

                                fuelCO2 += nextFuel;
                            }
                        }
                    }

                }
            }

            // The result always has exactly one row: electricity and steam converted from their
            // summed savings, fuel already converted per row, and the error flag.
            results.Rows.Add(
                Calculator.ComputeElectricitySavingsCO2(elecCO2),
                Calculator.ComputeSteamSavingsCO2(steamCO2),
                fuelCO2, FuelError);

            return results;

        }
        /// <summary>
        /// Appends one result row for a system. Total usage is the system column summed over merged
        /// rows that have both a value and an AnnualQuantityUnitID. The savings percentage comes
        /// from ReportLookups for the case's industry, the system id and the score. The label uses
        /// oppScore when given, otherwise the scorecard lookup of score; unrecognised values show
        /// as High and Savings.None as blank. CostSavings is always written as 0.
        /// </summary>
        void FillRow(ref DataTable resultTable, ref DataTable mergeTable, string systemName, int systemID, double score, int ScorecardID, int? oppScore)
        {
            double totalUsage = 0;

            foreach (DataRow row in mergeTable.Rows)
            {
                var systemUsage = row[systemName].GetValueOrNull<double>();
                var annualQuantityUnitID = row["AnnualQuantityUnitID"].GetValueOrNull<int>();

                // Rows without an AnnualQuantityUnitID, such as supplied streams that have no
                // distribution row, are left out of the total.
                if (systemUsage != null && annualQuantityUnitID != null)
                {
                    totalUsage += systemUsage.Value;
                }
            }


            double savingPercent = Data.ReportLookups.GetSavingsByScorecard(IndustryID, systemID, score);

            double usageSavings = 0;
            // A zero total skips the calculator call and reports 0 saved.
            if (totalUsage != 0)
            {
                usageSavings = Calculator.ComputeSystemSavingsUsage(savingPercent, totalUsage);
            }

            int opportunityScore = 0;

            if (oppScore != null)
            {
                opportunityScore = oppScore.Value;
            }
            else
            {
                // Scorecard.GetOpportunityByScore turns the numeric score into a Savings value
                // using the scorecard id.
                opportunityScore = Scorecard.GetOpportunityByScore(ScorecardID, score);
            }

            DataRow resultRow = resultTable.NewRow();
            resultRow["SystemName"] = systemName;
            resultRow["SystemID"] = systemID;
            resultRow["TotalUsage"] = totalUsage;
            resultRow["UsageSavings"] = usageSavings;
            resultRow["PercentSavings"] = savingPercent;
            resultRow["CostSavings"] = 0;
            
            switch (opportunityScore)
            {
                case (int)Savings.High:
                    resultRow["OppScore"] = "High";
                    break;
                case (int)Savings.Medium:
                    resultRow["OppScore"] = "Medium";
                    break;
                case (int)Savings.Low:
                    resultRow["OppScore"] = "Low";
                    break;
                case (int)Savings.None:
                    resultRow["OppScore"] = "";
                    break;
                default:
                    resultRow["OppScore"] = "High";
                    break;
            }
            // NormalScore keeps the score used for the savings lookup, so callers see 0, 50, 99,
            // 60 or a calculated scorecard score.
            resultRow["NormalScore"] = score;

            resultTable.Rows.Add(resultRow);
        }

        public void DeleteProduction(int productionID)
        {
        }

        /// <summary>
        /// Writes _caseID into the CaseID column of every row of the four stream tables;
        /// SavingsOpportunities rows keep their own CaseID. It runs from the CaseID setter and at
        /// the end of LoadFromXml, and needs all four tables to exist.
        /// </summary>
        void UpdateCaseID()
        {

            foreach (DataRow row in EnergySystems.Rows)
            {
                row["CaseID"] = _caseID;
            }

            foreach (DataRow row in ProductionTable.Rows)
            {
                row["CaseID"] = _caseID;
            }

            foreach (DataRow row in SuppliedEnergy.Rows)
            {
                row["CaseID"] = _caseID;
            }

            foreach (DataRow row in EnergyDistribution.Rows)
            {
                row["CaseID"] = _caseID;
            }
        }
        #endregion        
    }
}
