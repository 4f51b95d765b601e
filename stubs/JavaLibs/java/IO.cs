// Stand-in for java.io: only the members that src/ calls, done with System.IO. Paths are used as given, and
// I/O failures surface as java.io.IOException.
namespace java.io
{
    using Stream = global::System.IO.Stream;

    /// <summary>
    /// java.io cut down to files, streams, writers and readers over System.IO; Run turns the .NET
    /// exceptions it lists into java.io.IOException.
    /// </summary>
    public class IOException : java.lang.Exception
    {
        public IOException(string message, global::System.Exception cause = null) : base(message, cause)
        {
        }

        internal static void Run(global::System.Action action)
        {
            Run(() => { action(); return true; });
        }

        internal static T Run<T>(global::System.Func<T> action)
        {
            try
            {
                return action();
            }
            catch (global::System.Exception ex) when (ex is global::System.IO.IOException || ex is global::System.UnauthorizedAccessException
                || ex is global::System.ArgumentException || ex is global::System.NotSupportedException)
            {
                // Java's file streams report a file that cannot be opened as
                // FileNotFoundException, a subclass of IOException, but here it arrives as
                // IOException itself.
                throw new IOException(ex.Message, ex);
            }
        }
    }

    public class File : java.lang.Object
    {
        internal readonly string path;

        public File(string pathname)
        {
            path = pathname;
        }

        public virtual bool exists()
        {
            return global::System.IO.File.Exists(path) || global::System.IO.Directory.Exists(path);
        }

        public virtual bool mkdirs()
        {
            if (exists())
            {
                return false;
            }
            try
            {
                global::System.IO.Directory.CreateDirectory(path);
                return true;
            }
            catch (global::System.Exception)
            {
                return false;
            }
        }

        public virtual bool createNewFile()
        {
            return IOException.Run(() =>
            {
                if (exists())
                {
                    return false;
                }
                new global::System.IO.FileStream(path, global::System.IO.FileMode.CreateNew).Dispose();
                return true;
            });
        }

        public virtual bool delete()
        {
            try
            {
                if (global::System.IO.Directory.Exists(path))
                {
                    global::System.IO.Directory.Delete(path);
                    return true;
                }
                if (global::System.IO.File.Exists(path))
                {
                    global::System.IO.File.Delete(path);
                    return true;
                }
            }
            catch (global::System.Exception)
            {
            }
            return false;
        }

        public virtual File getAbsoluteFile()
        {
            // Path.GetFullPath also resolves "." and ".." segments, which Java's getAbsoluteFile
            // leaves in the path.
            return new File(global::System.IO.Path.GetFullPath(path));
        }

        public virtual File getParentFile()
        {
            string parent = global::System.IO.Path.GetDirectoryName(path);
            return string.IsNullOrEmpty(parent) ? null : new File(parent);
        }
    }

    public abstract class InputStream : java.lang.Object
    {
        internal readonly Stream stream;

        protected InputStream(Stream stream)
        {
            this.stream = stream;
        }

        public virtual void close()
        {
            stream.Dispose();
        }
    }

    public abstract class OutputStream : java.lang.Object
    {
        internal readonly Stream stream;

        protected OutputStream(Stream stream)
        {
            this.stream = stream;
        }

        public virtual void flush()
        {
            IOException.Run(() => stream.Flush());
        }

        public virtual void close()
        {
            IOException.Run(() => stream.Dispose());
        }
    }

    public class FileOutputStream : OutputStream
    {
        public FileOutputStream(File file) : base(IOException.Run(() => new global::System.IO.FileStream(file.path, global::System.IO.FileMode.Create)))
        {
        }
    }

    public abstract class Writer : java.lang.Object
    {
        public abstract void write(string str);

        public abstract void flush();

        public abstract void close();
    }

    public class OutputStreamWriter : Writer
    {
        private readonly global::System.IO.StreamWriter writer;

        internal OutputStreamWriter(global::System.IO.StreamWriter writer)
        {
            this.writer = writer;
        }

        public override void write(string str)
        {
            IOException.Run(() => writer.Write(str));
        }

        public override void flush()
        {
            IOException.Run(() => writer.Flush());
        }

        public override void close()
        {
            IOException.Run(() => writer.Dispose());
        }
    }

    public class FileWriter : OutputStreamWriter
    {
        public FileWriter(string fileName) : this(new File(fileName), false)
        {
        }

        /// <summary>
        /// This always writes UTF-8 without a byte order mark, while Java's FileWriter uses the
        /// platform's default charset.
        /// </summary>
        public FileWriter(File file, bool append)
            : base(IOException.Run(() => new global::System.IO.StreamWriter(file.path, append, new global::System.Text.UTF8Encoding(false))))
        {
        }
    }

    public class BufferedWriter : Writer
    {
        private readonly Writer @out;

        public BufferedWriter(Writer @out)
        {
            this.@out = @out;
        }

        /// <summary>
        /// Nothing is buffered here: each write goes straight to the wrapped writer, unlike Java's
        /// BufferedWriter.
        /// </summary>
        public override void write(string str)
        {
            @out.write(str);
        }

        public override void flush()
        {
            @out.flush();
        }

        public override void close()
        {
            @out.close();
        }
    }

    public abstract class Reader : java.lang.Object
    {
        internal abstract global::System.IO.TextReader reader { get; }

        public virtual void close()
        {
            reader.Dispose();
        }
    }

    public class InputStreamReader : Reader
    {
        private readonly global::System.IO.StreamReader streamReader;

        public InputStreamReader(InputStream @in)
        {
            streamReader = new global::System.IO.StreamReader(@in.stream);
        }

        internal override global::System.IO.TextReader reader => streamReader;
    }

    public class BufferedReader : Reader
    {
        private readonly Reader @in;

        public BufferedReader(Reader @in)
        {
            this.@in = @in;
        }

        internal override global::System.IO.TextReader reader => @in.reader;

        public virtual string readLine()
        {
            return IOException.Run(() => reader.ReadLine());
        }
    }

    // Standard output only: it writes to whatever Console.Out is at the time of the call.
    public class PrintStream : java.lang.Object
    {
        public virtual void println(string x)
        {
            global::System.Console.Out.WriteLine(java.lang.String.valueOf(x));
        }
    }

    // An in-memory stream, used for the bodies of HTTP responses.
    internal sealed class ByteArrayInputStream : InputStream
    {
        internal ByteArrayInputStream(byte[] bytes) : base(new global::System.IO.MemoryStream(bytes))
        {
        }
    }
}
