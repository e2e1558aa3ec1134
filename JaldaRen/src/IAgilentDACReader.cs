using System;
using System.Runtime.InteropServices;

namespace JaldaRen
{
    /// <summary>
    /// Values are distinct powers of two, so they can be combined as bit flags.
    /// </summary>
    public enum FunctionMSType
    {
        eTypeUnknown = 1, 	// Undifened
        eMS = 2, 	// MS survey scan
        eMSn = 4, 	// MSn, MSMS, DDMS2
        eZoomMS = 8, 	// (Not implemented)
        eZoomMSn = 16, 	// (Not implemented)
        eSIM = 32, 	// SIM
        eSIMMSn = 64,// SIM MSn (MSMS, DDMS2)
    };

    /// <summary>
    /// Sequential values, not flags; only one MS/MS scan kind applies at a time.
    /// </summary>
    public enum FunctionMSMSType
    {
        eNone = 0,
        ePrecursor = 1,	// Precursor scan, e.g. parent scan
        eProduct = 2,	// Product scan
        eNeutralLoss = 3,	// Neutral loss scan
        eNeutralGain = 4,	// Neutral gain scan
        eMultipleReaction = 5,	// Multiple Reaction Monitoring (MRM) scan
    };

    public enum FunctionPolarity
    {
        ePolarityUnknown = 0,
        ePositive = 1,
        eNegative = 2,
        eMixed = 3,
    };

    /// <summary>
    /// Reader over one opened data file; function, spectrum, frame and trace arguments are indexes
    /// into what the file reports through the counts below.
    /// </summary>
    [Guid("DCE88E64-937F-44E9-8279-7A5BA5CA23E4")]
    public interface IAgilentDACReader
    {
        /// <summary>
        /// MSDataFile status
        /// </summary>
        bool IsIMSFile { get; }					// Returns true if the data file is IMS data file
        /// <summary>
        /// Bounds the nFunction argument taken by the per-function methods.
        /// </summary>
        int FunctionCount { get; }				// Returns # of Functions (Only MS funtion supported)
												   
        bool HasDADData { get; }
        /// <summary>
        /// Bounds the nSpectrum argument of DiodeArraySpectrum.
        /// </summary>
        int DADSpectrumCount { get; }
        /// <summary>
        /// Bounds the nTrace argument of TraceChromatogram and TraceName.
        /// </summary>
        int TraceCount { get; }					// Retuns Trace (UV) chromatogram (traces) count
									
        string DatasetName { get; }				// Returns the Dataset neme
        string AnalysisDateTime { get; }		// Returns either the Analysis or Acquisition Start Date & time
        string InstrumentDescription { get; }	// Returns "Serial No" as a instrument description property
												   

        /// <summary>
        /// Functions
        /// </summary>
        bool Open(string filePath);
        /// <summary>
        /// After Close, the other members are not expected to return file data.
        /// </summary>
        void Close();
        string FunctionName(int nFunction);
        FunctionMSType FunctionType(int nFunction);
        FunctionMSMSType FunctionTypeMSMS(int nFunction);
        FunctionPolarity FunctionPolarityType(int nFunction);
        bool FunctionIsProfile(int nFunction);
        int FunctionMSOrder(int nFunction);
        int FunctionDimensionality(int nFunction);
        /// <summary>
        /// Frame methods apply only to functions where this returns true, as with ion-mobility
        /// data.
        /// </summary>
        bool FunctionHasFrames(int nFunction);
        IChromatogram TIC(int nFunction);
        IChromatogram BPC(int nFunction);
        double[] RetentionTimes(int nFunction);
        double RetentionTime(int nFunction, int nSpectrum);
        /// <summary>
        /// Takes a frame index, not a spectrum index, within the given function.
        /// </summary>
        double[] FrameScanTimes(int nFunction, int nFrame);
        /// <summary>
        /// The second argument is a spectrum index or, for framed functions, a frame index.
        /// </summary>
        double[] SpectrumMZRange(int nFunction, int nSpecOrFrame);
        double[] FrameTimeRange(int nFunction, int nFrame);
        double[] AbundanceRange(int nFunction, int nSpecOrFrame);
        int SpectrumCount(int nFunction);
        int FrameSpectrumCount(int nFunction, int nFrame);
        IMSSpectrum SpectrumByIndex(int nFunction, int nSpectrum);
        IMSSpectrum FrameSpectrumByIndex(int nFunction, int nFrame, int nSpectrum);
	    string IonizationMethod(int nFunction);
        IChromatogram TraceChromatogram(int nTrace);
        string TraceName(int nTrace);
        IDADSpectrum DiodeArraySpectrum(int nSpectrum);
    }

    /// <summary>
    /// Extends the original interface under a separate GUID so existing COM clients of the first
    /// interface keep working.
    /// </summary>
    [Guid("02C4400B-D439-4954-BF8B-F53FCC8CD22B")]
    public interface IAgilentDACReader2 : IAgilentDACReader
    {
        double[] AcquiredMZRange(int nFunction);
    }
}
