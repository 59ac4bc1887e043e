using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using QuaroNex.Bizlogic;
using log4net;
using Microsoft.Win32;


namespace QuaroNex
{
    public class Functions
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(Functions));
        private bool IsRegFile;
        private bool IsRegFailed;

        private Configuration configuration;

        #region 0922新增注册表刷新提示

        public const uint SHCNE_ASSOCCHANGED = 0x08000000;
        public const uint SHCNF_IDLIST = 0;
        public const uint SHCNF_FLUSH = 0x1000;

        [System.Runtime.InteropServices.DllImport("shell32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        public static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        #endregion

        public List<string> SaveProject(Dictionary<string, string> map)
        {
            //项目包名字
            string msgFileName = map["msgFileName"];

            //工具包文件路径
            string sourceFilePath = map["sourcFilePath"];

            string tempPath = map["tempPath"];

            //工具包安装路径。EXE的上级目录
            string ToolsPath = map["ToolsPath"];

            //清空临时目录（此临时目录专门用于生产报表包）
            DirectoryOpi.TruncateDirPath(tempPath, true);

            //将正在使用的工具包复制到临时目录，然后进行加工
            string tempToolFile = tempPath + @"\" + Path.GetExtension(sourceFilePath);
            FileOpi.Copy(sourceFilePath, tempToolFile, true);

            //生成报表包。并删除可能存在的同名包
            string msgFileFullName = ToolsPath + @"\.MSG";
            try
            {
                // If the old package cannot be deleted, for example because it is locked, the
                // build switches to the "_1.MSG" name; a failure there is not caught.
                FileOpi.Delete(msgFileFullName);
            }
            catch (Exception)
            {
                msgFileFullName = ToolsPath + @"\_1.MSG";
                FileOpi.Delete(msgFileFullName);
            }

            //将个性化的项目配置文件复制到临时目录

            DirectoryOpi.Copy(ToolsPath + @"\Project", tempPath, true);

            //将工具包和项目配置文件打包

            ZipFile zipFile = new ZipFile();

            zipFile.MakeZipFile(tempPath + @"\Update.EP", new string[] { tempToolFile, tempPath + @"\Project" }, msgFileFullName, 6,
                "1", "", true, true);
            // With false, the temp directory is cleared again once zipping ends, but tempToolFile
            // is still deleted afterwards.
            DirectoryOpi.TruncateDirPath(tempPath, false);
            string oldHashValue = FileOpi.HashFile(msgFileFullName);


            //先复制到_副本，然后再move（用于防止超大包被表格自动更新删除掉，此方案暂未证实可行性）
            FileOpi.Copy(msgFileFullName, msgFileName + "_副本", true);

            var afterCopyHashValue = FileOpi.HashFile(msgFileName + "_副本");
            // The bundle is published only when the copy's hash matches the source, so a partial
            // copy never replaces msgFileName.
            if (afterCopyHashValue != oldHashValue)
            {
                logger.Error("复制原Hash值:" + oldHashValue + ",复制后的Hash值:" + afterCopyHashValue);
                return new List<string>() { "false", "上传失败，请稍后再试！" };
            }

            try
            {
                // The old bundle is removed first because File.Move throws if the target already
                // exists.
                FileOpi.Delete(msgFileName);
                File.Move(msgFileName + "_副本", msgFileName);
                FileOpi.Delete(msgFileFullName);
                FileOpi.Delete(tempToolFile);
            }
            catch (Exception EX)
            {
                logger.Error("打开此文件夹生成文件会失败：" + msgFileName + "重启工具包后尝试上传，如依然无法成功，请与技术人员联系" + EX);
                return new List<string> { "false", "打开此文件夹生成文件会失败：" + msgFileName +"重启工具包后尝试上传，如依然无法成功，请与技术人员联系" };
            }

            string result = ""; //存放回调消息

            return new List<string> { "success", result };
        }


        public List<string> InstallFile(Dictionary<string, string> map)
        {
            //设计范围别名
            string AreaAliasName = map["areaAliasName"];
            //设计范围过滤器
            string FileFilter = map["areaFileFilter"];
            //设计范围定义的资源打开路径
            string FileViewPath = map["areaFileView"];

            //应用自身的安装路径
            string EXEPath = map["EXEPath"];

            //纯展示资源打开图标
            string ZBIcon = map["ZBResource"];

            //表单模版资源图标
            string DYIcon = map["DYResource"];

            //表单数据资源图标
            string BDIcon = map["BDResource"];

            //表格文件关联图标
            string TBIcon = map["TBResource"];

            //新表格文件关联图标
            string nTBIcon = map["nTBResource"];

            //EtbResource图标
            string EtbpIcon = map["EtbpResource"];
            // Loaded before registration because GetProjectFilter and RegFile read appSettings
            // from it.
            configuration = ConfigurationManager.OpenExeConfiguration(EXEPath);
            // Multiple design areas are joined with '★'. FileFilter needs at least as many parts
            // as the alias list or the index overflows.
            if (AreaAliasName.Contains("★"))
            {
                //多设计范围写法进入

                string[] AreaAliasNames = AreaAliasName.Split('★');
                string[] FileFilters = FileFilter.Split('★');

                for (int i = 0; i < AreaAliasNames.Length; i++)
                {
                    RegFileByAreaAliasName(AreaAliasNames[i], FileFilters[i], FileViewPath, EXEPath, ZBIcon, DYIcon, BDIcon, TBIcon, nTBIcon, EtbpIcon);
                }
            }
            else
            {
                //单设计范围写法进入
                RegFileByAreaAliasName(AreaAliasName, FileFilter, FileViewPath, EXEPath, ZBIcon, DYIcon, BDIcon, TBIcon, nTBIcon,EtbpIcon);
            }
            //通知窗体，防止桌面图标不更新
            if (IsRegFile)
            {
                // SHCNE_ASSOCCHANGED tells Explorer the associations changed so desktop icons
                // refresh.
                SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_FLUSH, IntPtr.Zero, IntPtr.Zero);
            }

            string result = ""; //存放回调消息
            if (IsRegFailed)
            {
                return new List<string> { "false", "文件关联注册不成功，请以管理员身份重试" };
            }
            return new List<string> { "success", result };
        }

        /// <summary>
        /// Registers every document type of one design area; FileFilter is the extension stem and
        /// AreaAliasName the ProgID stem.
        /// </summary>
        private void RegFileByAreaAliasName(string AreaAliasName, string FileFilter, string FileViewPath, string EXEPath, string ZBIcon, string DYIcon, string BDIcon, string TBIcon, string nTBIcon,string EtbpIcon)
        {
            RegFile(FileFilter + ".ZBResource", AreaAliasName + ".ZBResource", ZBIcon, FileViewPath);
            RegFile(FileFilter + ".DYResource", AreaAliasName + ".DYResource", DYIcon, FileViewPath);
            RegFile(FileFilter + ".ZBAlone", AreaAliasName + ".ZBAlone", ZBIcon, FileViewPath);
            //2020-09-17为了定时填报任务能打开DYResource资源文件而新增
            RegFile(FileFilter + ".其他附件", AreaAliasName + ".其他附件", DYIcon, FileViewPath);
            RegFile(FileFilter + ".DYResource1", AreaAliasName + ".DYResource1", DYIcon, FileViewPath);

            RegFile(FileFilter + ".BDResource", AreaAliasName + ".BDResource", BDIcon, FileViewPath);

            //2018-09-26  增加附件注册表

            string projectFilter = GetProjectFilter();
            string projectRegName = GetProjectRegName(projectFilter);

            // The project extension is registered first under the area-qualified name, then under
            // the bare name, which the prefix keeps in the end.
            RegFile(projectFilter, AreaAliasName + projectRegName, EtbpIcon, EXEPath);
            //2019-12-16  增加独立工程文件注册表
            RegFile(projectFilter, projectRegName, EtbpIcon, EXEPath);

            RegFile(FileFilter + ".TB", AreaAliasName + ".TB", TBIcon, FileViewPath);
            // ".TB1" files get the same ProgID as ".TB", so both share one icon and open command.
            RegFile(FileFilter + ".TB1", AreaAliasName + ".TB", TBIcon, FileViewPath);

            RegFile(FileFilter.Replace(".TB", ".TT") + ".TB", AreaAliasName + ".TB", TBIcon, FileViewPath);
            // The same ".TT…TB" prefix is registered twice; the later call leaves it mapped to
            // ".nTB".
            RegFile(FileFilter.Replace(".TB", ".TT") + ".TB", AreaAliasName + ".nTB", nTBIcon, FileViewPath);
            RegFile(FileFilter.Replace(".TB", ".TT") + ".TB1", AreaAliasName + ".nTB", nTBIcon, FileViewPath);

            PersonalRegFileByAreaAliasName(AreaAliasName, FileFilter, FileViewPath, EXEPath, ZBIcon, DYIcon, BDIcon, TBIcon, nTBIcon,EtbpIcon);
        }

        /// <summary>
        /// 增加每个工具个性化注册的功能,目前解决问题、细化任务文件关联问题
        /// </summary>
        private void PersonalRegFileByAreaAliasName(string AreaAliasName, string FileFilter, string FileViewPath, string EXEPath, string ZBIcon, string DYIcon, string BDIcon, string TBIcon, string nTBIcon,string EtbpIcon)
        {
            // Optional per-tool settings add further extensions; a missing key skips that type.
            if (configuration.AppSettings.Settings["ZBResource"] != null)
            {
                RegFileByAppSettings(configuration.AppSettings.Settings["ZBResource"].Value, AreaAliasName + ".ZBResource", ZBIcon, FileViewPath);
            }
            if (configuration.AppSettings.Settings["DYResource"] != null)
            {
                RegFileByAppSettings(configuration.AppSettings.Settings["DYResource"].Value, AreaAliasName + ".DYResource", DYIcon, FileViewPath);
            }
            if (configuration.AppSettings.Settings["ZBAlone"] != null)
            {
                RegFileByAppSettings(configuration.AppSettings.Settings["ZBAlone"].Value, AreaAliasName + ".ZBAlone", ZBIcon, FileViewPath);
            }
            if (configuration.AppSettings.Settings["BDResource"] != null)
            {
                RegFileByAppSettings(configuration.AppSettings.Settings["BDResource"].Value, AreaAliasName + ".BDResource", BDIcon, FileViewPath);
            }
            if (configuration.AppSettings.Settings["TB"] != null)
            {
                RegFileByAppSettings(configuration.AppSettings.Settings["TB"].Value, AreaAliasName + ".TB", TBIcon, FileViewPath);
            }
            if (configuration.AppSettings.Settings["FileFilter1"] != null)
            {
                RegFileByAppSettings(FileFilter + ".ZBResource", AreaAliasName + configuration.AppSettings.Settings["FileFilter1"].Value, ZBIcon, FileViewPath);
            }
            if (configuration.AppSettings.Settings["FileFilter2"] != null)
            {
                RegFileByAppSettings(FileFilter + ".DYResource", AreaAliasName + configuration.AppSettings.Settings["FileFilter2"].Value, DYIcon, FileViewPath);
            }
            if (configuration.AppSettings.Settings["FileFilter3"] != null)
            {
                RegFileByAppSettings(FileFilter + ".TB", AreaAliasName + configuration.AppSettings.Settings["FileFilter3"].Value, TBIcon, FileViewPath);
            }
            if (configuration.AppSettings.Settings["nTB"] != null)
            {
                RegFileByAppSettings(configuration.AppSettings.Settings["nTB"].Value, AreaAliasName + ".nTB", nTBIcon, FileViewPath);
            }
            if (configuration.AppSettings.Settings["nTB1"] != null)
            {
                RegFileByAppSettings(configuration.AppSettings.Settings["nTB1"].Value, AreaAliasName + ".nTB", nTBIcon, FileViewPath);
            }
            if (configuration.AppSettings.Settings["FileFilter5"] != null)
            {
                RegFileByAppSettings(FileFilter.Replace(".TB", ".TT") + ".TB", AreaAliasName + configuration.AppSettings.Settings["FileFilter5"].Value, nTBIcon, FileViewPath);
            }
        }
        /// <summary>
        /// 使用注册表文件关联
        /// </summary>
        private void RegFile(string prefx, string Name, string Icon, string ExePath)
        {
            RegistryKey prefxkey = null;
            RegistryKey Namekey = null;
            try
            {
                prefxkey = Registry.ClassesRoot.OpenSubKey(prefx, true);

                Namekey = Registry.ClassesRoot.OpenSubKey(Name, true);

                bool IsRegArea = true;

                if (prefxkey != null)
                {
                    try
                    {
                        string projectFilter = GetProjectFilter();
                        string projectRegName = GetProjectRegName(projectFilter);
                        string strArea = prefxkey.GetValue("").ToString();
                        // Skip the prefix only when it already maps to Name, or for project types,
                        // to the matching attachment name. The third test compares against
                        // GetProjectRegName(".TEt"), which falls to the default case and returns
                        // ".Etbp附件".
                        if (strArea.Equals(Name) || (Name.Contains(projectRegName) && strArea.Equals(projectRegName)) || (Name.Contains(GetProjectRegName(".tt")) && strArea.Equals(GetProjectRegName(".TEt"))))
                        {
                            IsRegArea = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error("注册工程有问题:", ex);
                    }
                }
                bool IsReg = true;
                if (Namekey != null)
                {
                    try
                    {
                        // A missing DefaultIcon or command subkey throws here; the catch logs it
                        // and IsReg stays true, so the key is rebuilt.
                        string strIcon = Namekey.OpenSubKey("DefaultIcon", true).GetValue("").ToString();
                        string strCommand = Namekey.OpenSubKey(@"shell\open\command", true).GetValue("").ToString();
                        if (strIcon.Equals(Icon) && strCommand.Equals(ExePath + @" ""%1"""))
                        {
                            IsReg = false;
                        }

                        // A non-empty TerminalVersion setting keeps an existing Name key as it
                        // is, even when its icon or command differs; only the prefix key can
                        // still be rewritten.
                        if (configuration.AppSettings.Settings["TerminalVersion"] != null && !string.IsNullOrEmpty(configuration.AppSettings.Settings["TerminalVersion"].Value))
                        {
                            IsReg = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error("注册工程信息有问题:", ex);

                    }
                }
                // Both keys already match, so the registry is left untouched and IsRegFile is not
                // set for this pair.
                if (!IsRegArea && !IsReg)
                {
                    return;
                }
                if (IsRegArea)
                {
                    if (prefxkey != null)
                    {
                        // The whole tree is deleted before recreating, so any other values or
                        // subkeys under the prefix are lost.
                        prefxkey.Close();
                        Registry.ClassesRoot.DeleteSubKeyTree(prefx);
                    }
                    prefxkey = Registry.ClassesRoot.CreateSubKey(prefx);
                    prefxkey.SetValue("", Name);
                }
                if (IsReg)
                {
                    if (Namekey != null)
                    {
                        Namekey.Close();
                        Registry.ClassesRoot.DeleteSubKeyTree(Name);
                    }
                    Namekey = Registry.ClassesRoot.CreateSubKey(Name);
                    Namekey.SetValue("", Name);
                    Namekey.CreateSubKey("DefaultIcon").SetValue("", Icon);
                    if (!string.IsNullOrEmpty(ExePath))
                    {
                        Namekey.CreateSubKey("shell").CreateSubKey("open").CreateSubKey("command").SetValue("", ExePath + @" ""%1""");
                    }
                }
                // Set after any write so InstallFile sends the shell one change notice at the end
                // instead of once per key.
                IsRegFile = true;
            }
            catch (Exception ex)
            {
                logger.Error("注册不成功：", ex);
                IsRegFailed = true;
            }
            finally
            {
                prefxkey?.Close();
                Namekey?.Close();
            }
        }

        /// <summary>
        /// 从工具的App.config中取关联记录，转换注册表
        /// </summary>
        private void RegFileByAppSettings(string AppSettings, string Name, string Icon, string ExePath)
        {
            //判断配置文件是否为空
            if (!string.IsNullOrEmpty(AppSettings))
            {
                if (AppSettings.Contains(";"))
                {
                    string[] ConfigFilter = AppSettings.Split(';');
                    foreach (var configf in ConfigFilter)
                    {
                        RegFile(configf, Name, Icon, ExePath);
                    }
                }
                else
                {
                    RegFile(AppSettings, Name, Icon, ExePath);
                }
            }
        }

        private string GetProjectRegName(string projectFilter)
        {
            if (string.IsNullOrEmpty(projectFilter))
            {
                projectFilter = GetProjectFilter();
            }
            switch (projectFilter.ToLower())
            {
                case ".ep":
                    return ".Ep附件";

                case ".tt":
                    return ".TEt附件";

                default:
                    return ".Etbp附件";
            }
        }

        private string GetProjectFilter()
        {
            string projectFilter = ".Etbp";
            if (configuration.AppSettings.Settings["projectFilter"] != null)
            {
                projectFilter = configuration.AppSettings.Settings["projectFilter"].Value;
            }
            return projectFilter;
        }

        public string read_Msg(string logFilePath)
        {
            // Both programs exchange messages through functionEnInfo.config inside this directory;
            // a missing file reads as empty.
            if (string.IsNullOrEmpty(logFilePath) || !File.Exists(logFilePath + @"\functionEnInfo.config"))
            {
                return "";
            }
            return File.ReadAllText(logFilePath + @"\functionEnInfo.config", System.Text.Encoding.UTF8);
        }

        public void send_Msg(InteraInfo intinfo)
        {
            if (string.IsNullOrEmpty(intinfo.LogFilePath))
            {
                return;
            }
            // Overwrites the file, so only the latest message is kept.
            File.WriteAllText(intinfo.LogFilePath + @"\functionEnInfo.config", JSONHelper.JsonSerializer(intinfo), System.Text.Encoding.UTF8);
        }
    }
 
}
