using System;
using System.Runtime.InteropServices;

namespace JaldaRen
{
    /// <summary>
    /// Read-only view of one mass spectrum, which may span a retention-time range and, for
    /// ion-mobility data, a drift range.
    /// </summary>
    [Guid("5396528B-7457-49E0-AAFA-7BC849CDCFBF")]
    public interface IMSSpectrum
    {
        int Count { get; }						// Returns number of data pairs ";	# of data pairs
        bool IsCentroid { get; }				// Returns true if spectrum is in centroid mode
        /// <summary>
        /// Parallel to IntensityArray; both hold Count entries.
        /// </summary>
        double[] MassArray { get; }     // Returns [out] x axis data points
        double[] IntensityArray { get; }      // Returns [out] y axis data points

        double StartRT { get; }	    // Returns start Retention time
        double EndRT { get; }			// Returns End Retention time
        int StartIndex { get; }					// Returns start index
        int EndIndex { get; }					// Returns end index
        /// <summary>
        /// Drift values apply to ion-mobility spectra only and are 0 otherwise.
        /// </summary>
        double StartDriftTime { get; }	// Start drift time for IMS data, s0 for non IMS
        double EndDriftTime { get; }		// End drift time for IMS data, s0 for non IMS
        int StartDriftBinIndex { get; }		// Start data bin index for IMS data, 0 for non IMS
        int EndDriftBinIndex { get; }			// End data bin index for IMS data, 0 for non IMS
        int MSOrder { get; }					// MS order - 1 for all non MS/MS data
        double PrecursorMZ { get; }			// precursor M/Z  0.0 for non MS/MS data
        FunctionPolarity Polarity { get; }		// Polarity of this data
        FunctionMSType ScanType { get; }
    }
}
