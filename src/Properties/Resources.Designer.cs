namespace zenlera.Vending.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("zenlera.Vending.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static global::System.Drawing.Bitmap Frage {
            get {
                object obj = ResourceManager.GetObject("Frage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Hilfe {
            get {
                object obj = ResourceManager.GetObject("Hilfe", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static string LL20_LicensingInfo {
            get {
                return ResourceManager.GetString("LL20_LicensingInfo", resourceCulture);
            }
        }
        
        internal static string LL21_LicensingInfo {
            get {
                return ResourceManager.GetString("LL21_LicensingInfo", resourceCulture);
            }
        }

        internal static string LL22_LicensingInfo {
            get {
                return ResourceManager.GetString("LL22_LicensingInfo", resourceCulture);
            }
        }
        
        internal static string LL23_LicensingInfo {
            get {
                return ResourceManager.GetString("LL23_LicensingInfo", resourceCulture);
            }
        }
        
        internal static string LL24_LicensingInfo {
            get {
                return ResourceManager.GetString("LL24_LicensingInfo", resourceCulture);
            }
        }
        
        internal static string LL25_LicensingInfo {
            get {
                return ResourceManager.GetString("LL25_LicensingInfo", resourceCulture);
            }
        }
        
        internal static string LL26_LicensingInfo {
            get {
                return ResourceManager.GetString("LL26_LicensingInfo", resourceCulture);
            }
        }
    }
}
