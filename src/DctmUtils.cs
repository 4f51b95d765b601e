/*
 * Provides file and stream helpers. WriteStringToFile appends text to a file, creating its folder
 * first, and prints any error without reporting it to the caller. GetStringFromInputStream reads a
 * stream into one string. WriteToFile replaces a file with a stream's bytes, printing and then
 * rethrowing any error.
 */
using System;

public class DctmUtils : java.lang.Object
{
    public static void WriteStringToFile(string filePath, string data)
    {
        int separatorIndex;
        java.io.File file;
        java.io.FileWriter fileWriter;
        java.io.BufferedWriter bufferedWriter;
        try
        {
            // Only a backslash counts as a separator. "C:\a\b\log.txt" gives the folder "C:\a\b".
            // An index of -1 (no backslash) or 0 skips folder creation.
            separatorIndex = java.lang.String.instancehelper_lastIndexOf(filePath, "\\");
            if (separatorIndex > 0)
            {
                file = new java.io.File(java.lang.String.instancehelper_substring(filePath, 0, separatorIndex));
                if (!file.exists())
                {
                    file.mkdirs();
                }
            }

            file = new java.io.File(filePath);
            // createNewFile does nothing when the file already exists. The writer opens in append
            // mode, so existing content is kept.
            file.createNewFile();
            fileWriter = new java.io.FileWriter(file.getAbsoluteFile(), true);
            bufferedWriter = new java.io.BufferedWriter(fileWriter);
            try
            {
                bufferedWriter.write(data);
            }
            finally
            {
                // Closing the BufferedWriter flushes its buffer. It must close before the
                // FileWriter, or buffered text would be lost.
                bufferedWriter.close();
                fileWriter.close();
            }
        }
        catch (System.Exception ex)
        {
            // After printing, the error is swallowed, so the caller cannot tell the write failed.
            java.lang.Exception ex2 = global::IKVM.Runtime.ByteCodeHelper.MapException<java.lang.Exception>(ex, global::IKVM.Runtime.ByteCodeHelper.MapFlags.None);
            if (ex2 == null)
            {
                throw;
            }

            java.lang.System.@out.println(java.lang.Throwable.instancehelper_getMessage(ex2));
        }
    }

    /// <summary>
    /// Reads the whole stream as text using the platform default charset and returns it, or null
    /// when reading fails, with the caller's stream closed.
    /// </summary>
    public static string GetStringFromInputStream(java.io.InputStream @is)
    {
        java.io.BufferedReader bufferedReader = null;
        java.lang.StringBuilder stringBuilder = new java.lang.StringBuilder();
        string line;
        try
        {
            bufferedReader = new java.io.BufferedReader(new java.io.InputStreamReader(@is));
            // readLine drops line terminators and none are added back, so "a\nb" becomes "ab".
            while ((line = bufferedReader.readLine()) != null)
            {
                stringBuilder.append(line);
            }
        }
        catch (java.io.IOException ex)
        {
            ex.printStackTrace();
            // The finally block still closes the reader before this null is returned.
            return null;
        }
        finally
        {
            if (bufferedReader != null)
            {
                try
                {
                    // Closing the reader also closes the stream that the caller passed in.
                    bufferedReader.close();
                }
                catch (java.io.IOException ex)
                {
                    ex.printStackTrace();
                }
            }
        }

        return stringBuilder.toString();
    }

    public DctmUtils()
        : base()
    {
    }

    /// <summary>
    /// Copies the stream into the file, replacing any earlier content, and closes both the stream
    /// and the file. A failure is printed and rethrown to the caller.
    /// </summary>
    public static void WriteToFile(java.io.InputStream instream, string fileName)
    {
        java.io.File file;
        java.io.FileOutputStream fileOutputStream;
        try
        {
            file = new java.io.File(fileName);
            if (!file.exists())
            {
                // A bare file name has no parent, so getParentFile returns null here.
                java.io.File parentFile = file.getParentFile();
                if (parentFile != null)
                {
                    parentFile.mkdirs();
                }
                file.createNewFile();
            }
            else
            {
                // The old file is removed, and FileOutputStream then creates an empty one in its
                // place.
                file.delete();
            }

            fileOutputStream = new java.io.FileOutputStream(file);
            try
            {
                // copyLarge copies until the end of the stream, so inputs beyond 2 GB are
                // supported.
                org.apache.commons.io.IOUtils.copyLarge(instream, fileOutputStream);
                instream.close();
                fileOutputStream.flush();
            }
            finally
            {
                fileOutputStream.close();
            }
        }
        catch (System.Exception ex)
        {
            java.lang.Exception ex2 = global::IKVM.Runtime.ByteCodeHelper.MapException<java.lang.Exception>(ex, global::IKVM.Runtime.ByteCodeHelper.MapFlags.None);
            if (ex2 == null)
            {
                throw;
            }

            java.lang.System.@out.println(java.lang.Throwable.instancehelper_getMessage(ex2));
            // The message is printed first, then the same exception reaches the caller.
            throw;
        }
    }
}
