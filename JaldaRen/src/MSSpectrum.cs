/*
 * Holds one mass spectrum as parallel mass and intensity arrays with a centroid flag and scan
 * metadata: retention time, index and drift ranges, MS order, precursor m/z, polarity and scan
 * type. Count allocates both arrays together, while MassArray and IntensityArray swap in
 * caller-supplied arrays one at a time. The other properties are plain stored values with no
 * checks between them.
 */
using System;
using System.Runtime.InteropServices;

namespace JaldaRen
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("D5B732D8-453E-32B1-A61B-BC86CE0FF9EB")]
    public class MSSpectrum : IMSSpectrum
    {
        private double[] masses;
        private double[] inties;
        /// <summary>
        /// Backs IsCentroid and starts as false, so a spectrum is not marked centroid until set.
        /// </summary>
        private bool bIsCentroid;

        #region IMSSpectrum-Implmentations

        public double StartRT
        {
            get;
            set;
        }

        public double EndRT
        {
            get;
            set;
        }

        public int StartIndex
        {
            get;
            set;
        }

        public int EndIndex
        {
            get;
            set;
        }

        public double StartDriftTime
        {
            get;
            set;
        }

        public double EndDriftTime
        {
            get;
            set;
        }

        public int StartDriftBinIndex
        {
            get;
            set;
        }

        public int EndDriftBinIndex
        {
            get;
            set;
        }

        public int MSOrder
        {
            get;
            set;
        }

        public double PrecursorMZ
        {
            get;
            set;
        }

        public FunctionPolarity Polarity
        {
            get;
            set;
        }

        public FunctionMSType ScanType
        {
            get;
            set;
        }

        public int Count
        {
            get
            {
                // Count comes from the mass array only and is 0 before any allocation or
                // assignment.
                if (masses == null)
                {
                    return 0;
                }

                return masses.Length;
            }
            set
            {
                // A positive value replaces both arrays with new zero-filled ones, so Count = 4
                // yields four zero masses and four zero intensities; zero or negative is ignored
                // and keeps existing data.
                if (value > 0)
                {
                    masses = new double[value];
                    inties = new double[value];
                }
            }
        }

        public bool IsCentroid
        {
            get
            {
                return bIsCentroid;
            }
            set
            {
                bIsCentroid = value;
            }
        }

        public double[] MassArray
        {
            get
            {
                return masses;
            }
            set
            {
                // The assigned array is kept by reference, not copied, and its length becomes
                // Count.
                masses = value;
            }
        }

        public double[] IntensityArray
        {
            get
            {
                return inties;
            }
            set
            {
                inties = value;
            }
        }

        #endregion
    }
}
