/*
 * Windows releases in ascending order from Unknow 0 to Win10 13, so later releases compare
 * greater.
 */
namespace PEAddInDeployment.Install
{
    internal enum OsVersion
    {
        Unknow = 0,

        Win95,

        Win98,

        WinMe,

        WinNt35,

        WinNt40,

        Win2000,

        WinXp,

        Win2003,

        WinVista,

        Win7,

        Win8,

        Win81,

        Win10
    }
}
