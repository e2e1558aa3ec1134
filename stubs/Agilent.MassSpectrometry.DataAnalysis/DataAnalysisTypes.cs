// STAND-IN for Agilent's data access library (namespace Agilent.MassSpectrometry.DataAnalysis),
// which no registry serves: the types and members that JaldaRen calls, and only those. The
// reader that fills them is MassSpecDataReader.cs beside this file.
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public enum MSScanType { Unspecified, Scan, AllMS, AllMSN, ProductIon, PrecursorIon, NeutralLoss, NeutralGain, MultipleReaction, SelectedIon, TotalIon, HighResolutionScan }
    public enum IonPolarity { Positive, Negative, Mixed, Combined }
    [Flags]
    public enum IonizationMode { Unknown = 0, EI = 1, CI = 2, ESI = 4, APCI = 8, APPI = 16, ICP = 32, MALDI = 64, NanoESI = 128, MSChip = 256, JetStream = 512, Mixed = 1024 }
    public enum MSLevel { MS, MSMS }
    public enum DesiredMSStorageType { Profile, Peak, PeakElseProfile }
    public enum MSStorageMode { ProfileSpectrum, PeakDetectedSpectrum }
    public enum DeviceType { Unknown, QuadrupoleTimeOfFlight, DiodeArrayDetector, BinaryPump }
    public enum StoredDataType { InstrumentCurves, Chromatograms }
    public enum DataUnit { Minutes, mAU, Bar }
    // A signal's x axis is its acquisition time, its y axis what the device measured.
    public enum DataValueType { AcqTime, Measured }

    public interface IRange
    {
        double Start { get; }
        double End { get; }
    }

    public class MinMaxRange : IRange
    {
        public MinMaxRange(double start, double end) { Start = start; End = end; }
        public double Start { get; }
        public double End { get; }
    }

    public interface IMSScanRecord
    {
        double RetentionTime { get; }
        MSLevel MSLevel { get; }
        MSScanType MSScanType { get; }
        IonPolarity IonPolarity { get; }
        IonizationMode IonizationMode { get; }
        double FragmentorVoltage { get; }
        double Tic { get; }
        double BasePeakIntensity { get; }
    }

    public interface IBDAMSScanFileInformation
    {
        long TotalScansPresent { get; }
        bool IsMultipleSpectraPerScanPresent();
        double MzScanRangeMinimum { get; }
        double MzScanRangeMaximum { get; }
        DeviceType DeviceType { get; }
    }

    public interface IBDASpecData
    {
        double[] XArray { get; }
        double[] YArray { get; }
        int TotalDataPoints { get; }
        IRange MeasuredMassRange { get; }
        IRange[] MZOfInterest { get; }
        MSStorageMode MSStorageMode { get; }
    }

    public interface IBDAChromData
    {
        double[] XArray { get; }
        float[] YArray { get; }
        int TotalDataPoints { get; }
        string SignalDescription { get; }
        void GetXAxisInfoChrom(out DataUnit unit, out DataValueType valueType);
        void GetYAxisInfoChrom(out DataUnit unit, out DataValueType valueType);
    }

    public interface IBDAFileInformation
    {
        string DataFileName { get; }
        DateTime AcquisitionTime { get; }
        string GetDeviceName(DeviceType deviceType);
        bool IsNonMSDataPresent();
    }

    public interface IMsdrDataReader
    {
        bool OpenDataFile(string path);
        void CloseDataFile();
        IBDAFileInformation FileInformation { get; }
        IBDAMSScanFileInformation MSScanFileInformation { get; }
        IBDAMSScanFileInformation GetMSScanInformation(double retentionTime);
        IMSScanRecord GetScanRecord(int scan);
        // The two filters are accepted for the real library's sake; the stand-in applies none.
        IBDASpecData GetSpectrum(int scan, object peakFilter, object peakFilter2, DesiredMSStorageType storageType);
        IBDAChromData GetBPC();
    }

    public interface IDeviceInfo
    {
        string DeviceName { get; }
        DeviceType DeviceType { get; }
    }

    public interface ISignalInfo
    {
        string SignalName { get; }
        IDeviceInfo DeviceInformation { get; }
    }

    public interface INonmsDataReader
    {
        IDeviceInfo[] GetNonmsDevices();
        ISignalInfo[] GetSignalInfo(IDeviceInfo device, StoredDataType storedType);
        IBDAChromData GetSignal(ISignalInfo signal);
        IBDAChromData GetTWC(IDeviceInfo device);
        IBDASpecData[] GetUVSpectrum(IDeviceInfo device, IRange retentionTimes);
    }
}
