/*
 * Declares the two creatable COM classes that managed code instantiates to reach the native
 * providers. Using new on a ComImport class makes the runtime create the COM object by the class
 * GUID. Calls to the extern methods are then forwarded to that object through the listed
 * interfaces. ComSourceInterfaces names the notification interface, so subscribing to the class's
 * events goes through the connection-point event provider.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DPTokensSpareKeyLib
{
    [ComImport]
    [ComSourceInterfaces("DPTokensSpareKeyLib._ISpareKeyProviderNotify\0\0")]
    [Guid("CDDAC927-8094-4B20-9AA4-39C875A0D226")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class SpareKeyConfigProviderClass : ISpareKeyConfigProvider, SpareKeyConfigProvider, _ISpareKeyProviderNotify_Event
    {
        /// <summary>
        /// DispIds match those on ISpareKeyConfigProvider, so calls made through the class reach
        /// the same dispatch members as calls made through the interface.
        /// </summary>
        [DispId(0x60020004)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void SaveQuestion([In] int index, [In] bool bChecked);

        [DispId(0x60020005)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void SaveCustomQuestion([In] int index, [In] bool bChecked, [In][MarshalAs(UnmanagedType.BStr)] string bsText, [In] uint threadId);

        [DispId(0x60020006)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void SaveDomain([In] int index, [In] bool bChecked);

        [DispId(0x60020007)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void RestoreDefaults();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void add_OnPropertyChanged(_ISpareKeyProviderNotify_OnPropertyChangedEventHandler handler);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void remove_OnPropertyChanged(_ISpareKeyProviderNotify_OnPropertyChangedEventHandler handler);
    }

    [ComImport]
    [ComSourceInterfaces("DPTokensSpareKeyLib._ISpareKeyProviderNotify\0\0")]
    [Guid("D31DE924-10DB-49E5-989C-0DB53ED37AC9")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class SpareKeyProviderClass : ISpareKeyProvider, SpareKeyProvider, _ISpareKeyProviderNotify_Event
    {
        /// <summary>
        /// DispIds match those on ISpareKeyProvider.
        /// </summary>
        [DispId(0x60020008)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Enroll([In] uint threadId, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)] SpareKeyAnswerModel[] answers);

        [DispId(0x60020009)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Delete();

        [DispId(0x6002000A)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern uint GetKeyboardLayout([In] uint threadId);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void add_OnPropertyChanged(_ISpareKeyProviderNotify_OnPropertyChangedEventHandler handler);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void remove_OnPropertyChanged(_ISpareKeyProviderNotify_OnPropertyChangedEventHandler handler);
    }
}
