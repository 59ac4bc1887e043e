using System;
using System.IO;
using System.Security.Cryptography;

namespace QuaroNex.Bizlogic
{
    /// <summary>
    /// 文件操作
    /// </summary>
    public static class FileOpi
    {
        public static void Copy(string sourceFile, string targetFile, bool overwrite)
        {
            File.Copy(sourceFile, targetFile, overwrite);
        }

        /// <summary>
        /// Deletes the file; a missing file is left alone.
        /// </summary>
        public static void Delete(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// MD5 of the file's contents as hex.
        /// </summary>
        public static string HashFile(string filePath)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(filePath))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "");
            }
        }
    }
}
