using System;
using System.Collections.Generic;
using log4net.Config;

namespace QuaroNex
{
    /// <summary>
    /// 程序入口：读取主程序写入的任务消息，执行任务，写回结果
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// QuaroNex.exe &lt;dir&gt;: the message is read from and answered in dir\functionEnInfo.config.
        /// </summary>
        public static int Main(string[] args)
        {
            XmlConfigurator.Configure();
            Functions functions = new Functions();
            InteraInfo info = JSONHelper.DeserializeObject<InteraInfo>(functions.read_Msg(args.Length > 0 ? args[0] : ""));
            if (info == null)
            {
                Console.Error.WriteLine("No task message in functionEnInfo.config");
                return 1;
            }
            Dictionary<string, string> map = JSONHelper.DeserializeObject<Dictionary<string, string>>(info.ParamData);
            List<string> result;
            switch (info.TaskName)
            {
                case "SaveProject":
                    result = functions.SaveProject(map);
                    break;
                case "InstallFile":
                    result = functions.InstallFile(map);
                    break;
                default:
                    Console.Error.WriteLine("Unknown TaskName: " + info.TaskName);
                    return 1;
            }
            //回调消息写回交互文件
            info.Content = JSONHelper.JsonSerializer(result);
            functions.send_Msg(info);
            return result[0] == "success" ? 0 : 1;
        }
    }
}
