/*
 * Connects .NET event handlers to the connection points of IMAPI2 COM objects. Each constructor
 * asks the given container for the connection point of one events interface. Adding a handler
 * wraps it in a sink helper, advises it and keeps the helper keyed by the delegate, and removing a
 * handler unadvises it and drops it. Dispose or the finalizer unadvises every remaining sink and
 * releases the connection point. Both classes follow this same pattern and differ only in their
 * interface and helper types.
 */
namespace IMAPI2.Interop {
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Threading;

    [ClassInterface(ClassInterfaceType.None)]
    internal sealed class DFileSystemImageImport_EventProvider : IMAPI2.Interop.DFileSystemImageImport_Event, IDisposable {
        private IConnectionPoint m_connectionPoint;
        /// <summary>
        /// Maps each subscribed delegate to the sink helper that wraps it, so remove and Cleanup
        /// can find the cookie needed to unadvise that sink.
        /// </summary>
        private Hashtable m_aEventSinkHelpers = new Hashtable();

        public DFileSystemImageImport_EventProvider(object pointContainer) {
            lock (this) {
                // The GUID of the events interface picks which connection point of the COM object
                // delivers these callbacks.
                Guid riid = typeof(IMAPI2.Interop.DFileSystemImageImportEvents).GUID;
                (pointContainer as IConnectionPointContainer).FindConnectionPoint(ref riid, out this.m_connectionPoint);
            }
        }

        public event IMAPI2.Interop.DFileSystemImageImport_EventHandler UpdateImport {
            add {
                lock (this) {
                    IMAPI2.Interop.DFileSystemImageImport_SinkHelper helper1 = new IMAPI2.Interop.DFileSystemImageImport_SinkHelper(value);
                    int cookie;
                    // Advise registers the helper as a sink and returns a cookie. The cookie is
                    // stored on the helper because Unadvise needs exactly that value later.
                    this.m_connectionPoint.Advise(helper1, out cookie);
                    helper1.Cookie = cookie;
                    this.m_aEventSinkHelpers.Add(helper1.UpdateDelegate, helper1);
                }
            }
            remove {
                lock (this) {
                    // Hashtable's indexer returns null for a delegate that was never added, so
                    // removing an unknown handler does nothing.
                    IMAPI2.Interop.DFileSystemImageImport_SinkHelper helper2 = this.m_aEventSinkHelpers[value] as IMAPI2.Interop.DFileSystemImageImport_SinkHelper;
                    if (helper2 != null) {
                        this.m_connectionPoint.Unadvise(helper2.Cookie);
                        this.m_aEventSinkHelpers.Remove(helper2.UpdateDelegate);
                    }
                }
            }
        }

        ~DFileSystemImageImport_EventProvider() {
            this.Cleanup();
        }

        /// <summary>
        /// Dispose and the finalizer share Cleanup. Suppressing finalization after an explicit
        /// Dispose keeps Cleanup from running a second time.
        /// </summary>
        public void Dispose() {
            this.Cleanup();
            GC.SuppressFinalize(this);
        }

        private void Cleanup() {
            Monitor.Enter(this);
            try {
                // Every sink still registered is unadvised before the table is cleared and the
                // connection point is released, so no subscription is left registered on the COM
                // object.
                foreach (IMAPI2.Interop.DFileSystemImageImport_SinkHelper helper1 in this.m_aEventSinkHelpers.Values) {
                    this.m_connectionPoint.Unadvise(helper1.Cookie);
                }
                this.m_aEventSinkHelpers.Clear();
                Marshal.ReleaseComObject(this.m_connectionPoint);
            } catch (SynchronizationLockException) {
            } finally {
                Monitor.Exit(this);
            }
        }
    }

    /// <summary>
    /// Same pattern as the import provider, here for the write engine's Update event, with its own
    /// events interface and sink helper type.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    internal sealed class DWriteEngine2_EventProvider : IMAPI2.Interop.DWriteEngine2_Event, IDisposable {
        private IConnectionPoint m_connectionPoint;
        private Hashtable m_aEventSinkHelpers = new Hashtable();

        public DWriteEngine2_EventProvider(object pointContainer) {
            lock (this) {
                Guid riid = typeof(IMAPI2.Interop.DWriteEngine2Events).GUID;
                (pointContainer as IConnectionPointContainer).FindConnectionPoint(ref riid, out this.m_connectionPoint);
            }
        }

        public event IMAPI2.Interop.DWriteEngine2_EventHandler Update {
            add {
                lock (this) {
                    IMAPI2.Interop.DWriteEngine2_SinkHelper helper1 = new IMAPI2.Interop.DWriteEngine2_SinkHelper(value);
                    int cookie;
                    // As in the import provider, the cookie goes on the helper so that remove and
                    // Cleanup can pass it to Unadvise.
                    this.m_connectionPoint.Advise(helper1, out cookie);
                    helper1.Cookie = cookie;
                    this.m_aEventSinkHelpers.Add(helper1.UpdateDelegate, helper1);
                }
            }
            remove {
                lock (this) {
                    IMAPI2.Interop.DWriteEngine2_SinkHelper helper2 = this.m_aEventSinkHelpers[value] as IMAPI2.Interop.DWriteEngine2_SinkHelper;
                    if (helper2 != null) {
                        this.m_connectionPoint.Unadvise(helper2.Cookie);
                        this.m_aEventSinkHelpers.Remove(helper2.UpdateDelegate);
                    }
                }
            }
        }

        ~DWriteEngine2_EventProvider() {
            this.Cleanup();
        }

        public void Dispose() {
            this.Cleanup();
            GC.SuppressFinalize(this);
        }

        private void Cleanup() {
            Monitor.Enter(this);
            try {
                // Unadvises each remaining sink with its stored cookie before the connection point
                // itself is released below.
                foreach (IMAPI2.Interop.DWriteEngine2_SinkHelper helper1 in this.m_aEventSinkHelpers.Values) {
                    this.m_connectionPoint.Unadvise(helper1.Cookie);
                }
                this.m_aEventSinkHelpers.Clear();
                Marshal.ReleaseComObject(this.m_connectionPoint);
            }
            catch (SynchronizationLockException) {
            }
            finally {
                Monitor.Exit(this);
            }
        }
    }
}
