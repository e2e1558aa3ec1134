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
}
