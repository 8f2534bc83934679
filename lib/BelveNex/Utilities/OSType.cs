namespace BelveNex.Utilities.v11
{
    /// <summary>
    /// The operating system the program runs on, as InfoManager.GetOSVersion tells it. The code
    /// spells several systems more than one way; each system is declared once under its fullest
    /// spelling and the others are aliases of it.
    /// </summary>
    public enum OSType
    {
        Unknown = 0,
        Win95,
        Windows_98,
        WinME,
        Windows_NT,
        Windows_2000,
        Windows_XP,
        WinXPHome,
        WinXPPro86,
        WinXPPro64,
        WindowsXpMediaCenter,
        Windows_Server_2003,
        Windows2003R2Server,
        Windows_Vista,
        Vista64,
        Windows_Server_2008,
        Windows_7,
        Win7x64,
        Windows2008R2,
        Windows_8,
        /// <summary>Windows 8 on an ARM (touch) device.</summary>
        Windows8Pointy,
        /// <summary>Windows Server 8: the pre-release builds of Windows Server 2012.</summary>
        Windows8Server,
        Windows_Server_2012,
        Windows81,
        /// <summary>Windows 8.1 on an ARM (touch) device.</summary>
        Windows81Pointy,
        Windows2012R2,
        Windows_10,
        /// <summary>The servers of the Windows 10 family: Windows Server 2016 and later.</summary>
        Windows10Server,
        Win2016Core,
        /// <summary>Not Windows: a Unix-like system.</summary>
        Windows_Unix,

        Win98 = Windows_98,
        WinNT = Windows_NT,
        Win2K = Windows_2000,
        WinXP = Windows_XP,
        WindowsXP = Windows_XP,
        Windowsxp64 = WinXPPro64,
        WinXPMCE = WindowsXpMediaCenter,
        Win2003 = Windows_Server_2003,
        WinServer2003 = Windows_Server_2003,
        Windows2003 = Windows_Server_2003,
        Windows2003Server = Windows_Server_2003,
        Vista = Windows_Vista,
        WinVista = Windows_Vista,
        WindowsVista = Windows_Vista,
        Win2008 = Windows_Server_2008,
        WinServer2008 = Windows_Server_2008,
        Windows_2008 = Windows_Server_2008,
        WindowsLonghorn = Windows_Server_2008,
        Win7 = Windows_7,
        Windows7 = Windows_7,
        Win2008R2 = Windows2008R2,
        Windows8 = Windows_8,
        Win2012 = Windows_Server_2012,
        Windows2012 = Windows_Server_2012,
        Windows_2012 = Windows_Server_2012,
        Windows2012Server = Windows_Server_2012,
        Win81 = Windows81,
        Win2012R2 = Windows2012R2,
        Windows10 = Windows_10,
        Win2016 = Windows10Server
    }
}
