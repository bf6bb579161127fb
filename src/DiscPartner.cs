/*
 * Declares the managed handler type for property-change notifications and the sink object that the
 * native side calls. Each sink forwards to one handler.
 */
using System.Runtime.InteropServices;

namespace DPTokensSpareKeyLib
{
    [ComVisible(false)]
    public delegate void _ISpareKeyProviderNotify_OnPropertyChangedEventHandler([In][MarshalAs(UnmanagedType.IDispatch)] object sender, [In][MarshalAs(UnmanagedType.BStr)] string bsPropertyName);
    
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _ISpareKeyProviderNotify_SinkHelper : _ISpareKeyProviderNotify
    {
        /// <summary>
        /// Null until the event provider assigns it after Advise; a notification that arrives
        /// before then is ignored.
        /// </summary>
        public _ISpareKeyProviderNotify_OnPropertyChangedEventHandler m_OnPropertyChangedDelegate;
        /// <summary>
        /// Cookie returned by Advise; the event provider passes it to Unadvise to disconnect this
        /// sink.
        /// </summary>
        public int m_dwCookie;

        internal _ISpareKeyProviderNotify_SinkHelper()
        {
            m_dwCookie = 0;
            m_OnPropertyChangedDelegate = null;
        }

        /// <summary>
        /// Forwards to the handler only when one is set, and otherwise does nothing.
        /// </summary>
        public void OnPropertyChanged([In][MarshalAs(UnmanagedType.IDispatch)] object sender, [In][MarshalAs(UnmanagedType.BStr)] string bsPropertyName)
        {
            if (m_OnPropertyChangedDelegate != null)
            {
                m_OnPropertyChangedDelegate(sender, bsPropertyName);
            }
        }
    }
}
