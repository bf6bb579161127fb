/*
 * Integer codes for the kinds of protected area; NONE is zero.
 */
namespace DPTokensSpareKeyLib
{
    public enum DOMAIN_TYPE : int
    {
        NONE = 0,
        OS = 1,
        FVE = 2,
        BIOS = 3,
    }
}
