/*
 * Describes one acquisition function: its scan type, polarity, MS order, profile flag and spectrum
 * count, plus the retention-time and TIC arrays the reader fills while loading. Equality and
 * hashing look only at scan type, polarity, MS order and profile flag. Name builds and stores a
 * display label from these fields when none was set.
 */
using System;

namespace PrilaRia
{
    class Function
    {
        private int mnScans = 0;
        /// <summary>
        /// Retention times in minutes (the reader's values divided by 60), with ticIntys holding
        /// the total-ion intensity at the same position; both are sized to SpectrumCount by the
        /// reader.
        /// </summary>
        public double[] rts;
        public double[] ticIntys;
        private string mName = "";
        private string mIonModeName = "";

        /// <summary>
        /// Only the index is required; the m/z range starts at 0 to 0 and Name starts empty, so the
        /// first read of Name builds a default label.
        /// </summary>
        public Function(
            int index, 
            FunctionMSType sType = FunctionMSType.eTypeUnknown,
            FunctionPolarity pol = FunctionPolarity.ePolarityUnknown, 
            int msOrder = 1, bool bProfile = false
        )
        {
            Index = index;
            ScanType = sType;
            Polarity = pol;
            MinMZ = 0.0;
            MaxMZ = 0.0;
            MSOrder = msOrder;
            IsProfile = bProfile;
            Name = "";
        }

        // Index
        public int Index { get; set; }
        public FunctionMSType ScanType { get; set; }
        public FunctionPolarity Polarity { get; set; }
        public double MinMZ { get; set; }
        public double MaxMZ { get; set; }
        public int MSOrder { get; set; }
        public bool IsProfile { get; set; }

        public bool IsBPCLoaded { get; set; }
        // not to be stored, but used to keep TIC and BPC separate
        public int SpectrumCount { get { return mnScans; } set { this.mnScans = value; } }
        public string IonModeName { get { return mIonModeName; } set { this.mIonModeName = value; } }

        // Equality operators
        public static bool operator ==(Function lhs, Function rhs)
        {
            // When either side is null they are equal only if both are, which keeps the field
            // comparisons below from touching a null object.
            if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null))
                return ReferenceEquals(lhs, rhs);
            // Index, Name, m/z range and spectrum count are ignored, so two functions with the
            // same scan type, polarity, order and profile flag compare equal.
            return (lhs.ScanType == rhs.ScanType) 
                && (lhs.Polarity == rhs.Polarity) 
                && (lhs.MSOrder == rhs.MSOrder)
                && (lhs.IsProfile == rhs.IsProfile);
        }
        public static bool operator !=(Function lhs, Function rhs)
        {
            return !(lhs == rhs);
        }

        // Overridden Function::Equals method
        public override bool Equals(object obj)
        {
            return this == (Function)obj;
        }

        // Overridden Function::GetHashCode method
        public override int GetHashCode()
        {
            // Combines exactly the four fields compared by ==, so functions that compare equal
            // also hash alike.
            return HashCode.Combine(ScanType, Polarity, MSOrder, IsProfile);
        }


        public string Name
        {
            set { mName = value; }
            get
            {
                // An empty name builds a label from polarity, ion mode, order and profile flag;
                // e.g. positive polarity, ion mode "EI+", MSOrder 1 and IsProfile true give "(+)
                // EI+ MS profile". The label is then stored, so later changes to those fields
                // leave it unchanged unless Name is set back to empty.
                if (mName.Length == 0)
                {
                    string sLabel = "";
                    // construct a default display name
                    if (Polarity == FunctionPolarity.ePositive)
                        sLabel += "(+) ";
                    else if (Polarity == FunctionPolarity.eNegative)
                        sLabel += "(-) ";

                    sLabel = sLabel + IonModeName + " ";

                    if (MSOrder == 1)
                        sLabel += "MS ";
                    else if (MSOrder > 1)
                        sLabel += "MSn ";

                    if (IsProfile)
                        sLabel += "profile";
                    else
                        sLabel += "centroid";

                    // store this
                    mName = sLabel;
                }
                return mName;
            }
        }

    } // class Function

}
