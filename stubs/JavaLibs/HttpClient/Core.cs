// Stand-in for Apache HttpClient 4.x (core, client and mime): only the types and members that src/ calls. Requests
// are sent for real with System.Net.Http.HttpClient; status, reason phrase, headers and body come from the real response.
namespace org.apache.http
{
    using System.Linq;
    using System.Net.Http;

    public sealed class HttpHost : java.lang.Object
    {
        private readonly string hostname;
        private readonly int port;
        private readonly string scheme;

        public HttpHost(string hostname, int port, string scheme)
        {
            this.hostname = hostname;
            this.port = port;
            this.scheme = scheme;
        }

        public string getHostName()
        {
            return hostname;
        }

        public int getPort()
        {
            return port;
        }

        internal global::System.Uri toUri()
        {
            return new global::System.UriBuilder(scheme, hostname, port).Uri;
        }

        internal bool sameAs(HttpHost other)
        {
            return other != null && other.port == port && string.Equals(other.hostname, hostname, global::System.StringComparison.OrdinalIgnoreCase)
                && string.Equals(other.scheme, scheme, global::System.StringComparison.OrdinalIgnoreCase);
        }
    }

    public sealed class Header : java.lang.Object
    {
        private readonly string name;
        private readonly string value;

        internal Header(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public string getName()
        {
            return name;
        }

        public string getValue()
        {
            return value;
        }
    }

    public sealed class StatusLine : java.lang.Object
    {
        private readonly int statusCode;
        private readonly string reasonPhrase;

        internal StatusLine(int statusCode, string reasonPhrase)
        {
            this.statusCode = statusCode;
            this.reasonPhrase = reasonPhrase;
        }

        public int getStatusCode()
        {
            return statusCode;
        }

        public string getReasonPhrase()
        {
            return reasonPhrase;
        }
    }

    public abstract class HttpEntity : java.lang.Object
    {
        public virtual java.io.InputStream getContent()
        {
            return new java.io.ByteArrayInputStream(toContent().ReadAsByteArrayAsync().GetAwaiter().GetResult());
        }

        internal abstract HttpContent toContent();
    }

    // A response body, read whole when the response arrived.
    internal sealed class ResponseEntity : HttpEntity
    {
        internal readonly byte[] bytes;
        internal readonly string charset;

        internal ResponseEntity(byte[] bytes, string charset)
        {
            this.bytes = bytes;
            this.charset = charset;
        }

        internal override HttpContent toContent()
        {
            return new ByteArrayContent(bytes);
        }
    }

    public sealed class HttpResponse : java.lang.Object
    {
        private readonly StatusLine statusLine;
        private readonly Header[] headers;
        private readonly HttpEntity entity;

        internal HttpResponse(HttpResponseMessage message)
        {
            statusLine = new StatusLine((int)message.StatusCode, message.ReasonPhrase);
            var list = new global::System.Collections.Generic.List<Header>();
            foreach (var header in message.Headers.Concat(message.Content.Headers))
            {
                foreach (string value in header.Value)
                {
                    list.Add(new Header(header.Key, value));
                }
            }
            headers = list.ToArray();
            // As in HttpClient, a response that can carry no body has no entity.
            if (statusLine.getStatusCode() != 204 && statusLine.getStatusCode() != 304)
            {
                entity = new ResponseEntity(message.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult(), message.Content.Headers.ContentType?.CharSet);
            }
        }

        public StatusLine getStatusLine()
        {
            return statusLine;
        }

        public HttpEntity getEntity()
        {
            return entity;
        }

        public Header getFirstHeader(string name)
        {
            return global::System.Array.Find(headers, h => string.Equals(h.getName(), name, global::System.StringComparison.OrdinalIgnoreCase));
        }

        public Header[] getAllHeaders()
        {
            return (Header[])headers.Clone();
        }
    }
}

namespace org.apache.http.util
{
    public static class EntityUtils
    {
        public static string toString(HttpEntity entity, string defaultCharset)
        {
            // Only a received response body works here: any other entity throws an invalid cast
            // and a null one a null reference, whereas HttpClient reads any entity and rejects
            // null with IllegalArgumentException.
            var body = (ResponseEntity)entity;
            // If the response names no charset and the default is null, this throws, whereas
            // HttpClient falls back to ISO-8859-1.
            return global::System.Text.Encoding.GetEncoding(body.charset ?? defaultCharset).GetString(body.bytes);
        }

        // The body was read whole when the response arrived, so there is nothing left to release.
        public static void consume(HttpEntity entity)
        {
        }
    }
}

namespace org.apache.http.auth
{
    public sealed class AuthScope : java.lang.Object
    {
        internal readonly string host;
        internal readonly int port;

        public AuthScope(string host, int port)
        {
            this.host = host;
            this.port = port;
        }
    }

    public sealed class UsernamePasswordCredentials : java.lang.Object
    {
        internal readonly string userName;
        internal readonly string password;

        public UsernamePasswordCredentials(string userName, string password)
        {
            this.userName = userName;
            this.password = password;
        }
    }
}

namespace org.apache.http.impl.auth
{
    public sealed class BasicScheme : java.lang.Object
    {
    }
}
