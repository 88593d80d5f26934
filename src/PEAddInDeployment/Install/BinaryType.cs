/*
 * Executable kinds; numbers match the Windows SCS_ codes, with NOT_EXE as -1.
 */
namespace PEAddInDeployment.Install
{
    internal enum BinaryType
    {
        SCS_DOS_BINARY = 1,

        SCS_WOW_BINARY = 2,

        SCS_PIF_BINARY = 3,

        SCS_POSIX_BINARY = 4,

        SCS_OS216_BINARY = 5,

        SCS_64BIT_BINARY = 6,

        SCS_32BIT_BINARY = 0,

        NOT_EXE = -1
    }
}
