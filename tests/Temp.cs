using System.IO;

// Writes the tests' data files into a fresh temporary folder.
static class Temp
{
    public static string Write(string relativePath, string text)
    {
        string path = Path.Combine(Directory.CreateTempSubdirectory("readers").FullName, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    // A `.d` folder holding the given files under AcqData/, as pairs of name and text.
    public static string DataFolder(params string[] namesAndTexts)
    {
        string folder = Path.Combine(Directory.CreateTempSubdirectory("readers").FullName, "run.d");
        Directory.CreateDirectory(Path.Combine(folder, "AcqData"));
        for (int i = 0; i < namesAndTexts.Length; i += 2)
            File.WriteAllText(Path.Combine(folder, "AcqData", namesAndTexts[i]), namesAndTexts[i + 1]);
        return folder;
    }
}
