using System;
using System.Runtime.InteropServices;

namespace JaldaRen
{
    /// <summary>
    /// Read-only view of one diode-array spectrum returned to COM clients.
    /// </summary>
    [Guid("D8D753E8-DFA9-42F8-A01F-394FD879E467")]
    public interface IDADSpectrum
    {
        int Count { get; }                     // Returns number of data points ";	# of data pairs
        /// <summary>
        /// Parallel to AbsorbanceArray; both have Count entries.
        /// </summary>
        double[] WavelengthArray { get; }     // Returns [out] x axis data points
        double[] AbsorbanceArray { get; }     // Returns [out] y axis data points
        double StartRT { get; }    // returns start retention time 
        double EndRT { get; }      // return end retention time
        int StartIndex { get; }    // returns start index
        int EndIndex { get; }		// returns end index
    }
}
