using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuaroNex.Bizlogic;
using Xunit;

namespace QuaroNex.Tests
{
    public class SaveProjectTests
    {
        /// <summary>
        /// A tools folder with a tool file and a Project folder with a subfolder, and the map
        /// SaveProject takes for it.
        /// </summary>
        public static Dictionary<string, string> MakeTools()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(root, "tools", "Project", "sub"));
            File.WriteAllText(Path.Combine(root, "tools", "Main.exe"), "tool");
            File.WriteAllText(Path.Combine(root, "tools", "Project", "sub", "b.xml"), "b");
            return new Dictionary<string, string>
            {
                { "msgFileName", Path.Combine(root, "Project.MSG") },
                { "sourcFilePath", Path.Combine(root, "tools", "Main.exe") },
                { "tempPath", Path.Combine(root, "temp") },
                { "ToolsPath", Path.Combine(root, "tools") },
            };
        }

        [Fact]
        public void SaveProjectPublishesZipOfToolFileAndProject()
        {
            Dictionary<string, string> map = MakeTools();

            Assert.Equal(new List<string> { "success", "" }, new Functions().SaveProject(map));

            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(map["msgFileName"]))
            {
                List<string> names = zip.Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>().Select(e => e.Name).ToList();
                Assert.Contains(".exe", names);
                Assert.Contains("Project/sub/b.xml", names);
            }
            Assert.False(File.Exists(Path.Combine(map["ToolsPath"], ".MSG")));
            Assert.Empty(Directory.GetFileSystemEntries(map["tempPath"]));
        }

        [Fact]
        public void FolderCopyKeepsLayoutDeleteSkipsMissingHashFollowsBytes()
        {
            Dictionary<string, string> map = MakeTools();
            string target = map["tempPath"];

            DirectoryOpi.Copy(Path.Combine(map["ToolsPath"], "Project"), target, true);
            Assert.True(File.Exists(Path.Combine(target, "Project", "sub", "b.xml")));

            FileOpi.Delete(Path.Combine(target, "missing"));

            string same = Path.Combine(target, "same");
            string other = Path.Combine(target, "other");
            File.WriteAllText(same, "tool");
            File.WriteAllText(other, "tools");
            Assert.Equal(FileOpi.HashFile(map["sourcFilePath"]), FileOpi.HashFile(same));
            Assert.NotEqual(FileOpi.HashFile(same), FileOpi.HashFile(other));
        }
    }
}
