using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace BelveNex.Utilities.v11
{
    /// <summary>
    /// Facts about the installation and the machine the program runs on.
    /// </summary>
    public static class InfoManager
    {
        private const string BaseRedirectionUrl = "http://redirect.vendor.example/bpa.aspx?gotarget=";

        /// <summary>
        /// The folder that holds the server's embedded database.
        /// </summary>
        public static string ServerDatabaseFolder
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BelveNex", "Server", "Database");
            }
        }

        /// <summary>
        /// The folder of the running program, ending with a directory separator so a file name
        /// can be appended.
        /// </summary>
        public static string GetExePath()
        {
            string path = AppContext.BaseDirectory;
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                path += Path.DirectorySeparatorChar;
            }

            return path;
        }

        /// <summary>
        /// The earliest date the product stores (the SQL Server datetime minimum). Dates at or
        /// before it count as not set.
        /// </summary>
        public static DateTime GetMinDateTime()
        {
            return new DateTime(1753, 1, 1, 0, 0, 0);
        }

        /// <summary>
        /// The address of the product's web redirector; a target name is appended to it.
        /// </summary>
        public static string GetBaseRedirectionUrl()
        {
            return BaseRedirectionUrl;
        }

        /// <summary>
        /// The current user's language file.
        /// </summary>
        public static string GetLanguageFilePath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BelveNex", "Language.xml");
        }

        /// <summary>
        /// Tells the operating system from its version, its product type (workstation or
        /// server) and its processor architecture.
        /// </summary>
        public static OSType GetOSVersion()
        {
            OperatingSystem os = Environment.OSVersion;
            Version version = os.Version;

            switch (os.Platform)
            {
                case PlatformID.Win32Windows:
                    if (version.Minor == 0) return OSType.Win95;
                    if (version.Minor == 10) return OSType.Windows_98;
                    if (version.Minor == 90) return OSType.WinME;
                    return OSType.Unknown;

                case PlatformID.Win32NT:
                    return GetNTVersion(version);

                case PlatformID.Unix:
                case PlatformID.MacOSX:
                    return OSType.Windows_Unix;
            }

            return OSType.Unknown;
        }

        private static OSType GetNTVersion(Version version)
        {
            bool server = IsServer();
            bool x64 = Environment.Is64BitOperatingSystem;
            bool arm = RuntimeInformation.OSArchitecture == Architecture.Arm || RuntimeInformation.OSArchitecture == Architecture.Arm64;

            switch (version.Major)
            {
                case 4:
                    return OSType.Windows_NT;

                case 5:
                    if (version.Minor == 0) return OSType.Windows_2000;
                    if (version.Minor == 1) return OSType.Windows_XP;
                    if (version.Minor == 2) return server ? OSType.Windows_Server_2003 : OSType.WinXPPro64;
                    break;

                case 6:
                    switch (version.Minor)
                    {
                        case 0:
                            if (server) return OSType.Windows_Server_2008;
                            return x64 ? OSType.Vista64 : OSType.Windows_Vista;
                        case 1:
                            if (server) return OSType.Windows2008R2;
                            return x64 ? OSType.Win7x64 : OSType.Windows_7;
                        case 2:
                            // Build 9200 is the release of Windows 8 and Server 2012.
                            if (server) return version.Build < 9200 ? OSType.Windows8Server : OSType.Windows_Server_2012;
                            return arm ? OSType.Windows8Pointy : OSType.Windows_8;
                        case 3:
                            if (server) return OSType.Windows2012R2;
                            return arm ? OSType.Windows81Pointy : OSType.Windows81;
                    }
                    break;

                case 10:
                    if (server) return IsServerCore() ? OSType.Win2016Core : OSType.Windows10Server;
                    return OSType.Windows_10;
            }

            return OSType.Unknown;
        }

        /// <summary>
        /// Windows records "WinNT" as the product type of a workstation, and "ServerNT" or
        /// "LanmanNT" for a server.
        /// </summary>
        private static bool IsServer()
        {
            object productType = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\ProductOptions", "ProductType", null);
            return productType != null && !string.Equals(productType.ToString(), "WinNT", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsServerCore()
        {
            object installationType = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "InstallationType", null);
            return installationType != null && string.Equals(installationType.ToString(), "Server Core", StringComparison.OrdinalIgnoreCase);
        }
    }
}
