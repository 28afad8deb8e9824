/*
 * Exposes typed, read-only application settings through one shared instance, Settings.Default.
 * Each property reads its value by name through the base class indexer. That value comes from the
 * config file, or else from the string in the property's DefaultSettingValue attribute, converted
 * to the property's type.
 */
namespace CALTETIA.ePEP.Data.Properties
{
    /// <summary>
    /// Application settings, read from the section applicationSettings/CALTETIA.ePEP.Data.Properties.Settings
    /// of the application's config file; the defaults apply where the file sets none.
    /// </summary>
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single instance so that reads from several threads go through a
        /// lock, so callers should use Default rather than create new instances.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Application-scoped, so there is no setter and Save does not persist it: changing it
        /// means editing the config file.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("4")]
        public int ToolID
        {
            get { return ((int)(this["ToolID"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ePEPConnectionString")]
        public string ConnectionStringName
        {
            get { return ((string)(this["ConnectionStringName"])); }
        }

        /// <summary>
        /// The three factor properties follow the same pattern, turning default strings such as
        /// "3.14" into doubles.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3.14")]
        public double ElectricSourceEnergyFactor
        {
            get { return ((double)(this["ElectricSourceEnergyFactor"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.05")]
        public double FuelSourceEnergyFactor
        {
            get { return ((double)(this["FuelSourceEnergyFactor"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.35")]
        public double SteamSourceEnergyFactor
        {
            get { return ((double)(this["SteamSourceEnergyFactor"])); }
        }
    }
}
