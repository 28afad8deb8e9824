/*
 * Keeps a case's production streams in an in-memory DataTable that is filled from the ePEPStepFour
 * section of an XML document and then edited row by row. UpdateRow inserts a row or overwrites one
 * keyed by CaseProductionStreamID, and DeleteRow removes one by that key. PopulateFromXml returns
 * the same ProdTable instance it fills, so callers and these methods all work on one table.
 */
using System;
using System.Linq;


using System.Text;
using System.Data;
using ALMELIX.Utilities.Data;
using System.IO;

namespace CALTETIA.ePEP.Business
{
    public class ProdInfo
    {
        #region constructors
        public ProdInfo()
        {
            this.ProdTable = new DataTable("ProductionStream");
            ProdTable.Columns.Add("CaseID", typeof(Int32));
            ProdTable.Columns.Add("ToolID", typeof(Int32));
            // This column is given no type, so it holds strings; DeleteRow therefore compares it
            // through ToString and Convert.ToInt32.
            DataColumn idColumn = new DataColumn("CaseProductionStreamID");
            ProdTable.Columns.Add(idColumn);
            ProdTable.Columns.Add("ProductionStreamName", typeof(string));
            ProdTable.Columns.Add("ProductName", typeof(string));
            ProdTable.Columns.Add("AverageQuantity", typeof(double));
            ProdTable.Columns.Add("Units", typeof(string));
            ProdTable.Columns.Add("PeriodID", typeof(Int32));
            ProdTable.Columns.Add("PercentConsumption", typeof(double));
        }
        #endregion

        #region properties
        public DataTable ProdTable { get; set; }       
        #endregion

        #region functions
        /// <summary>
        /// populates the object from an xml string
        /// </summary>
        /// <returns>DataTable representation of xml</returns>
        public DataTable PopulateFromXml(string xmlData)
        {
            string productionStream = XmlHelper.GetXmlSubsection(xmlData, "ePEPStepFour");
            // A missing or empty section leaves the table as it is.
            if (string.IsNullOrEmpty(productionStream))
            {
                return ProdTable;
            }
            // ReadXml merges rows into the existing table instead of replacing them.
            using (Stream s = new MemoryStream(new UTF8Encoding().GetBytes(productionStream)))
            {
                this.ProdTable.ReadXml(s);
            }
            return this.ProdTable;
        }

        /// <summary>
        /// Upserts by CaseProductionStreamID: the first matching row is overwritten in every
        /// column, and if none matches a new row is appended. Null periodID and percentConsumption
        /// are stored as DBNull.
        /// </summary>
        public void UpdateRow(int caseID, int toolID,int? caseProductionStreamID,
                              string ProductionStreamName, string ProductName,
                              double AverageQuantity, string units, int? periodID, double? percentConsumption)
        {
            // A null ID builds the filter CaseProductionStreamID IS NULL, which matches the first
            // row without an ID, so repeated calls with null keep updating that row instead of
            // adding new ones. With ID 7 the filter is CaseProductionStreamID = 7.
            DataRow[] matchingRows = this.ProdTable.Select(string.Format("CaseProductionStreamID {0} {1}", caseProductionStreamID != null ? "=" : "IS", caseProductionStreamID != null ? caseProductionStreamID.ToString() : "NULL"));
            if (matchingRows.Count() > 0)
            {
                DataRow theRow = matchingRows[0];
                theRow["CaseID"] = caseID;
                theRow["ToolID"] = toolID;
                theRow["CaseProductionStreamID"] = caseProductionStreamID;
                theRow["ProductionStreamName"] = ProductionStreamName;
                theRow["ProductName"] = ProductName;
                theRow["AverageQuantity"] = AverageQuantity;
                theRow["Units"] = units;
                theRow["PeriodID"] = (object)periodID ?? DBNull.Value;
                if (percentConsumption != null)
                {
                    theRow["PercentConsumption"] = percentConsumption;
                }
                else
                {
                    theRow["PercentConsumption"] = System.DBNull.Value;
                }
            }
            else
            {
                DataRow newRow = this.ProdTable.NewRow();
                newRow["CaseID"] = caseID;
                newRow["ToolID"] = toolID;
                newRow["CaseProductionStreamID"] = caseProductionStreamID;
                newRow["ProductionStreamName"] = ProductionStreamName;
                newRow["ProductName"] = ProductName;
                newRow["AverageQuantity"] = AverageQuantity;
                newRow["Units"] = units;
                newRow["PeriodID"] = (object)periodID ?? DBNull.Value;
                // On insert a null percentConsumption is simply not set, and the column keeps its
                // default.
                if (percentConsumption != null) newRow["PercentConsumption"] = percentConsumption;
                this.ProdTable.Rows.Add(newRow);
            }
        }

        /// <summary>
        /// Scans every row and, when several rows share the ID, removes only the last one found. An
        /// unknown ID does nothing.
        /// </summary>
        public void DeleteRow(int caseProductionStreamID)
        {
            DataRow theRow = null;
            foreach (DataRow dr in this.ProdTable.Rows)
            {
                if (dr["CaseProductionStreamID"] != null && !Convert.IsDBNull(dr["CaseProductionStreamID"]))
                {
                    if (Convert.ToInt32(dr["CaseProductionStreamID"].ToString()) == caseProductionStreamID)
                    {
                        theRow = dr;
                    }
                }
            }
            // Removal waits until after the loop because removing rows during a foreach over Rows
            // would invalidate the enumeration.
            if (theRow != null)
            {
                this.ProdTable.Rows.Remove(theRow);
            }
        }
        #endregion
    }
}
