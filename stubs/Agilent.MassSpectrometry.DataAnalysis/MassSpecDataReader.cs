// STAND-IN for the reader of Agilent's data access library, which no registry serves. It reads a
// `.d` folder whose AcqData/ holds plain text files of its own (records as ../StandInText.cs
// reads them), and computes every answer from them:
//
// AcqData/MSScan.bin, the scan records and the file's information:
//   AcquisitionTime | 2026-11-02T09:41:17
//   Device | QuadrupoleTimeOfFlight | Q-TOF 1      the MS device's DeviceType and name
//   MzRange | 100 | 1000                           the acquired m/z range, where the file states one
//   Scan | 0.25 | MS | Scan | Positive | ESI | 175
//   Scan | 0.30 | MSMS | ProductIon | Positive | ESI, JetStream | 175 | 500:501
//       retention time in minutes, MSLevel, MSScanType, IonPolarity, IonizationMode flags,
//       fragmentor voltage and, for MS/MS, the precursor m/z ranges as start:end pairs.
//       Scans are numbered from 0 in file order.
// AcqData/MSProfile.bin (profile spectra) and AcqData/MSPeak.bin (centroid peaks):
//   0 | 100.0:20 100.5:45          a scan's number, then its m/z:abundance points
// AcqData/NonMS.txt, the data of devices other than the MS:
//   Device | DAD1 | DiodeArrayDetector              a device's name and DeviceType
//   Signal | Chromatograms | DAD1 A | Sig=254,4 | Minutes | mAU | 0.1:1.5 0.2:2.5
//       a signal of the last device: StoredDataType, name, description (may be empty), x and
//       y DataUnit, then its x:y points
//   UV | 0.1 | 200:0.5 210:0.7     a UV spectrum of the last device: retention time in minutes,
//                                  then its wavelength:absorbance points
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class MassSpecDataReader : IMsdrDataReader, INonmsDataReader, IBDAFileInformation
    {
        private class Spectrum : IBDASpecData
        {
            public Spectrum(double[][] points, MSStorageMode mode, IRange[] mzOfInterest)
            {
                XArray = points[0];
                YArray = points[1];
                MSStorageMode = mode;
                MZOfInterest = mzOfInterest;
                if (XArray.Length > 0)
                    MeasuredMassRange = new MinMaxRange(XArray.Min(), XArray.Max());
            }
            public double RetentionTime;
            public double[] XArray { get; }
            public double[] YArray { get; }
            public int TotalDataPoints { get { return XArray.Length; } }
            public IRange MeasuredMassRange { get; }
            public IRange[] MZOfInterest { get; }
            public MSStorageMode MSStorageMode { get; }
        }

        private class Scan : IMSScanRecord
        {
            public double RetentionTime { get; set; }
            public MSLevel MSLevel { get; set; }
            public MSScanType MSScanType { get; set; }
            public IonPolarity IonPolarity { get; set; }
            public IonizationMode IonizationMode { get; set; }
            public double FragmentorVoltage { get; set; }
            public IRange[] Precursors;
            public Spectrum Profile;
            public Spectrum Peaks;
            private double[] Abundances { get { return (Peaks ?? Profile)?.YArray ?? new double[0]; } }
            public double Tic { get { return Abundances.Sum(); } }
            public double BasePeakIntensity { get { return Abundances.DefaultIfEmpty(0).Max(); } }
        }

        private class ScanFileInformation : IBDAMSScanFileInformation
        {
            public long TotalScansPresent { get; set; }
            public bool MultipleSpectraPerScan;
            public bool IsMultipleSpectraPerScanPresent() { return MultipleSpectraPerScan; }
            public double MzScanRangeMinimum { get; set; }
            public double MzScanRangeMaximum { get; set; }
            public DeviceType DeviceType { get; set; }
        }

        private class Chromatogram : IBDAChromData
        {
            public double[] XArray { get; set; }
            public float[] YArray { get; set; }
            public int TotalDataPoints { get { return XArray.Length; } }
            public string SignalDescription { get; set; } = "";
            public DataUnit XUnit;
            public DataUnit YUnit;
            public void GetXAxisInfoChrom(out DataUnit unit, out DataValueType valueType) { unit = XUnit; valueType = DataValueType.AcqTime; }
            public void GetYAxisInfoChrom(out DataUnit unit, out DataValueType valueType) { unit = YUnit; valueType = DataValueType.Measured; }
        }

        private class Device : IDeviceInfo
        {
            public string DeviceName { get; set; }
            public DeviceType DeviceType { get; set; }
            public List<Signal> Signals = new List<Signal>();
            public List<Spectrum> UVSpectra = new List<Spectrum>();
        }

        private class Signal : ISignalInfo
        {
            public string SignalName { get; set; }
            public IDeviceInfo DeviceInformation { get; set; }
            public StoredDataType StoredType;
            public Chromatogram Data;
        }

        private List<Scan> mScans = new List<Scan>();
        private ScanFileInformation mScanFileInfo = new ScanFileInformation();
        private string mDeviceName = "";
        private List<Device> mDevices = new List<Device>();

        public string DataFileName { get; private set; } = "";
        public DateTime AcquisitionTime { get; private set; }
        public IBDAFileInformation FileInformation { get { return this; } }
        public IBDAMSScanFileInformation MSScanFileInformation { get { return mScanFileInfo; } }

        private static T Parse<T>(string text) where T : struct { return Enum.Parse<T>(text); }

        /// <summary>True when the folder holds scan records; a missing folder gives false.</summary>
        public bool OpenDataFile(string path)
        {
            CloseDataFile();
            string acqData = Path.Combine(path, "AcqData");
            string scanFile = Path.Combine(acqData, "MSScan.bin");
            if (!File.Exists(scanFile))
                return false;
            DataFileName = path;
            foreach (string[] f in StandInText.Records(scanFile))
            {
                switch (f[0])
                {
                    case "AcquisitionTime": AcquisitionTime = DateTime.Parse(f[1], CultureInfo.InvariantCulture); break;
                    case "Device": mScanFileInfo.DeviceType = Parse<DeviceType>(f[1]); mDeviceName = f[2]; break;
                    case "MzRange":
                        mScanFileInfo.MzScanRangeMinimum = StandInText.Number(f[1]);
                        mScanFileInfo.MzScanRangeMaximum = StandInText.Number(f[2]);
                        break;
                    case "Scan":
                        double[][] precursors = StandInText.Points(f.Length > 7 ? f[7] : "");
                        mScans.Add(new Scan
                        {
                            RetentionTime = StandInText.Number(f[1]),
                            MSLevel = Parse<MSLevel>(f[2]),
                            MSScanType = Parse<MSScanType>(f[3]),
                            IonPolarity = Parse<IonPolarity>(f[4]),
                            IonizationMode = Parse<IonizationMode>(f[5]),
                            FragmentorVoltage = StandInText.Number(f[6]),
                            Precursors = precursors[0].Zip(precursors[1], (s, e) => (IRange)new MinMaxRange(s, e)).ToArray()
                        });
                        break;
                    default: throw new FormatException("Unknown record: " + f[0]);
                }
            }
            mScanFileInfo.TotalScansPresent = mScans.Count;
            mScanFileInfo.MultipleSpectraPerScan = mScans.GroupBy(s => s.RetentionTime).Any(g => g.Count() > 1);
            foreach (bool peaks in new[] { false, true })
            {
                string file = Path.Combine(acqData, peaks ? "MSPeak.bin" : "MSProfile.bin");
                if (!File.Exists(file))
                    continue;
                foreach (string[] f in StandInText.Records(file))
                {
                    Scan scan = mScans[int.Parse(f[0], CultureInfo.InvariantCulture)];
                    if (peaks)
                        scan.Peaks = new Spectrum(StandInText.Points(f[1]), MSStorageMode.PeakDetectedSpectrum, scan.Precursors);
                    else
                        scan.Profile = new Spectrum(StandInText.Points(f[1]), MSStorageMode.ProfileSpectrum, scan.Precursors);
                }
            }
            string nonMSFile = Path.Combine(acqData, "NonMS.txt");
            if (File.Exists(nonMSFile))
                ReadNonMSData(nonMSFile);
            return mScans.Count > 0;
        }

        private void ReadNonMSData(string file)
        {
            foreach (string[] f in StandInText.Records(file))
            {
                Device device = mDevices.LastOrDefault();
                switch (f[0])
                {
                    case "Device": mDevices.Add(new Device { DeviceName = f[1], DeviceType = Parse<DeviceType>(f[2]) }); break;
                    case "Signal":
                        double[][] points = StandInText.Points(f[6]);
                        device.Signals.Add(new Signal
                        {
                            StoredType = Parse<StoredDataType>(f[1]),
                            SignalName = f[2],
                            DeviceInformation = device,
                            Data = new Chromatogram
                            {
                                SignalDescription = f[3],
                                XUnit = Parse<DataUnit>(f[4]),
                                YUnit = Parse<DataUnit>(f[5]),
                                XArray = points[0],
                                YArray = points[1].Select(y => (float)y).ToArray()
                            }
                        });
                        break;
                    case "UV":
                        device.UVSpectra.Add(new Spectrum(StandInText.Points(f[2]), MSStorageMode.ProfileSpectrum, new IRange[0])
                        {
                            RetentionTime = StandInText.Number(f[1])
                        });
                        break;
                    default: throw new FormatException("Unknown record: " + f[0]);
                }
            }
        }

        public void CloseDataFile()
        {
            mScans = new List<Scan>();
            mScanFileInfo = new ScanFileInformation();
            mDeviceName = "";
            mDevices = new List<Device>();
            DataFileName = "";
            AcquisitionTime = default(DateTime);
        }

        public IBDAMSScanFileInformation GetMSScanInformation(double retentionTime)
        {
            int nScans = mScans.Count(s => s.RetentionTime == retentionTime);
            if (nScans == 0)
                return null;
            return new ScanFileInformation
            {
                TotalScansPresent = nScans,
                MultipleSpectraPerScan = nScans > 1,
                MzScanRangeMinimum = mScanFileInfo.MzScanRangeMinimum,
                MzScanRangeMaximum = mScanFileInfo.MzScanRangeMaximum,
                DeviceType = mScanFileInfo.DeviceType
            };
        }

        public IMSScanRecord GetScanRecord(int scan)
        {
            return (scan >= 0 && scan < mScans.Count) ? mScans[scan] : null;
        }

        /// <summary>Null where the scan has no data of the kind asked for.</summary>
        public IBDASpecData GetSpectrum(int scan, object peakFilter, object peakFilter2, DesiredMSStorageType storageType)
        {
            if (scan < 0 || scan >= mScans.Count)
                return null;
            Scan s = mScans[scan];
            switch (storageType)
            {
                case DesiredMSStorageType.Profile: return s.Profile;
                case DesiredMSStorageType.Peak: return s.Peaks;
                default: return s.Peaks ?? s.Profile;
            }
        }

        public IBDAChromData GetBPC()
        {
            return new Chromatogram
            {
                XArray = mScans.Select(s => s.RetentionTime).ToArray(),
                YArray = mScans.Select(s => (float)s.BasePeakIntensity).ToArray()
            };
        }

        public string GetDeviceName(DeviceType deviceType)
        {
            if (deviceType == mScanFileInfo.DeviceType && mDeviceName.Length > 0)
                return mDeviceName;
            Device device = mDevices.FirstOrDefault(d => d.DeviceType == deviceType);
            return device == null ? "" : device.DeviceName;
        }

        public bool IsNonMSDataPresent() { return mDevices.Count > 0; }

        public IDeviceInfo[] GetNonmsDevices() { return mDevices.ToArray(); }

        public ISignalInfo[] GetSignalInfo(IDeviceInfo device, StoredDataType storedType)
        {
            return ((Device)device).Signals.Where(s => s.StoredType == storedType).ToArray();
        }

        public IBDAChromData GetSignal(ISignalInfo signal) { return ((Signal)signal).Data; }

        /// <summary>The total wavelength chromatogram: each UV spectrum's summed absorbance.</summary>
        public IBDAChromData GetTWC(IDeviceInfo device)
        {
            List<Spectrum> spectra = ((Device)device).UVSpectra;
            return new Chromatogram
            {
                XArray = spectra.Select(s => s.RetentionTime).ToArray(),
                YArray = spectra.Select(s => (float)s.YArray.Sum()).ToArray()
            };
        }

        public IBDASpecData[] GetUVSpectrum(IDeviceInfo device, IRange retentionTimes)
        {
            return ((Device)device).UVSpectra
                .Where(s => s.RetentionTime >= retentionTimes.Start && s.RetentionTime <= retentionTimes.End).ToArray();
        }
    }
}
