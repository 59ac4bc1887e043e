using System.Collections.Generic;
using System.IO;
using Xunit;

namespace QuaroNex.Tests
{
    public class ProgramTests
    {
        private static string WriteMessage(string taskName, Dictionary<string, string> map)
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            InteraInfo info = new InteraInfo { TaskName = taskName, ParamData = JSONHelper.JsonSerializer(map), LogFilePath = dir };
            File.WriteAllText(Path.Combine(dir, "functionEnInfo.config"), JSONHelper.JsonSerializer(info));
            return dir;
        }

        [Fact]
        public void MainRunsSaveProjectAndWritesReply()
        {
            Dictionary<string, string> map = SaveProjectTests.MakeTools();
            string dir = WriteMessage("SaveProject", map);

            Assert.Equal(0, Program.Main(new[] { dir }));

            InteraInfo reply = JSONHelper.DeserializeObject<InteraInfo>(File.ReadAllText(Path.Combine(dir, "functionEnInfo.config")));
            Assert.Equal("[\"success\",\"\"]", reply.Content);
            Assert.Equal("SaveProject", reply.TaskName);
            Assert.True(File.Exists(map["msgFileName"]));
        }

        [Fact]
        public void MainWithoutMessageOrWithUnknownTaskWritesNothing()
        {
            string empty = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            Assert.Equal(1, Program.Main(new[] { empty }));
            Assert.Empty(Directory.GetFiles(empty));

            string dir = WriteMessage("Unknown", new Dictionary<string, string>());
            string message = File.ReadAllText(Path.Combine(dir, "functionEnInfo.config"));
            Assert.Equal(1, Program.Main(new[] { dir }));
            Assert.Equal(message, File.ReadAllText(Path.Combine(dir, "functionEnInfo.config")));
        }
    }
}
