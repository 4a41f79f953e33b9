using System.IO;
using Xunit;

// Every test makes its own folder the current one, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IUSIntegrator.Tests
{
    /// <summary>
    /// Makes a fresh folder the host's data folder, holding the given identity.json and qbw.ini.
    /// </summary>
    internal static class DataFolder
    {
        public static void Use(string identityJson, string qbwIni = "")
        {
            string folder = Directory.CreateTempSubdirectory("security-tests-").FullName;
            File.WriteAllText(Path.Combine(folder, "identity.json"), identityJson);
            File.WriteAllText(Path.Combine(folder, "qbw.ini"), qbwIni);
            Directory.SetCurrentDirectory(folder);
        }

        public static string Log()
        {
            return File.ReadAllText("TrackLoginSync.log");
        }
    }
}
