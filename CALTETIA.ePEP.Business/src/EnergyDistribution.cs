/*
 * Holds one case energy stream's figures as plain settable properties: its case and stream
 * identifiers, name and type, a nullable amount for each end-use category such as compressed air,
 * pumps or process heating, plus a total annual quantity, a unit ID and a source energy factor.
 * Nullable values let any figure stay unset.
 */
using System;
using CALTETIA.ePEP.Data;
using ALMELIX.Utilities;
using ALMELIX.Utilities.Data;
using ALMELIX.Utilities.Business;

namespace CALTETIA.ePEP.Business
{
    public class EnergyDistribution
    {
        public Int32 CaseID { get; set; }
        public Int32 CaseEnergyStreamID { get; set; }
        public Int32 CaseEnergyStreamTypeID { get; set; }
        public String CaseEnergyStreamName { get; set; }
        public Double? CombinedHeatAndPower { get; set; }
        public Double? CompressedAir { get; set; }
        public Double? ElectrochemicalProcesses { get; set; }
        public Double? FansAndBlowers { get; set; }
        public Double? IndustrialFacilities { get; set; }
        public Double? MaterialsHandling { get; set; }
        public Double? MaterialsProcessing { get; set; }
        public Double? ProcessCooling { get; set; }
        public Double? ProcessHeating { get; set; }
        public Double? SteamGeneration { get; set; }
        public Double? Pumps { get; set; }
        public Double? Other { get; set; }
        public Double? TotalAnnualQuantity { get; set; }
        public Int32? AnnualQuantityUnitID { get; set; }
        public Double? SourceEnergyFactor { get; set; }
    }
}
