/*
 * Checks two FileManager helpers on a fresh device folder. IdentifyProperty fills a name-to-column
 * map from a tab-separated header, and CopyFolder copies a folder tree into an existing
 * destination.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Casino.Tests
{
    /// <summary>The rules of FileManager that a data table or a copied folder rests on.</summary>
    public class FileManagerTests
    {
        [Fact]
        public void HeaderNamesMapToTheirColumnsWhateverTheirCaseAndUnknownOnesAreSkipped()
        {
            Device.New();
            var columns = new Dictionary<string, int> { { "id", -1 }, { "name", -1 }, { "pay", -1 } };

            // Pay is at column 0, the unknown Color at 1 is skipped, and ID at 2 matches id
            // despite its case.
            FileManager.IdentifyProperty("Pay\tColor\tID\tname", columns);

            Assert.Equal(new Dictionary<string, int> { { "id", 2 }, { "name", 3 }, { "pay", 0 } }, columns);
        }

        [Fact]
        public void CopyFolderPutsEveryFileAndSubfolderAtTheSamePlaceUnderTheDestination()
        {
            string folder = Device.New();
            string source = Path.Combine(folder, "Configs");
            Directory.CreateDirectory(Path.Combine(source, "Reels"));
            File.WriteAllText(Path.Combine(source, "a.json"), "new");
            File.WriteAllText(Path.Combine(source, "Reels", "b.json"), "b");
            string destination = Path.Combine(folder, "Copy");
            Directory.CreateDirectory(destination);
            // The destination already holds a.json, so the copy has to overwrite it.
            File.WriteAllText(Path.Combine(destination, "a.json"), "old");

            FileManager.CopyFolder(source, destination);

            Assert.Equal("new", File.ReadAllText(Path.Combine(destination, "a.json")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(destination, "Reels", "b.json")));
            // Nothing else is created beside the two folders.
            Assert.Equal(new[] { "Configs", "Copy" }, Directory.GetFileSystemEntries(folder).Select(Path.GetFileName).OrderBy(n => n));
        }
    }
}
