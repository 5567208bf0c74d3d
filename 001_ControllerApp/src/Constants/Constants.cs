using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Prism.Navigation;

namespace ControllerApp.Constants
{
    /// <summary>
    /// App-wide constants. The paths lie in the app's data folder and are built on each read, so
    /// they follow the folder if it changes.
    /// </summary>
    public static class Constants
    {
        private static string DataFolder =>
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);

        public static string DatabasePath => Path.Combine(DataFolder, "controllers.db3");

        /// <summary>
        /// The backup that is shared; the .db3 extension is what restore accepts.
        /// </summary>
        public static string DatabaseBackup1Path => Path.Combine(DataFolder, "backup1.db3");

        public static string KeyUsersImagesFolderPath => Path.Combine(DataFolder, "KeyUsersImages");

        public static string TempCsvFilePath => Path.Combine(DataFolder, "temp.csv");

        /// <summary>
        /// The export is written as an OpenXml workbook, hence .xlsx.
        /// </summary>
        public static string TempXlsFilePath => Path.Combine(DataFolder, "temp.xlsx");

        public static string TempViKeyFilePath => Path.Combine(DataFolder, "temp.vikey");

        public static readonly CultureInfo DefaultCulture = new CultureInfo("en");

        /// <summary>
        /// The languages the app has texts for.
        /// </summary>
        public static readonly List<CultureInfo> SupportedCultures = new List<CultureInfo>
        {
            DefaultCulture,
            new CultureInfo("ru")
        };

        public const ApplicationEnvironment AppEnvironment = ApplicationEnvironment.Production;

        /// <summary>
        /// Parameters telling the previous page that its data changed; a new instance on each read.
        /// </summary>
        public static INavigationParameters UpdatedTrueNavQuery => new NavigationParameters("updated=true");

        public static class AppCenterOptions
        {
            public const string AndroidKey = "00000000-0000-0000-0000-000000000000";
        }

        /// <summary>
        /// Lowest firmware versions that support each feature.
        /// </summary>
        public static class Hardware
        {
            public static readonly Version DhcpFeatureVersion = new Version(1, 2);
            public static readonly Version ToggleNetworkFeatureVersion = new Version(1, 3);
            public static readonly Version ApbModeFeatureVersion = new Version(1, 4);
            public static readonly Version DiagnosticFeatureVersion = new Version(1, 5);
        }
    }
}
