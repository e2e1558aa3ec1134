/*
 * Checks the single-file reader of profile or centroid text data. Each test writes a file with
 * Temp.Write, opens it, and compares functions, spectra, TIC and metadata with values from the
 * Profile and Centroid texts. Scan times are written in seconds and expected back in minutes.
 */
using System;
using PrilaRia;
using Xunit;

public class PrilaRiaTests
{
    /// <summary>
    /// Two functions: the first with scans at 60 and 90 seconds, the second with one at 30 seconds.
    /// </summary>
    const string Profile = @"Data | Profile
Description | Caffeine
AcquiredDateTime | 2026-11-02 09:41
IonizationMode | EI+
CIGas | Methane
Function
Scan | 60 | 100:10 101:30
Scan | 90 | 100:20 101:50 102:5
Function
Scan | 30 | 55:7
";
    const string Centroid = "Data | Centroid\nIonizationMode | CI-\nFunction\nScan | 120 | 300.5:40\n";

    static ISAJEOLmsAxelDataReader Open(string text, string name = "run.txt")
    {
        return new SAJEOLmsAxelDataAccess().Open(Temp.Write(name, text));
    }

    [Fact]
    public void OpensProfileElseCentroidClosesAndReopens()
    {
        // A file declaring both kinds is expected to open as profile, while a centroid-only file
        // opens as centroid.
        string path = Temp.Write("both.txt", Profile.Replace("Data | Profile", "Data | Profile, Centroid"));
        ISAJEOLmsAxelDataReader reader = new SAJEOLmsAxelDataAccess().Open(path);
        Assert.True(reader.FunctionIsProfile(0));
        Assert.False(Open(Centroid).FunctionIsProfile(0));

        reader.Close();
        Assert.Equal(0, reader.FunctionCount);
        Assert.Null(reader.SpectrumByIndex(0, 0));
        Assert.True(reader.Open(path));
        Assert.Equal(2, reader.FunctionCount);

        // An undeclared data kind, a malformed scan line before any Function, and a missing file
        // are each expected to end in NullReferenceException.
        Assert.Throws<NullReferenceException>(() => Open("Data | Neither\n"));
        Assert.Throws<NullReferenceException>(() => Open("Data | Profile\nScan | x\n"));
        Assert.Throws<NullReferenceException>(() => new SAJEOLmsAxelDataAccess().Open("/no/such/file"));
    }

    [Fact]
    public void ListsFunctions()
    {
        ISAJEOLmsAxelDataReader reader = Open(Profile);
        Assert.Equal(2, reader.FunctionCount);
        // The name joins the polarity from the ionization mode's trailing sign, the mode, MS and
        // the data kind; with no IonizationMode the polarity is unknown.
        Assert.Equal("(+) EI+ MS profile", reader.FunctionName(0));
        Assert.Equal(2, reader.SpectrumCount(0));
        Assert.Equal(1, reader.SpectrumCount(1));
        Assert.Equal(FunctionPolarity.ePositive, reader.FunctionPolarityType(1));
        Assert.Equal(FunctionMSType.eMS, reader.FunctionType(0));
        Assert.Equal(FunctionMSMSType.eNone, reader.FunctionTypeMSMS(0));
        Assert.Equal(1, reader.FunctionMSOrder(0));

        ISAJEOLmsAxelDataReader centroid = Open(Centroid);
        Assert.Equal("(-) CI- MS centroid", centroid.FunctionName(0));
        Assert.Equal(FunctionPolarity.eNegative, centroid.FunctionPolarityType(0));
        Assert.Equal(FunctionPolarity.ePolarityUnknown, Open("Data | Centroid\nFunction\n").FunctionPolarityType(0));
    }

    [Fact]
    public void ReadsSpectrumWithOneBasedIndexAndMinutes()
    {
        // Scan index 1 is the 90-second scan: 90 / 60 = 1.5 minutes, and StartIndex is the index
        // plus one.
        IMSSpectrum s = Open(Profile).SpectrumByIndex(0, 1);
        Assert.Equal(new[] { 100.0, 101, 102 }, s.MassArray);
        Assert.Equal(new[] { 20.0, 50, 5 }, s.IntensityArray);
        Assert.False(s.IsCentroid);
        Assert.Equal(1.5, s.StartRT);
        Assert.Equal(2, s.StartIndex);
        Assert.Equal(1, s.MSOrder);
        Assert.Equal(FunctionPolarity.ePositive, s.Polarity);
        Assert.Equal(FunctionMSType.eTypeUnknown, s.ScanType);

        IMSSpectrum c = Open(Centroid).SpectrumByIndex(0, 0);
        Assert.True(c.IsCentroid);
        Assert.Equal(new[] { 300.5 }, c.MassArray);
        // 120 seconds gives 2.0 minutes for the only scan.
        Assert.Equal(2.0, c.EndRT);
    }

    [Fact]
    public void TicSumsEachScanInMinutes()
    {
        IChromatogram tic = Open(Profile).TIC(0);
        Assert.Equal(new[] { 1.0, 1.5 }, tic.RetentionTimeArray);
        // Each TIC point sums one scan's intensities: 10 + 30 = 40 and 20 + 50 + 5 = 75.
        Assert.Equal(new[] { 40.0, 75 }, tic.IntensityArray);
        Assert.Equal("TIC: (+) EI+ MS profile", tic.Description);
        Assert.Equal("Minutes", tic.XAxisUnits);
        Assert.Equal("Abundance", tic.YAxisUnits);
    }

    [Fact]
    public void RetentionTimesAreACopyInMinutes()
    {
        ISAJEOLmsAxelDataReader reader = Open(Profile);
        double[] rts = reader.RetentionTimes(0);
        Assert.Equal(new[] { 1.0, 1.5 }, rts);
        // Writing into the returned array must leave the next call's result unchanged, so each
        // call is expected to hand out its own array.
        rts[0] = 99;
        Assert.Equal(1.0, reader.RetentionTimes(0)[0]);
    }

    [Fact]
    public void ReadsMetadata()
    {
        ISAJEOLmsAxelDataReader reader = Open(Profile, "caffeine.txt");
        // DatasetName is expected as the bare file name, and the date text is passed through as
        // written.
        Assert.Equal("caffeine.txt", reader.DatasetName);
        Assert.Equal("2026-11-02 09:41", reader.AnalysisDateTime);
        Assert.Equal("Caffeine", reader.Description);
        Assert.Equal("EI+", reader.IonizationMode);
        Assert.Equal("Methane", reader.CIGas);
    }

    [Fact]
    public void OutOfRangeIndexesGiveEmptyAnswers()
    {
        ISAJEOLmsAxelDataReader reader = Open(Profile);
        // Only two functions exist, so 2 and -1 are out of range.
        Assert.Equal("", reader.FunctionName(2));
        Assert.False(reader.FunctionIsProfile(-1));
        Assert.Equal(FunctionPolarity.ePolarityUnknown, reader.FunctionPolarityType(2));
        Assert.Equal(0, reader.SpectrumCount(2));
        Assert.Null(reader.SpectrumByIndex(0, 2));
        Assert.Null(reader.SpectrumByIndex(-1, 0));
        Assert.Null(reader.TIC(2));
        Assert.Null(reader.RetentionTimes(2));
    }
}
