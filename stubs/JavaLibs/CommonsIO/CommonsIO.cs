// Stand-in for Apache Commons IO: IOUtils.copyLarge and FilenameUtils.getExtension/getName, done with System.IO.
namespace org.apache.commons.io
{
    public static class IOUtils
    {
        public static long copyLarge(java.io.InputStream input, java.io.OutputStream output)
        {
            return java.io.IOException.Run(() =>
            {
                // When the output stream cannot seek, this returns 0, unlike Commons IO, which
                // returns the number of bytes copied.
                long start = output.stream.CanSeek ? output.stream.Position : 0;
                input.stream.CopyTo(output.stream);
                return output.stream.CanSeek ? output.stream.Position - start : 0;
            });
        }
    }

    public static class FilenameUtils
    {
        // Both separators count, as in FilenameUtils.
        public static string getName(string filename)
        {
            return filename?.Substring(filename.LastIndexOfAny(new[] { '/', '\\' }) + 1);
        }

        public static string getExtension(string filename)
        {
            string name = getName(filename);
            int dot = name == null ? -1 : name.LastIndexOf('.');
            return name == null ? null : dot < 0 ? "" : name.Substring(dot + 1);
        }
    }
}
