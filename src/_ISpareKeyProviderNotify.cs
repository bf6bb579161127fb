/*
 * Declares the dispatch-only outgoing interface that the native component calls with a sender
 * object and a property name whenever a property changes.
 */
using System.Runtime.InteropServices;

namespace DPTokensSpareKeyLib
{
    [ComImport]
    [Guid("7F3C9B74-F543-451b-8A9A-95D36C95B43A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _ISpareKeyProviderNotify
    {
        [DispId(0x00000001)]
        void OnPropertyChanged([In][MarshalAs(UnmanagedType.IDispatch)] object sender, [In][MarshalAs(UnmanagedType.BStr)] string bsPropertyName);
    }
}
