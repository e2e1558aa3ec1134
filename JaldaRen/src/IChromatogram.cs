using System;
using System.Runtime.InteropServices;

namespace JaldaRen
{
    /// <summary>
    /// Read-only view given to COM clients; values are filled in by the reader.
    /// </summary>
    [Guid("3D2F92B7-FE74-4B54-B082-606715540FA9")]
    public interface IChromatogram
    {
        int Count { get; }              // Returns size of the chromatogram
        string Description { get; }     // Returns chromatogram description
        string XAxisUnits { get; }      // Returns units of X axis
        string YAxisUnits { get; }      // Returns units of Y axis
        /// <summary>
        /// Only meaningful for fluorescence chromatograms; otherwise these carry whatever the
        /// reader sets.
        /// </summary>
        double StartWavelength { get; }         // Start wavelength for a FLD chromatogram
        double EndWavelength { get; }           // End wavelength for a FLD chromatogram

        /// <summary>
        /// Same length as IntensityArray; index i of each belongs to the same point.
        /// </summary>
        double[] RetentionTimeArray { get; }       // Returns [out] list of X points in given units
        double[] IntensityArray { get; }      // Returns [out] list of Y points in Y axis units
    }
}
