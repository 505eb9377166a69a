/*
 * Declares the two IMAPI2 dispatch event interfaces, a delegate matching each event method, and
 * the .NET event interfaces that ComEventInterface links to a source interface and a provider
 * class. Each sink helper implements one source interface and forwards every call, with its
 * arguments unchanged, to the single delegate it was built with. An object that advises a helper
 * on a source therefore reaches a plain .NET handler.
 */
namespace IMAPI2.Interop {
    using System.Runtime.InteropServices;

    // The IMAPI2 event source interfaces, and what the event providers use to advise them.
    [ComImport, Guid("27354137-7F64-5B0F-8F00-5D77AFBE261E"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DWriteEngine2Events {
        /// <summary>
        /// The dispatch ID lets a caller that invokes through IDispatch reach this method by number
        /// instead of by name.
        /// </summary>
        [DispId(256)]
        void Update([In, MarshalAs(UnmanagedType.IDispatch)] object sender, [In, MarshalAs(UnmanagedType.IDispatch)] object progress);
    }

    [ComImport, Guid("D25C30F9-4087-4366-9E24-E55BE286424B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DFileSystemImageImportEvents {
        // fileSystem holds IMAPI2's FsiFileSystems flags: 1 ISO9660, 2 Joliet, 4 UDF.
        [DispId(257)]
        void UpdateImport([In, MarshalAs(UnmanagedType.IDispatch)] object sender, int fileSystem, [In, MarshalAs(UnmanagedType.BStr)] string currentItem, int importedDirectoryItems, int totalDirectoryItems, int importedFileItems, int totalFileItems);
    }

    public delegate void DWriteEngine2_EventHandler(object sender, object progress);

    public delegate void DFileSystemImageImport_EventHandler(object sender, int fileSystem, string currentItem, int importedDirectoryItems, int totalDirectoryItems, int importedFileItems, int totalFileItems);

    [ComEventInterface(typeof(DWriteEngine2Events), typeof(DWriteEngine2_EventProvider))]
    public interface DWriteEngine2_Event {
        event DWriteEngine2_EventHandler Update;
    }

    [ComEventInterface(typeof(DFileSystemImageImportEvents), typeof(DFileSystemImageImport_EventProvider))]
    public interface DFileSystemImageImport_Event {
        event DFileSystemImageImport_EventHandler UpdateImport;
    }

    /// <summary>
    /// With no class interface generated, COM sees this object only through DWriteEngine2Events.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class DWriteEngine2_SinkHelper : DWriteEngine2Events {
        /// <summary>
        /// Public and never read by this class; it is left for whatever advises the helper to fill
        /// in.
        /// </summary>
        public int Cookie;
        public DWriteEngine2_EventHandler UpdateDelegate;

        /// <summary>
        /// The constructor is internal, so helpers are made only inside this assembly, each with
        /// the handler it will forward to.
        /// </summary>
        internal DWriteEngine2_SinkHelper(DWriteEngine2_EventHandler handler) {
            this.UpdateDelegate = handler;
        }

        public void Update(object sender, object progress) {
            this.UpdateDelegate(sender, progress);
        }
    }

    [ClassInterface(ClassInterfaceType.None)]
    public sealed class DFileSystemImageImport_SinkHelper : DFileSystemImageImportEvents {
        public int Cookie;
        public DFileSystemImageImport_EventHandler UpdateDelegate;

        internal DFileSystemImageImport_SinkHelper(DFileSystemImageImport_EventHandler handler) {
            this.UpdateDelegate = handler;
        }

        /// <summary>
        /// The tests check that all seven arguments, the string item included, arrive at the
        /// handler in order.
        /// </summary>
        public void UpdateImport(object sender, int fileSystem, string currentItem, int importedDirectoryItems, int totalDirectoryItems, int importedFileItems, int totalFileItems) {
            this.UpdateDelegate(sender, fileSystem, currentItem, importedDirectoryItems, totalDirectoryItems, importedFileItems, totalFileItems);
        }
    }
}
