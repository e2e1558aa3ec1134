/*
 * Carries one mass spectrum as parallel mass and intensity arrays, with its retention time, scan
 * index range, MS order, precursor m/z, polarity and scan type, returned through IMSSpectrum.
 * Count reads the mass array's length and setting it allocates both arrays.
 */
using System.Runtime.InteropServices;

namespace PrilaRia
{
    [ClassInterface(ClassInterfaceType.None)]
    public class MSSpectrum : IMSSpectrum
    {
        double[] masses;
        double[] inties;
        bool bIsCentroid;

        // Some basic properties
        public double StartRT { get; set; }
        public double EndRT { get; set; }
        public int StartIndex { get; set; }
        public int EndIndex { get; set; }

        public int MSOrder { get; set; }
        public double PrecursorMZ { get; set; }

        public FunctionPolarity Polarity { get; set; }
        public FunctionMSType ScanType { get; set; }

        public int Count
        {
            get { return masses == null ? 0 : masses.Length; }
            set
            {
                // Zero or negative leaves both arrays as they are, so a spectrum with no points
                // keeps null arrays and Count 0.
                if (value > 0)
                {
                    masses = new double[value];
                    inties = new double[value];
                }
            }
        }
        public bool IsCentroid { set { bIsCentroid = value; } get { return bIsCentroid; } }
        public double[] MassArray { set { masses = value; } get { return masses; } }
        public double[] IntensityArray { set { inties = value; } get { return inties; } }

    }

}
