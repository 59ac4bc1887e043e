using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace QuaroNex.Tests
{
    public class InstallFileTests
    {
        //每次运行使用不同的注册表键名
        private static readonly string Stem = "Qnx" + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// The InstallFile map, with a tool exe whose .config holds the given appSettings.
        /// </summary>
        private static Dictionary<string, string> MakeMap(string areaAliasName, string areaFileFilter, string areaFileView, string appSettings)
        {
            string exe = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName, "Tool.exe");
            File.WriteAllText(exe, "");
            File.WriteAllText(exe + ".config", "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>" + appSettings + "</appSettings></configuration>");
            return new Dictionary<string, string>
            {
                { "areaAliasName", areaAliasName },
                { "areaFileFilter", areaFileFilter },
                { "areaFileView", areaFileView },
                { "EXEPath", exe },
                { "ZBResource", "zb.ico" },
                { "DYResource", "dy.ico" },
                { "BDResource", "bd.ico" },
                { "TBResource", "tb.ico" },
                { "nTBResource", "ntb.ico" },
                { "EtbpResource", "etbp.ico" },
            };
        }

        private static string Value(string key)
        {
            return (string)Registry.ClassesRoot.OpenSubKey(key)?.GetValue("");
        }

        [Fact]
        public void InstallFileRegistersEachAreaAndToolSettings()
        {
            string a = Stem + "A", b = Stem + "B";
            Dictionary<string, string> map = MakeMap(a + "★" + b, "." + Stem + "X★." + Stem + "Y", "/opt/viewer",
                "<add key=\"projectFilter\" value=\"." + Stem + "E\" /><add key=\"TB\" value=\"." + Stem + "p;." + Stem + "q\" />");

            Assert.Equal(new List<string> { "success", "" }, new Functions().InstallFile(map));

            Assert.Equal(a + ".BDResource", Value("." + Stem + "X.BDResource"));
            Assert.Equal(b + ".BDResource", Value("." + Stem + "Y.BDResource"));
            Assert.Equal("tb.ico", Value(a + @".TB\DefaultIcon"));
            Assert.Equal("/opt/viewer \"%1\"", Value(a + @".TB\shell\open\command"));
            Assert.Equal(".Etbp附件", Value("." + Stem + "E"));
            //";" 分隔的设置逐个注册
            Assert.Equal(b + ".TB", Value("." + Stem + "p"));
            Assert.Equal(b + ".TB", Value("." + Stem + "q"));
        }

        [Fact]
        public void TerminalVersionKeepsNameKeyAndEmptyViewWritesNoCommand()
        {
            string area = Stem + "T";
            Registry.ClassesRoot.CreateSubKey(area + @".ZBResource\DefaultIcon").SetValue("", "old.ico");
            Registry.ClassesRoot.CreateSubKey(area + @".ZBResource\shell\open\command").SetValue("", "old \"%1\"");
            Dictionary<string, string> map = MakeMap(area, "." + Stem + "Z", "",
                "<add key=\"projectFilter\" value=\"." + Stem + "F\" /><add key=\"TerminalVersion\" value=\"1\" />");

            new Functions().InstallFile(map);

            Assert.Equal("old.ico", Value(area + @".ZBResource\DefaultIcon"));
            Assert.Equal(area + ".BDResource", Value("." + Stem + "Z.BDResource"));
            Assert.Equal("bd.ico", Value(area + @".BDResource\DefaultIcon"));
            Assert.Null(Registry.ClassesRoot.OpenSubKey(area + @".BDResource\shell"));
        }
    }
}
