/*
 * Managed event interface of the property-change notifications; the runtime forwards add_ and
 * remove_ on the COM classes to _ISpareKeyProviderNotify_EventProvider.
 */
using System.Runtime.InteropServices;

namespace DPTokensSpareKeyLib
{
    [ComEventInterface(typeof(_ISpareKeyProviderNotify), typeof(_ISpareKeyProviderNotify_EventProvider))]
    [ComVisible(false)]
    public interface _ISpareKeyProviderNotify_Event
    {
        void add_OnPropertyChanged(_ISpareKeyProviderNotify_OnPropertyChangedEventHandler handler);

        void remove_OnPropertyChanged(_ISpareKeyProviderNotify_OnPropertyChangedEventHandler handler);
    }
}
