/*
 * Declares the enums and COM interfaces through which callers read a mass-spectrometry data file.
 * The reader interface opens and closes a file, reports per-function metadata by zero-based
 * function index, and hands back spectra and total-ion chromatograms through the spectrum and
 * chromatogram interfaces. Each interface carries a fixed Guid that identifies it to COM clients.
 */
using System.Runtime.InteropServices;
using System;

namespace PrilaRia
{
    // FunctionMSType ... 
    // used to be in GC ionization/detector interface
    // Because Jeol has made a separate interface for AxelChrom... keep
    // this separate here
    public enum FunctionMSType { 
        /// <summary>
        /// Each scan-type value is a distinct bit, from 0x01 up to 0x40.
        /// </summary>
        eTypeUnknown = 0x01, 
        eMS = 0x02, 
        eMSn = 0x04, 
        eZoomMS = 0x08, 
        eZoomMSn = 0x10, 
        eSIM = 0x20, 
        eSIMMSn = 0x40 
    }
    public enum FunctionMSMSType { 
        eNone = 0,
        /// <summary>
        /// Members after eNone count up from 0, so ePrecursor is 1 and eMultipleReaction is 5.
        /// </summary>
        ePrecursor, 
        eProduct, 
        eNeutralLoss, 
        eNeutralGain, 
        eMultipleReaction 
    }

    public enum FunctionPolarity
    {
        /// <summary>
        /// Values run 0 to 3 in declaration order.
        /// </summary>
        ePolarityUnknown = 0,
        ePositive,
        eNegative,
        eMixed
    }

    // Chromatogram
    [Guid("6F29278B-6AF6-481D-BC79-CC281862CE65")]
    public interface IChromatogram
    {
        int Count { get; }
        string Description { get; }
        string XAxisUnits { get; }
        string YAxisUnits { get; }
        double[] RetentionTimeArray { get; }
        double[] IntensityArray { get; }
    }

    // DADSpectrum
    [Guid("50E5CB4E-BB49-45E0-AE63-ADD5852D56D7")]
    public interface IDADSpectrum
    {
        int Count { get; }
        double[] WavelengthArray { get; }
        double[] AbsorbanceArray { get; } // not intensity because this is like absorbance/transmittance...
        double StartRT { get; }
        double EndRT { get; }
        /// <summary>
        /// The reader in this document fills StartIndex and EndIndex with the same one-based scan
        /// number.
        /// </summary>
        int StartIndex { get; }
        int EndIndex { get; }
    }

    // MSSpectrum
    [Guid("5614A6C7-2992-44DE-9B53-616881A73FC7")]
    public interface IMSSpectrum
    {
        int Count { get; }
        bool IsCentroid { get; }
        double[] MassArray { get; }
        double[] IntensityArray { get; }

        double StartRT { get; }
        double EndRT { get; }
        int StartIndex { get; }
        int EndIndex { get; }
        int MSOrder { get; }
        double PrecursorMZ { get; }
        FunctionPolarity Polarity { get; }
        FunctionMSType ScanType { get; }
    }

    [Guid("6B2903B5-795D-42D0-A50E-5E126A6721CB")]
    public interface ISAJEOLmsAxelDataReader
    {
        int FunctionCount { get; }

        string DatasetName { get; } // no path
        string AnalysisDateTime { get; }
        string Description { get; }
        string IonizationMode { get; }
        string CIGas { get; }

        bool Open(string filePath);
        void Close();

        /// <summary>
        /// nFunction is a zero-based position in the reader's loaded function list.
        /// </summary>
        string FunctionName(int nFunction);
        FunctionMSType FunctionType(int nFunction);
        FunctionMSMSType FunctionTypeMSMS(int nFunction);

        // FunctionPolarity user state
        FunctionPolarity FunctionPolarityType(int nFunction);

        bool FunctionIsProfile(int nFunction);
        int FunctionMSOrder(int nFunction);

        // int to long
        long SpectrumCount(int nFunction);

        // Return types
        IMSSpectrum SpectrumByIndex(int nFunction, int nSpectrum);
        IChromatogram TIC(int nFunction);

        /// <summary>
        /// Retention times are in minutes.
        /// </summary>
        double[] RetentionTimes(int nFunction);
    }
}
