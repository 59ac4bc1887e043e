using System.IO;

namespace QuaroNex.Bizlogic
{
    /// <summary>
    /// 目录操作
    /// </summary>
    public static class DirectoryOpi
    {
        /// <summary>
        /// Empties the folder of its files and subfolders; with create, a missing folder is made.
        /// </summary>
        public static void TruncateDirPath(string dirPath, bool create)
        {
            if (!Directory.Exists(dirPath))
            {
                if (create)
                {
                    Directory.CreateDirectory(dirPath);
                }
                return;
            }
            foreach (string file in Directory.GetFiles(dirPath))
            {
                File.Delete(file);
            }
            foreach (string dir in Directory.GetDirectories(dirPath))
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Copies the folder with its subfolders into targetDir, under its own name.
        /// </summary>
        public static void Copy(string sourceDir, string targetDir, bool overwrite)
        {
            CopyContents(new DirectoryInfo(sourceDir), Directory.CreateDirectory(targetDir).CreateSubdirectory(new DirectoryInfo(sourceDir).Name), overwrite);
        }

        private static void CopyContents(DirectoryInfo source, DirectoryInfo target, bool overwrite)
        {
            foreach (FileInfo file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(target.FullName, file.Name), overwrite);
            }
            foreach (DirectoryInfo dir in source.GetDirectories())
            {
                CopyContents(dir, target.CreateSubdirectory(dir.Name), overwrite);
            }
        }
    }
}
