using System.IO;

namespace BelveNex.Utilities.v11
{
    public static class FileUtilities
    {
        /// <summary>
        /// Opens the file for reading; other readers may open it at the same time.
        /// </summary>
        public static FileStream OpenRead(string path)
        {
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <summary>
        /// Creates or overwrites the file with the text (UTF-8).
        /// </summary>
        public static void WriteAllText(string path, string contents)
        {
            File.WriteAllText(path, contents);
        }
    }
}
