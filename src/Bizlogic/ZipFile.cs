using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace QuaroNex.Bizlogic
{
    /// <summary>
    /// 打包
    /// </summary>
    public class ZipFile
    {
        /// <summary>
        /// Packs the files and folders (each folder under its own name) into tempZip, then puts
        /// the package at zipFile.
        /// </summary>
        public void MakeZipFile(string tempZip, string[] sources, string zipFile, int level, string comment, string password, bool recurse, bool overwrite)
        {
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(tempZip)))
            {
                zip.SetLevel(level);
                zip.SetComment(comment);
                if (!string.IsNullOrEmpty(password))
                {
                    zip.Password = password;
                }
                foreach (string source in sources)
                {
                    if (Directory.Exists(source))
                    {
                        AddDirectory(zip, new DirectoryInfo(source), new DirectoryInfo(source).Name, recurse);
                    }
                    else
                    {
                        AddFile(zip, new FileInfo(source), new FileInfo(source).Name);
                    }
                }
            }
            File.Copy(tempZip, zipFile, overwrite);
        }

        private void AddDirectory(ZipOutputStream zip, DirectoryInfo dir, string entryName, bool recurse)
        {
            zip.PutNextEntry(new ZipEntry(entryName + "/"));
            foreach (FileInfo file in dir.GetFiles())
            {
                AddFile(zip, file, entryName + "/" + file.Name);
            }
            if (recurse)
            {
                foreach (DirectoryInfo sub in dir.GetDirectories())
                {
                    AddDirectory(zip, sub, entryName + "/" + sub.Name, recurse);
                }
            }
        }

        private void AddFile(ZipOutputStream zip, FileInfo file, string entryName)
        {
            zip.PutNextEntry(new ZipEntry(entryName));
            using (FileStream stream = file.OpenRead())
            {
                stream.CopyTo(zip);
            }
        }
    }
}
