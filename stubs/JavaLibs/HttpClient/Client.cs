// Stand-in for Apache HttpClient 4.x (client, context, connection manager and request methods): only the members that
// src/ calls. Each CloseableHttpClient sends its requests through its own System.Net.Http.HttpClient.
namespace org.apache.http.client.methods
{
    public abstract class HttpRequestBase : java.lang.Object
    {
        internal readonly global::System.Uri uri;
        internal HttpEntity entity;

        protected HttpRequestBase(string uri)
        {
            // A null or invalid URI throws here, as URI.create does.
            this.uri = new global::System.Uri(uri, global::System.UriKind.RelativeOrAbsolute);
        }

        internal abstract string method { get; }
    }

    public class HttpGet : HttpRequestBase
    {
        public HttpGet(string uri) : base(uri)
        {
        }

        internal override string method => "GET";
    }

    public class HttpPut : HttpRequestBase
    {
        public HttpPut(string uri) : base(uri)
        {
        }

        internal override string method => "PUT";
    }

    public class HttpDelete : HttpRequestBase
    {
        public HttpDelete(string uri) : base(uri)
        {
        }

        internal override string method => "DELETE";
    }

    public class HttpPost : HttpRequestBase
    {
        public HttpPost(string uri) : base(uri)
        {
        }

        internal override string method => "POST";

        public virtual void setEntity(HttpEntity entity)
        {
            this.entity = entity;
        }
    }
}

namespace org.apache.http.impl.conn
{
    public class PoolingHttpClientConnectionManager : java.lang.Object
    {
        internal int maxPerRoute = 2;

        // The handler pools connections per server only, so the total is bounded by the per-route limit.
        public virtual void setMaxTotal(int max)
        {
        }

        public virtual void setDefaultMaxPerRoute(int max)
        {
            maxPerRoute = max;
        }
    }
}

namespace org.apache.http.impl.client
{
    using System.Net.Http;
    using org.apache.http.auth;
    using org.apache.http.client.methods;
    using org.apache.http.client.protocol;
    using org.apache.http.impl.auth;
    using org.apache.http.impl.conn;

    public static class HttpClients
    {
        public static HttpClientBuilder custom()
        {
            return new HttpClientBuilder();
        }
    }

    public class HttpClientBuilder : java.lang.Object
    {
        private PoolingHttpClientConnectionManager connectionManager = new PoolingHttpClientConnectionManager();

        public virtual HttpClientBuilder setConnectionManager(PoolingHttpClientConnectionManager connectionManager)
        {
            this.connectionManager = connectionManager;
            return this;
        }

        public virtual CloseableHttpClient build()
        {
            return new CloseableHttpClient(new HttpClient(new SocketsHttpHandler { MaxConnectionsPerServer = connectionManager.maxPerRoute }));
        }
    }

    public class CloseableHttpClient : java.lang.Object
    {
        private readonly HttpClient client;

        internal CloseableHttpClient(HttpClient client)
        {
            this.client = client;
        }

        // Releases the client's pooled connections; a request sent after this throws.
        public virtual void close()
        {
            client.Dispose();
        }

        public virtual HttpResponse execute(HttpHost target, HttpRequestBase request, HttpClientContext context)
        {
            var uri = request.uri.IsAbsoluteUri ? request.uri : new global::System.Uri(target.toUri(), request.uri);
            using var message = new HttpRequestMessage(new HttpMethod(request.method), uri);
            if (request.entity != null)
            {
                message.Content = request.entity.toContent();
            }
            // Credentials go out with the first request when the context's auth cache holds a Basic scheme for the target.
            UsernamePasswordCredentials credentials = context.getCredentials(target);
            // By this point a null context has already thrown, whereas HttpClient would make a
            // fresh one. With no auth-cache entry for the target, no header is sent and a 401
            // comes back as it is, whereas HttpClient answers the Basic challenge from the
            // provider and retries.
            if (credentials != null)
            {
                string token = global::System.Convert.ToBase64String(global::System.Text.Encoding.UTF8.GetBytes(credentials.userName + ":" + credentials.password));
                message.Headers.Authorization = new global::System.Net.Http.Headers.AuthenticationHeaderValue("Basic", token);
            }
            // Only HttpRequestException becomes an IOException here; a timeout of the underlying
            // client comes out as TaskCanceledException, whereas HttpClient reports a timeout as
            // an IOException.
            try
            {
                using HttpResponseMessage response = client.Send(message);
                return new HttpResponse(response);
            }
            catch (HttpRequestException ex)
            {
                throw new java.io.IOException(ex.Message, ex);
            }
        }
    }

    public class BasicCredentialsProvider : java.lang.Object
    {
        private readonly global::System.Collections.Generic.List<(AuthScope scope, UsernamePasswordCredentials credentials)> entries = new();

        public virtual void setCredentials(AuthScope authscope, UsernamePasswordCredentials credentials)
        {
            entries.Add((authscope, credentials));
        }

        internal UsernamePasswordCredentials getCredentials(HttpHost host)
        {
            // A scope port of -1 or a null scope host never matches a named host here, whereas
            // HttpClient's AuthScope treats them as any port and any host.
            var match = entries.FindLast(e => e.scope.port == host.getPort()
                && string.Equals(e.scope.host, host.getHostName(), global::System.StringComparison.OrdinalIgnoreCase));
            return match.credentials;
        }
    }

    public class BasicAuthCache : java.lang.Object
    {
        private readonly global::System.Collections.Generic.List<HttpHost> hosts = new();

        public virtual void put(HttpHost host, BasicScheme authScheme)
        {
            hosts.Add(host);
        }

        internal bool holds(HttpHost host)
        {
            return hosts.Exists(h => h.sameAs(host));
        }
    }
}

namespace org.apache.http.client.protocol
{
    using org.apache.http.auth;
    using org.apache.http.impl.client;

    public class HttpClientContext : java.lang.Object
    {
        private BasicCredentialsProvider credentialsProvider;
        private BasicAuthCache authCache;

        public static HttpClientContext create()
        {
            return new HttpClientContext();
        }

        public virtual void setCredentialsProvider(BasicCredentialsProvider credentialsProvider)
        {
            this.credentialsProvider = credentialsProvider;
        }

        public virtual void setAuthCache(BasicAuthCache authCache)
        {
            this.authCache = authCache;
        }

        internal UsernamePasswordCredentials getCredentials(HttpHost target)
        {
            return authCache != null && credentialsProvider != null && authCache.holds(target) ? credentialsProvider.getCredentials(target) : null;
        }
    }
}
