/*
 * Declares the dual COM interface for a user's spare key. Enroll sends the answers as a SAFEARRAY
 * of IDispatch objects, and GetKeyboardLayout returns a uint for the given thread.
 */
using System.Runtime.InteropServices;

namespace DPTokensSpareKeyLib
{
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [Guid("56FF6FC5-1A1B-47B2-BF2C-62774A5E53FE")]
    public interface ISpareKeyProvider
    {
        [DispId(0x60020008)]
        void Enroll([In] uint threadId, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)] SpareKeyAnswerModel[] answers);

        [DispId(0x60020009)]
        void Delete();

        [DispId(0x6002000A)]
        uint GetKeyboardLayout([In] uint threadId);
    }
}
