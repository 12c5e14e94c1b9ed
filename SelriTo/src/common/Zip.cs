/*
 * Packs the files of one directory into a zip archive and unpacks an archive into a folder, using
 * SharpZipLib. Creation copies each top-level file through a 4 KB buffer into its own entry.
 * Extraction streams each entry out through a 2 KB buffer after IsInsideFolder confirms the
 * entry's path stays under the target folder. Creation reports failures on the console instead of
 * throwing, while extraction lets its exceptions propagate.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;

namespace SelriTo.common
{
    class Zip
    {
        /// <summary>
        /// 压缩目录下的文件
        /// </summary>
        public static void CreateZipFile(string filesPath, string zipFilePath)
        {
            // A missing directory only produces a console message; no archive is created and the
            // caller gets no signal.
            if (!Directory.Exists(filesPath))
            {
                Console.WriteLine("Cannot find directory '{0}'", filesPath);
                return;
            }
            try
            {
                // GetFiles is not recursive, so subdirectories are left out. Entries use bare file
                // names, so the archive is flat.
                string[] filenames = Directory.GetFiles(filesPath);
                using (ZipOutputStream s = new ZipOutputStream(File.Create(zipFilePath)))
                {
                    // 9 is the highest compression level.
                    s.SetLevel(9);
                    byte[] buffer = new byte[4096];
                    foreach (string file in filenames)
                    {
                        ZipEntry entry = new ZipEntry(Path.GetFileName(file));
                        // Every entry is stamped with the current time, not the source file's
                        // modification time.
                        entry.DateTime = DateTime.Now;
                        s.PutNextEntry(entry);
                        using (FileStream fs = File.OpenRead(file))
                        {
                            int sourceBytes;
                            // The last pass writes zero bytes, which is harmless, and the loop
                            // then ends at end of file.
                            do
                            {
                                sourceBytes = fs.Read(buffer, 0, buffer.Length);
                                s.Write(buffer, 0, sourceBytes);
                            } while (sourceBytes > 0);
                        }
                    }
                    s.Finish();
                    s.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a locked source file or a bad zip path, is logged and
                // swallowed, so a partial archive may remain on disk.
                Console.WriteLine("Exception during processing {0}", ex);
            }
        }
        /// <summary>
        /// 解压zip压缩文件
        /// </summary>
        /// <param name="zipFilePath">zip压缩文件完整路径，包括扩展名</param>
        /// <param name="TargetFolder">解压到的指定文件夹</param>
        public static void UnZipFile(string zipFilePath, string TargetFolder)
        {
            if (!File.Exists(zipFilePath))
            {
                Console.WriteLine("Cannot find file '{0}'", zipFilePath);
                return;
            }
            using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipFilePath)))
            {
                ZipEntry theEntry;
                // GetNextEntry returns null after the last entry, which ends the loop.
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    Console.WriteLine(theEntry.Name);
                    string directoryName = Path.GetDirectoryName(theEntry.Name);
                    string fileName = Path.GetFileName(theEntry.Name);
                    if (!Directory.Exists(TargetFolder))
                    {
                        Directory.CreateDirectory(TargetFolder);
                    }
                    //定义解压路径
                    string filePath = System.Web.HttpContext.Current.Server.MapPath("");
                    // Directory entries have an empty file name and are skipped; their folders are
                    // created when a file inside them is written.
                    if (fileName != String.Empty)
                    {
                        string entryPath = TargetFolder + "\\" + theEntry.Name;
                        // Entry names that climb out with ".." are skipped, e.g. "..\x.txt" under
                        // C:\out resolves to C:\x.txt.
                        if (!IsInsideFolder(TargetFolder, entryPath))
                        {
                            Console.WriteLine("Skipping entry outside target folder '{0}'", theEntry.Name);
                            continue;
                        }
                        // Creates the nested folders from the entry path before the file is
                        // opened.
                        Directory.CreateDirectory(Path.GetDirectoryName(entryPath));
                        using (FileStream streamWriter = File.Create(entryPath))
                        {
                            int size = 2048;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                // Read returns 0 at the end of the current entry, which ends the
                                // copy for that entry.
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            string baseFull = Path.GetFullPath(folder);
            // The trailing separator keeps sibling folders from matching; without it, C:\out would
            // accept C:\output\a.txt.
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(path);
            // The comparison ignores case, matching Windows path rules.
            return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }
        

    }
}
