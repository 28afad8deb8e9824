using System;
using System.Configuration;
using System.Reflection;

// The tests share one process-wide configuration (Online, SharePointUser), so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ePEP.Tests
{
    /// <summary>Sets an appSetting in the test run's config file and reloads it for the code under test.</summary>
    static class Config
    {
        public static void Set(string key, string value)
        {
            Change(config =>
            {
                config.AppSettings.Settings.Remove(key);
                config.AppSettings.Settings.Add(key, value);
            });
        }

        /// <summary>Sets (or, for null, removes) a connection string the same way.</summary>
        public static void SetConnectionString(string name, string value)
        {
            Change(config =>
            {
                config.ConnectionStrings.ConnectionStrings.Remove(name);
                if (value != null) config.ConnectionStrings.ConnectionStrings.Add(new ConnectionStringSettings(name, value));
            });
        }

        static void Change(Action<Configuration> change)
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            change(config);
            config.Save(ConfigurationSaveMode.Modified);
            // Mono's RefreshSection does nothing: drop its cached configuration so the file is read again.
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            system.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(system, null);
        }
    }
}
