/*
 * Office releases by major version number; 13 is absent, so 2007 is 12 and 2010 is 14.
 */
namespace PEAddInDeployment.Install
{
    internal enum OfficeVersion
    {
        Unknow = 0,

        Office95 = 7,

        Office97 = 8,

        Office2000 = 9,

        Office2002 = 10,

        Office2003 = 11,

        Office2007 = 12,

        Office2010 = 14,

        Office2013 = 15,

        Office2016 = 16,

        Office2016Next = 17
    }
}
