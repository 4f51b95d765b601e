// Stand-in for java.lang as IKVM shows it to .NET: only the members that src/ calls, done with .NET.
namespace java.lang
{
    /// <summary>
    /// java.lang types cut down to the members callers use, each forwarding to the matching .NET
    /// call.
    /// </summary>
    public class Object
    {
    }

    public class Throwable : global::System.Exception
    {
        public Throwable(string message, global::System.Exception cause = null) : base(message, cause)
        {
        }

        public static string instancehelper_getMessage(global::System.Exception ex)
        {
            return ex.Message;
        }

        public virtual void printStackTrace()
        {
            global::System.Console.Error.WriteLine(ToString());
        }
    }

    public class Exception : Throwable
    {
        public Exception(string message, global::System.Exception cause = null) : base(message, cause)
        {
        }
    }

    public static class String
    {
        public static string valueOf(object obj)
        {
            return obj == null ? "null" : obj.ToString();
        }

        public static string valueOf(bool value)
        {
            return value ? "true" : "false";
        }

        public static int instancehelper_lastIndexOf(string s, string str)
        {
            return s.LastIndexOf(str, global::System.StringComparison.Ordinal);
        }

        public static string instancehelper_substring(string s, int beginIndex, int endIndex)
        {
            return s.Substring(beginIndex, endIndex - beginIndex);
        }
    }

    public sealed class StringBuilder : Object
    {
        private readonly global::System.Text.StringBuilder text = new global::System.Text.StringBuilder();

        public StringBuilder()
        {
        }

        public StringBuilder(string s)
        {
            text.Append(s);
        }

        public StringBuilder append(string s)
        {
            text.Append(String.valueOf(s));
            return this;
        }

        public string toString()
        {
            return text.ToString();
        }

        public override string ToString()
        {
            return toString();
        }
    }

    public sealed class StringBuffer : Object
    {
        private readonly StringBuilder text = new StringBuilder();

        public StringBuffer append(string s)
        {
            text.append(s);
            return this;
        }

        public string toString()
        {
            return text.toString();
        }
    }

    /// <summary>
    /// Integer does not override Equals or GetHashCode, so two boxes of one value are different
    /// keys in HashMap and different members in HashSet, while Java's Integer compares by value.
    /// </summary>
    public sealed class Integer : Object
    {
        private readonly int value;

        private Integer(int value)
        {
            this.value = value;
        }

        public static Integer valueOf(int i)
        {
            return new Integer(i);
        }

        public int intValue()
        {
            return value;
        }

        public override string ToString()
        {
            return value.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public static class System
    {
        public static readonly java.io.PrintStream @out = new java.io.PrintStream();

        public static string getenv(string name)
        {
            return global::System.Environment.GetEnvironmentVariable(name);
        }
    }
}
