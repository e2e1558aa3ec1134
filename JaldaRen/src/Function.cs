/*
 * Groups the spectra that share one set of acquisition settings and gives the group a readable
 * label. Equality and hashing use only scan type, polarity, ionization mode, MS order, fragmentor
 * voltage and the profile flag, so functions with matching settings compare equal. The label is
 * built from those settings on first read and then cached. Scan indexes, retention times, TIC and
 * base peak intensities are kept in public lists that callers fill.
 */
using System;
using System.Collections.Generic;
using Agilent.MassSpectrometry.DataAnalysis;
using System.Globalization;

namespace JaldaRen
{
    /// <summary> Represents a scanning function of IMSMS experiments </summary>
    class Function
    {
        /// <summary>
        /// MinMZ and MaxMZ start at zero. Name starts empty, so the label is built the first time
        /// it is read.
        /// </summary>
        public Function(MSScanType sType = MSScanType.Unspecified, IonPolarity pol = IonPolarity.Combined, IonizationMode iMode = IonizationMode.Unknown,
                int msOrder = 1, double fragV = 0.0, bool bIMS = false, bool bProfile = false)
        {
            ScanType = sType;
            Polarity = pol;
            IonMode = iMode;
            MinMZ = 0.0;
            MaxMZ = 0.0;
            MSOrder = msOrder;
            FragmentorVoltage = fragV;
            IsIMS = bIMS;
            IsProfile = bProfile;
            Name = "";
        }

        public static bool operator ==(Function lhs, Function rhs)
        {
            // Two nulls compare equal and one null compares unequal; ReferenceEquals avoids
            // calling this operator again.
            if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null)) { return ReferenceEquals(lhs, rhs); }
            // IsIMS, MinMZ, MaxMZ, Name and the lists are ignored, so an IMS function and a
            // non-IMS one with otherwise equal settings are equal. Voltages are compared exactly.
            return lhs.ScanType == rhs.ScanType && lhs.Polarity == rhs.Polarity && lhs.IonMode == rhs.IonMode
                && lhs.MSOrder == rhs.MSOrder && lhs.FragmentorVoltage == rhs.FragmentorVoltage && lhs.IsProfile == rhs.IsProfile;
        }
        public static bool operator !=(Function lhs, Function rhs) { return !(lhs == rhs); }

        /// <summary>
        /// The as cast yields null for objects that are not a Function, which makes Equals return
        /// false.
        /// </summary>
        public override bool Equals(Object obj) { Function other = obj as Function; return !ReferenceEquals(other, null) && this == other; }
        /// <summary>
        /// Hashes the same six fields that == compares, so equal functions get equal hashes.
        /// </summary>
        public override int GetHashCode() { return HashCode.Combine(ScanType, Polarity, IonMode, MSOrder, FragmentorVoltage, IsProfile); }

        /// <summary>
        /// Each set flag adds its name and a trailing space, in the order below. For example, ESI
        /// plus JetStream gives "ESI JetStream ".
        /// </summary>
        public string IonModeName
        {
            get
            {
                String name = "";
                if (IonMode.HasFlag(IonizationMode.APCI))
                {
                    name += "APCI ";
                }
                if (IonMode.HasFlag(IonizationMode.APPI))
                {
                    name += "APPI ";
                }
                if (IonMode.HasFlag(IonizationMode.EI))
                {
                    name += "EI ";
                }
                if (IonMode.HasFlag(IonizationMode.CI))
                {
                    name += "CI ";
                }
                if (IonMode.HasFlag(IonizationMode.ESI))
                {
                    name += "ESI ";
                }
                if (IonMode.HasFlag(IonizationMode.ICP))
                {
                    name += "ICP ";
                }
                if (IonMode.HasFlag(IonizationMode.JetStream))
                {
                    name += "JetStream ";
                }
                if (IonMode.HasFlag(IonizationMode.MALDI))
                {
                    name += "MALDI ";
                }
                if (IonMode.HasFlag(IonizationMode.Mixed))
                {
                    name += "Mixed ";
                }
                if (IonMode.HasFlag(IonizationMode.MSChip))
                {
                    name += "MSChip ";
                }
                if (IonMode.HasFlag(IonizationMode.NanoESI))
                {
                    name += "NanoESI ";
                }
                // Used only when no checked flag matched.
                if (name.Length == 0) { name += "Unknown "; }

                return name;
            }
        }

        string mName = "";
        public string Name
        {
            get
            {
                // The label is built once and cached. Later changes to settings do not update it
                // unless Name is set back to "".
                if (mName.Length == 0)
                {
                    String name = IonModeName;
                    // Any polarity other than Positive, Combined included, is labelled "(-)".
                    name += (Polarity == IonPolarity.Positive) ? "(+) " : "(-) ";
                    if (IsIMS) { name += "IMS/"; }
                    // An MSOrder below 1 adds no level text.
                    if (MSOrder == 1) { name += "MS "; }
                    else if (MSOrder > 1) { name += "MSn "; }

                    if (this.IsProfile)
                    {
                        name += "profile";
                    }
                    else
                    {
                        name += "centroid";
                    }
                    // ESI, positive, MS1, profile with 175 V gives "ESI (+) MS profile
                    // [Frag=175.0V]". Invariant culture keeps the decimal point.
                    if (FragmentorVoltage > 0.0)
                    {
                        name += " [Frag=" + FragmentorVoltage.ToString("F1", CultureInfo.InvariantCulture) + "V]";
                    }
                    this.mName = name;
                }
                return this.mName;
            }
            set { this.mName = value; }
        }

        public MSScanType ScanType { get; set; }

        public IonPolarity Polarity { get; set; }

        public IonizationMode IonMode { get; set; }

        public double MinMZ { get; set; }

        public double MaxMZ { get; set; }

        public int MSOrder { get; set; }

        public double FragmentorVoltage { get; set; }
        
        public bool IsProfile { get; set; }

        public bool IsIMS { get; set; }

        public bool IsBPCLoaded { get; set; }

        public Int32 SpectrumCount
        {
            get
            {
                // Counts only scanIndexes, so it matches the other lists only while they are
                // filled together.
                return scanIndexes.Count;
            }
        }
        public List<Int32> scanIndexes = new List<Int32>();
        public List<Double> rts = new List<Double>();
        public List<Double> ticIntys = new List<Double>();
        public List<Double> bpIntys = new List<Double>();
    }
}
