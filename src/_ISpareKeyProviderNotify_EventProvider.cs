/*
 * Bridges managed event subscriptions to the COM connection-point protocol for property-change
 * notifications. Every add creates its own sink helper, registers it with Advise, and keeps the
 * returned cookie so that remove can Unadvise exactly that sink. The connection point is looked up
 * on the first add and released when the last sink is removed. After that release, the next add
 * looks it up again through Init. Both add and remove lock on this instance.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;

namespace DPTokensSpareKeyLib {
    internal sealed partial class _ISpareKeyProviderNotify_EventProvider : _ISpareKeyProviderNotify_Event, IDisposable {
        /// <summary>
        /// Held weakly, so this provider does not by itself keep the COM object alive; Init reads
        /// its Target.
        /// </summary>
        WeakReference m_wkConnectionPointContainer;
        /// <summary>
        /// Sinks currently advised; null before Init and after the last sink is removed.
        /// </summary>
        ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null until the first add, and null again once the last remove releases it.
        /// </summary>
        IConnectionPoint m_ConnectionPoint;

        private void Init() {
            // Interface ID of the outgoing event interface whose connection point is requested.
            Guid eventsGuid = typeof(_ISpareKeyProviderNotify).GUID;
            ((IConnectionPointContainer)m_wkConnectionPointContainer.Target).FindConnectionPoint(ref eventsGuid, out m_ConnectionPoint);
            m_aEventSinkHelpers = new ArrayList();
        }

        public void add_OnPropertyChanged(_ISpareKeyProviderNotify_OnPropertyChangedEventHandler handler) {
            _ISpareKeyProviderNotify_SinkHelper sinkHelper;
            bool lockTaken = false;
            try {
                // lockTaken makes sure Exit runs only if Enter actually acquired the lock.
                Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null) {
                    Init();
                }
                sinkHelper = new _ISpareKeyProviderNotify_SinkHelper();
                // Advise registers the sink with the native side and yields the cookie needed to
                // disconnect it later.
                m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
                // The handler is attached after Advise, so a notification raised in between
                // reaches a sink with no delegate and is dropped.
                sinkHelper.m_OnPropertyChangedDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            } finally {
                if (lockTaken) {
                    Monitor.Exit(this);
                }
            }
        }

        public void remove_OnPropertyChanged(_ISpareKeyProviderNotify_OnPropertyChangedEventHandler handler) {
            int count, index;
            _ISpareKeyProviderNotify_SinkHelper sinkHelper;
            bool lockTaken = false;
            try {
                Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null) {
                    count = m_aEventSinkHelpers.Count;
                    index = 0;
                    if (0 < count) {
                        do {
                            sinkHelper = (_ISpareKeyProviderNotify_SinkHelper)m_aEventSinkHelpers[index];
                            // Delegate equality selects the first matching sink, and only that one
                            // is removed, so a handler added twice needs two removes.
                            if (sinkHelper.m_OnPropertyChangedDelegate != null && sinkHelper.m_OnPropertyChangedDelegate.Equals(handler)) {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                // Count was read before RemoveAt, so a count of one means the list
                                // is now empty. For example, with a single handler, count is 1:
                                // the sink is removed, the connection point is released and both
                                // fields become null.
                                if (count > 1) {
                                    break;
                                }
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index++;
                        } while (index < count);
                    }
                }
            } finally {
                if (lockTaken) {
                    Monitor.Exit(this);
                }
            }
        }

        public _ISpareKeyProviderNotify_EventProvider(Object connectionPointContainer) {
            // The cast makes construction throw at once if the object does not implement
            // IConnectionPointContainer.
            m_wkConnectionPointContainer = new WeakReference((IConnectionPointContainer)connectionPointContainer, false);
        }

        public void Dispose() {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }
}
