// Part of the stand-ins in stubs/, linked into each of their projects: reads their plain text
// formats. A record is one line of fields separated by '|'; blank lines and lines starting with
// '#' are skipped. Numbers use '.' as decimal point; a list of points is "x:y x:y ...".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

static class StandInText
{
    public static IEnumerable<string[]> Records(string path)
    {
        return File.ReadLines(path).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#"))
            .Select(l => l.Split('|').Select(f => f.Trim()).ToArray());
    }

    public static double Number(string text)
    {
        return double.Parse(text, CultureInfo.InvariantCulture);
    }

    // The points' x values and y values, as { xs, ys }.
    public static double[][] Points(string text)
    {
        double[][] points = text.Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Select(p => p.Split(':').Select(Number).ToArray()).ToArray();
        return new[] { points.Select(p => p[0]).ToArray(), points.Select(p => p[1]).ToArray() };
    }
}
