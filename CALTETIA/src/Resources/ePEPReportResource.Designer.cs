namespace Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "9.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ePEPReportResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ePEPReportResource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.ePEPReportResource", global::System.Reflection.Assembly.Load("App_GlobalResources"));
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AnnualCost {
            get {
                return ResourceManager.GetString("AnnualCost", resourceCulture);
            }
        }
        
        internal static string AnnualEnergyUse {
            get {
                return ResourceManager.GetString("AnnualEnergyUse", resourceCulture);
            }
        }
        
        internal static string CombinedHeatPower {
            get {
                return ResourceManager.GetString("CombinedHeatPower", resourceCulture);
            }
        }
        
        internal static string CompressedAir {
            get {
                return ResourceManager.GetString("CompressedAir", resourceCulture);
            }
        }
        
        internal static string Electrochemical {
            get {
                return ResourceManager.GetString("Electrochemical", resourceCulture);
            }
        }
        
        internal static string EnergyType {
            get {
                return ResourceManager.GetString("EnergyType", resourceCulture);
            }
        }
        
        internal static string Fans {
            get {
                return ResourceManager.GetString("Fans", resourceCulture);
            }
        }
        
        internal static string Industrial {
            get {
                return ResourceManager.GetString("Industrial", resourceCulture);
            }
        }
        
        internal static string MaterialsHandling {
            get {
                return ResourceManager.GetString("MaterialsHandling", resourceCulture);
            }
        }
        
        internal static string MaterialsProcessing {
            get {
                return ResourceManager.GetString("MaterialsProcessing", resourceCulture);
            }
        }
        
        internal static string Other {
            get {
                return ResourceManager.GetString("Other", resourceCulture);
            }
        }
        
        internal static string PotentialCO2_Electricity {
            get {
                return ResourceManager.GetString("PotentialCO2_Electricity", resourceCulture);
            }
        }
        
        internal static string PotentialCO2_Fuel {
            get {
                return ResourceManager.GetString("PotentialCO2_Fuel", resourceCulture);
            }
        }
        
        internal static string PotentialCO2_Fuel_Error {
            get {
                return ResourceManager.GetString("PotentialCO2_Fuel_Error", resourceCulture);
            }
        }
        
        internal static string PotentialCO2_Steam {
            get {
                return ResourceManager.GetString("PotentialCO2_Steam", resourceCulture);
            }
        }
        
        internal static string ProcessCooling {
            get {
                return ResourceManager.GetString("ProcessCooling", resourceCulture);
            }
        }
        
        internal static string ProcessHeating {
            get {
                return ResourceManager.GetString("ProcessHeating", resourceCulture);
            }
        }
        
        internal static string Pumps {
            get {
                return ResourceManager.GetString("Pumps", resourceCulture);
            }
        }
        
        internal static string Result {
            get {
                return ResourceManager.GetString("Result", resourceCulture);
            }
        }
        
        internal static string SteamGen {
            get {
                return ResourceManager.GetString("SteamGen", resourceCulture);
            }
        }
    }
}
