/*
 * Coclass interface of SpareKeyProviderClass: new SpareKeyProvider() creates the COM class.
 */
using System.Runtime.InteropServices;

namespace DPTokensSpareKeyLib
{
    [ComImport]
    [Guid("56FF6FC5-1A1B-47B2-BF2C-62774A5E53FE")]
    [CoClass(typeof(SpareKeyProviderClass))]
    public interface SpareKeyProvider : ISpareKeyProvider, _ISpareKeyProviderNotify_Event
    {
    }
}
