/*
 * Builds per-connection folder paths under the user's APPDATA directory and creates each folder if
 * it is missing. The static constructor fixes the base path once, and CreateAppData appends a
 * connection title to it and returns the result, or returns null after printing the error message.
 */
using System;

public class DctmAppData : java.lang.Object
{
    private static string appDataPath;

    public static string CreateAppData(string connTitle)
    {
        string result;
        try
        {
            // For a title "Prod", this yields "<APPDATA>\Adobe\FrameMaker\Documentum\Prod". A
            // title that contains backslashes produces nested folders.
            string text = new java.lang.StringBuilder(java.lang.String.valueOf(appDataPath)).append("\\").append(connTitle)
                .toString();
            java.io.File file = new java.io.File(text);
            if (!file.exists())
            {
                file.mkdirs();
            }

            result = text;
        }
        catch (System.Exception ex)
        {
            java.lang.Exception ex2 = global::IKVM.Runtime.ByteCodeHelper.MapException<java.lang.Exception>(ex, global::IKVM.Runtime.ByteCodeHelper.MapFlags.None);
            // Failures that do not map to java.lang.Exception propagate unchanged.
            if (ex2 == null)
            {
                throw;
            }

            java.lang.System.@out.println(java.lang.Throwable.instancehelper_getMessage(ex2));
            result = null;
        }

        return result;
    }

    static DctmAppData()
    {
        // If APPDATA is unset, String.valueOf turns null into "null", so the base becomes
        // "null\Adobe\FrameMaker\Documentum".
        appDataPath = new java.lang.StringBuilder(java.lang.String
            .valueOf(java.lang.System.getenv("APPDATA"))).append("\\Adobe\\FrameMaker\\Documentum").toString();
    }

    public DctmAppData()
        : base()
    {
    }
}
