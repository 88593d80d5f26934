/*
 * Operating system bitness: X86 is 0, X64 is 1, Others is 2.
 */
namespace PEAddInDeployment.Install
{
    internal enum OsBits
    {
        X86 = 0,

        X64,

        Others
    }
}
