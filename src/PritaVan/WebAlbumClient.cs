using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using GalriLix;

namespace PritaVan
{
    /// <summary>
    /// Client of the web album service. An album call is one signed request through
    /// PhotoService.RequestContent holding the access token, the call's name and its content;
    /// the reply is read with PhotoService's reply helpers. A photo is posted as multipart form
    /// data to the signed upload address. Each instance keeps the outcome of its own last call.
    /// </summary>
    internal class WebAlbumClient
    {
        private static string clientId = "";
        private string lastError = "";

        internal static void Initialize(string id)
        {
            clientId = id;
        }

        internal bool HasError => lastError.Length > 0;

        internal string LastError => lastError;

        /// <summary>
        /// Sends the photo and its form fields; returns the service's id for the photo.
        /// </summary>
        internal string UploadFile(Stream jpeg, PhotoFile photo, Dictionary<string, string> fields)
        {
            string id = "";
            string boundary = Guid.NewGuid().ToString("N");
            try
            {
                MemoryStream body = new MemoryStream();
                foreach (KeyValuePair<string, string> field in fields)
                {
                    WriteText(body, string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", boundary, field.Key, field.Value));
                }
                WriteText(body, string.Format("--{0}\r\nContent-Disposition: form-data; name=\"file\"; filename=\"{1}\"\r\nContent-Type: image/jpeg\r\n\r\n", boundary, photo.FileName));
                jpeg.Position = 0;
                jpeg.CopyTo(body);
                WriteText(body, string.Format("\r\n--{0}--\r\n", boundary));
                DownloadRequest request = new DownloadRequest(ResourceStrings.LookupString(3470), ResourceStrings.LookupString(3519), PhotoService.EndpointUri);
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "multipart/form-data; boundary=" + boundary;
                    string reply = Encoding.UTF8.GetString(client.UploadData(PhotoService.BuildRequestUri(request, null), body.ToArray()));
                    id = ReadReply(reply, "id");
                }
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
            }
            return id;
        }

        /// <summary>
        /// Creates the album from the uploaded photos and fills in what the service gives back.
        /// </summary>
        internal bool CreateAlbum(string token, string[] photoIds, ref AlbumOptions settings)
        {
            List<string> ids = new List<string>();
            foreach (string photoId in photoIds)
            {
                if (!string.IsNullOrEmpty(photoId)) { ids.Add(photoId); }
            }
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("photos", string.Join(",", ids.ToArray()));
            values.Add("rating", settings.Rating.ToString());
            string reply = Call("create", token, settings.Caption, values);
            if (reply != null)
            {
                settings.Notes = PhotoService.ExtractTagContent(reply, "link");
                settings.Key = PhotoService.ExtractTagContent(reply, "album");
                settings.Author = PhotoService.ExtractTagContent(reply, "author");
                settings.CreatedDateText = DateTime.Now;
            }
            return reply != null;
        }

        internal bool LoadAlbumInfo(string token, string groupToken, ref Dictionary<ResultField, string> info)
        {
            string reply = Call("group", token, groupToken, null);
            if (reply != null)
            {
                foreach (ResultField field in Enum.GetValues(typeof(ResultField)))
                {
                    string value = PhotoService.ExtractTagContent(reply, field.ToString().ToLowerInvariant());
                    if (value.Length > 0) { info[field] = value; }
                }
            }
            return reply != null;
        }

        internal bool RemoveAlbum(string author, string url)
        {
            return Call("remove", author, url, null) != null;
        }

        /// <summary>
        /// Extends the album to count; expires receives the new expiry date.
        /// </summary>
        internal bool QueryStatus(string token, string url, int count, ref string expires)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("count", count.ToString());
            string reply = Call("extend", token, url, values);
            if (reply != null)
            {
                expires = ReadReply(reply, "expires");
            }
            return reply != null && !HasError;
        }

        /// <summary>
        /// The price for the given licence status, as number text; "" when there is none.
        /// </summary>
        internal string GetRate(string token, string status)
        {
            string reply = Call("rate", token, status, null);
            return reply == null ? "" : ReadReply(reply, "rate");
        }

        /// <summary>
        /// One signed album call; returns the reply, or null with LastError set.
        /// </summary>
        private string Call(string name, string token, string content, Dictionary<string, string> values)
        {
            values = values ?? new Dictionary<string, string>();
            values.Add(ResourceStrings.LookupString(7567), token);
            values.Add("call", name);
            values.Add("client", clientId);
            values.Add(ResourceStrings.LookupString(7593), content);
            string reply = PhotoService.RequestContent(values);
            lastError = PhotoService.HasSuccessStatus(reply) ? "" : PhotoService.ParseResult(reply);
            return HasError ? null : reply;
        }

        /// <summary>
        /// The reply's element tag; a reply without it is an error.
        /// </summary>
        private string ReadReply(string reply, string tag)
        {
            string value = PhotoService.ExtractTagContent(reply, tag);
            lastError = !PhotoService.HasSuccessStatus(reply) ? PhotoService.ParseResult(reply) : value.Length == 0 ? "no " + tag + " in the reply" : "";
            return value;
        }

        private static void WriteText(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
