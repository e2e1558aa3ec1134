/*
 * Opens a data file with the Jms.IO.Axel profile reader, falls back to the centroid reader when
 * that fails, and then caches one Function per function the open reader can switch to, with its
 * scan count, retention times in minutes and TIC. Dataset metadata such as description and ion
 * mode is copied from the reader during that load. Queries find a cached Function by list
 * position; SpectrumByIndex switches the open reader to that function's own index and reads one
 * scan. Open closes any earlier file first, and Close releases whichever reader is open and clears
 * the cache.
 */
using System.Linq;
using System.Runtime.InteropServices;
using Jms.IO.Axel;
using System.Collections.Generic;
using System;

namespace PrilaRia
{

    [ClassInterface(ClassInterfaceType.None)]
    public class SAJEOLmsAxelDataReader : ISAJEOLmsAxelDataReader
    {
        /// <summary>
        /// File name without directory, set by Open only after a reader has opened the file.
        /// </summary>
        private string mPath = "";
        private string mAcqTime = "";
        private string mDescription = "";
        private string mIonizationMode = "";
        private string mCIGas = "";
        /// <summary>
        /// Which reader opened the file; Open first calls Close, which sets both false, then sets
        /// exactly one true on success, so these initial values are replaced before any use.
        /// </summary>
        private bool mbHasProfileData = true;
        private bool mbHasCentroidData = true;

        /// <summary>
        /// Cached functions in load order; the list position is the index callers pass, while
        /// Function.Index keeps the reader's own function number, which differs once ChangeFunction
        /// has failed for an earlier function.
        /// </summary>
        private List<Function> mFcns = new List<Function>();
        private void AddFunction(Function fcn) { mFcns.Add(fcn); }

        private bool mbIsOpen = false;
        /// <summary>
        /// After Open at most one of these is non-null: the profile reader if it opened the file,
        /// otherwise the centroid reader.
        /// </summary>
        private ProfileReader mProfileReader = null;
        private CentroidReader mCentroidReader = null;

        /// <summary>
        /// Copies the first SpectrumCount entries and divides each retention time by 60, e.g. 90.0
        /// becomes 1.5 minutes. SpectrumCount must be set before the call, and both source arrays
        /// need at least that many elements.
        /// </summary>
        private void CopyTICArrays(Function fcn, double[] rts, double[] intys)
        {
            int n = fcn.SpectrumCount;
            fcn.rts = new double[n];
            fcn.ticIntys = new double[n];
            for (int i = 0; i < n; ++i)
            {
                fcn.rts[i] = rts[i] / 60.0;
                fcn.ticIntys[i] = intys[i];
            }
        }
        /// <summary>
        /// Rebuilds the function cache from whichever reader is open, profile first. A function
        /// whose ChangeFunction fails is skipped, so the ones after it move down one list position.
        /// Description, acquisition time, ion mode and CI gas are overwritten for each loaded
        /// function, so the last one loaded supplies the dataset values.
        /// </summary>
        private bool ReadFunctionsAndMetadata()
        {
            bool bOk = false;

            mFcns.Clear();

            if (mbIsOpen)
            {
                string strMsg = "";

                if (mbHasProfileData)
                {
                    var n = mProfileReader.NumFunctions;
                    for (int i = 0; i < n; ++i)
                    {
                        // The scan count, arrays and metadata read below are taken after switching
                        // the reader to function i.
                        if (mProfileReader.ChangeFunction(i, ref strMsg) == true)
                        {
                            // create a new GALVIVEXFunction object
                            Function fcn = new Function(i);

                            fcn.IsProfile = true;
                            fcn.SpectrumCount = mProfileReader.NumScans;
                            CopyTICArrays(fcn, mProfileReader.RetentionArray, mProfileReader.TicArray);

                            mDescription = mProfileReader.Metadata.Description;
                            mAcqTime = mProfileReader.Metadata.AcquiredDateTime;
                            // Polarity comes from the ion-mode text: a '+' anywhere makes it
                            // positive, otherwise a '-' makes it negative, otherwise it keeps the
                            // unknown value from the constructor; e.g. "ESI+" gives positive, and
                            // text with both signs gives positive.
                            string strIonMode = mIonizationMode = mProfileReader.Metadata.IonizationMode;
                            mCIGas = mProfileReader.Metadata.CIGas;

                            fcn.IonModeName = strIonMode;
                            if(strIonMode.Contains("+"))
                                fcn.Polarity = FunctionPolarity.ePositive;
                            else if(strIonMode.Contains("-"))
                                fcn.Polarity = FunctionPolarity.eNegative;


                            AddFunction(fcn);
                        }
                    }
                }
                else if (mbHasCentroidData)
                {
                    // Same steps as the profile branch, except that functions are marked as
                    // centroid.
                    var n = mCentroidReader.NumFunctions;
                    for (int i = 0; i < n; ++i)
                    {
                        if (mCentroidReader.ChangeFunction(i, ref strMsg) == true)
                        {
                            // create a new GALVIVEXFunction object
                            Function fcn = new Function(i);

                            fcn.IsProfile = false;
                            fcn.SpectrumCount = mCentroidReader.NumScans;
                            CopyTICArrays(fcn, mCentroidReader.RetentionArray, mCentroidReader.TicArray);

                            mDescription = mCentroidReader.Metadata.Description;
                            mAcqTime = mCentroidReader.Metadata.AcquiredDateTime;
                            string strIonMode = mIonizationMode = mCentroidReader.Metadata.IonizationMode;
                            mCIGas = mCentroidReader.Metadata.CIGas;

                            fcn.IonModeName = strIonMode;
                            if (strIonMode.Contains("+"))
                                fcn.Polarity = FunctionPolarity.ePositive;
                            else if (strIonMode.Contains("-"))
                                fcn.Polarity = FunctionPolarity.eNegative;


                            AddFunction(fcn);
                        }
                    }
                }
            }
            return bOk;
        }

        // Constructor
        public SAJEOLmsAxelDataReader(string filePath)
        {
            // Construction succeeds only for a file that one of the two readers can open;
            // otherwise the constructor throws.
            bool bOk = Open(filePath);
            if (!bOk)
            {
                throw new NullReferenceException();
            }
        }

        // Inherited properties
        public int FunctionCount { get { return mFcns.Count; } }
        public string DatasetName { get { return mPath; } }
        public string AnalysisDateTime { get { return mAcqTime; } }
        public string Description { get { return this.mDescription; } }
        public string IonizationMode { get { return this.mIonizationMode; } }
        public string CIGas { get { return this.mCIGas; } }


        // Inherited methods
        public bool Open(string filePath)
        {
            bool bOk = false;

            // Close sets both reader fields to null and clears the cache, so the branches below
            // start from no reader and no functions.
            this.Close();

            if (mProfileReader == null)
            {
                // profile
                mProfileReader = new ProfileReader();
                if (mProfileReader != null)
                {
                    string strMsg = "";

                    bOk = mProfileReader.OpenFile(filePath, ref strMsg);
                    if (bOk == true)
                    {
                        mbIsOpen = true;
                        mbHasProfileData = true;
                        mbHasCentroidData = false;
                    }
                }
                // A reader that failed to open is dropped, so Close and SpectrumByIndex only see a
                // reader that holds the file.
                if (bOk == false)
                {
                    mProfileReader = null;
                }
            }

            // The centroid reader is tried only when the profile reader did not open the file.
            if (bOk == false && mCentroidReader == null)
            {
                mCentroidReader = new CentroidReader();
                if(mCentroidReader != null)
                {
                    string strMsg = "";
                    bOk = mCentroidReader.OpenFile(filePath, ref strMsg);

                    if(bOk == true)
                    {
                        mbIsOpen = true;
                        mbHasProfileData = false;
                        mbHasCentroidData = true;
                    }
                }
                if(bOk == false)
                {
                    mCentroidReader = null;
                }
            }

            // now load other arrays
            if (bOk == true)
            {
                mPath = System.IO.Path.GetFileName(filePath);
                // The function list and dataset metadata are filled as side effects; the method's
                // return value is not used.
                ReadFunctionsAndMetadata();
            }

            return bOk;
        }

        /// <summary>
        /// Calling this with nothing open only resets the flags and clears the already empty list.
        /// </summary>
        public void Close()
        {
            // cleanup
            if (mProfileReader != null)
            {
                mProfileReader.CloseFile();
                mProfileReader = null;
            }
            if (mCentroidReader != null)
            {
                mCentroidReader.CloseFile();
                mCentroidReader = null;
            }
            mbIsOpen = false;
            mbHasProfileData = false;
            mbHasCentroidData = false;
            mFcns.Clear();
        }

        /// <summary>
        /// An out-of-range index gives an empty string instead of throwing.
        /// </summary>
        public string FunctionName(int nFunction)
        {
            if (nFunction >= 0 && nFunction < mFcns.Count)
                return mFcns[nFunction].Name;
            return "";
        }

        /// <summary>
        /// Returns eMS for every index, valid or not.
        /// </summary>
        public FunctionMSType FunctionType(int nFunction)
        {
            return FunctionMSType.eMS;
        }

        /// <summary>
        /// Returns eNone for every index, valid or not.
        /// </summary>
        public FunctionMSMSType FunctionTypeMSMS(int nFunction)
        {
            return FunctionMSMSType.eNone;
        }

        /// <summary>
        /// The polarity taken from the function's ion mode; unknown for an out-of-range index.
        /// </summary>
        public FunctionPolarity FunctionPolarityType(int nFunction)
        {
            return (nFunction >= 0 && nFunction < mFcns.Count) ? mFcns[nFunction].Polarity : FunctionPolarity.ePolarityUnknown;
        }

        public bool FunctionIsProfile(int nFunction)
        {
            return (nFunction >= 0 && nFunction < mFcns.Count) ? mFcns[nFunction].IsProfile : false;
        }

        /// <summary>
        /// Returns 1 for every index, the same order each cached Function has from its constructor
        /// default.
        /// </summary>
        public int FunctionMSOrder(int nFunction)
        {
            return 1;
        }

        public long SpectrumCount(int nFunction)
        {
            // 0 for an out-of-range index; the cached int count is widened to long.
            return (nFunction >= 0 && nFunction < mFcns.Count) ? mFcns[nFunction].SpectrumCount : 0;
        }


        /// <summary>
        /// Returns null for an out-of-range index or when the reader cannot switch function or read
        /// the scan. The reader is switched to the function's own reader index, which differs from
        /// the list position when a function was skipped while loading.
        /// </summary>
        public IMSSpectrum SpectrumByIndex(int nFunction, int nSpectrum)
        {
            MSSpectrum result = null;
            if (nFunction >= 0 && nFunction < this.FunctionCount
                && nSpectrum >= 0 && nSpectrum < SpectrumCount(nFunction))
            {

                // Uses whichever reader Open kept; spectra from the profile reader are marked as
                // not centroid.
                if(mProfileReader != null)
                {
                    string strMsg = "";
                    if (
                        mProfileReader.ChangeFunction(mFcns[nFunction].Index, ref strMsg)
                        && mProfileReader.ReadSpectrum(nSpectrum, ref strMsg)
                        )
                    {
                        // Build a spectrum object
                        result = new MSSpectrum();
                        result.IsCentroid = false;
                        // Setting Count allocates both arrays at this length before the
                        // point-by-point copy; a length of 0 leaves them null, so Count stays 0
                        // and the loop does nothing.
                        result.Count = (int)mProfileReader.NumPointsSpectrum;

                        long n = result.Count;
                        for (int i = 0; i < n; ++i)
                        {
                            result.MassArray[i] = mProfileReader.SpectrumMzArray[i];
                            result.IntensityArray[i] = mProfileReader.SpectrumIntensityArray[i];
                        }
                    }
                }
                else if (mCentroidReader != null)
                {
                    string strMsg = "";
                    if (
                        mCentroidReader.ChangeFunction(mFcns[nFunction].Index, ref strMsg)
                        && mCentroidReader.ReadSpectrum(nSpectrum, ref strMsg)
                        )
                    {
                        // Build a spectrum object
                        result = new MSSpectrum();
                        result.IsCentroid = true;
                        result.Count = (int)mCentroidReader.NumPointsSpectrum;

                        long n = result.Count;
                        for (int i = 0; i < n; ++i)
                        {
                            result.MassArray[i] = mCentroidReader.SpectrumMzArray[i];
                            result.IntensityArray[i] = mCentroidReader.SpectrumIntensityArray[i];
                        }
                    }
                }

                if (result != null)
                {
                    // Indices are reported one-based, so spectrum 0 gives StartIndex and EndIndex
                    // 1. The retention time is the cached minute value for that scan, and order,
                    // polarity and scan type are copied from the cached Function rather than from
                    // the scan.
                    result.StartIndex = nSpectrum+1;
                    result.EndIndex = nSpectrum+1;
                    result.StartRT = mFcns[nFunction].rts[nSpectrum];
                    result.EndRT = result.StartRT;
                    result.MSOrder = mFcns[nFunction].MSOrder;
                    result.Polarity = mFcns[nFunction].Polarity;
                    result.ScanType = mFcns[nFunction].ScanType;
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a new chromatogram from the cached minutes and TIC intensities with no reader
        /// call; null for an out-of-range index. A function with zero scans gives Count 0 and null
        /// arrays, since setting Count to 0 allocates nothing.
        /// </summary>
        public IChromatogram TIC(int nFunction)
        {
            Chromatogram result = null;
            if (nFunction >= 0 && nFunction < this.FunctionCount)
            {
                result = new Chromatogram();

                result.Count = mFcns[nFunction].SpectrumCount;
                long n = result.Count;
                for (int i = 0; i < n; ++i)
                {
                    result.RetentionTimeArray[i] = mFcns[nFunction].rts[i];
                    result.IntensityArray[i] = mFcns[nFunction].ticIntys[i];
                }
                // Uses the function's display name, e.g. "TIC: (+) EI+ MS profile".
                result.Description = "TIC: " + mFcns[nFunction].Name;
                result.XAxisUnits = "Minutes";
                result.YAxisUnits = "Abundance";
            }
            return result;
        }

        // Returns a copy of the retention times (minutes) of a function
        public double[] RetentionTimes(int nFunction)
        {
            // Null for an out-of-range index or a function with no scans; otherwise a new array,
            // so a caller changing it leaves the cache as it was.
            if (nFunction >= 0 && nFunction < this.FunctionCount)
            {
                var pts = mFcns[nFunction].SpectrumCount;
                if (pts > 0)
                {
                    double[] rts = new double[pts];
                    for (var i = 0L; i < pts; ++i)
                    {
                        rts[i] = mFcns[nFunction].rts[i];
                    }
                    return rts;
                }
            }
            return null;
        }


    } // class SAJEOLmsAxelDataReader

}
