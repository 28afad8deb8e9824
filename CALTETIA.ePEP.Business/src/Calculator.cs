/*
 * Converts measured quantities into base units and computes fuel, steam and CO2 figures from them.
 * Each unit conversion reads the unit's row through Data.Lookups.SingleUnit, scoped by the
 * configured ToolID, and applies its Base_Unit_Conversion factor and, where present, its
 * Base_Unit_Shift. Steam usage first converts pressure and temperature, then looks up a heating
 * value on a rounded grid via GetSteamHeatingValue. Fuel CO2 savings reuse ConvertToBase to
 * express the savings times the fuel's factor in the factor's per-unit.
 */
using System;
using ALMELIX.Utilities.Business;
using CALTETIA.ePEP.Data;
using System.Data;

namespace CALTETIA.ePEP.Business
{
    public static class Calculator
    {
        /// <summary>
        /// Applies the linear mapping base = value × conversion + shift, read from the unit row. A
        /// missing row or NULL columns leave those terms at 0, so an unknown unit yields 0 rather
        /// than an error, and a NULL shift alone gives a plain scaling.
        /// </summary>
        public static double ConvertToBase(int UnitIDFrom, double value)
        {
            double BaseUnitShift = 0, BaseUnitConversion = 0;

            using (IDataReader reader = Data.Lookups.SingleUnit(Data.Properties.Settings.Default.ToolID, UnitIDFrom))
            {
                if (reader.Read())
                {
                    int conversionOrdinal = reader.GetOrdinal("Base_Unit_Conversion");
                    int shiftOrdinal = reader.GetOrdinal("Base_Unit_Shift");
                    if (!reader.IsDBNull(conversionOrdinal))
                        BaseUnitConversion = reader.GetDouble(conversionOrdinal);
                    if (!reader.IsDBNull(shiftOrdinal))
                        BaseUnitShift = reader.GetDouble(shiftOrdinal);
                }
                if (!reader.IsClosed)
                    reader.Close();
            }
            // Example: value 10 with conversion 1.8 and shift 32 gives 10 × 1.8 + 32 = 50.
            return value * BaseUnitConversion + BaseUnitShift;
        }
        /// <summary>
        /// Scales a usage by its source energy factor; no unit lookup is done here.
        /// </summary>
        public static double ConvertEnergyPrimary(double Usage, double SourceEnergy)
        {
            return Usage * SourceEnergy;
        }

        /// <summary>
        /// Returns the unit's Base_Unit_ID, or the given unitID unchanged when the unit has no row,
        /// so an unknown unit is treated as its own base.
        /// </summary>
        public static int GetBaseUnit(int unitID)
        {
            int baseUnitID = unitID;

            using (IDataReader reader = Data.Lookups.SingleUnit(Data.Properties.Settings.Default.ToolID, unitID))
            {
                if (reader.Read())
                    baseUnitID = reader.GetInt32(reader.GetOrdinal("Base_Unit_ID"));

                if (!reader.IsClosed)
                    reader.Close();
            }

            return baseUnitID;
        }

         /// <summary>
         /// Fuel usage is usePerPeriod × usage conversion × heatingValue × heating conversion. It
         /// is computed only when both units have rows and share the same Base_Unit_ID; mismatched
         /// bases, a missing row or any exception give 0.
         /// </summary>
         internal static double ComputeFuelUsage(int usageUnit, double usePerPeriod,
            double heatingValue, int heatingUnit)
        {
            double FuelUsage = 0;

            // Both readers are opened up front and closed in finally, so each is released even
            // when reading throws.
            IDataReader usageReader = Data.Lookups.SingleUnit(Data.Properties.Settings.Default.ToolID, usageUnit);
            IDataReader heatingReader = Data.Lookups.SingleUnit(Data.Properties.Settings.Default.ToolID, heatingUnit);
            try
            {
                if (usageReader.Read() && heatingReader.Read())
                {
                    int? usageBaseUnitID = Util.GetValueOrNull<int>(usageReader["Base_Unit_ID"]);
                    int? heatingBaseUnitID = Util.GetValueOrNull<int>(heatingReader["Base_Unit_ID"]);
                    // This is a nullable comparison: two NULL base IDs count as equal, while NULL
                    // against a value does not.
                    if (usageBaseUnitID == heatingBaseUnitID)
                    {
                        double? usageBaseUnitConversion = Util.GetValueOrNull<double>(usageReader["Base_Unit_Conversion"]);
                        double? heatingBaseUnitConversion = Util.GetValueOrNull<double>(heatingReader["Base_Unit_Conversion"]);

                        // A NULL conversion counts as 0 and zeroes the whole product. Example: 100
                        // × 1 × 1.03 × 1 = 103.
                        FuelUsage = usePerPeriod * (usageBaseUnitConversion != null ? usageBaseUnitConversion.Value : 0)
                            * heatingValue * (heatingBaseUnitConversion != null ? heatingBaseUnitConversion.Value : 0);
                    }

                }
            }
            catch
            {
                FuelUsage = 0;
            }
            finally
            {
                
                if (!usageReader.IsClosed)
                {
                    usageReader.Close();
                }
                if (!heatingReader.IsClosed)
                {
                    heatingReader.Close();
                }
            }
                    return FuelUsage;
        }
      

        /// <summary>
        /// Converts pressure and temperature into base units, looks up the steam heating value for
        /// them and scales it by the steam use and its unit conversion.
        /// </summary>
        internal static double ComputeSteamUsage(int steamUseUnit,
            double steamUsePerPeriod,
            double pressure,
            int pressureUnit,
            double temperature,
            int tempUnit)
        {

            double steamBaseUnit = 0;
            double pressureBaseUnit = 0;
            double tempBaseUnit = 0;
            double tempBaseUnitShift = 0;
            IDataReader steamReader = Data.Lookups.SingleUnit(Data.Properties.Settings.Default.ToolID, steamUseUnit);
            IDataReader pressureReader = Data.Lookups.SingleUnit(Data.Properties.Settings.Default.ToolID, pressureUnit);
            IDataReader tempReader = Data.Lookups.SingleUnit(Data.Properties.Settings.Default.ToolID, tempUnit);
            try 
	        {	        
		        // All three units must have rows; otherwise every factor stays 0 and the result is
		        // 0, since steamBaseUnit multiplies it. An exception while reading is swallowed,
		        // leaving any factor not yet read at 0.
		        if (steamReader.Read() && pressureReader.Read() && tempReader.Read())
                {
	                steamBaseUnit = steamReader.GetDouble(steamReader.GetOrdinal("Base_Unit_Conversion"));
	                pressureBaseUnit = pressureReader.GetDouble(pressureReader.GetOrdinal("Base_Unit_Conversion"));
	                tempBaseUnit = tempReader.GetDouble(tempReader.GetOrdinal("Base_Unit_Conversion"));
	                tempBaseUnitShift = tempReader.GetDouble(tempReader.GetOrdinal("Base_Unit_Shift"));
	                
                }
	        }
	        catch (Exception)
	        {
		
	        }
            finally
            {
                if (!steamReader.IsClosed)
                    steamReader.Close();
                if (!pressureReader.IsClosed)
                    pressureReader.Close();
                if (!tempReader.IsClosed)
                    tempReader.Close();
            }
            double pressConv = pressure * pressureBaseUnit;
            // Temperature uses conversion plus shift, as in ConvertToBase; pressure uses only its
            // factor.
            double tempConv = temperature * tempBaseUnit + tempBaseUnitShift;
            double steamHeat = GetSteamHeatingValue(pressConv, tempConv);
            return steamHeat * steamUsePerPeriod * steamBaseUnit;
        }

        /// <summary>
        /// Snaps pressure to the nearest multiple of 10 and temperature to the nearest multiple of
        /// 20 before the table lookup. Math.Round rounds halves to even: pressure 137 gives 140,
        /// 145 gives 140 and 155 gives 160; temperature 351 gives 360.
        /// </summary>
        public static double GetSteamHeatingValue(double pressure, double temperature)
        {
            double steamPressure = Math.Round(pressure / 10) * 10;
            double steamTemperature = Math.Round(temperature/20)*20;
            return ReportLookups.Steam_Heating_Value(steamPressure, steamTemperature);
        }

        /// <summary>
        /// svgsPercent is a percentage: 15 percent of a total of 200 gives 30.
        /// </summary>
        public static double ComputeSystemSavingsUsage(double svgsPercent, double totalUsage)
        {
            return (svgsPercent / 100) * totalUsage;
        }

        public static double ComputeElectricitySavingsCO2(double svgsElectricityMMBTU)
        {
            return (svgsElectricityMMBTU * 293.0711) * 1.29966;
        }

        public static double ComputeSteamSavingsCO2(double svgsSteamMMBTU)
        {
            return svgsSteamMMBTU * 174.05;
        }

        /// <summary>
        /// Returns true with CO2Savings set when the fuel row has both a CO2 factor and a per-unit
        /// ID. Otherwise it returns false with CO2Savings set to 0.
        /// </summary>
        public static bool ComputeFuelSavingsCO2(double svgsFuelMMBTU, int FuelTypeID, out double CO2Savings)
        {
            using (IDataReader fuelReader = Data.Lookups.SingleFuel(Data.Properties.Settings.Default.ToolID, FuelTypeID))
            {
                // A fuel that is not found has no CO2 factor either.
                if (!fuelReader.Read())
                {
                    CO2Savings = 0;
                    return false;
                }
                double? CO2Factor = Util.GetValueOrNull<double>(fuelReader["CO2_Savings_Factor"]);
                int? CO2PerID = Util.GetValueOrNull<int>(fuelReader["CO2_Savings_Per_Unit_ID"]);

                if (CO2Factor.HasValue && CO2PerID.HasValue)
                {
                    CO2Savings = svgsFuelMMBTU * CO2Factor.Value;
                    // The per-unit ID is used as a unit ID, so the product goes through that
                    // unit's conversion and shift.
                    CO2Savings = ConvertToBase(CO2PerID.Value, CO2Savings);

                    if (!fuelReader.IsClosed)
                        fuelReader.Close();
                    return true;
                }
                else
                {
                    CO2Savings = 0;
                    if (!fuelReader.IsClosed)
                        fuelReader.Close();
                    return false;
                }
            }
        }
    }
}
