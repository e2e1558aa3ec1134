// STAND-IN for Agilent's MIDAC library (ion-mobility frames), which no registry serves: the types
// and members that JaldaRen calls, and only those. It reads a `.d` folder's AcqData/IMSFrames.txt,
// a plain text file of its own (records as ../StandInText.cs reads them), and computes every
// answer from it:
//   Polarity | Positive                 the file's IonPolarity
//   HiLoFragData | true                 whether it has high/low fragmentation data
//   AcquisitionDate | 2026-11-02T09:41:17
//   Instrument | IM-QTOF 1
//   DriftBinWidth | 0.5                 milliseconds of drift time per bin
//   TotalFrameSpectra | Profile         how total-frame spectra are stored: Profile, Peak or None
//   Frame | 30 | 33 | MS | AllMS | ESI | LowEnergy | 100 | 1000
//       the next frame (numbered from 1): acquisition time range in seconds, MsLevel, MSScanType,
//       IonizationMode flags, FragmentationClass, acquired m/z range and, for MS/MS, the
//       precursor m/z ranges as min:max pairs
//   Bin | 12 | 200.1:40 300.2:15        a drift bin of the last frame and its m/z:abundance points
// Flags and filters that the callers pass are accepted for the real library's sake; the stand-in
// applies none.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.MIDAC
{
    public enum MidacUnits { Seconds, Minutes, DriftBins, TimeInMs }
    public enum MsLevel { MS, MSMS }
    public enum FragmentationClass { LowEnergy, HighEnergy }
    public enum MidacSpecFormat { Uniform }
    public enum AbundanceMeasure { Sum }

    public interface IDoubleRange
    {
        double Min { get; }
        double Max { get; }
    }

    public class DoubleRange : IDoubleRange
    {
        public DoubleRange(double min, double max, MidacUnits units) { Min = min; Max = max; Units = units; }
        public double Min { get; }
        public double Max { get; }
        public MidacUnits Units { get; }
    }

    public interface IIntRange
    {
        int Min { get; }
        int Max { get; }
    }

    public interface IMidacUnitConverter
    {
        bool Convert(MidacUnits toUnits, ref IDoubleRange range);
        bool Convert(MidacUnits fromUnits, MidacUnits toUnits, ref double value);
    }

    public interface IMidacMsDetailsSpec
    {
        MsLevel MsLevel { get; }
        MSScanType MsScanType { get; }
        IonizationMode IonizationMode { get; }
        FragmentationClass FragmentationClass { get; }
    }

    public interface IMidacFrameInfo
    {
        IMidacMsDetailsSpec SpectrumDetails { get; }
        double Tic { get; }
        IDoubleRange AcqTimeRange { get; }
        IDoubleRange MzRange { get; }
        IIntRange DriftBinRange { get; }
        IDoubleRange DriftTimeRange { get; }
        IDoubleRange AbundRange { get; }
        IMidacUnitConverter FrameUnitConverter { get; }
    }

    public interface IMidacFileInfo
    {
        IonPolarity Polarity { get; }
        bool HasHiLoFragData { get; }
        int NumFrames { get; }
        string FilePath { get; }
        DateTime AcquisitionDate { get; }
        string InstrumentName { get; }
    }

    public interface IMidacSpecDataMs
    {
        double[] XArray { get; }
        double[] YArray { get; }
        IDoubleRange[] DriftTimeRanges { get; }
        IDoubleRange[] MzOfInterestRanges { get; }
    }

    public interface IMidacImsReader
    {
        IMidacFileInfo FileInfo { get; }
        bool HasProfileTfsSpectra { get; }
        bool HasPeakTfsSpectra { get; }
        IMidacFrameInfo FrameInfo(int frame);
        IMidacUnitConverter FrameUnitConverter(int frame);
        short[] NonEmptyDriftBins(int frame);
        IMidacSpecDataMs FrameMs(int frame, int driftBin, MidacSpecFormat format, bool flag);
        IMidacSpecDataMs FrameMs(int frame, IDoubleRange driftBins, MidacSpecFormat format, bool flag, AbundanceMeasure measure);
        IMidacSpecDataMs ProfileTotalFrameMs(MidacSpecFormat format, int frame);
        IMidacSpecDataMs PeakDetectedTotalFrameMs(int frame, object filter, bool flag);
        void Close();
    }

    public static class MidacFileAccess
    {
        private static string FramesFile(string path) { return Path.Combine(path, "AcqData", "IMSFrames.txt"); }

        public static bool FileHasImsData(string path) { return File.Exists(FramesFile(path)); }

        public static IMidacImsReader ImsDataReader(string path) { return new ImsReader(path, FramesFile(path)); }
    }

    // A range of m/z or abundance values, which carry no MidacUnits.
    internal class ValueRange : IDoubleRange
    {
        public double Min { get; set; }
        public double Max { get; set; }
    }

    internal class IntRange : IIntRange
    {
        public int Min { get; set; }
        public int Max { get; set; }
    }

    internal class UnitConverter : IMidacUnitConverter
    {
        private readonly double mBinWidth;
        public UnitConverter(double binWidth) { mBinWidth = binWidth; }

        public bool Convert(MidacUnits toUnits, ref IDoubleRange range)
        {
            DoubleRange r = range as DoubleRange;
            if (r == null || r.Units != MidacUnits.Seconds || toUnits != MidacUnits.Minutes)
                return false;
            range = new DoubleRange(r.Min / 60.0, r.Max / 60.0, MidacUnits.Minutes);
            return true;
        }

        public bool Convert(MidacUnits fromUnits, MidacUnits toUnits, ref double value)
        {
            if (fromUnits != MidacUnits.DriftBins || toUnits != MidacUnits.TimeInMs)
                return false;
            value *= mBinWidth;
            return true;
        }
    }

    internal class SpecData : IMidacSpecDataMs
    {
        public double[] XArray { get; set; }
        public double[] YArray { get; set; }
        public IDoubleRange[] DriftTimeRanges { get; set; }
        public IDoubleRange[] MzOfInterestRanges { get; set; }
    }

    internal class Frame : IMidacFrameInfo, IMidacMsDetailsSpec
    {
        public double Start, End, BinWidth;
        public IDoubleRange MzRange { get; set; }
        public IDoubleRange[] Precursors;
        public SortedDictionary<int, double[][]> Bins = new SortedDictionary<int, double[][]>();

        public MsLevel MsLevel { get; set; }
        public MSScanType MsScanType { get; set; }
        public IonizationMode IonizationMode { get; set; }
        public FragmentationClass FragmentationClass { get; set; }

        private IEnumerable<double> Abundances { get { return Bins.Values.SelectMany(b => b[1]); } }
        public IMidacMsDetailsSpec SpectrumDetails { get { return this; } }
        public double Tic { get { return Abundances.Sum(); } }
        public IDoubleRange AcqTimeRange { get { return new DoubleRange(Start, End, MidacUnits.Seconds); } }
        public IIntRange DriftBinRange
        {
            get { return Bins.Count == 0 ? null : new IntRange { Min = Bins.Keys.First(), Max = Bins.Keys.Last() }; }
        }
        public IDoubleRange DriftTimeRange
        {
            get { IIntRange bins = DriftBinRange; return bins == null ? null : DriftTimes(bins.Min, bins.Max); }
        }
        public IDoubleRange AbundRange
        {
            get { return new ValueRange { Min = Abundances.DefaultIfEmpty(0).Min(), Max = Abundances.DefaultIfEmpty(0).Max() }; }
        }
        public IMidacUnitConverter FrameUnitConverter { get { return new UnitConverter(BinWidth); } }

        public IDoubleRange DriftTimes(double firstBin, double lastBin)
        {
            return new DoubleRange(firstBin * BinWidth, lastBin * BinWidth, MidacUnits.TimeInMs);
        }

        // The bins from firstBin to lastBin summed point by point over m/z.
        public IMidacSpecDataMs Sum(double firstBin, double lastBin)
        {
            var summed = Bins.Where(b => b.Key >= firstBin && b.Key <= lastBin)
                .SelectMany(b => b.Value[0].Zip(b.Value[1], (mz, y) => new { mz, y }))
                .GroupBy(p => p.mz).OrderBy(g => g.Key).ToArray();
            return new SpecData
            {
                XArray = summed.Select(g => g.Key).ToArray(),
                YArray = summed.Select(g => g.Sum(p => p.y)).ToArray(),
                DriftTimeRanges = new[] { DriftTimes(firstBin, lastBin) },
                MzOfInterestRanges = Precursors
            };
        }
    }

    internal class ImsReader : IMidacImsReader, IMidacFileInfo
    {
        private List<Frame> mFrames = new List<Frame>();
        private string mTotalFrameSpectra = "None";

        public ImsReader(string path, string framesFile)
        {
            FilePath = path;
            double binWidth = 1.0;
            foreach (string[] f in StandInText.Records(framesFile))
            {
                switch (f[0])
                {
                    case "Polarity": Polarity = Enum.Parse<IonPolarity>(f[1]); break;
                    case "HiLoFragData": HasHiLoFragData = bool.Parse(f[1]); break;
                    case "AcquisitionDate": AcquisitionDate = DateTime.Parse(f[1], CultureInfo.InvariantCulture); break;
                    case "Instrument": InstrumentName = f[1]; break;
                    case "DriftBinWidth": binWidth = StandInText.Number(f[1]); break;
                    case "TotalFrameSpectra": mTotalFrameSpectra = f[1]; break;
                    case "Frame":
                        double[][] precursors = StandInText.Points(f.Length > 9 ? f[9] : "");
                        mFrames.Add(new Frame
                        {
                            Start = StandInText.Number(f[1]),
                            End = StandInText.Number(f[2]),
                            BinWidth = binWidth,
                            MsLevel = Enum.Parse<MsLevel>(f[3]),
                            MsScanType = Enum.Parse<MSScanType>(f[4]),
                            IonizationMode = Enum.Parse<IonizationMode>(f[5]),
                            FragmentationClass = Enum.Parse<FragmentationClass>(f[6]),
                            MzRange = new ValueRange { Min = StandInText.Number(f[7]), Max = StandInText.Number(f[8]) },
                            Precursors = precursors[0].Zip(precursors[1], (min, max) => (IDoubleRange)new ValueRange { Min = min, Max = max }).ToArray()
                        });
                        break;
                    case "Bin": mFrames[mFrames.Count - 1].Bins[int.Parse(f[1], CultureInfo.InvariantCulture)] = StandInText.Points(f[2]); break;
                    default: throw new FormatException("Unknown record: " + f[0]);
                }
            }
        }

        public IMidacFileInfo FileInfo { get { return this; } }
        public IonPolarity Polarity { get; private set; }
        public bool HasHiLoFragData { get; private set; }
        public int NumFrames { get { return mFrames.Count; } }
        public string FilePath { get; private set; }
        public DateTime AcquisitionDate { get; private set; }
        public string InstrumentName { get; private set; } = "";
        public bool HasProfileTfsSpectra { get { return mTotalFrameSpectra == "Profile"; } }
        public bool HasPeakTfsSpectra { get { return mTotalFrameSpectra == "Peak"; } }

        private Frame Get(int frame) { return (frame >= 1 && frame <= mFrames.Count) ? mFrames[frame - 1] : null; }

        public IMidacFrameInfo FrameInfo(int frame) { return Get(frame); }

        public IMidacUnitConverter FrameUnitConverter(int frame) { return Get(frame)?.FrameUnitConverter; }

        public short[] NonEmptyDriftBins(int frame) { return Get(frame)?.Bins.Keys.Select(b => (short)b).ToArray(); }

        public IMidacSpecDataMs FrameMs(int frame, int driftBin, MidacSpecFormat format, bool flag)
        {
            return Get(frame)?.Sum(driftBin, driftBin);
        }

        public IMidacSpecDataMs FrameMs(int frame, IDoubleRange driftBins, MidacSpecFormat format, bool flag, AbundanceMeasure measure)
        {
            return Get(frame)?.Sum(driftBins.Min, driftBins.Max);
        }

        private IMidacSpecDataMs TotalFrameMs(int frame)
        {
            IIntRange bins = Get(frame)?.DriftBinRange;
            return bins == null ? null : Get(frame).Sum(bins.Min, bins.Max);
        }

        public IMidacSpecDataMs ProfileTotalFrameMs(MidacSpecFormat format, int frame)
        {
            return HasProfileTfsSpectra ? TotalFrameMs(frame) : null;
        }

        public IMidacSpecDataMs PeakDetectedTotalFrameMs(int frame, object filter, bool flag)
        {
            return HasPeakTfsSpectra ? TotalFrameMs(frame) : null;
        }

        public void Close() { mFrames = new List<Frame>(); }
    }
}
