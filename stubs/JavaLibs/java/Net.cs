// Stand-in for java.net.URL and java.nio.charset.Charset: only the members that src/ calls, done with System.Uri
// and System.Text.Encoding.
namespace java.net
{
    public sealed class URL : java.lang.Object
    {
        private readonly global::System.Uri uri;

        public URL(string spec)
        {
            if (!global::System.Uri.TryCreate(spec, global::System.UriKind.Absolute, out uri))
            {
                throw new java.io.IOException("no protocol or invalid URL: " + spec);
            }
        }

        public string getHost()
        {
            return uri.Host;
        }

        // -1 when the URL names no port, as in Java.
        public int getPort()
        {
            return uri.IsDefaultPort && !uri.OriginalString.Contains(uri.Authority + ":") ? -1 : uri.Port;
        }

        public string getProtocol()
        {
            return uri.Scheme;
        }
    }
}

namespace java.nio.charset
{
    public sealed class Charset : java.lang.Object
    {
        internal readonly global::System.Text.Encoding encoding;

        private Charset(global::System.Text.Encoding encoding)
        {
            this.encoding = encoding;
        }

        public static Charset forName(string charsetName)
        {
            return new Charset(global::System.Text.Encoding.GetEncoding(charsetName));
        }
    }
}
