/*
 * Declares the dual COM interface through which administrators pick recovery questions and
 * protected areas. Each Save call takes an item index and a checked flag, and RestoreDefaults
 * resets the choices.
 */
using System.Runtime.InteropServices;

namespace DPTokensSpareKeyLib
{
    [ComImport]
    [Guid("013EFCC4-8BDF-4BD0-B374-D078982A24CB")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface ISpareKeyConfigProvider
    {
        [DispId(0x60020004)]
        void SaveQuestion([In] int index, [In] bool bChecked);

        /// <summary>
        /// A custom question also passes its text as a BSTR and a thread ID.
        /// </summary>
        [DispId(0x60020005)]
        void SaveCustomQuestion([In] int index, [In] bool bChecked, [In][MarshalAs(UnmanagedType.BStr)] string bsText, [In] uint threadId);

        [DispId(0x60020006)]
        void SaveDomain([In] int index, [In] bool bChecked);

        [DispId(0x60020007)]
        void RestoreDefaults();
    }
}
