/*
 * Holds one diode array spectrum as parallel wavelength and absorbance arrays, along with the
 * retention time and index range it covers. Setting Count allocates both arrays at once, while
 * assigning an array property replaces only that array.
 */
using System;
using System.Runtime.InteropServices;

namespace JaldaRen
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("D1105191-DA68-37D6-8884-5D50EA8843CE")]
    public class DADSpectrum : IDADSpectrum
    {
        private double[] wavelengths;
        private double[] absorbances;

        #region IDADSpectrum-Implmentations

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

        public int Count
        {
            get
            {
                // Count reads only the wavelength array's length.
                if (wavelengths == null)
                {
                    return 0;
                }

                return wavelengths.Length;
            }
            set
            {
                // A positive value allocates fresh zero-filled arrays of that length for both and
                // drops prior data; zero or negative leaves both untouched.
                if (value > 0)
                {
                    wavelengths = new double[value];
                    absorbances = new double[value];
                }
            }
        }

        public double[] WavelengthArray
        {
            get
            {
                return wavelengths;
            }
            set
            {
                // Keeps the reference itself rather than a copy, so later edits by the caller show
                // through this property.
                wavelengths = value;
            }
        }

        public double[] AbsorbanceArray
        {
            get
            {
                return absorbances;
            }
            set
            {
                absorbances = value;
            }
        }

        #endregion
    }
}
