/*
 * Exposes typed application settings through one shared, synchronized instance. It holds two
 * read-only, application-scoped path strings and two writable, user-scoped values, a flag and a
 * path. Each property reads or writes the base class's string-keyed indexer.
 */
namespace Opossum2_0_Proto_B.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.0.3.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// The Synchronized wrapper lets threads share the single instance that Default returns; it
        /// is built once, when the type initializes.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// Application-scoped, so there is no setter; the attribute's default applies when
        /// configuration supplies no value.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("\"D:\\OneDrive - Example Org\\Opossum_Package\\Pytho" +
            "n366-64\\python.exe\"")]
        public string pythonPath {
            get {
                // The key must match the property name exactly, or the indexer finds no setting.
                return ((string)(this["pythonPath"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("\"C:\\Users\\Jane Doe\\source\\repos\\RBFMopt-cli\\mopossum.py\"")]
        public string mopossumPath {
            get {
                return ((string)(this["mopossumPath"]));
            }
        }
        
        /// <summary>
        /// User-scoped: the setter changes only the in-memory value, which persists after Save is
        /// called on the instance.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool runPython {
            get {
                return ((bool)(this["runPython"]));
            }
            set {
                this["runPython"] = value;
            }
        }
        
        /// <summary>
        /// Also user-scoped; its default is a relative path fragment, not an absolute path.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("\\bin\\mopossum.exe")]
        public string mopossumExePath {
            get {
                return ((string)(this["mopossumExePath"]));
            }
            set {
                this["mopossumExePath"] = value;
            }
        }
    }
}
