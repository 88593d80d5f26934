/*
 * Resolves path strings to absolute form and creates missing files and folders, returning true
 * only when something new was made. MakesureFileExist resolves its path, then has
 * MakesureDirectoryExist create the parent folder before it creates the empty file.
 */
using System;
using System.IO;

namespace ZenriTec.Frameworks.Compacts.Utilities
{
    public class FileUtility
    {
        public static string GetRealPath(string path) {

            // A null path becomes empty, which Path.GetFullPath then rejects with an exception.
            path = path ?? "";

            if (path.StartsWith("~")) {

                throw new NotSupportedException("path 不支持 ~");
            }

            path = Path.GetFullPath(path);

            return path;

        }

        /// <summary>
        /// 确保文件存在
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public static bool MakesureFileExist(string filePath) {

            bool isNew = false;

            // Resolving first makes GetDirectoryName return a real parent folder even for a bare
            // file name such as "a.txt".
            filePath = Path.GetFullPath(filePath);

            if (!File.Exists(filePath))
            {
                string folder = Path.GetDirectoryName(filePath);

                MakesureDirectoryExist(folder);

                // The stream is disposed at once, so the new empty file is not left open.
                using (File.Create(filePath))
                {
                    
                }

                isNew = true;

            }

            return isNew;
        }


        /// <summary>
        /// 确保目录存在
        /// </summary>
        public static bool MakesureDirectoryExist(string folderPath)
        {
            bool isNew = false;

            // An existing folder is left untouched and reported as false.
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath); 
                
                isNew = true;

            }

            return isNew;
        }
    }
}
