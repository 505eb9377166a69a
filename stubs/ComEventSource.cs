// Stand-in for IMAPI2's COM objects as event sources, and for the runtime's part in creating an
// event provider; there is no COM here. The connection point is laid out as a COM object, so that
// the providers can advise it and release it with Marshal.ReleaseComObject.
namespace Stubs {
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    public sealed class ComEventSource : IConnectionPointContainer {
        // Mono calls the delegates and wrappers until the process ends, so every source stays alive.
        private static readonly List<ComEventSource> alive = new List<ComEventSource>();
        private delegate int QueryInterfaceCall(IntPtr self, ref Guid riid, out IntPtr obj);
        private delegate int CountCall(IntPtr self);
        private delegate int AdviseCall(IntPtr self, IntPtr sink, out int cookie);
        private delegate int UnadviseCall(IntPtr self, int cookie);
        private delegate int NotImplementedCall(IntPtr self, IntPtr arg);

        private readonly Guid iid;
        private readonly Delegate[] methods;
        private readonly IntPtr point = Marshal.AllocHGlobal(IntPtr.Size);
        private object wrapper;
        private int lastCookie;
        public int References;
        public readonly Dictionary<int, object> Sinks = new Dictionary<int, object>();

        public ComEventSource(Type sourceInterface) {
            this.iid = sourceInterface.GUID;
            NotImplementedCall notImplemented = (self, arg) => unchecked((int)0x80004001);
            // Slots 3, 4 and 7 (GetConnectionInterface, GetConnectionPointContainer,
            // EnumConnections) only return E_NOTIMPL in this stub, whereas a real COM connection
            // point implements them.
            this.methods = new Delegate[] { (QueryInterfaceCall)this.QueryInterface, (CountCall)this.AddRef, (CountCall)this.Release, notImplemented, notImplemented, (AdviseCall)this.Advise, (UnadviseCall)this.Unadvise, notImplemented };
            IntPtr table = Marshal.AllocHGlobal(IntPtr.Size * this.methods.Length);
            for (int i = 0; i < this.methods.Length; i++) {
                Marshal.WriteIntPtr(table, i * IntPtr.Size, Marshal.GetFunctionPointerForDelegate(this.methods[i]));
            }
            Marshal.WriteIntPtr(this.point, table);
            lock (alive) {
                alive.Add(this);
            }
        }

        // Creates the provider that an _Event interface names, as the runtime does on Windows.
        public static object CreateProvider(Type eventInterface, object container) {
            ComEventInterfaceAttribute attribute = (ComEventInterfaceAttribute)Attribute.GetCustomAttribute(eventInterface, typeof(ComEventInterfaceAttribute));
            return Activator.CreateInstance(attribute.EventProvider, container);
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP) {
            if (riid != this.iid) {
                throw new COMException("CONNECT_E_NOCONNECTION", unchecked((int)0x80040200));
            }
            this.wrapper = Marshal.GetObjectForIUnknown(this.point);
            ppCP = (IConnectionPoint)this.wrapper;
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) {
            // This stub always throws, unlike a real connection point container, which returns an
            // enumerator over its points.
            throw new NotImplementedException();
        }

        private int QueryInterface(IntPtr self, ref Guid riid, out IntPtr obj) {
            obj = IntPtr.Zero;
            if (riid != typeof(IConnectionPoint).GUID && riid != new Guid("00000000-0000-0000-C000-000000000046")) {
                return unchecked((int)0x80004002);
            }
            obj = self;
            this.AddRef(self);
            return 0;
        }

        private int AddRef(IntPtr self) {
            return ++this.References;
        }

        private int Release(IntPtr self) {
            // Reaching zero frees nothing in this stub, unlike a COM object, which destroys itself
            // on its last Release.
            return --this.References;
        }

        private int Advise(IntPtr self, IntPtr sink, out int cookie) {
            cookie = ++this.lastCookie;
            this.Sinks.Add(cookie, Marshal.GetObjectForIUnknown(sink));
            return 0;
        }

        private int Unadvise(IntPtr self, int cookie) {
            return this.Sinks.Remove(cookie) ? 0 : unchecked((int)0x80040200);
        }
    }
}
