/*
 * Holds a chromatogram as parallel retention-time and intensity arrays with text labels, returned
 * through IChromatogram; Count reads the retention-time array's length and setting it allocates
 * both arrays.
 */
using System.Runtime.InteropServices;

namespace PrilaRia
{
    [ClassInterface(ClassInterfaceType.None)]
    public class Chromatogram : IChromatogram
    {
        private double[] rts;
        private double[] inties;

        public double[] RetentionTimeArray { set { rts = value; } get { return rts; } }
        public double[] IntensityArray { set { inties = value; } get { return inties; } }

        public int Count
        {
            get
            {
                return (rts == null) ? 0 : rts.Length;
            }
            set
            {
                // Zero or negative leaves the arrays as they are; a positive value replaces both
                // with new zero-filled arrays of that length.
                if (value > 0)
                {
                    rts = new double[value];
                    inties = new double[value];
                }
            }
        }

        public string Description { get; set; }
        public string XAxisUnits { get; set; }
        public string YAxisUnits { get; set; }

    }
}
