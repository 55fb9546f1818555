/*
 * Writes a byte array to a path, first creating any missing folders, and reads a whole file back
 * as bytes; an existing file is overwritten.
 */
using System.IO;

namespace com.miralio.sdkminigame
{
    public static class FileHandler
    {
        public static void writeBytes(string path, byte[] bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
        }

        public static byte[] readBytes(string path)
        {
            return File.ReadAllBytes(path);
        }
    }
}
