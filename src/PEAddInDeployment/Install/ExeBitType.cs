/*
 * Bitness of an executable: 32-bit, 64-bit, or anything else.
 */
namespace PEAddInDeployment.Install
{
    internal enum ExeBitType
    {
        Bit32 = 0,

        Bit64,

        Others
    }
}
