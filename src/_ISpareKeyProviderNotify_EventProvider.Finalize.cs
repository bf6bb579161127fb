/*
 * The rest of the event provider: Finalize, which Dispose calls, unadvises every sink still advised
 * and releases the connection point.
 */
using System.Runtime.InteropServices;
using System.Threading;

namespace DPTokensSpareKeyLib {
    internal sealed partial class _ISpareKeyProviderNotify_EventProvider {
        public void Finalize() {
            bool lockTaken = false;
            try {
                Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint != null) {
                    foreach (_ISpareKeyProviderNotify_SinkHelper sinkHelper in m_aEventSinkHelpers) {
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                    }
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            } finally {
                if (lockTaken) {
                    Monitor.Exit(this);
                }
            }
        }
    }
}
