/*
 * Opens the path given as the first argument and prints the dataset's details. Then, for each
 * function, it prints the function's settings, its full TIC as time:intensity pairs and its first
 * spectrum as mass:intensity pairs. It closes the reader after all reads.
 */
using System;
using System.Linq;
using PrilaRia;

// Opens an msAxel data file as a COM client does and prints what the reader offers.
class Program
{
    static void Main(string[] args)
    {
        ISAJEOLmsAxelDataReader reader = new SAJEOLmsAxelDataAccess().Open(args[0]);
        Console.WriteLine($"Dataset: {reader.DatasetName}, acquired {reader.AnalysisDateTime}");
        Console.WriteLine($"Description: {reader.Description}; ionization {reader.IonizationMode}; CI gas {reader.CIGas}");
        for (int f = 0; f < reader.FunctionCount; f++)
        {
            Console.WriteLine($"Function {f}: {reader.FunctionName(f)}, {(reader.FunctionIsProfile(f) ? "profile" : "centroid")}, "
                + $"{reader.FunctionPolarityType(f)}, {reader.SpectrumCount(f)} spectra");
            IChromatogram tic = reader.TIC(f);
            // Times are written to at most three decimals; intensities use default formatting.
            Console.WriteLine($"  {tic.Description} ({tic.XAxisUnits}, {tic.YAxisUnits}): "
                + string.Join(" ", tic.RetentionTimeArray.Zip(tic.IntensityArray, (t, i) => $"{t:0.###}:{i}")));
            // Index 0 assumes that every function holds at least one spectrum.
            IMSSpectrum s = reader.SpectrumByIndex(f, 0);
            Console.WriteLine($"  Spectrum {s.StartIndex} at {s.StartRT:0.###} min: "
                + string.Join(" ", s.MassArray.Zip(s.IntensityArray, (m, i) => $"{m}:{i}")));
        }
        reader.Close();
    }
}
