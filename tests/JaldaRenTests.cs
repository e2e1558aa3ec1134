/*
 * Checks the folder reader on plain MS data. Each test writes MSScan.bin scan headers, MSPeak.bin
 * and optionally MSProfile.bin under AcqData, opens the folder, and compares function grouping,
 * spectra, ranges and chromatograms with values traced from the Scans, Peaks and Profile texts.
 * The shared Open helper is also used by the ion mobility and non-MS tests.
 */
using System;
using System.Linq;
using JaldaRen;
using Xunit;

public class JaldaRenTests
{
    /// <summary>
    /// The six scans differ in MS level, polarity, ionization or the last field, shown as Frag=…V,
    /// except the first and third, so they form five groups.
    /// </summary>
    const string Scans = @"AcquisitionTime | 2026-11-02T09:41:17
Device | QuadrupoleTimeOfFlight | Q-TOF 1
Scan | 0.5 | MS | Scan | Positive | ESI | 175
Scan | 0.6 | MSMS | ProductIon | Positive | ESI | 175 | 300:301 500:501
Scan | 0.7 | MS | Scan | Positive | ESI | 175
Scan | 0.8 | MS | Scan | Negative | ESI | 175
Scan | 0.9 | MS | Scan | Positive | APCI, ESI | 175
Scan | 1.0 | MS | Scan | Positive | ESI | 120
";
    // Scan 2 has no peaks, and only scans 0 and 2 have profile data.
    const string Peaks = "0 | 100:10 200:30\n1 | 150:5 151:1\n3 | 120:7\n4 | 130:8\n5 | 140:9\n";
    /// <summary>
    /// Profile lines, like peak lines, begin with the zero-based index of their scan.
    /// </summary>
    const string Profile = "0 | 99.9:4 100:12 100.1:3\n2 | 150:2 150.1:6\n";

    internal static IAgilentDACReader Open(params string[] namesAndTexts)
    {
        return new ZalriZoDACFileAccess().Open(Temp.DataFolder(namesAndTexts));
    }

    static IAgilentDACReader OpenBoth(string scans = Scans)
    {
        return Open("MSScan.bin", scans, "MSPeak.bin", Peaks, "MSProfile.bin", Profile);
    }

    [Fact]
    public void OpensFolderGroupingScansIntoFunctions()
    {
        string folder = Temp.DataFolder("MSScan.bin", Scans, "MSPeak.bin", Peaks);
        IAgilentDACReader reader = new ZalriZoDACFileAccess().Open(folder);
        Assert.Equal(new[] {
            "ESI (+) MS centroid [Frag=175.0V]", "ESI (+) MSn centroid [Frag=175.0V]", "ESI (-) MS centroid [Frag=175.0V]",
            "APCI ESI (+) MS centroid [Frag=175.0V]", "ESI (+) MS centroid [Frag=120.0V]" },
            Enumerable.Range(0, reader.FunctionCount).Select(reader.FunctionName));
        Assert.Equal(new[] { 0.5, 0.7 }, reader.RetentionTimes(0));

        IAgilentDACReader both = OpenBoth();
        // With profile data as well, each group gives a centroid function followed by its profile
        // function, so five groups become ten and function 1 is the profile twin of function 0.
        Assert.Equal(10, both.FunctionCount);
        Assert.Equal("ESI (+) MS profile [Frag=175.0V]", both.FunctionName(1));
        Assert.Equal(new[] { false, true }, new[] { both.FunctionIsProfile(0), both.FunctionIsProfile(1) });
        Assert.Equal(2, both.SpectrumCount(1));

        // Close empties the reader, and Open on the same object reloads the folder into its five
        // peak-only functions.
        reader.Close();
        Assert.Equal(0, reader.FunctionCount);
        Assert.True(reader.Open(folder));
        Assert.Equal(5, reader.FunctionCount);

        // A folder with no files, an unknown device kind and a missing folder are each expected to
        // end in NullReferenceException.
        Assert.Throws<NullReferenceException>(() => Open());
        Assert.Throws<NullReferenceException>(() => Open("MSScan.bin", "Device | Unknown | x\n", "MSPeak.bin", Peaks));
        Assert.Throws<NullReferenceException>(() => new ZalriZoDACFileAccess().Open("/no/such/folder.d"));
    }

    [Fact]
    public void DescribesFunctions()
    {
        IAgilentDACReader reader = OpenBoth();
        Assert.Equal(FunctionMSType.eMS, reader.FunctionType(0));
        Assert.Equal(FunctionMSMSType.eProduct, reader.FunctionTypeMSMS(2));
        Assert.Equal(new[] { 1, 2 }, new[] { reader.FunctionMSOrder(0), reader.FunctionMSOrder(2) });
        Assert.Equal(FunctionPolarity.ePositive, reader.FunctionPolarityType(0));
        // Function 4 is the centroid function of the negative scan, the third group.
        Assert.Equal(FunctionPolarity.eNegative, reader.FunctionPolarityType(4));
        Assert.Equal(new[] { 2, 1 }, new[] { reader.FunctionDimensionality(0), reader.FunctionDimensionality(2) });
        Assert.False(reader.FunctionHasFrames(0));
        Assert.Equal("APCI ESI ", reader.IonizationMethod(6));
    }

    [Fact]
    public void MapsScanTypesToFunctionTypes()
    {
        string[] types = { "Scan", "ProductIon", "PrecursorIon", "MultipleReaction", "NeutralLoss", "NeutralGain",
            "SelectedIon", "TotalIon", "HighResolutionScan", "AllMS", "AllMSN" };
        // Each line differs only in scan type, so each becomes its own function in the listed
        // order, and the expected arrays below pair with the types index by index.
        IAgilentDACReader reader = Open("MSScan.bin", string.Concat(types.Select(t => $"Scan | 1 | MS | {t} | Positive | ESI | 0\n")),
            "MSPeak.bin", "0 | 100:1\n");
        int[] fcns = Enumerable.Range(0, reader.FunctionCount).ToArray();
        Assert.Equal(new[] {
            FunctionMSType.eMS, FunctionMSType.eMSn, FunctionMSType.eMS, FunctionMSType.eSIMMSn, FunctionMSType.eTypeUnknown,
            FunctionMSType.eTypeUnknown, FunctionMSType.eSIM, FunctionMSType.eSIM, FunctionMSType.eZoomMS, FunctionMSType.eMS,
            FunctionMSType.eMSn }, fcns.Select(reader.FunctionType));
        Assert.Equal(new[] {
            FunctionMSMSType.eNone, FunctionMSMSType.eProduct, FunctionMSMSType.ePrecursor, FunctionMSMSType.eMultipleReaction,
            FunctionMSMSType.eNeutralLoss, FunctionMSMSType.eNeutralGain, FunctionMSMSType.eNone, FunctionMSMSType.eNone,
            FunctionMSMSType.eNone, FunctionMSMSType.eNone, FunctionMSMSType.eNone }, fcns.Select(reader.FunctionTypeMSMS));
    }

    [Fact]
    public void ReadsSpectraAsTheirFunctionAsks()
    {
        IAgilentDACReader reader = OpenBoth();
        IMSSpectrum peaks = reader.SpectrumByIndex(0, 0);
        Assert.Equal(new[] { 100.0, 200 }, peaks.MassArray);
        Assert.Equal(new[] { 10.0, 30 }, peaks.IntensityArray);
        Assert.True(peaks.IsCentroid);
        Assert.Equal(0.5, peaks.StartRT);
        Assert.Equal(FunctionPolarity.ePositive, peaks.Polarity);
        Assert.Equal(FunctionMSType.eMS, peaks.ScanType);
        Assert.Equal(0.0, peaks.PrecursorMZ);

        // Scan 2 has no peaks, so the centroid function's second spectrum is expected from profile
        // data, marked not centroid, with one-based StartIndex 2; without MSProfile.bin the same
        // call is expected to give null.
        IMSSpectrum noPeaks = reader.SpectrumByIndex(0, 1);
        Assert.Equal(new[] { 150.0, 150.1 }, noPeaks.MassArray);
        Assert.False(noPeaks.IsCentroid);
        Assert.Equal(2, noPeaks.StartIndex);

        Assert.Equal(new[] { 99.9, 100, 100.1 }, reader.SpectrumByIndex(1, 0).MassArray);
        Assert.False(reader.SpectrumByIndex(1, 0).IsCentroid);
        // Function 3 is the profile twin of the MSn function, and scan 1 has no profile line, so
        // no spectrum is expected.
        Assert.Null(reader.SpectrumByIndex(3, 0));

        IMSSpectrum msms = reader.SpectrumByIndex(2, 0);
        Assert.Equal(2, msms.MSOrder);
        Assert.Equal(500.5, msms.PrecursorMZ);

        Assert.Equal(new[] { 100.0, 200 }, reader.SpectrumMZRange(0, 0));
        // The abundance range is expected to start at 0, not at the smallest peak, 10, and to end
        // at the largest, 30.
        Assert.Equal(new[] { 0.0, 30 }, reader.AbundanceRange(0, 0));
        Assert.Null(Open("MSScan.bin", Scans, "MSPeak.bin", Peaks).SpectrumByIndex(0, 1));
    }

    [Fact]
    public void AcquiredMZRangeFallsBackToAMeasuredRange()
    {
        // A MzRange record sets the acquired range; without it the profile function is expected to
        // report 99.9 to 100.1, the span of its first scan, and a peak-only function 0 to 0.
        Assert.Equal(new[] { 100.0, 1000 }, ((IAgilentDACReader2)OpenBoth("MzRange | 100 | 1000\n" + Scans)).AcquiredMZRange(0));
        Assert.Equal(new[] { 99.9, 100.1 }, ((IAgilentDACReader2)OpenBoth()).AcquiredMZRange(1));
        Assert.Equal(new[] { 0.0, 0 }, ((IAgilentDACReader2)Open("MSScan.bin", Scans, "MSPeak.bin", Peaks)).AcquiredMZRange(0));
    }

    [Fact]
    public void BuildsTicAndBpc()
    {
        IAgilentDACReader reader = OpenBoth();
        IChromatogram tic = reader.TIC(0);
        Assert.Equal(new[] { 0.5, 0.7 }, tic.RetentionTimeArray);
        // 40 sums scan 0's peaks 10 and 30; scan 2 has no peaks, so its 8 sums the profile points
        // 2 and 6.
        Assert.Equal(new[] { 40.0, 8 }, tic.IntensityArray);
        IChromatogram bpc = reader.BPC(2);
        Assert.Equal(new[] { 0.6 }, bpc.RetentionTimeArray);
        // Function 2 holds only the MSMS scan, whose larger peak is 5.
        Assert.Equal(new[] { 5.0 }, bpc.IntensityArray);
    }

    [Fact]
    public void ReadsRetentionTimes()
    {
        IAgilentDACReader reader = OpenBoth();
        Assert.Equal(new[] { 0.5, 0.7 }, reader.RetentionTimes(1));
        Assert.Equal(0.7, reader.RetentionTime(1, 1));
        // Function 1 has two scans, so index 2 is expected to give 0.
        Assert.Equal(0.0, reader.RetentionTime(1, 2));
    }

    [Fact]
    public void ReadsFileInformation()
    {
        string folder = Temp.DataFolder("MSScan.bin", Scans, "MSPeak.bin", Peaks);
        IAgilentDACReader reader = new ZalriZoDACFileAccess().Open(folder);
        DateTime acquired = new DateTime(2026, 11, 2, 9, 41, 17);
        Assert.Equal(folder, reader.DatasetName);
        // The expected text is the current culture's short date and short time joined by a space.
        Assert.Equal(acquired.ToShortDateString() + " " + acquired.ToShortTimeString(), reader.AnalysisDateTime);
        Assert.Equal("Q-TOF 1", reader.InstrumentDescription);
        Assert.False(reader.IsIMSFile);
    }

    [Fact]
    public void OutOfRangeIndexesGiveEmptyAnswers()
    {
        // Function 0 has two spectra, so spectrum index 2 is out of range, and the frame queries
        // give empty answers because this data has no frames.
        IAgilentDACReader reader = OpenBoth();
        Assert.Equal("", reader.FunctionName(10));
        Assert.Equal(FunctionMSType.eTypeUnknown, reader.FunctionType(-1));
        Assert.Equal(FunctionMSMSType.eNone, reader.FunctionTypeMSMS(10));
        Assert.Equal(FunctionPolarity.ePolarityUnknown, reader.FunctionPolarityType(10));
        Assert.Equal(0, reader.FunctionMSOrder(10));
        Assert.Equal(0, reader.FunctionDimensionality(10));
        Assert.Null(reader.SpectrumByIndex(0, 2));
        Assert.Null(reader.SpectrumMZRange(0, 2));
        Assert.Null(reader.AbundanceRange(10, 0));
        Assert.Null(reader.TIC(10));
        Assert.Null(reader.BPC(-1));
        Assert.Null(reader.RetentionTimes(10));
        Assert.Null(((IAgilentDACReader2)reader).AcquiredMZRange(10));
        Assert.Null(reader.FrameScanTimes(0, 0));
        Assert.Null(reader.FrameTimeRange(0, 0));
        Assert.Equal(0, reader.FrameSpectrumCount(0, 0));
    }
}
