/*
 * Checks diode-array spectra and instrument traces, which the folder reader takes from a NonMS.txt
 * file sitting beside a minimal one-scan MS acquisition.
 */
using System.Linq;
using JaldaRen;
using Xunit;

public class JaldaRenNonMSTests
{
    const string NonMS = @"Device | DAD1 | DiodeArrayDetector
Signal | Chromatograms | A | Sig=254,4 | Minutes | mAU | 0.5:10.5 0.6:20.25
Signal | InstrumentCurves | Lamp | | Minutes | mAU | 0.5:1 0.6:2
UV | 0.5 | 200:1 250:2
Device | DAD2 | DiodeArrayDetector
UV | 0.55 | 210:3 260:4
UV | 0.65 | 210:5 260:6
Device | Pump | BinaryPump
Signal | InstrumentCurves | Pressure | Pump curve | Minutes | Bar | 0.5:400
Device |  | BinaryPump
Signal | InstrumentCurves |  | | Minutes | Bar | 0.5:1
";

    static IAgilentDACReader Open(params string[] more)
    {
        // Every folder gets this one-scan MSScan.bin and MSPeak.bin pair, since a folder with no
        // MS files is expected to fail to open; extra name and text pairs are appended after it.
        string[] files = { "MSScan.bin", "Scan | 0.5 | MS | Scan | Positive | ESI | 0\n", "MSPeak.bin", "0 | 100:1\n" };
        return JaldaRenTests.Open(files.Concat(more).ToArray());
    }

    [Fact]
    public void ReadsDiodeArraySpectraOfTheLastDetector()
    {
        // Only the last DiodeArrayDetector device, DAD2, supplies spectra, so its two UV lines
        // give the count of 2 and DAD1's spectrum is not counted.
        IAgilentDACReader reader = Open("NonMS.txt", NonMS);
        Assert.True(reader.HasDADData);
        Assert.Equal(2, reader.DADSpectrumCount);
        IDADSpectrum spectrum = reader.DiodeArraySpectrum(1);
        Assert.Equal(new[] { 210.0, 260 }, spectrum.WavelengthArray);
        Assert.Equal(new[] { 5.0, 6 }, spectrum.AbsorbanceArray);
        Assert.Equal(0.65, spectrum.StartRT);
        Assert.Equal(1, spectrum.StartIndex);
        Assert.Null(reader.DiodeArraySpectrum(2));

        IAgilentDACReader noDAD = Open();
        Assert.False(noDAD.HasDADData);
        Assert.Equal(0, noDAD.DADSpectrumCount);
        Assert.Null(noDAD.DiodeArraySpectrum(0));
    }

    [Fact]
    public void ListsTracesDeviceByDeviceCurvesFirst()
    {
        IAgilentDACReader reader = Open("NonMS.txt", NonMS);
        Assert.Equal(4, reader.TraceCount);
        // Within a device the InstrumentCurves signals come before Chromatograms; the device whose
        // name and trace name are both empty is expected as Trace 3, after its index.
        Assert.Equal(new[] { "DAD1 - Lamp", "DAD1 - A - Sig=254,4", "Pump - Pressure", "Trace 3" },
            new[] { reader.TraceName(0), reader.TraceName(1), reader.TraceName(2), reader.TraceName(3) });
        IChromatogram trace = reader.TraceChromatogram(1);
        Assert.Equal(new[] { 0.5, 0.6 }, trace.RetentionTimeArray);
        Assert.Equal(new[] { 10.5, 20.25 }, trace.IntensityArray);
        Assert.Equal("Sig=254,4", trace.Description);
        Assert.Equal(new[] { "Minutes", "mAU" }, new[] { trace.XAxisUnits, trace.YAxisUnits });
        Assert.Equal("Bar", reader.TraceChromatogram(2).YAxisUnits);
        Assert.Null(reader.TraceChromatogram(4));
        Assert.Equal("", reader.TraceName(-1));
        Assert.Equal(0, Open().TraceCount);
    }
}
