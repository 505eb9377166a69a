/*
 * Runs the angle helpers on four command-line points, then hooks console handlers to the IMAPI2
 * import and write events through providers over two ComEventSource objects. The loop plays the
 * event source, calling every advised sink once per remaining argument, and the closing counts
 * show what removing a handler and disposing a provider left behind.
 */
namespace Example {
    using System;
    using System.Drawing;
    using System.Linq;
    using DicomDirCorrectionAndBurning;
    using IMAPI2.Interop;
    using Stubs;

    public static class Program {
        // Arguments: four points p1 p2 p3 p4 as x,y, then the names of the items on the disc.
        public static void Main(string[] args) {
            // Needs at least four arguments of the form x,y, such as 3,-2, because p[3] is read
            // below.
            Point[] p = args.Take(4).Select(a => a.Split(',')).Select(xy => new Point(int.Parse(xy[0]), int.Parse(xy[1]))).ToArray();
            double angle = GarnoViaInfo.CalculeAngle(p[0], p[1], p[2]);
            double scoliose = GarnoViaInfo.CalculeAngleScoliose(p[0], p[1], p[2], p[3]);
            Console.WriteLine("CalculeAngle: {0:0.##}\nCalculeAngleScoliose: {1:0.##}", angle, scoliose);
            // Math.Round rounds halves to even, so an angle of 44.5 is passed as 44.
            Console.WriteLine("RetAngleEtComplementAngle: " + GarnoViaInfo.RetAngleEtComplementAngle((int)Math.Round(angle), (int)Math.Round(scoliose)));

            // The host's part: IMAPI2's objects stand in as ComEventSource, and raise one import and one write event per item.
            ComEventSource importSource = new ComEventSource(typeof(DFileSystemImageImportEvents));
            ComEventSource writeSource = new ComEventSource(typeof(DWriteEngine2Events));
            DFileSystemImageImport_Event import = (DFileSystemImageImport_Event)ComEventSource.CreateProvider(typeof(DFileSystemImageImport_Event), importSource);
            DWriteEngine2_Event write = (DWriteEngine2_Event)ComEventSource.CreateProvider(typeof(DWriteEngine2_Event), writeSource);
            // Kept in a variable because removal needs this same delegate; the write lambda has no
            // such variable and is left for Dispose to take off.
            DFileSystemImageImport_EventHandler onImport = (s, fileSystem, item, dirs, totalDirs, files, totalFiles) => Console.WriteLine("UpdateImport: {0} ({1} of {2} files)", item, files, totalFiles);
            import.UpdateImport += onImport;
            write.Update += (s, progress) => Console.WriteLine("Update: " + progress);
            string[] items = args.Skip(4).ToArray();
            for (int i = 0; i < items.Length; i++) {
                foreach (DFileSystemImageImportEvents sink in importSource.Sinks.Values) {
                    // The file count is one-based, so with three items the second prints as 2 of
                    // 3; the directory counts stay 0.
                    sink.UpdateImport(importSource, 1, items[i], 0, 0, i + 1, items.Length);
                }
                foreach (DWriteEngine2Events sink in writeSource.Sinks.Values) {
                    sink.Update(writeSource, items[i] + " written");
                }
            }
            import.UpdateImport -= onImport;
            Console.WriteLine("Import handlers left: " + importSource.Sinks.Count);
            ((IDisposable)import).Dispose();
            ((IDisposable)write).Dispose();
            Console.WriteLine("Write handlers left after Dispose: " + writeSource.Sinks.Count);
        }
    }
}
