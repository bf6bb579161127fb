/*
 * IDispatch interface of the answer objects that ISpareKeyProvider.Enroll takes as a SAFEARRAY of
 * VT_DISPATCH.
 */
using System.Runtime.InteropServices;

namespace DPTokensSpareKeyLib
{
    [ComImport]
    [Guid("8045B2FE-00C2-4BDC-97AF-7F96E44DC60B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface SpareKeyAnswerModel
    {
    }
}
