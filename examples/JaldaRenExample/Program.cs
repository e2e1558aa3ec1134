/*
 * Opens the path given as the first argument through ZalriZoDACFileAccess and reads the returned
 * IAgilentDACReader from the file level down. It prints the dataset details, then for each
 * function its settings, chromatogram sizes and first spectrum, plus frame 0 where the function
 * has frames. After that it prints the first diode-array spectrum and every trace. The same reader
 * is cast to IAgilentDACReader2 for the acquired m/z range, so the object that Open returns must
 * implement both interfaces. Close runs once, after every read.
 */
using System;
using System.Linq;
using JaldaRen;

// Opens a `.d` data folder as a COM client does and prints what the reader offers.
class Program
{
    /// <summary>
    /// Zip pairs the arrays item by item and stops at the shorter one. Each pair is written as x:y,
    /// with x to at most four decimals and y to two, in the current culture. For example, xs
    /// {100.25, 200} with ys {1.456, 3} gives "100.25:1.46 200:3".
    /// </summary>
    static string Points(double[] xs, double[] ys)
    {
        return string.Join(" ", xs.Zip(ys, (x, y) => $"{x:0.####}:{y:0.##}"));
    }

    static void Main(string[] args)
    {
        // Main needs at least one argument; with none, args[0] throws before anything is opened.
        IAgilentDACReader reader = new ZalriZoDACFileAccess().Open(args[0]);
        Console.WriteLine($"Dataset: {reader.DatasetName}, acquired {reader.AnalysisDateTime}, instrument {reader.InstrumentDescription}");
        for (int f = 0; f < reader.FunctionCount; f++)
        {
            // The range is read as a two-item array and printed as its first and second items, low
            // to high.
            double[] mzRange = ((IAgilentDACReader2)reader).AcquiredMZRange(f);
            Console.WriteLine($"Function {f}: {reader.FunctionName(f)}; {reader.FunctionType(f)}, {reader.FunctionTypeMSMS(f)}, "
                + $"{reader.FunctionPolarityType(f)}, {(reader.FunctionIsProfile(f) ? "profile" : "centroid")}, MS{reader.FunctionMSOrder(f)}, "
                + $"{reader.SpectrumCount(f)} spectra, m/z {mzRange[0]}-{mzRange[1]}");
            Console.WriteLine($"  TIC {reader.TIC(f).RetentionTimeArray.Length} points, BPC {reader.BPC(f).RetentionTimeArray.Length} points");
            // Index 0 assumes that every function holds at least one spectrum.
            IMSSpectrum s = reader.SpectrumByIndex(f, 0);
            Console.WriteLine($"  Spectrum at {s.StartRT:0.###} min (precursor {s.PrecursorMZ:0.####}): {Points(s.MassArray, s.IntensityArray)}");
            if (reader.FunctionHasFrames(f))
            {
                // Scan times are multiplied by 1000 and labelled ms, so 0.0125 prints as "12.5
                // ms"; StartDriftTime below is shown the same way.
                Console.WriteLine($"  Frame 0: {reader.FrameSpectrumCount(f, 0)} drift spectra at "
                    + string.Join(" ", reader.FrameScanTimes(f, 0).Select(t => $"{t * 1000:0.###} ms")));
                IMSSpectrum d = reader.FrameSpectrumByIndex(f, 0, 0);
                Console.WriteLine($"  Drift spectrum 0 at {d.StartDriftTime * 1000:0.###} ms: {Points(d.MassArray, d.IntensityArray)}");
            }
        }
        Console.WriteLine($"Diode array: {reader.HasDADData}, {reader.DADSpectrumCount} spectra");
        // The guard means DiodeArraySpectrum(0) is only asked for when the count shows at least
        // one spectrum.
        if (reader.DADSpectrumCount > 0)
        {
            IDADSpectrum uv = reader.DiodeArraySpectrum(0);
            Console.WriteLine($"  Spectrum at {uv.StartRT:0.###} min: {Points(uv.WavelengthArray, uv.AbsorbanceArray)}");
        }
        for (int t = 0; t < reader.TraceCount; t++)
        {
            Console.WriteLine($"Trace {t}: {reader.TraceName(t)}, {reader.TraceChromatogram(t).Count} points");
        }
        reader.Close();
    }
}
