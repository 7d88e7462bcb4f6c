using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace Pritarix.Standard.Models.Diagnostics {
    public class AssemblyVersionInfo {
        /// <summary>
        /// A call with no arguments binds to the parameterless constructor below, so this one runs
        /// only when an argument is passed. Passing null still falls back to the entry assembly.
        /// </summary>
        public AssemblyVersionInfo(Assembly assembly = null) {
            try {
                if (assembly == null) {
                    Assembly = Assembly.GetEntryAssembly();
                }
                else {
                    Assembly = assembly;
                }
            }
            catch (Exception) { }
        }

        public AssemblyVersionInfo() {
            try {
                Assembly = Assembly.GetEntryAssembly();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// A shared instance describing the entry assembly, created once when the type is first
        /// used.
        /// </summary>
        public static AssemblyVersionInfo MainExecutableAssembly {
            get;
            set;
        } = new AssemblyVersionInfo();

        /// <summary>
        /// Stays null when the entry assembly is unavailable, and every member then takes its catch
        /// branch.
        /// </summary>
        Assembly Assembly {
            get;
            set;
        }

        public bool UseEvenMinorVersionForBeta {
            get;
            set;
        }

        /// <summary>
        /// Beta only when the flag is set and the minor number is even: 2.4.x counts as beta and
        /// 2.5.x does not. With the flag off this is always false.
        /// </summary>
        public bool IsBeta => Version != null && (UseEvenMinorVersionForBeta && Version.Minor % 2 == 0);

        public string AssemblyDirectory {
            get {
                try {
                    // CodeBase is a file URI. UriBuilder extracts its path, and UnescapeDataString
                    // turns escapes such as %20 back into spaces before the directory is taken.
                    var codeBase = Assembly.CodeBase;
                    var uri = new UriBuilder(codeBase);
                    var path = Uri.UnescapeDataString(uri.Path);
                    return Path.GetDirectoryName(path);
                }
                catch (Exception) {
                    return "";
                }
            }
        }

        public string AssemblyFullPath {
            get {
                try {
                    var codeBase = Assembly.CodeBase;
                    var uri = new UriBuilder(codeBase);
                    var path = Uri.UnescapeDataString(uri.Path);
                    return Path.GetFullPath(path);
                }
                catch (Exception) {
                    return "";
                }
            }
        }

        public System.Version Version {
            get {
                try {
                    return Assembly.GetName().Version;
                }
                catch (Exception) {
                    return new System.Version(0, 0, 0, 0);
                }
            }
        }

        public string VersionString {
            get {
                try {
                    return $"{Version}";
                }
                catch (Exception) {
                    return "0.0.0.0";
                }
            }
        }

        public string DisplayedShortVersion {
            get {
                try {
                    return $"Version {Version}";
                }
                catch (Exception) {
                    return "0.0.0.0";
                }
            }
        }

        public string DisplayedVersion {
            get {
                try {
                    if (IsBeta) {
                        return $"Beta Version {Version}";
                    }
                    return $"Version {Version}";
                }
                catch (Exception) {
                    return "0.0.0.0";
                }
            }
        }

        public string DisplayedFullVersion {
            get {
                try {
                    if (IsBeta) {
                        return $"Beta Version {Version} (Build on {BuildDate})";
                    }
                    return $"Version {Version} (Build on {BuildDate})";
                }
                catch (Exception) {
                    return "0.0.0.0";
                }
            }
        }

        public DateTime BuildDate {
            get {
                DateTime buildDate;
                try {
                    // Treats Build as days and Revision as two-second units after the base date,
                    // the scheme of auto-incremented versions. Build 10 and Revision 1800 give ten
                    // days plus 3600 seconds, one o'clock on the eleventh day. A two-part version
                    // has Build and Revision of -1, which moves the result back one day and two
                    // seconds.
                    buildDate = new DateTime(2000, 1, 1);
                    buildDate = buildDate.AddDays(Version.Build);
                    buildDate = buildDate.AddSeconds(Version.Revision * 2);
                }
                catch (Exception) {
                    buildDate = new DateTime(2000, 1, 1);
                }

                return buildDate;
            }
        }

        public string BuildDateString {
            get {
                try {
                    return $"{BuildDate}";
                }
                catch (Exception) {
                    return "";
                }
            }
        }

        public string DisplayedBuildDate {
            get {
                try {
                    return $"Build on {BuildDate}";
                }
                catch (Exception) {
                    return "";
                }
            }
        }

        public string Company {
            get {
                return GetCustomAttribute<AssemblyCompanyAttribute>("Company");
            }
        }

        public string ProductTitle {
            get {
                var productTitle = GetCustomAttribute<AssemblyTitleAttribute>("Title");
                // Without a title attribute, the title falls back to the code base file name minus
                // its extension.
                if (string.IsNullOrEmpty(productTitle)) {
                    try {
                        productTitle = Path.GetFileNameWithoutExtension(Assembly.CodeBase);
                    }
                    catch (Exception) {
                        productTitle = "";
                    }
                }

                return productTitle;
            }
        }

        public string Product {
            get {
                return GetCustomAttribute<AssemblyProductAttribute>("Product");
            }
        }

        public string Description {
            get {
                return GetCustomAttribute<AssemblyDescriptionAttribute>("Description");
            }
        }

        public string Copyright {
            get {
                return GetCustomAttribute<AssemblyCopyrightAttribute>("Copyright");
            }
        }
        

        /// <summary>
        /// Uses reflection to read the named public property from the first attribute of type T
        /// declared directly on the assembly, for example AssemblyCompanyAttribute with "Company".
        /// Returns an empty string when the attribute or property is missing or reflection throws.
        /// </summary>
        string GetCustomAttribute<T>(string propertyName) {
            var propertyValue = string.Empty;
            try {
                var attributes = Assembly.GetCustomAttributes(typeof(T), false);
                if (attributes.Length > 0) {
                    var attrFirst = (T)attributes[0];
                    var type = attrFirst.GetType();
                    var myPropInfo = type.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);
                    if (myPropInfo != null) {
                        propertyValue = myPropInfo.GetValue(attributes[0], null) as string;
                    }
                }
            }
            catch (Exception) { }

            return propertyValue;
        }

        public void DisplayAssemblyInfoToList(int padding = 0) {
            // Pads each label to padding characters so that several info lines align. Then writes
            // the title with the full version, and the full path, as two log lines.
            LogManager.WriteAll("Product Title: ".PadRight(padding) + ProductTitle + " " + DisplayedFullVersion);
            LogManager.WriteAll("Application Full Path: ".PadRight(padding) + AssemblyFullPath);
        }

        public void AppendAssemblyInfo(StringBuilder stringBuilder, int padding = 0) {
            stringBuilder.Append("Product Title: ".PadRight(padding)).Append(ProductTitle).Append(" ").Append(DisplayedFullVersion).Append(Environment.NewLine);
            // No newline follows the path line, so the caller decides what comes next.
            stringBuilder.Append("Application Full Path: ".PadRight(padding)).Append(AssemblyFullPath);
        }
    }
}
