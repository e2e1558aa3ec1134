/*
 * Checks how the folder reader handles ion mobility frame data. Each test writes an IMSFrames.txt
 * file under AcqData, opens the folder, and expects the frames to group into functions whose
 * spectra, drift bins and chromatograms follow from the Frames text. Variants swap one header line
 * with Replace to pick another grouping or total-spectrum mode.
 */
using System;
using JaldaRen;
using Xunit;

public class JaldaRenImsTests
{
    /// <summary>
    /// Three frames, the first and third low energy and the second high energy with precursor
    /// pairs; times are in seconds, so 60 and 72 become the 1.0 and 1.2 minutes expected for
    /// function 0.
    /// </summary>
    const string Frames = @"Polarity | Positive
HiLoFragData | true
AcquisitionDate | 2026-11-03T14:05:00
Instrument | IM 1
DriftBinWidth | 0.5
TotalFrameSpectra | Profile
Frame | 60 | 61 | MS | AllMS | ESI | LowEnergy | 100 | 1000
Bin | 10 | 100:5 200:10
Bin | 20 | 100:1 300:4
Frame | 66 | 67 | MS | AllMS | ESI | HighEnergy | 100 | 1000 | 300:301 500:501
Bin | 4 | 150:8
Frame | 72 | 73 | MSMS | AllMS | ESI | LowEnergy | 50 | 900
Bin | 12 | 100:2
";

    static IAgilentDACReader Open(string frames = Frames)
    {
        return JaldaRenTests.Open("IMSFrames.txt", frames);
    }

    [Fact]
    public void GroupsFramesIntoFramedFunctions()
    {
        string folder = Temp.DataFolder("IMSFrames.txt", Frames);
        IAgilentDACReader reader = new ZalriZoDACFileAccess().Open(folder);
        Assert.True(reader.IsIMSFile);
        // With HiLoFragData true, frames group by collision energy: both LowEnergy frames form
        // function 0 even though the third is MSMS, and the HighEnergy frame forms function 1 with
        // MS order 2.
        Assert.Equal(2, reader.FunctionCount);
        Assert.Equal("ESI (+) IMS/MS profile", reader.FunctionName(0));
        Assert.Equal(new[] { 1, 2 }, new[] { reader.FunctionMSOrder(0), reader.FunctionMSOrder(1) });
        Assert.Equal(new[] { 1.0, 1.2 }, reader.RetentionTimes(0));
        Assert.True(reader.FunctionHasFrames(1));
        Assert.Equal(new[] { 3, 2 }, new[] { reader.FunctionDimensionality(0), reader.FunctionDimensionality(1) });
        // 50 and 1000 are the lowest start and highest end of function 0's frame bounds, 100 to
        // 1000 and 50 to 900.
        Assert.Equal(new[] { 50.0, 1000 }, ((IAgilentDACReader2)reader).AcquiredMZRange(0));
        DateTime acquired = new DateTime(2026, 11, 3, 14, 5, 0);
        Assert.Equal(acquired.ToShortDateString() + " " + acquired.ToShortTimeString(), reader.AnalysisDateTime);
        Assert.Equal(folder, reader.DatasetName);
        Assert.Equal("IM 1", reader.InstrumentDescription);

        // With HiLoFragData false, the grouping goes by MS level, so the MS frames at 60 and 66
        // seconds share function 0.
        IAgilentDACReader byLevel = Open(Frames.Replace("HiLoFragData | true", "HiLoFragData | false"));
        Assert.Equal(new[] { 1.0, 1.1 }, byLevel.RetentionTimes(0));
        Assert.Equal(2, byLevel.FunctionMSOrder(1));

        // A MassHunter part that fails to read leaves the frames open.
        Assert.Equal(2, JaldaRenTests.Open("IMSFrames.txt", Frames, "MSScan.bin", "Scan | x\n").FunctionCount);
    }

    [Fact]
    public void ReadsFrameAndDriftSpectra()
    {
        IAgilentDACReader reader = Open();
        IMSSpectrum frame = reader.SpectrumByIndex(0, 0);
        Assert.Equal(new[] { 100.0, 200, 300 }, frame.MassArray);
        // The frame total merges both bins: m/z 100 sums 5 and 1 to 6, while 200 and 300 each come
        // from one bin.
        Assert.Equal(new[] { 6.0, 10, 4 }, frame.IntensityArray);
        Assert.False(frame.IsCentroid);
        Assert.Equal(1, frame.StartIndex);
        // Drift time is bin index times DriftBinWidth over 1000: 10 × 0.5 / 1000 = 0.005 and 20 ×
        // 0.5 / 1000 = 0.01.
        Assert.Equal(new[] { 0.005, 0.01 }, new[] { frame.StartDriftTime, frame.EndDriftTime });
        Assert.Equal(new[] { 10, 20 }, new[] { frame.StartDriftBinIndex, frame.EndDriftBinIndex });
        // 500.5 lies midway in the high-energy frame's 500:501 pair.
        Assert.Equal(500.5, reader.SpectrumByIndex(1, 0).PrecursorMZ);

        Assert.Equal(2, reader.FrameSpectrumCount(0, 0));
        Assert.Equal(new[] { 0.005, 0.01 }, reader.FrameScanTimes(0, 0));
        Assert.Equal(new[] { 0.005, 0.01 }, reader.FrameTimeRange(0, 0));
        IMSSpectrum drift = reader.FrameSpectrumByIndex(0, 0, 1);
        Assert.Equal(new[] { 100.0, 300 }, drift.MassArray);
        Assert.Equal(new[] { 1.0, 4 }, drift.IntensityArray);
        Assert.Equal(0.01, drift.StartDriftTime);
        Assert.Equal(20, drift.StartDriftBinIndex);
        Assert.Equal(FunctionMSType.eMS, drift.ScanType);
        Assert.Equal(500.5, reader.FrameSpectrumByIndex(1, 0, 0).PrecursorMZ);
        Assert.Null(reader.FrameSpectrumByIndex(0, 0, 2));

        Assert.Equal(new[] { 50.0, 900 }, reader.SpectrumMZRange(0, 1));
        // 1 and 10 are the smallest and largest bin intensities of frame 0.
        Assert.Equal(new[] { 1.0, 10 }, reader.AbundanceRange(0, 0));
    }

    [Fact]
    public void TakesTheStoredTotalFrameSpectrumElseSumsTheBins()
    {
        // Peak totals are expected as centroid; None makes the bins be summed, giving the same 6,
        // 10, 4 as the stored profile totals.
        Assert.True(Open(Frames.Replace("TotalFrameSpectra | Profile", "TotalFrameSpectra | Peak")).SpectrumByIndex(0, 0).IsCentroid);
        IMSSpectrum summed = Open(Frames.Replace("TotalFrameSpectra | Profile", "TotalFrameSpectra | None")).SpectrumByIndex(0, 0);
        Assert.False(summed.IsCentroid);
        Assert.Equal(new[] { 6.0, 10, 4 }, summed.IntensityArray);
        Assert.Equal(0.01, summed.EndDriftTime);
    }

    [Fact]
    public void BuildsTicAndBpcFromFrames()
    {
        IAgilentDACReader reader = Open();
        // Each TIC point sums a frame's bin intensities, 5 + 10 + 1 + 4 = 20 and 2, while the BPC
        // keeps the largest, 10 and 2.
        Assert.Equal(new[] { 20.0, 2 }, reader.TIC(0).IntensityArray);
        IChromatogram bpc = reader.BPC(0);
        Assert.Equal(new[] { 1.0, 1.2 }, bpc.RetentionTimeArray);
        Assert.Equal(new[] { 10.0, 2 }, bpc.IntensityArray);
    }
}
