/*
 * Coclass interface of SpareKeyConfigProviderClass: new SpareKeyConfigProvider() creates the COM class.
 */
using System.Runtime.InteropServices;

namespace DPTokensSpareKeyLib
{
    [ComImport]
    [Guid("013EFCC4-8BDF-4BD0-B374-D078982A24CB")]
    [CoClass(typeof(SpareKeyConfigProviderClass))]
    public interface SpareKeyConfigProvider : ISpareKeyConfigProvider, _ISpareKeyProviderNotify_Event
    {
    }
}
