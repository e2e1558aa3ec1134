/*
 * Holds one chromatogram as parallel retention time and intensity arrays, plus a description, axis
 * units and a wavelength range, exposed to COM clients through IChromatogram. Callers either set
 * Count to allocate both arrays together or assign each array directly.
 */
using System;
using System.Runtime.InteropServices;

namespace JaldaRen
{
    /// <summary>
    /// With ClassInterfaceType.None, COM clients reach this class only through the IChromatogram
    /// members.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("1EC2E7E8-4A01-350D-B433-F2E21D64F093")]
    public class Chromatogram : IChromatogram
    {
        private double[] rts;    // Retention time in units of minutes
        private double[] inties; 

        #region IChromatogram-Implmentations

        public int Count
        {
            get
            {
                // Count comes from the retention time array alone and is 0 until that array
                // exists.
                if (rts == null) return 0;

                return rts.Length;
            }
            set
            {
                // A positive value replaces both arrays with new zero-filled ones and discards
                // earlier data, so Count = 3 gives two arrays of {0, 0, 0}; zero or negative
                // values are ignored.
                if (value > 0)
                {
                    rts = new double[value];
                    inties = new double[value];
                }
            }
        }

        public string Description
        {
            get;
            set;
        }

        public string XAxisUnits
        {
            get;
            set;
        }

        public string YAxisUnits
        {
            get;
            set;
        }

        public double StartWavelength
        {
            get;
            set;
        }

        public double EndWavelength
        {
            get;
            set;
        }

        public double[] RetentionTimeArray
        {
            get
            {
                return rts;
            }
            set
            {
                // Stores the caller's array reference, so Count then follows its length; the
                // intensity array is not resized to match.
                rts = value;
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
