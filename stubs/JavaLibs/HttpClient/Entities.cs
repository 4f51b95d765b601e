// Stand-in for Apache HttpClient 4.x request bodies (FileEntity and the mime module's MultipartEntity, StringBody and
// FileBody): only the members that src/ calls, sent as System.Net.Http contents.
namespace org.apache.http.entity
{
    using System.Net.Http;

    public class FileEntity : HttpEntity
    {
        private readonly java.io.File file;

        public FileEntity(java.io.File file)
        {
            this.file = file;
        }

        internal override HttpContent toContent()
        {
            // This reads the whole file into memory each time the body is built, whereas
            // HttpClient's FileEntity streams the file while sending.
            return new ByteArrayContent(java.io.IOException.Run(() => global::System.IO.File.ReadAllBytes(file.path)));
        }
    }
}

namespace org.apache.http.entity.mime.content
{
    using System.Net.Http;
    using System.Net.Http.Headers;

    public abstract class ContentBody : java.lang.Object
    {
        internal abstract HttpContent toContent();

        internal virtual string fileName => null;
    }

    public class StringBody : ContentBody
    {
        private readonly string text;
        private readonly string mimeType;
        private readonly java.nio.charset.Charset charset;

        public StringBody(string text, string mimeType, java.nio.charset.Charset charset)
        {
            this.text = text;
            this.mimeType = mimeType;
            this.charset = charset;
        }

        internal override HttpContent toContent()
        {
            // A null charset throws here, whereas the mime module's StringBody falls back to
            // US-ASCII.
            return new StringContent(text, charset.encoding, mimeType);
        }
    }

    public class FileBody : ContentBody
    {
        private readonly java.io.File file;
        private readonly string filename;
        private readonly string mimeType;
        private readonly string charset;

        public FileBody(java.io.File file, string filename, string mimeType, string charset)
        {
            this.file = file;
            this.filename = filename;
            this.mimeType = mimeType;
            this.charset = charset;
        }

        internal override string fileName => filename;

        internal override HttpContent toContent()
        {
            var content = new org.apache.http.entity.FileEntity(file).toContent();
            content.Headers.ContentType = new MediaTypeHeaderValue(mimeType) { CharSet = charset };
            return content;
        }
    }
}

namespace org.apache.http.entity.mime
{
    using System.Net.Http;
    using org.apache.http.entity.mime.content;

    public class MultipartEntity : HttpEntity
    {
        private readonly global::System.Collections.Generic.List<(string name, ContentBody body)> parts = new();

        public virtual void addPart(string name, ContentBody contentBody)
        {
            parts.Add((name, contentBody));
        }

        internal override HttpContent toContent()
        {
            var content = new MultipartFormDataContent();
            foreach (var (name, body) in parts)
            {
                if (body.fileName == null)
                {
                    content.Add(body.toContent(), name);
                }
                else
                {
                    content.Add(body.toContent(), name, body.fileName);
                }
            }
            return content;
        }
    }
}
