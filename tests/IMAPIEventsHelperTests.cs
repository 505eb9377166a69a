/*
 * Exercises the IMAPI2 event providers against ComEventSource: handlers added to a provider appear
 * as sinks on the source, and the tests raise events by calling those sinks directly. They check
 * that every argument reaches the handler and that removal and Dispose take sinks away and bring
 * References to 0. They also check that finalizing a dropped provider does the same, and that
 * adding one delegate twice throws.
 */
namespace Tests {
    using System;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using IMAPI2.Interop;
    using Stubs;
    using Xunit;

    public class IMAPIEventsHelperTests {
        private static DWriteEngine2_Event WriteProvider(ComEventSource source) {
            return (DWriteEngine2_Event)ComEventSource.CreateProvider(typeof(DWriteEngine2_Event), source);
        }

        private static void Raise(ComEventSource source, object sender, object progress) {
            // ToList takes a snapshot, so the loop does not enumerate the sink collection itself
            // while handlers run.
            foreach (DWriteEngine2Events sink in source.Sinks.Values.ToList()) {
                sink.Update(sender, progress);
            }
        }

        [Fact]
        public void WriteProgressReachesEachHandlerUntilRemovedOrDisposed() {
            ComEventSource source = new ComEventSource(typeof(DWriteEngine2Events));
            DWriteEngine2_Event provider = WriteProvider(source);
            object sender = new object(), progress = new object();
            int first = 0, second = 0;
            // Adds 1 only when the very same sender and progress objects arrive, and 100
            // otherwise, so a wrong argument shows up in the total.
            DWriteEngine2_EventHandler a = (s, p) => first += s == sender && p == progress ? 1 : 100;
            DWriteEngine2_EventHandler b = (s, p) => second++;
            provider.Update += a;
            provider.Update += b;
            Raise(source, sender, progress);
            provider.Update -= a;
            // A fresh lambda matches no added handler, so this removes nothing and does not throw;
            // after the second raise, first stays 1, second reaches 2 and one sink is left.
            provider.Update -= (s, p) => { };
            Raise(source, sender, progress);
            Assert.Equal(new[] { 1, 2, 1 }, new[] { first, second, source.Sinks.Count });
            ((IDisposable)provider).Dispose();
            Assert.Empty(source.Sinks);
            Assert.Equal(0, source.References);
        }

        [Fact]
        public void ImportProgressHandsOnEveryArgument() {
            ComEventSource source = new ComEventSource(typeof(DFileSystemImageImportEvents));
            DFileSystemImageImport_Event provider = (DFileSystemImageImport_Event)ComEventSource.CreateProvider(typeof(DFileSystemImageImport_Event), source);
            object received = null;
            provider.UpdateImport += (s, fs, item, dirs, totalDirs, files, totalFiles) => received = new[] { s, fs, item, dirs, totalDirs, files, totalFiles };
            ((DFileSystemImageImportEvents)source.Sinks.Values.Single()).UpdateImport(source, 2, "DICOMDIR", 1, 3, 4, 9);
            ((IDisposable)provider).Dispose();
            Assert.Equal(new object[] { source, 2, "DICOMDIR", 1, 3, 4, 9 }, received);
        }

        /// <summary>
        /// Without inlining, the provider lives only in this frame, so once the method returns
        /// nothing reaches it and GC.Collect can finalize it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AdviseAndDrop(ComEventSource source) {
            DWriteEngine2_Event provider = WriteProvider(source);
            provider.Update += (s, p) => { };
            provider.Update += (s, p) => { };
        }

        [Fact]
        public void FinalizerUnadvisesAndReleasesWhatIsLeft() {
            ComEventSource source = new ComEventSource(typeof(DWriteEngine2Events));
            AdviseAndDrop(source);
            GC.Collect();
            // Waits for the provider's finalizer to finish before the assertions read the source.
            GC.WaitForPendingFinalizers();
            Assert.Empty(source.Sinks);
            Assert.Equal(0, source.References);
        }

        [Fact]
        public void AddingTheSameHandlerTwiceThrows() {
            DWriteEngine2_Event provider = WriteProvider(new ComEventSource(typeof(DWriteEngine2Events)));
            DWriteEngine2_EventHandler handler = (s, p) => { };
            provider.Update += handler;
            Assert.Throws<ArgumentException>(() => provider.Update += handler);
            ((IDisposable)provider).Dispose();
        }
    }
}
