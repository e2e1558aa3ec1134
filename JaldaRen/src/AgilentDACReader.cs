/*
 * Exposes an Agilent MassHunter data folder through the IAgilentDACReader interfaces, using the
 * MIDAC reader for ion-mobility (IMS) data and the MassHunter reader for scans and non-MS device
 * signals. Open probes the folder, opens one or both readers, then groups every scan or frame into
 * Function entries that share acquisition settings, keeping per-function lists of scan indexes,
 * retention times, TIC and base-peak intensities. The public accessors take a function number and
 * a position within that function, and map it through scanIndexes back to a reader scan or a
 * 1-based IMS frame. Close resets all shared state, and Open always calls it first, so one
 * instance can be reopened on another folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Agilent.MassSpectrometry.MIDAC;
using Agilent.MassSpectrometry.DataAnalysis;

namespace JaldaRen
{
    /// <summary>
    /// With ClassInterfaceType.None, COM clients reach this class only through the two interfaces
    /// it implements. No class interface is generated for it.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class AgilentDACReader : IAgilentDACReader2, IAgilentDACReader
    {
        private string mPath;
        private bool mbIsIMSFile;

        /// <summary>
        /// Both flags start true, but Open clears them and then sets them only from the sizes of
        /// MSProfile.bin and MSPeak.bin. BuildMHDACFunctions reads them to decide whether each scan
        /// goes into a centroid function, a profile function, or both.
        /// </summary>
        private bool mbHasProfileData = true;
        private bool mbHasCentroidData = true;

        /// <summary>
        /// At least one of the two readers is non-null after a successful Open. An IMS folder can
        /// have both, because its MassHunter reader may still supply the BPC, trace signals and
        /// diode-array data.
        /// </summary>
        private IMidacImsReader mIMSDataReader;
        private IMidacFileInfo  mIMSFileInfo;
        private IMsdrDataReader mMSDataReader;

        private IBDAMSScanFileInformation mScanFileInfo;

        /// <summary>
        /// Each Function keeps parallel lists (scanIndexes, rts, ticIntys, bpIntys) that share one
        /// position per spectrum. The public spectrum position nSpectrum indexes all four lists.
        /// </summary>
        private List<Function> mFcns = new List<Function>();

        /// <summary>
        /// Position of the diode-array device in the array that GetNonmsDevices returns, or -1 when
        /// none was found. Later DAD calls fetch that array again and index into it with this
        /// value.
        /// </summary>
        private int mDADDeviceIndex = -1;

        /// <summary>
        /// Holds only the signals whose GetSignal call returned data while BuildTraceInformation
        /// ran. A trace number is a position in this list.
        /// </summary>
        private List<ISignalInfo> mTraceSignalInfoList = new List<ISignalInfo>();

        /// <summary>
        /// Cached X values of the DAD's total wavelength chromatogram. It is filled on first use by
        /// GetTWCRetentionTimes and cleared by Close, and each entry is the retention time of one
        /// DAD spectrum.
        /// </summary>
        private double[] mTWCRTs;

        public AgilentDACReader( string filePath )
        {
            // When Open returns false, the constructor throws NullReferenceException. A
            // constructed instance therefore always has at least one reader open.
            if( !Open( filePath ) )
            {
                throw new NullReferenceException();
            }
        }

        public bool IsIMSFile { get { return mbIsIMSFile; } }

        /// <summary>
        /// Merges a scan into the matching function, or appends fcn as a new function. The first
        /// existing entry that compares equal to fcn with == takes the scan, and its m/z range
        /// widens to cover fcn's. For example, a stored 100–1000 merged with an equal fcn of 50–900
        /// becomes 50–1000.
        /// </summary>
        private void AddToFunctions( Function fcn, int index, double rt, double ticInty, double bpInty )
        {
            int nFcn = 0;
            for( ; nFcn < mFcns.Count; nFcn++ )
            {
                if( mFcns[ nFcn ] == fcn )
                {
                    if( fcn.MinMZ < mFcns[ nFcn ].MinMZ )
                    {
                        mFcns[ nFcn ].MinMZ = fcn.MinMZ;
                    }
                    if( fcn.MaxMZ > mFcns[ nFcn ].MaxMZ )
                    {
                        mFcns[ nFcn ].MaxMZ = fcn.MaxMZ;
                    }
                    break;
                }
            }
            // The loop runs to the end only when nothing matched. In that case fcn becomes a new
            // entry at the end of the list, and the scan is recorded there.
            if( nFcn >= mFcns.Count )
            {
                nFcn = mFcns.Count;
                mFcns.Add( fcn );
            }
            // All four lists receive one value here, which keeps them the same length.
            // SpectrumCount and the chromatogram builders rely on that.
            mFcns[ nFcn ].scanIndexes.Add( index );
            mFcns[ nFcn ].rts.Add( rt );
            mFcns[ nFcn ].ticIntys.Add( ticInty );
            mFcns[ nFcn ].bpIntys.Add( bpInty );
        }

        /// <summary>
        /// Makes one function entry per frame from MIDAC frame metadata and merges equal ones
        /// through AddToFunctions. Frames with no frame info or no spectrum details are skipped.
        /// The base-peak intensity is recorded as 0 here and filled later by BPC. The method
        /// returns false when no function was built.
        /// </summary>
        private bool BuildMiDACFunctions()
        {
            IonPolarity polarity = mIMSFileInfo.Polarity;
            bool bHasHiLoFrag = mIMSFileInfo.HasHiLoFragData;
            int nFrames = mIMSFileInfo.NumFrames;
            for( int nFrame = 0; nFrame < nFrames; nFrame++ )
            {
                // The loop counter is 0-based and is stored as the scan index, so every MIDAC call
                // elsewhere adds 1 to a stored index. Frame 1 is stored as scan index 0.
                IMidacFrameInfo frameInfo = mIMSDataReader.FrameInfo( nFrame + 1 ); // IMS frames are 1-based
                if( frameInfo != null )
                {
                    IMidacMsDetailsSpec details = frameInfo.SpectrumDetails;
                    if( details != null )
                    {
                        // A NaN TIC is stored as 0.0, so the TIC chromatogram holds no NaN points.
                        double tic = double.IsNaN( frameInfo.Tic ) ? 0.0 : frameInfo.Tic;
                        IDoubleRange acqTimeRange = frameInfo.AcqTimeRange;
                        double rt = acqTimeRange.Min;
                        // The raw acquisition-time minimum is kept unless the frame's unit
                        // converter can express the range in minutes. In that case the converted
                        // minimum becomes the retention time.
                        if( frameInfo.FrameUnitConverter.Convert( MidacUnits.Minutes, ref acqTimeRange ) )
                        {
                            rt = acqTimeRange.Min;
                        }
                        int msOrder = ( details.MsLevel == MsLevel.MS ) ? 1 : 2;
                        IonizationMode ionMode = details.IonizationMode;
                        MSScanType scanType = details.MsScanType;
                        // In files with high/low fragmentation data, the MS level from the
                        // spectrum details is replaced. High-energy frames become MS order 2 and
                        // all others MS order 1.
                        if( bHasHiLoFrag )
                        {
                            if( details.FragmentationClass == FragmentationClass.HighEnergy )
                            {
                                msOrder = 2;
                            }
                            else
                            {
                                msOrder = 1;
                            }
                        }
                        // Unlike the MassHunter path, the frame's m/z range is stored on the
                        // function right away. AcquiredMZRange therefore only searches scans when
                        // that range is zero or negative.
                        Function fcn = new Function( scanType, polarity, ionMode, msOrder, 0.0, true, true );
                        IDoubleRange mzRange = frameInfo.MzRange;
                        fcn.MinMZ = mzRange.Min;
                        fcn.MaxMZ = mzRange.Max;
                        AddToFunctions( fcn, nFrame, rt, tic, 0.0 );
                    }
                }
            }

            // IsBPCLoaded is cleared so that the first BPC call builds the base-peak values,
            // because 0.0 was stored for every frame.
            int nFcns = mFcns.Count;
            for( int i = 0; i < nFcns; i++ )
            {
                mFcns[ i ].IsBPCLoaded = false;
            }
            return nFcns > 0;
        }

        /// <summary>
        /// Builds functions from MassHunter scan records, using the scan's retention time, TIC and
        /// base-peak intensity. When both profile and centroid data exist, every scan is added
        /// twice. It goes into a centroid function and a profile function whose constructor calls
        /// differ only in the last argument, so each scan index appears in both.
        /// </summary>
        private bool BuildMHDACFunctions()
        {
            mScanFileInfo.IsMultipleSpectraPerScanPresent();
            // TotalScansPresent is cast to int, and scans are requested by 0-based index. Null
            // records are skipped, so a function may hold fewer scans than the file.
            int nScans = (int)mScanFileInfo.TotalScansPresent;
            for( int nScan = 0; nScan < nScans; nScan++ )
            {
                IMSScanRecord scanRecord = mMSDataReader.GetScanRecord( nScan );
                if( scanRecord != null )
                {
                    double tic = scanRecord.Tic;
                    double rt = scanRecord.RetentionTime;
                    double bpInty = scanRecord.BasePeakIntensity;
                    int msOrder = ( scanRecord.MSLevel == MSLevel.MS ) ? 1 : 2;
                    double fragVoltage = scanRecord.FragmentorVoltage;
                    IonPolarity polarity = scanRecord.IonPolarity;
                    IonizationMode ionMode = scanRecord.IonizationMode;
                    MSScanType scanType = scanRecord.MSScanType;
                    if( mbHasCentroidData )
                    {
                        Function centroidFcn = new Function( scanType, polarity, ionMode, msOrder, fragVoltage, false, false );
                        AddToFunctions( centroidFcn, nScan, rt, tic, bpInty );
                    }
                    if( mbHasProfileData )
                    {
                        Function profileFcn = new Function( scanType, polarity, ionMode, msOrder, fragVoltage, false, true );
                        AddToFunctions( profileFcn, nScan, rt, tic, bpInty );
                    }
                }
            }

            // The base-peak values came from the scan records, so every function's BPC is marked
            // ready. BPC then returns these values without reading the stored chromatogram.
            int nFcns = mFcns.Count;
            for( int i = 0; i < nFcns; i++ )
            {
                mFcns[ i ].IsBPCLoaded = true;
            }
            return nFcns > 0;
        }

        /// <summary>
        /// Rebuilds the list of non-MS signals from the MassHunter reader and records the
        /// diode-array device position. It always returns true, and when the reader, file
        /// information or non-MS data is missing it leaves the list empty.
        /// </summary>
        private bool BuildTraceInformation()
        {
            mTraceSignalInfoList.Clear();
            if( mMSDataReader != null )
            {
                IBDAFileInformation fileInfo = mMSDataReader.FileInformation;
                if( ( fileInfo != null ) && fileInfo.IsNonMSDataPresent() )
                {
                    INonmsDataReader nmsReader = mMSDataReader as INonmsDataReader;
                    if( nmsReader != null )
                    {
                        IDeviceInfo[] devices = nmsReader.GetNonmsDevices();
                        if( ( devices != null ) && ( devices.Length > 0 ) )
                        {
                            int nDevice = 0;
                            foreach( IDeviceInfo device in devices )
                            {
                                // mDADDeviceIndex is overwritten for each diode-array device, so
                                // it ends on the last one in the device array. mDADDeviceIndex is
                                // not reset here; Close resets it, and Open calls Close before
                                // this runs.
                                if( device.DeviceType == DeviceType.DiodeArrayDetector )
                                {
                                    mDADDeviceIndex = nDevice;
                                }
                                // Each device is asked for both instrument curves and
                                // chromatograms. A device can therefore add signals of both kinds
                                // to the trace list.
                                foreach( StoredDataType dataType in new StoredDataType[] { StoredDataType.InstrumentCurves, StoredDataType.Chromatograms } )
                                {
                                    ISignalInfo[] signals = nmsReader.GetSignalInfo( device, dataType );
                                    if( ( signals != null ) && ( signals.Length > 0 ) )
                                    {
                                        foreach( ISignalInfo signal in signals )
                                        {
                                            // Each signal is read once here, and only signals that
                                            // return data are kept. TraceCount therefore counts
                                            // readable signals only.
                                            if( nmsReader.GetSignal( signal ) != null )
                                            {
                                                mTraceSignalInfoList.Add( signal );
                                            }
                                        }
                                    }
                                }
                                nDevice++;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Fetches the DAD's total wavelength chromatogram once and caches its X array in mTWCRTs.
        /// Later calls reuse the cache whatever device they pass. It returns true only when the
        /// cached array exists and has at least one point.
        /// </summary>
        private bool GetTWCRetentionTimes( INonmsDataReader piNMSDR, IDeviceInfo dadDevice )
        {
            if( mTWCRTs == null )
            {
                IBDAChromData twc = piNMSDR.GetTWC( dadDevice );
                if( twc != null )
                {
                    mTWCRTs = twc.XArray;
                }
            }
            return ( mTWCRTs != null ) && ( mTWCRTs.Length > 0 );
        }

        /// <summary>
        /// Leaves mMSDataReader null when the MassHunter reader cannot open the folder.
        /// </summary>
        private void OpenMSDataReader( string filePath )
        {
            mMSDataReader = new MassSpecDataReader();
            try
            {
                if( !mMSDataReader.OpenDataFile( filePath ) )
                {
                    mMSDataReader = null;
                }
            }
            catch( System.Exception ) // It can throw if something it opens doesn't work
            {
                mMSDataReader = null;
            }
        }

        /// <summary>
        /// Close runs first, so every field starts from its reset state. The profile and centroid
        /// flags are then set from the AcqData folder before either reader is opened.
        /// </summary>
        public bool Open( string filePath )
        {
            Close();

            // Determine which type of data is present
            mbHasProfileData = false;
            mbHasCentroidData = false;
            // If filePath has no AcqData subfolder, both flags stay false. In that case the
            // MassHunter path adds no functions, so BuildMHDACFunctions returns false and Open
            // closes the reader again.
            DirectoryInfo fileInfo = new DirectoryInfo( Path.Combine( filePath, "AcqData" ) );
            if( fileInfo.Exists )
            {
                FileInfo[] files = fileInfo.GetFiles( "MSProfile.bin");
                if( ( files.Length > 0 ) && ( files[ 0 ].Length > 0 ) )
                {
                    this.mbHasProfileData = true;
                }
                files = fileInfo.GetFiles( "MSPeak.bin");
                if( ( files.Length > 0 ) && ( files[ 0 ].Length > 0 ) )
                {
                    this.mbHasCentroidData = true;
                }
            }

            // Try to open MIDAC first
            if( MidacFileAccess.FileHasImsData( filePath ) )
            {
                // MIDAC is tried first when the folder reports IMS data. If building functions
                // fails, Close resets everything, including mbIsIMSFile, before the MassHunter
                // reader is opened below.
                mIMSDataReader = MidacFileAccess.ImsDataReader( filePath );
                if( mIMSDataReader != null )
                {
                    mPath = filePath;
                    mbIsIMSFile = true;
                    mIMSFileInfo = mIMSDataReader.FileInfo;
                    if( !BuildMiDACFunctions() )
                    {
                        Close();
                    }
                }

                // If it's IMS data, we still might need MH since it can contain TWC, BPC, or profile data.
                OpenMSDataReader( filePath );
                // In the IMS path mPath and mbIsIMSFile are not changed here. The MassHunter
                // reader only supplies scan-file information for InstrumentDescription and data
                // for BPC, traces and DAD spectra.
                if( mMSDataReader != null )
                {
                    mScanFileInfo = mMSDataReader.MSScanFileInformation;
                }
            }
            // Otherwise, use MH
            else
            {
                // Non-IMS folders use MassHunter alone. mPath and the scan-file information are
                // set only after the reader opens.
                OpenMSDataReader( filePath );
                if( mMSDataReader != null )
                {
                    mPath = filePath;
                    mbIsIMSFile = false;
                    mScanFileInfo = mMSDataReader.MSScanFileInformation;
                    if( !BuildMHDACFunctions() )
                    {
                        Close();
                    }
                }
            }

            // The trace list is built for both paths. It stays empty when no MassHunter reader is
            // open.
            BuildTraceInformation();

            // The result depends only on whether a reader is open, not on whether any function was
            // built.
            return ( mIMSDataReader != null ) || ( mMSDataReader != null );
        }

        /// <summary>
        /// Each reader is closed only when non-null, and then every reader, cache and index is
        /// reset. This is why Close can run on an instance that never opened, which is the case
        /// when Open calls it first.
        /// </summary>
        public void Close()
        {
            mPath = "";
            mbIsIMSFile = false;
            mFcns.Clear();
            if( mIMSDataReader != null )
            {
                mIMSDataReader.Close();
            }
            if( mMSDataReader != null )
            {
                mMSDataReader.CloseDataFile();
            }

            mIMSDataReader = null;
            mIMSFileInfo = null;
            mMSDataReader = null;
            mScanFileInfo = null;

            mDADDeviceIndex = -1;
            mTraceSignalInfoList.Clear();

            mTWCRTs = null;
        }
#region Functions
        /// <summary>
        /// Function numbers run from 0 to FunctionCount - 1. Every accessor below returns an empty
        /// or default value for a number outside that range rather than throwing.
        /// </summary>
        public int FunctionCount { get { return mFcns.Count; } }

        public string FunctionName( int nFunction )
        {
            string sFuncName = "";
            if( ( nFunction >= 0 ) && ( nFunction < FunctionCount ) )
            {
                sFuncName = mFcns[ nFunction ].Name;
            }
            return sFuncName;
        }


        /// <summary>
        /// Maps the function's scan type to a broad category. PrecursorIon counts as full MS here
        /// while FunctionTypeMSMS reports it as ePrecursor. NeutralLoss, NeutralGain and any type
        /// not listed return eTypeUnknown.
        /// </summary>
        public FunctionMSType FunctionType( int nFunction )
        {
            if( ( nFunction >= 0 ) && ( nFunction < FunctionCount ) )
            {
                FunctionMSType msType = FunctionMSType.eTypeUnknown;
                switch( mFcns[ nFunction ].ScanType )
                {
                    case MSScanType.Scan:
                    case MSScanType.AllMS:
                    case MSScanType.PrecursorIon:
                        msType = FunctionMSType.eMS; // Full MS
                        break;

                    case MSScanType.HighResolutionScan: // don't ignore zoom scan, even if it really is the same as other functions
                        msType = FunctionMSType.eZoomMS;
                        break;

                    case MSScanType.SelectedIon: // NOTE: This is not correct, but we need to know that SIM scans could be in the ion chromatograms.
                    // TotalIon is grouped with SelectedIon, so both report eSIM.
                    case MSScanType.TotalIon:
                        msType = FunctionMSType.eSIM;
                        break;

                    case MSScanType.MultipleReaction:
                        msType = FunctionMSType.eSIMMSn;
                        break;

                    case MSScanType.ProductIon:
                    case MSScanType.AllMSN:
                        msType = FunctionMSType.eMSn; // MS Possibly-MS-n
                        break;
                }
                return msType;
            }
            return FunctionMSType.eTypeUnknown;
        }

 
        /// <summary>
        /// Reports the MS/MS experiment kind. Types not listed, such as Scan or AllMS, return
        /// eNone.
        /// </summary>
        public FunctionMSMSType FunctionTypeMSMS( int nFunction )
        {
            if( ( nFunction >= 0 ) && ( nFunction < FunctionCount ) )
            {
                FunctionMSMSType msType = FunctionMSMSType.eNone;
                switch( mFcns[ nFunction ].ScanType )
                {
                    case MSScanType.MultipleReaction:
                        msType = FunctionMSMSType.eMultipleReaction;
                        break;

                    case MSScanType.ProductIon:
                        msType = FunctionMSMSType.eProduct;
                        break;

                    case MSScanType.PrecursorIon:
                        msType = FunctionMSMSType.ePrecursor;
                        break;

                    case MSScanType.NeutralLoss:
                        msType = FunctionMSMSType.eNeutralLoss;
                        break;

                    case MSScanType.NeutralGain:
                        msType = FunctionMSMSType.eNeutralGain;
                        break;
                }
                return msType;
            }
            return FunctionMSMSType.eNone;
        }

        /// <summary>
        /// Only the positive, negative and mixed polarities are mapped. Any other polarity value
        /// returns ePolarityUnknown.
        /// </summary>
        public FunctionPolarity FunctionPolarityType( int nFunction )
        {
            if ( ( nFunction >= 0) && ( nFunction < FunctionCount ) )
            {
                FunctionPolarity polarityType = FunctionPolarity.ePolarityUnknown;
                switch( mFcns[ nFunction ].Polarity )
                {
                    case IonPolarity.Positive:
                        polarityType = FunctionPolarity.ePositive;
                        break;

                    case IonPolarity.Negative:
                        polarityType = FunctionPolarity.eNegative;
                        break;

                    case IonPolarity.Mixed:
                        polarityType = FunctionPolarity.eMixed;
                        break;
                }
                return polarityType;
            }
            return FunctionPolarity.ePolarityUnknown;
        }

        public bool FunctionIsProfile( int nFunction )
        {
            if ( ( nFunction >= 0 ) && ( nFunction < FunctionCount ) )
            {
                return mFcns[ nFunction ].IsProfile;
            }
            return false;
        }

        /// <summary>
        /// Returns a new {min, max} array, or null for an invalid function. The lookup below reads
        /// from the MassHunter reader, and once both values are positive they are written back, so
        /// later calls return the stored range without searching.
        /// </summary>
        public double[] AcquiredMZRange( int nFunction )
        {
            double[] mzRange = null;
            if ( ( nFunction >= 0 ) && ( nFunction < FunctionCount ) )
            {
                mzRange = new double[ 2 ];
                double minMZ = mFcns[ nFunction ].MinMZ;
                double maxMZ = mFcns[ nFunction ].MaxMZ;
                // When the function has no stored range (both values are 0 or below), the range is
                // taken from the function's first scan that gives positive values. The result is
                // cached in the function.
                if ( ( minMZ <= 0.0 ) && ( maxMZ <= 0.0 ) )
                {
                    // For each scan in order, the method first tries the scan-range information
                    // found by that scan's retention time. If both values are still 0 or below, it
                    // falls back to the measured mass range of the scan's profile spectrum.
                    foreach( int nScan in mFcns[ nFunction ].scanIndexes )
                    {
                        IMSScanRecord scanRecord = mMSDataReader.GetScanRecord( nScan );
                        if( scanRecord != null )
                        {
                            double curRT = scanRecord.RetentionTime;
                            IBDAMSScanFileInformation fileInfo = mMSDataReader.GetMSScanInformation( curRT );
                            if( fileInfo != null )
                            {
                                minMZ = fileInfo.MzScanRangeMinimum;
                                maxMZ = fileInfo.MzScanRangeMaximum;
                            }
                            if( ( minMZ <= 0.0 ) && ( maxMZ <= 0.0 ) )
                            {
                                // We have to try something else
                                IBDASpecData specData = mMSDataReader.GetSpectrum( nScan, null, null, DesiredMSStorageType.Profile );
                                if( specData != null )
                                {
                                    IRange range = specData.MeasuredMassRange;
                                    if( range != null )
                                    {
                                        minMZ = range.Start;
                                        maxMZ = range.End;
                                    }
                                }
                            }
                        }
                        // The search stops at the first scan where both ends are positive. If no
                        // scan qualifies, the last values tried are returned and nothing is
                        // stored.
                        if( ( minMZ > 0.0 ) && ( maxMZ > 0.0 ) )
                        {
                            mFcns[ nFunction ].MinMZ = minMZ;
                            mFcns[ nFunction ].MaxMZ = maxMZ;
                            break;
                        }
                    }
                }
                mzRange[ 0 ] = minMZ;
                mzRange[ 1 ] = maxMZ;
            }
            return mzRange;
        }

        /// <summary>
        /// Returns one spectrum's m/z range as a new {min, max} array. For IMS files it comes from
        /// frame metadata, and otherwise from the measured mass range of the MassHunter spectrum.
        /// It returns null when an index is out of range or no range is available.
        /// </summary>
        public double[] SpectrumMZRange( int nFunction, int nSpecOrFrame )
        {
            double[] mzRange = null;
            if ( ( nFunction >= 0 ) && ( nFunction < FunctionCount ) &&
                 ( nSpecOrFrame >= 0 ) && ( nSpecOrFrame < mFcns[ nFunction ].SpectrumCount ) )
            {
                int nScan = mFcns[ nFunction ].scanIndexes[ nSpecOrFrame ];

                // In IMS files, frames are like MS files scans
                // FrameInfo is equivalent to Scan Header
                if ( mbIsIMSFile && ( mIMSDataReader != null ) )
                {
                    IMidacFrameInfo frameInfo = mIMSDataReader.FrameInfo( nScan + 1 ); // nScan is 0-based, IMS searches are 1-based
                    if ( frameInfo != null )
                    {
                        IDoubleRange frameMzRange = frameInfo.MzRange;
                        if( frameMzRange != null )
                        {
                            mzRange = new double[ 2 ];
                            mzRange[ 0 ] = frameMzRange.Min;
                            mzRange[ 1 ] = frameMzRange.Max;
                        }
                    }
                }
                else if ( mMSDataReader != null )
                {
                    // Profile functions ask for profile data. Other functions take peak data if
                    // present and otherwise profile data.
                    DesiredMSStorageType dataType = FunctionIsProfile( nFunction ) ? DesiredMSStorageType.Profile : DesiredMSStorageType.PeakElseProfile;
                    IBDASpecData spectrum = mMSDataReader.GetSpectrum( nScan, null, null, dataType );
                    if ( spectrum != null )
                    {
                        IRange massRange = spectrum.MeasuredMassRange;
                        if( massRange != null )
                        {
                            mzRange = new double[ 2 ];
                            mzRange[ 0 ] = massRange.Start;
                            mzRange[ 1 ] = massRange.End;
                        }
                    }
                }
            }
            return mzRange;
        }

        /// <summary>
        /// Returns the drift-time range of one IMS frame, scaled by 1/1000 as the other drift-time
        /// values in this class are. It returns null for non-IMS files, because only the IMS branch
        /// builds an array.
        /// </summary>
        public double[] FrameTimeRange( int nFunction, int nFrame )
        {
            double[] rtRange = null;
            if( ( nFunction >= 0 ) && ( nFunction < FunctionCount ) &&
                ( nFrame >= 0 ) && ( nFrame < mFcns[ nFunction ].SpectrumCount ) )
            {
                if( mbIsIMSFile && ( mIMSDataReader != null ) )
                {
                    int nScan = mFcns[ nFunction ].scanIndexes[ nFrame ];
                    IMidacFrameInfo frameInfo = mIMSDataReader.FrameInfo( nScan + 1 ); // FrameInfo is MIDAC's way to say ScanInfo
                    if( frameInfo != null )
                    {
                        IDoubleRange driftTimeRange = frameInfo.DriftTimeRange;
                        if( driftTimeRange != null )
                        {
                            rtRange = new double[ 2 ];
                            rtRange[ 0 ] = driftTimeRange.Min / 1000.0;
                            rtRange[ 1 ] = driftTimeRange.Max / 1000.0;
                        }
                    }
                }
            }
            return rtRange;
        }

        /// <summary>
        /// Returns {min, max} abundance for one spectrum. IMS frames report their stored abundance
        /// range. MassHunter scans give 0 as the minimum and the record's base-peak intensity as
        /// the maximum.
        /// </summary>
        public double[] AbundanceRange( int nFunction, int nSpecOrFrame )
        {
            double[] abundRange = null;
            if( ( nFunction >= 0 ) && ( nFunction < FunctionCount ) &&
                ( nSpecOrFrame >= 0 ) && ( nSpecOrFrame < mFcns[ nFunction ].SpectrumCount ) )
            {
                int nScan = mFcns[ nFunction ].scanIndexes[ nSpecOrFrame ];

                // In IMS files, frames are like MS files scans
                // FrameInfo is equivalent to Scan Header
                if ( mbIsIMSFile && ( mIMSDataReader != null ) )
                {
                    IMidacFrameInfo frameInfo = mIMSDataReader.FrameInfo( nScan + 1 ); // nScan is 0-based, IMS searches are 1-based
                    if ( frameInfo != null )
                    {
                        IDoubleRange ar = frameInfo.AbundRange;
                        if( ar != null )
                        {
                            abundRange = new double[ 2 ];
                            abundRange[ 0 ] = ar.Min;
                            abundRange[ 1 ] = ar.Max;
                        }
                    }
                }
                else if ( mMSDataReader != null )
                {
                    IMSScanRecord record = mMSDataReader.GetScanRecord( nScan );
                    if( record != null )
                    {
                        abundRange = new double[ 2 ];
                        abundRange[ 0 ] = 0;
                        abundRange[ 1 ] = record.BasePeakIntensity;
                    }
                }
            }
            return abundRange;
        }

        /// <summary>
        /// This is the length of the function's scan index list, the same as the number of
        /// retention times and TIC values it holds.
        /// </summary>
        public int SpectrumCount( int nFunction )
        {
            if ( ( nFunction >= 0 ) && ( nFunction < FunctionCount ) )
            {
                return mFcns[ nFunction ].SpectrumCount;
            }
            return 0;
        }

        /// <summary>
        /// Counts the non-empty drift bins of one IMS frame. This count is the valid range of
        /// nSpectrum for FrameSpectrumByIndex and the length of the array FrameScanTimes returns.
        /// Non-IMS files and bad indexes give 0.
        /// </summary>
        public int FrameSpectrumCount( int nFunction, int nFrame )
        {
            int spectrumCount = 0;
            if ( mbIsIMSFile && ( mIMSDataReader != null ) &&
                 ( nFunction >= 0 ) && ( nFunction < FunctionCount ) &&
                 ( nFrame >= 0 ) && ( nFrame < mFcns[ nFunction ].SpectrumCount ) )
            {
                int nScan = mFcns[ nFunction ].scanIndexes[ nFrame ];
                short[] nonEmptyDriftBins = mIMSDataReader.NonEmptyDriftBins( nScan + 1 );
                if( nonEmptyDriftBins != null )
                {
                    spectrumCount = nonEmptyDriftBins.Length;
                }
            }
        
            return spectrumCount;
        }

        public int FunctionMSOrder( int nFunction )
        {
            if( ( nFunction >= 0 ) && ( nFunction < FunctionCount ) )
            {
                return mFcns[ nFunction ].MSOrder;
            }
            return 0;
        }
        
        /// <summary>
        /// Counts the data axes. Any spectra give the m/z axis, more than one spectrum adds time,
        /// and an IMS file adds drift time. For example, 10 spectra in an IMS file give 3, one
        /// spectrum in a MassHunter file gives 1, and an empty function gives 0.
        /// </summary>
        public int FunctionDimensionality( int nFunction )
        {
            int dim = 0;
            int nSpecs = SpectrumCount( nFunction );
            if( nSpecs > 0 )
            {
                dim ++; // First dimension is m/z
                if ( nSpecs > 1 )
                {
                    dim ++; // Second dimension is time
                }
                if( FunctionHasFrames( nFunction ) )
                {
                    dim ++; // Third dimension is drift time present
                }
            }
            return dim;
        }

        /// <summary>
        /// The answer depends only on the file type, so in an IMS file every function reports
        /// frames, including an out-of-range number.
        /// </summary>
        public bool FunctionHasFrames( int nFunction )
        {
            return IsIMSFile;
        }
#endregion
#region Spectra
        /// <summary>
        /// Returns one spectrum of a function as a new MSSpectrum, or null when an index is out of
        /// range or no data comes back. For IMS files it is the whole frame, summed over drift. For
        /// MassHunter files it is the scan in the storage type that fits the function.
        /// </summary>
        public IMSSpectrum SpectrumByIndex( int nFunction, int nSpectrum )
        {
            if( ( nFunction >= 0 ) && ( nFunction < FunctionCount ) &&
                ( nSpectrum >= 0 ) && ( nSpectrum < SpectrumCount( nFunction ) ) )
            {
                int nScan = mFcns[ nFunction ].scanIndexes[ nSpectrum ];
                if ( mbIsIMSFile && ( mIMSDataReader != null ) )
                {
                    bool bIsCentroid = false;
                    IMidacSpecDataMs specData = null;
                    // The frame spectrum is taken from stored profile total-frame spectra first,
                    // then from peak-detected ones. Failing both, it is summed over the frame's
                    // full drift-bin range with AbundanceMeasure.Sum.
                    if( mIMSDataReader.HasProfileTfsSpectra )
                    {
                        specData = mIMSDataReader.ProfileTotalFrameMs( MidacSpecFormat.Uniform, nScan + 1 ); // nScan is 0-based, IMS searches are 1-based
                        bIsCentroid = false;
                    }
                    else if( mIMSDataReader.HasPeakTfsSpectra )
                    {
                        specData = mIMSDataReader.PeakDetectedTotalFrameMs( nScan + 1, null, false ) as IMidacSpecDataMs; // nScan is 0-based, IMS searches are 1-based
                        bIsCentroid = true;
                    }
                    else
                    {
                        IMidacFrameInfo rangeFrameInfo = mIMSDataReader.FrameInfo( nScan + 1 );
                        if( rangeFrameInfo != null )
                        {
                            IIntRange binRange = rangeFrameInfo.DriftBinRange;
                            if( binRange != null )
                            {
                                DoubleRange db = new DoubleRange( binRange.Min, binRange.Max, MidacUnits.DriftBins );
                                specData = mIMSDataReader.FrameMs( nScan + 1, db, MidacSpecFormat.Uniform, true, AbundanceMeasure.Sum );
                                bIsCentroid = false;
                            }
                        }
                    }
                    if( specData != null )
                    {
                        int nPts = specData.YArray.Length;
                        MSSpectrum ms = new MSSpectrum();
                        ms.Count = nPts;
                        if( nPts > 0 )
                        {
                            Array.Copy( specData.XArray, ms.MassArray, nPts );
                            Array.Copy( specData.YArray, ms.IntensityArray, nPts );
                        }
                        ms.IsCentroid = bIsCentroid;
                        // IMS spectra report the 1-based frame number as their index, while the
                        // MassHunter branch below reports the 0-based scan index.
                        ms.StartIndex = nScan + 1;
                        ms.EndIndex = nScan + 1;
                        ms.StartRT = mFcns[ nFunction ].rts[ nSpectrum ];
                        ms.EndRT = mFcns[ nFunction ].rts[ nSpectrum ];

                        ms.StartDriftTime = 0.0;
                        ms.EndDriftTime = 0.0;
                        bool isSet = false;
                        IDoubleRange[] driftTimeRanges = specData.DriftTimeRanges;
                        if( ( driftTimeRanges != null ) && ( driftTimeRanges.Length > 0 ) )
                        {
                            // The spectrum's own first drift-time range takes priority. isSet
                            // records this so the frame-based conversion below is skipped.
                            ms.StartDriftTime = driftTimeRanges[ 0 ].Min / 1000.0;
                            ms.EndDriftTime = driftTimeRanges[ 0 ].Max / 1000.0;
                            isSet = true;
                        }
                        ms.StartDriftBinIndex = 0;
                        ms.EndDriftBinIndex = 0;
                        IMidacFrameInfo frameInfo = mIMSDataReader.FrameInfo( nScan + 1 );
                        if( frameInfo != null )
                        {
                            IIntRange driftBinRange = frameInfo.DriftBinRange;
                            if( driftBinRange != null )
                            {
                                ms.StartDriftBinIndex = driftBinRange.Min;
                                ms.EndDriftBinIndex = driftBinRange.Max;
                                // If the spectrum has no drift times, the frame's bin range is
                                // converted instead, from milliseconds to seconds.
                                if( !isSet )
                                {
                                    double dMin = ms.StartDriftBinIndex;
                                    double dMax = ms.EndDriftBinIndex;
                                    if( frameInfo.FrameUnitConverter.Convert( MidacUnits.DriftBins, MidacUnits.TimeInMs, ref dMin ) &&
                                        frameInfo.FrameUnitConverter.Convert( MidacUnits.DriftBins, MidacUnits.TimeInMs, ref dMax ) )
                                    {
                                        ms.StartDriftTime = dMin / 1000.0;
                                        ms.EndDriftTime = dMax / 1000.0;
                                    }
                                }
                            }
                        }
                        // MS order, polarity and scan type come from the function, not from the
                        // individual frame.
                        ms.MSOrder = mFcns[ nFunction ].MSOrder;
                        ms.PrecursorMZ = 0.0;
                        ms.Polarity = FunctionPolarityType( nFunction );
                        ms.ScanType = FunctionType( nFunction );

                        // For MS order above 1, the precursor m/z is the midpoint of the last
                        // m/z-of-interest range. For example, a last range of 500.0–501.0 gives
                        // 500.5. With no ranges it stays 0.0.
                        if( ms.MSOrder > 1 )
                        {
                            IDoubleRange[] ranges = specData.MzOfInterestRanges;
                            int nRanges = 0;
                            if( ranges != null )
                            {
                                nRanges = ranges.Length;
                                if( nRanges > 0 )
                                {
                                    IDoubleRange lastRange = ranges[ nRanges - 1 ];
                                    ms.PrecursorMZ = ( lastRange.Min + lastRange.Max ) / 2.0;
                                }
                            }
                        }

                        return ms;
                    }
                }
                else if( mMSDataReader != null )
                {
                    // Profile functions request profile data. Centroid functions take peaks,
                    // falling back to profile only when the folder has MSProfile.bin data, and
                    // otherwise request peaks alone.
                    DesiredMSStorageType cent_prof_pref = FunctionIsProfile( nFunction ) ? DesiredMSStorageType.Profile :
                                                         ( mbHasProfileData ? DesiredMSStorageType.PeakElseProfile : DesiredMSStorageType.Peak );
                    IBDASpecData specData = mMSDataReader.GetSpectrum( nScan, null, null, cent_prof_pref );
                    if ( specData != null )
                    {
                        MSSpectrum ms = new MSSpectrum();
                        int nPts = specData.YArray.Length;
                        ms.Count = nPts;
                        if( nPts > 0 )
                        {
                            Array.Copy( specData.XArray, ms.MassArray, nPts );
                            Array.Copy( specData.YArray, ms.IntensityArray, nPts );
                        }
                        // IsCentroid follows the storage mode actually returned, which can differ
                        // from the requested preference when PeakElseProfile falls back to profile
                        // data.
                        ms.IsCentroid = ( specData.MSStorageMode == MSStorageMode.PeakDetectedSpectrum );
                        ms.StartIndex = nScan;
                        ms.EndIndex = nScan;
                        ms.StartRT = mFcns[ nFunction ].rts[ nSpectrum ];
                        ms.EndRT = mFcns[ nFunction ].rts[ nSpectrum ];
                        ms.StartDriftTime = 0.0;
                        ms.EndDriftTime = 0.0;
                        ms.MSOrder = mFcns[ nFunction ].MSOrder;
                        ms.PrecursorMZ = 0.0;
                        ms.Polarity = FunctionPolarityType( nFunction );
                        ms.ScanType = FunctionType( nFunction );
                        if( ms.MSOrder > 1 )
                        {
                            IRange[] ranges = specData.MZOfInterest;
                            int nRanges = 0;
                            if( ranges != null )
                            {
                                nRanges = ranges.Length;
                                if( nRanges > 0 )
                                {
                                    IRange lastRange = ranges[ nRanges - 1 ];
                                    ms.PrecursorMZ = ( lastRange.Start + lastRange.End ) / 2.0;
                                }
                            }
                        }
                        return ms;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a single drift-bin spectrum from one IMS frame. nSpectrum indexes the frame's
        /// list of non-empty drift bins, not raw bin numbers. It returns null for non-IMS files,
        /// out-of-range indexes or missing data.
        /// </summary>
        public IMSSpectrum FrameSpectrumByIndex( int nFunction, int nFrame, int nSpectrum )
        {
            if( ( nFunction >= 0 ) && ( nFunction < FunctionCount ) &&
                ( nFrame >= 0 ) && ( nFrame < SpectrumCount( nFunction ) ) &&
                mbIsIMSFile && ( mIMSDataReader != null ) )
            {
                int nScan = mFcns[ nFunction ].scanIndexes[ nFrame ];
                short[] nonEmptyDriftBins = mIMSDataReader.NonEmptyDriftBins( nScan + 1 );
                if( nonEmptyDriftBins != null )
                {
                    int nBins = nonEmptyDriftBins.Length;
                    if( ( nSpectrum >= 0 ) && ( nSpectrum < nBins ) )
                    {
                        // The selected bin number is kept as both drift-bin indexes below.
                        // StartIndex and EndIndex instead hold nSpectrum, the position in the
                        // non-empty list.
                        int driftBin = nonEmptyDriftBins[ nSpectrum ];
                        IMidacSpecDataMs specData = mIMSDataReader.FrameMs( nScan + 1, driftBin, MidacSpecFormat.Uniform, true );
                        if( specData != null )
                        {
                            MSSpectrum ms = new MSSpectrum();
                            int nPts = specData.YArray.Length;
                            ms.Count = nPts;
                            Array.Copy( specData.XArray, ms.MassArray, nPts );
                            Array.Copy( specData.YArray, ms.IntensityArray, nPts );
                            ms.IsCentroid = false;
                            ms.StartIndex = nSpectrum;
                            ms.EndIndex = nSpectrum;
                            ms.StartRT = mFcns[ nFunction ].rts[ nFrame ];
                            ms.EndRT = mFcns[ nFunction ].rts[ nFrame ];
                            ms.StartDriftTime = 0.0;
                            ms.EndDriftTime = 0.0;
                            ms.MSOrder = mFcns[ nFunction ].MSOrder;
                            ms.PrecursorMZ = 0.0;
                            ms.Polarity = FunctionPolarityType( nFunction );
                            ms.ScanType = FunctionType( nFunction );
                            IDoubleRange[] driftTimeRanges = specData.DriftTimeRanges;
                            if( ( driftTimeRanges != null ) && ( driftTimeRanges.Length > 0 ) )
                            {
                                ms.StartDriftTime = driftTimeRanges[ 0 ].Min / 1000.0;
                                ms.EndDriftTime = driftTimeRanges[ 0 ].Max / 1000.0;
                            }
                            ms.StartDriftBinIndex = driftBin;
                            ms.EndDriftBinIndex = driftBin;

                            if( ms.MSOrder > 1 )
                            {
                                IDoubleRange[] ranges = specData.MzOfInterestRanges;
                                if( ( ranges != null ) && ( ranges.Length > 0 ) )
                                {
                                    // The last m/z-of-interest range, as in SpectrumByIndex.
                                    IDoubleRange lastRange = ranges[ ranges.Length - 1 ];
                                    ms.PrecursorMZ = ( lastRange.Max + lastRange.Min ) / 2.0;
                                }
                            }
                            return ms;
                        }
                    }
                }
            }
            return null;
        }
#endregion
#region Chromatograms
        /// <summary>
        /// Returns the stored retention times and TIC values as new arrays of the same length. It
        /// returns null for an invalid function or one with no spectra.
        /// </summary>
        public IChromatogram TIC( int nFunction )
        {
            if( ( nFunction >= 0 ) && ( nFunction < FunctionCount ) )
            {
                int nIntys = mFcns[ nFunction ].SpectrumCount;
                if( nIntys > 0 )
                {
                    Chromatogram chrom = new Chromatogram();
                    chrom.RetentionTimeArray = mFcns[ nFunction ].rts.ToArray();
                    chrom.IntensityArray = mFcns[ nFunction ].ticIntys.ToArray();
                    return chrom;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the base-peak chromatogram, building it on first use when IsBPCLoaded is false,
        /// which is only the case for IMS functions. The stored BPC from the MassHunter reader is
        /// tried first. Failing that, each frame's maximum abundance is used. The result is kept on
        /// the function, so later calls return it directly.
        /// </summary>
        public IChromatogram BPC( int nFunction )
        {
            if( ( nFunction >= 0 ) && ( nFunction < FunctionCount ) )
            {
                if( !mFcns[ nFunction ].IsBPCLoaded )
                {
                    // First, try to read in the stored BPC for all times
                    if( mMSDataReader != null )
                    {
                        IBDAChromData bpc = mMSDataReader.GetBPC();
                        if( bpc != null )
                        {
                            int nIntys = bpc.TotalDataPoints;
                            // The stored BPC covers all times. It is used only when its point
                            // count equals this function's spectrum count, so points line up one
                            // to one with the function's retention times; the float intensities
                            // are widened to double.
                            if( nIntys == mFcns[ nFunction ].SpectrumCount )
                            {
                                double[] tempPeaks = new double[ nIntys ];
                                float[] floatYs = bpc.YArray;
                                for( int i = 0; i < nIntys; i++ )
                                {
                                    tempPeaks[ i ] = floatYs[ i ];
                                }

                                mFcns[ nFunction ].bpIntys = tempPeaks.ToList();
                                mFcns[ nFunction ].IsBPCLoaded = true;
                            }
                        }
                    }
                    // We have to calculate the BPC for all free drift time bins, since MIDAC does not
                    // give it to us.
                    if( mbIsIMSFile && ( mIMSDataReader != null ) &&
                        !mFcns[ nFunction ].IsBPCLoaded )
                    {
                        // Each frame's base-peak value is the maximum of its abundance range.
                        // Frames without frame info get 0.0.
                        int nIntys = mFcns[ nFunction ].SpectrumCount;
                        if( nIntys > 0 )
                        {
                            double[] tempPeaks = new double[ nIntys ];
                            for( int i = 0; i < nIntys; i++ )
                            {
                                tempPeaks[ i ] = 0.0;
                                IMidacFrameInfo finfo = mIMSDataReader.FrameInfo( mFcns[ nFunction ].scanIndexes[ i ] + 1 );
                                if( finfo != null )
                                {
                                    tempPeaks[ i ] = finfo.AbundRange.Max;
                                }
                            }
                            
                            mFcns[ nFunction ].bpIntys = tempPeaks.ToList();
                            mFcns[ nFunction ].IsBPCLoaded = true;
                        }
                    }
                }
                if( mFcns[ nFunction ].IsBPCLoaded )
                {
                    Chromatogram chrom = new Chromatogram();
                    chrom.RetentionTimeArray = mFcns[ nFunction ].rts.ToArray();
                    chrom.IntensityArray = mFcns[ nFunction ].bpIntys.ToArray();
                    return chrom;
                }
            }
            return null;
        }
#endregion
#region Acquisition Times
        /// <summary>
        /// Returns a new array of the function's retention times, in the order the scans were
        /// added, or null for an invalid function.
        /// </summary>
        public double[] RetentionTimes( int nFunction )
        {
            if( ( nFunction >= 0 ) && ( nFunction < FunctionCount ) )
            {
                return mFcns[ nFunction ].rts.ToArray();
            }
            return null;
        }

        /// <summary>
        /// An invalid index returns 0 rather than throwing, so callers cannot tell it apart from a
        /// spectrum at time 0.
        /// </summary>
        public double RetentionTime( int nFunction, int nSpectrum )
        {
            if( ( nFunction >= 0 ) && ( nFunction < FunctionCount ) &&
                ( nSpectrum >= 0 ) && ( nSpectrum < SpectrumCount( nFunction ) ) )
            {
                return mFcns[ nFunction ].rts[ nSpectrum ];
            }
            return 0;
        }

        /// <summary>
        /// Returns one arrival time per non-empty drift bin of an IMS frame, in the order
        /// NonEmptyDriftBins gives them. It returns null for non-IMS files, bad indexes, no bins or
        /// a missing unit converter.
        /// </summary>
        public double[] FrameScanTimes( int nFunction, int nFrame )
        {
            if( mbIsIMSFile && ( mIMSDataReader != null ) &&
                ( nFunction >= 0 ) && ( nFunction < FunctionCount ) &&
                ( nFrame >= 0 ) && ( nFrame < SpectrumCount( nFunction ) ) )
            {
                int nScan = mFcns[ nFunction ].scanIndexes[ nFrame ];
                short[] nonEmptyDriftBins = mIMSDataReader.NonEmptyDriftBins( nScan + 1 );
                if( nonEmptyDriftBins != null )
                {
                    IMidacUnitConverter uc = mIMSDataReader.FrameUnitConverter( nScan + 1 );
                    int nScans = nonEmptyDriftBins.Length;
                    if( ( nScans > 0 ) && ( uc != null ) )
                    {
                        double[] arrivalTimes = new double[ nScans ];
                        for( int i = 0; i < nScans; i++ )
                        {
                            // Each bin number is converted to milliseconds and divided by 1000.
                            // For example, a bin that converts to 25.0 ms gives 0.025. If the
                            // conversion fails, the raw bin number is stored instead, unscaled.
                            double arrivalTime = nonEmptyDriftBins[ i ];
                            if( uc.Convert( MidacUnits.DriftBins, MidacUnits.TimeInMs, ref arrivalTime ) )
                            {
                                arrivalTimes[ i ] = arrivalTime / 1000.0; // Return value is in seconds, not milliseconds
                            }
                            else
                            {
                                arrivalTimes[ i ] = nonEmptyDriftBins[ i ];
                            }
                        }
                        return arrivalTimes;
                    }
                }
            }
            return null;
        }
#endregion
#region Experimental Information
        /// <summary>
        /// The IMS file path is preferred. The MassHunter data file name is used only when that
        /// path is empty, so an empty string means neither reader supplied one.
        /// </summary>
        public string DatasetName
        {
            get
            {
                string sFilePath = "";
                if( mbIsIMSFile && ( mIMSFileInfo != null ) )
                {
                    sFilePath = mIMSFileInfo.FilePath;
                }
                if ( ( sFilePath.Length == 0 ) && ( mMSDataReader != null ) )
                {
                    IBDAFileInformation fileInfo = mMSDataReader.FileInformation;
                    if ( fileInfo != null )
                    {
                        sFilePath = fileInfo.DataFileName;
                    }
                }
                return sFilePath;
            }
        }

        /// <summary>
        /// The current time serves as a marker. The MassHunter acquisition time is read only when
        /// no IMS date replaced it, and if neither source supplies a date the current local time is
        /// formatted.
        /// </summary>
        public string AnalysisDateTime
        {
            get
            {
                DateTime now = DateTime.Now;
                DateTime dt = now;
                if( mbIsIMSFile && ( mIMSFileInfo != null ) )
                {
                    dt = mIMSFileInfo.AcquisitionDate;
                }
                if ( ( dt == now ) && ( mMSDataReader != null ) )
                {
                    IBDAFileInformation fileInfo = mMSDataReader.FileInformation;
                    if ( fileInfo != null )
                    {
                        dt = fileInfo.AcquisitionTime;
                    }
                }
                return dt.ToShortDateString() + " " + dt.ToShortTimeString();
            }
        }

        /// <summary>
        /// The IMS instrument name is preferred. Otherwise the name of the device matching the scan
        /// file's device type is used. mScanFileInfo is set only after the MassHunter reader opens,
        /// which is why its check also guards the reader use.
        /// </summary>
        public string InstrumentDescription
        {
            get
            {
                string instName = "";
                if( mbIsIMSFile && ( mIMSFileInfo != null ) )
                {
                    instName = mIMSFileInfo.InstrumentName;
                }
                if ( ( instName.Length == 0 ) && ( mScanFileInfo != null ) )
                {
                    IBDAFileInformation fileInfo = mMSDataReader.FileInformation;
                    if ( fileInfo != null )
                    {
                        DeviceType dvcType = mScanFileInfo.DeviceType;
                        instName = fileInfo.GetDeviceName( dvcType );
                    }
                }
                return instName;
            }
        }

        /// <summary>
        /// Returns the function's ionization mode name, or an empty string for an invalid function.
        /// </summary>
        public string IonizationMethod( int nFunction )
        {
            string ionMode = "";
            if( ( nFunction >= 0 ) && ( nFunction < FunctionCount ) )
            {
                ionMode = mFcns[ nFunction ].IonModeName;
            }
            return ionMode;
        }
#endregion
#region Diode Array Detector
        /// <summary>
        /// True only when BuildTraceInformation found a diode-array device, which requires an open
        /// MassHunter reader with non-MS data.
        /// </summary>
        public bool HasDADData { get { return ( mDADDeviceIndex > -1 ); } }
        /// <summary>
        /// The DAD spectrum count is the length of the cached TWC retention-time array. The first
        /// read forces that array to load, and 0 is returned when there is no DAD, no reader or no
        /// TWC data.
        /// </summary>
        public int DADSpectrumCount
        {
            get {
                int nSpecs = 0;
                if ( ( mDADDeviceIndex > -1 ) && ( mMSDataReader != null ) )
                {
                    INonmsDataReader nmsReader = mMSDataReader as INonmsDataReader;
                    if( nmsReader != null )
                    {
                        IDeviceInfo[] devices = nmsReader.GetNonmsDevices();
                        if( ( devices != null ) && ( devices.Length > 0 ) &&
                            ( mDADDeviceIndex < devices.Length ) &&
                            GetTWCRetentionTimes( nmsReader, devices[ mDADDeviceIndex ] ) ) // Force TWC retention times to be extracted for DAD
                        {
                            nSpecs = mTWCRTs.Length;
                        }
                    }
                }
                return nSpecs;
            }
        }

        /// <summary>
        /// Returns the diode-array spectrum at one TWC retention time, or null. The bounds check
        /// calls DADSpectrumCount, which also fills mTWCRTs before it is indexed below.
        /// </summary>
        public IDADSpectrum DiodeArraySpectrum( int nSpectrum )
        {
            if( ( mDADDeviceIndex < 0 ) || ( nSpectrum < 0 ) || ( nSpectrum >= DADSpectrumCount ) ||
                ( mMSDataReader == null ) )
            {
                return null;
            }
            DADSpectrum spectrum = null;
            INonmsDataReader nmsReader = mMSDataReader as INonmsDataReader;
            if ( nmsReader != null )
            {
                IDeviceInfo[] devices = nmsReader.GetNonmsDevices();
                if ( ( devices != null ) && ( devices.Length > 0 ) && ( mDADDeviceIndex < devices.Length ) )
                {
                    IDeviceInfo dadDevice = devices[ mDADDeviceIndex ];
                    if ( ( dadDevice != null ) && GetTWCRetentionTimes( nmsReader, dadDevice ) ) // Force TWC retention times to be extracted for DAD
                    {
                        // The range has equal start and end, asking for the spectrum at exactly
                        // that time. Only the first spectrum returned is used.
                        IRange rt_range = new MinMaxRange( mTWCRTs[ nSpectrum ], mTWCRTs[ nSpectrum ] );
                        IBDASpecData[] dadData = nmsReader.GetUVSpectrum( dadDevice, rt_range );
                        if( ( dadData != null ) && ( dadData.Length > 0 ) )
                        {
                            IBDASpecData firstScan = dadData[ 0 ];
                            if( firstScan != null )
                            {
                                int nPts = firstScan.TotalDataPoints;
                                spectrum = new DADSpectrum();
                                spectrum.Count = nPts;
                                Array.Copy( firstScan.XArray, spectrum.WavelengthArray, nPts );
                                Array.Copy( firstScan.YArray, spectrum.AbsorbanceArray, nPts );
                                spectrum.StartRT = mTWCRTs[ nSpectrum ];
                                spectrum.EndRT = mTWCRTs[ nSpectrum ];
                                spectrum.StartIndex = nSpectrum;
                                spectrum.EndIndex = nSpectrum;
                            }
                        }
                    }
                }
            }
            return spectrum;
        }

        /// <summary>
        /// Trace numbers run from 0 to TraceCount - 1 over the signals that were readable when the
        /// file was opened.
        /// </summary>
        public int TraceCount { get { return mTraceSignalInfoList.Count; } }

        /// <summary>
        /// Reads one non-MS signal again and copies it into a new Chromatogram with widened
        /// intensities, its description and axis unit names. It returns null for a bad index, a
        /// missing reader or a signal that now returns no data.
        /// </summary>
        public IChromatogram TraceChromatogram( int nTrace )
        {
            if ( ( nTrace < 0 ) || ( nTrace >= mTraceSignalInfoList.Count ) || ( mMSDataReader == null ) )
            {
                return null;
            }
            Chromatogram trace = null;
            ISignalInfo signalInfo = mTraceSignalInfoList[ nTrace ];
            if( signalInfo != null )
            {
                INonmsDataReader nmsReader = mMSDataReader as INonmsDataReader;
                if( nmsReader != null )
                {
                    IBDAChromData chrom = nmsReader.GetSignal( signalInfo );
                    if( chrom != null )
                    {
                        int nPts = chrom.TotalDataPoints;
                        double[] tempPeaks = new double[ nPts ];
                        float[] floatYs = chrom.YArray;
                        for( int i = 0; i < nPts; i++ )
                        {
                            tempPeaks[ i ] = floatYs[ i ];
                        }
                        trace = new Chromatogram();
                        trace.RetentionTimeArray = chrom.XArray;
                        trace.IntensityArray = tempPeaks;
                        trace.Description = chrom.SignalDescription;
                        DataUnit dataUnit;
                        DataValueType typeRead;
                        // The same two out variables are reused for the X and Y axes. Each unit is
                        // turned into text right after its call, before the next call overwrites
                        // it.
                        chrom.GetXAxisInfoChrom( out dataUnit, out typeRead );
                        trace.XAxisUnits = dataUnit.ToString();
                        chrom.GetYAxisInfoChrom( out dataUnit, out typeRead );
                        trace.YAxisUnits = dataUnit.ToString();
                    }
                }
            }
            return trace;
        }

        /// <summary>
        /// Builds a display name from the device name, then " - " and the signal name. The signal
        /// description is appended only when it starts with "Sig=". The name is empty for a bad
        /// index or missing reader.
        /// </summary>
        public string TraceName( int nTrace )
        {
            if ( ( nTrace < 0 ) || ( nTrace >= mTraceSignalInfoList.Count ) || ( mMSDataReader == null ) )
            {
                return "";
            }
            string sName = "";
            ISignalInfo signalInfo = mTraceSignalInfoList[ nTrace ];
            if( signalInfo != null )
            {
                IDeviceInfo dvcInfo = signalInfo.DeviceInformation;
                if( dvcInfo != null )
                {
                    sName = dvcInfo.DeviceName;
                }
                if ( sName.Length > 0 )
                {
                    sName += " - ";
                }
                sName += signalInfo.SignalName;
                INonmsDataReader nmsReader = mMSDataReader as INonmsDataReader;
                if( nmsReader != null )
                {
                    IBDAChromData chrom = nmsReader.GetSignal( signalInfo );
                    if ( chrom != null )
                    {
                        string sDesc = chrom.SignalDescription;
                        if( sDesc.StartsWith( "Sig=" ) )
                        {
                            sName += " - " + sDesc;
                        }
                    }
                }
            }
            if( sName.Length == 0 )
            {
                // A signal with neither a device nor a signal name gets a numbered fallback, such
                // as "Trace 3" for trace 3.
                sName = "Trace " + nTrace.ToString();
            }
            return sName;
        }
#endregion
    }
}
