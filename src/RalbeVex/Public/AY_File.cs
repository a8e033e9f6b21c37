/*
 * File helpers of the SDK. Names given to ReadFromFile and WriteToFile are relative to the
 * internal storage folder (a leading '/' is ignored, so "/x.jsn" is the file x.jsn there); the
 * storage folders are the app's files folders on a device and Application.persistentDataPath
 * elsewhere (AY_Android).
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using RalbeVex.Private;

namespace RalbeVex.Public
{
    public class AY_File
    {
        public static string GetInternalStoragePath()
        {
            return AY_Android.GetInternalStoragePath();
        }

        public static string GetExternalStoragePath()
        {
            return AY_Android.GetExternalStoragePath();
        }

        /// <summary>
        /// The text of the TextAsset at a Resources path, or "" when there is none.
        /// </summary>
        public static string ReadFromResources(string path)
        {
            TextAsset textAsset = Resources.Load<TextAsset>(path);
            if (textAsset == null)
                return string.Empty;
            return textAsset.text;
        }

        /// <summary>
        /// The text of a file in internal storage, or "" when the file does not exist.
        /// </summary>
        public static string ReadFromFile(string fileName)
        {
            string path = GetInternalFilePath(fileName);
            if (!File.Exists(path))
                return string.Empty;
            return File.ReadAllText(path, Encoding.UTF8);
        }

        /// <summary>
        /// Writes text to a file in internal storage, creating its folder. With safely (the
        /// default) the text goes to a temporary file first, which then replaces the old file, so
        /// an interrupted write leaves the old file whole; without it the file is written in place.
        /// </summary>
        public static void WriteToFile(string fileName, string text, bool safely = true)
        {
            string path = GetInternalFilePath(fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (safely)
            {
                string tempPath = path + ".tmp";
                File.WriteAllText(tempPath, text, Encoding.UTF8);
                File.Move(tempPath, path, true);
            }
            else
            {
                File.WriteAllText(path, text, Encoding.UTF8);
            }
        }

        public static void WriteToFileByFullPath(string path, byte[] bytes)
        {
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            File.WriteAllBytes(path, bytes);
        }

        /// <summary>
        /// Deletes every file and folder inside a folder, keeping the folder itself.
        /// </summary>
        public static void DirectoryClear(string directory)
        {
            if (!Directory.Exists(directory))
                return;

            DirectoryInfo info = new DirectoryInfo(directory);
            foreach (FileInfo file in info.GetFiles())
            {
                file.Delete();
            }
            foreach (DirectoryInfo subDirectory in info.GetDirectories())
            {
                subDirectory.Delete(true);
            }
        }

        /// <summary>
        /// The MD5 hash of the UTF-8 text, as 32 lower-case hex digits.
        /// </summary>
        public static string MD5Encrypt(string text)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
            StringBuilder sb = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        private static string GetInternalFilePath(string fileName)
        {
            return Path.Combine(GetInternalStoragePath(), fileName.TrimStart('/', '\\'));
        }
    }
}
