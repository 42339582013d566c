/*
 * Client for a remote photo API that signs each call with an MD5 hash and sends it over HTTP.
 * RequestStatus, UploadPhoto and RequestContent build a DownloadRequest and pass it through
 * SendRequestGuarded, which holds syncLock and sends only when DetectWmiFlag reports a match.
 * SendRequest then holds requestLock, retries on web errors, and stores the raw reply on the
 * request. BuildRequestUri forms each URL; BuildQueryString, BuildParameters and ComputeMd5Hash
 * produce its signature. All state is static and shared, including lastError, authenticated,
 * wmiMatch and the endpoint that Configure replaces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Net;
using System.Net.Cache;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace GalriLix
{
    internal static class PhotoService
    {
        /// <summary>
        /// Search and replacement strings that ApplyReplacements applies in order to the value
        /// under a request's ReplacementKey; filled once by the static constructor.
        /// </summary>
        private static readonly Dictionary<string, string> replacements;
        /// <summary>
        /// Maps each UploadPhotoArgument to its request field name. UploadFields exposes this same
        /// dictionary, so callers can change it.
        /// </summary>
        private static readonly Dictionary<UploadPhotoArgument, string> uploadFields;
        /// <summary>
        /// Encoding with replacement fallbacks; DecodeValues round-trips every value through it.
        /// </summary>
        private static readonly Encoding requestEncoding;
        private static readonly DateTime baseDate;
        private static readonly string clientLabel;
        /// <summary>
        /// Number of extra attempts after the first, so 2 gives SendRequest three tries in all.
        /// </summary>
        private static readonly int retryCount;
        private static readonly int platformBits;
        private static string siteName;
        private static Uri baseUri;
        private static Uri endpointUri;
        /// <summary>
        /// Taken by the guarded send paths before requestLock. Any new path that takes both locks
        /// should keep that order.
        /// </summary>
        private static object syncLock;
        /// <summary>
        /// Held by SendRequest for the whole retry loop, so only one HTTP exchange runs at a time.
        /// </summary>
        private static object requestLock;
        /// <summary>
        /// Stored in encoded form. Session.gc decodes it each time a signature is built.
        /// </summary>
        private static string encodedSecret;
        private static string apiKey;
        private static bool authenticated;
        /// <summary>
        /// Set by a matching WMI query or copied from authenticated by Authenticate. Every guarded
        /// send depends on it.
        /// </summary>
        private static bool wmiMatch;
        /// <summary>
        /// Message from the most recent failed exchange. The public operations reset it to empty
        /// before sending.
        /// </summary>
        private static string lastError;
        /// <summary>
        /// Reentrancy flag. While it is set, DetectWmiFlag returns the cached wmiMatch without
        /// running a new query.
        /// </summary>
        private static bool detecting;

        internal static void Configure(string key, string secret, string path)
        {
            encodedSecret = secret;
            // This joins baseUri's string form and path with no separator, so path must supply any
            // slash it needs. The result must form an absolute URI, or the constructor throws.
            endpointUri = new Uri(baseUri + path, UriKind.Absolute);
            apiKey = key;
        }

        internal static Uri BaseUri => baseUri;

        internal static string SiteName => siteName;

        internal static DateTime BaseDate => baseDate;

        internal static Uri EndpointUri => endpointUri;

        internal static int PlatformBits => platformBits;

        internal static bool Authenticated => authenticated;

        /// <summary>
        /// Exposes the lock object itself, so outside code that locks on it waits for any send in
        /// progress.
        /// </summary>
        internal static object RequestLock => requestLock;

        internal static Dictionary<UploadPhotoArgument, string> UploadFields => uploadFields;

        internal static bool IsWmiMatch => wmiMatch;

        internal static string ClientLabel => clientLabel;

        internal static string LastError => lastError;

        internal static string BuildSignature()
        {
            var builder = new StringBuilder();
            // The secret is decoded here and prepended to the api key. The signature is the MD5
            // hex of that joined string.
            string secret = Session.gc(encodedSecret);
            builder.Append(secret);
            builder.Append(apiKey);
            return ComputeMd5Hash(builder.ToString());
        }

        internal static bool DetectWmiFlag()
        {
            // This guard makes nested calls return at once. It is a plain bool, so it does not
            // stop two threads that enter together.
            if (!detecting)
            {
                ManagementObjectSearcher searcher = null;
                detecting = true;
                try
                {
                    SelectQuery query = new SelectQuery(ResourceStrings.LookupString(2865));
                    var context = new ManagementNamedValueCollection();
                    var options = new ConnectionOptions();
                    // The query context passes the process bitness from GetPlatformBits, computed
                    // once in the static constructor.
                    context.Add(ResourceStrings.LookupString(2897), platformBits);
                    context.Add(ResourceStrings.LookupString(2936), true);
                    options.Context = context;
                    var scope = new ManagementScope(ResourceStrings.LookupString(2906), options);
                    searcher = new ManagementObjectSearcher(scope, query);
                    var results = searcher.Get();
                    foreach (ManagementObject item in results)
                    {
                        if (item[ResourceStrings.LookupString(2915)] != null)
                        {
                            // Only a value equal to 2 counts as a match. This method only ever
                            // sets wmiMatch to true, so a later query that finds nothing leaves an
                            // earlier true in place.
                            int value = Convert.ToInt32(item[ResourceStrings.LookupString(2915)]);
                            if (value.Equals(2))
                            {
                                wmiMatch = true;
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Query failures are logged and swallowed. The method then returns whatever
                    // wmiMatch held before.
                    CacheManager.LogException(ResourceStrings.LookupString(3223), ex);
                }
                finally
                {
                    if (searcher != null)
                    {
                        searcher.Dispose();
                    }

                    // The pause runs after every query, whether it succeeded or failed. Each
                    // guarded send therefore takes at least 150 ms.
                    Thread.Sleep(150);
                    detecting = false;
                }
            }

            return wmiMatch;
        }

        internal static bool EnsureAuthenticated(bool login)
        {
            // With login false this only reports the cached flag. With login true it contacts the
            // server only while not yet authenticated.
            bool result = authenticated;
            if (login)
            {
                if (!result)
                {
                    result = Authenticate();
                }
            }

            return result;
        }

        internal static bool Authenticate()
        {
            DownloadRequest request = null;
            bool wasAuthenticated = authenticated;
            try
            {
                // The fixed 5000 ms timeout applies to this request only. It goes through
                // SendRequest directly, skipping syncLock and the WMI check.
                request = new DownloadRequest(ResourceStrings.LookupString(3245), ResourceStrings.LookupString(3292), endpointUri, 5000);
                if (SendRequest(request, null))
                {
                    // authenticated changes only when a send succeeds, and SendRequest succeeds
                    // only on a success status, so a failed attempt leaves the earlier value.
                    authenticated = HasSuccessStatus(request.Reply);
                }

                // The WMI result is overwritten by the authentication result, whichever path set
                // it.
                wmiMatch = authenticated;
            }
            catch (Exception ex)
            {
                CacheManager.WriteLogEntry(LogLevel.Error, string.Format(ResourceStrings.LookupString(3274), ex.GetType(), request.Name, ex.Message, request.Source));
                if (ex.GetType() == typeof(ThreadAbortException))
                {
                    // ResetAbort cancels the pending abort, so the thread goes on to run the
                    // finally block and return instead of ending.
                    Thread.ResetAbort();
                }
            }
            finally
            {
                LogAuthenticationChange(wasAuthenticated);
            }

            return authenticated;
        }

        private static void LogAuthenticationChange(bool wasAuthenticated)
        {
            // A change from authenticated to not authenticated logs a warning, and the reverse
            // logs information. An unchanged state logs nothing.
            if (wasAuthenticated)
            {
                if (!authenticated)
                {
                    CacheManager.WriteLogEntry(LogLevel.Warning, ResourceStrings.LookupString(3302));
                    return;
                }
            }

            if (!wasAuthenticated)
            {
                if (authenticated)
                {
                    CacheManager.WriteLogEntry(LogLevel.Information, ResourceStrings.LookupString(3075));
                }
            }
        }

        internal static int GetPlatformBits()
        {
            string wowArchitecture;
            // Defaults to 32. The second environment variable is read only when the first is set
            // but lacks the marker. If the first is unset or empty, the result is 32 without a
            // second check.
            string architecture = Environment.GetEnvironmentVariable(ResourceStrings.LookupString(3116));
            int bits = 32;
            if (!string.IsNullOrEmpty(architecture))
            {
                if (architecture.Contains(ResourceStrings.LookupString(3159)))
                {
                    bits = 64;
                }
                else
                {
                    wowArchitecture = Environment.GetEnvironmentVariable(ResourceStrings.LookupString(3146));
                    if (!string.IsNullOrEmpty(wowArchitecture))
                    {
                        if (wowArchitecture.Contains(ResourceStrings.LookupString(3159)))
                        {
                            bits = 64;
                        }
                    }
                }
            }

            return bits;
        }

        internal static string RequestStatus()
        {
            string result;
            DownloadRequest request = new DownloadRequest(ResourceStrings.LookupString(3197), ResourceStrings.LookupString(3172), endpointUri);
            result = "";
            lastError = "";
            // When the WMI check finds no match, nothing is sent and Reply stays unset, so
            // ParseResult returns its default message.
            if (SendRequestGuarded(request, null))
            {
                // This extracts the element named by the same string that uploadFields uses for
                // UploadPhotoArgument.Token.
                result = ExtractTagContent(request.Reply, ResourceStrings.LookupString(7567));
            }
            else
            {
                // This replaces the message SendRequest stored with a parsed reading of the raw
                // reply.
                lastError = ParseResult(request.Reply);
            }

            return result;
        }

        internal static ResultStatus UploadPhoto(Dictionary<string, string> values)
        {
            DownloadRequest request = new DownloadRequest(ResourceStrings.LookupString(3470), ResourceStrings.LookupString(3519), endpointUri);
            ResultStatus result = ResultStatus.None;
            lastError = "";
            // Values are decoded here and again inside BuildRequestUri, so each value makes two
            // round trips through requestEncoding. The method returns only Success or Failed,
            // never None.
            if (SendRequestGuarded(request, DecodeValues(values)))
            {
                result = ResultStatus.Success;
            }
            else
            {
                result = ResultStatus.Failed;
            }

            return result;
        }

        /// <summary>
        /// Setting ReplacementKey means ApplyReplacements runs on the value under that key when the URL is
        /// built. Reply is returned even when the send failed or never ran, so it may be the raw
        /// error reply, or null if it was never set.
        /// </summary>
        internal static string RequestContent(Dictionary<string, string> values)
        {
            DownloadRequest request = new DownloadRequest(ResourceStrings.LookupString(3488), ResourceStrings.LookupString(3542), endpointUri);
            // Only the value under this key is passed through the replacement table; the signature
            // still uses the value before replacement.
            request.ReplacementKey = ResourceStrings.LookupString(7593);
            SendRequestGuarded(request, values);
            return request.Reply;
        }

        /// <summary>
        /// Same behaviour as SendRequestGuarded, but reachable from other classes.
        /// </summary>
        internal static bool SendRequestSynchronized(DownloadRequest request, Dictionary<string, string> values)
        {
            bool result = false;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(syncLock, ref lockTaken);
                // Nothing is sent unless the WMI check reports a match. The method then returns
                // false and leaves Reply untouched.
                if (DetectWmiFlag())
                {
                    result = SendRequest(request, values);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(syncLock);
                }
            }

            return result;
        }

        private static bool SendRequestGuarded(DownloadRequest request, Dictionary<string, string> values)
        {
            bool result = false;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(syncLock, ref lockTaken);
                if (DetectWmiFlag())
                {
                    result = SendRequest(request, values);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(syncLock);
                }
            }

            return result;
        }

        private static bool SendRequest(DownloadRequest request, Dictionary<string, string> values)
        {
            int attemptsLeft;
            bool success = false;
            HttpWebResponse response = null;
            HttpWebRequest webRequest;
            Stream stream;
            StreamReader reader;
            Uri uri;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(requestLock, ref lockTaken);
                // With retryCount 2 the loop makes up to three attempts. Only a WebException
                // causes another try. Any other exception leaves through the finally, which
                // releases the lock.
                attemptsLeft = retryCount + 1;
                success = false;
                while (attemptsLeft > 0)
                {
                    response = null;
                    attemptsLeft--;
                    try
                    {
                        // The URI is rebuilt on every attempt, so values are decoded and signed
                        // again each time.
                        uri = BuildRequestUri(request, values);
                        webRequest = (HttpWebRequest)WebRequest.Create(uri);
                        webRequest.Method = ResourceStrings.LookupString(3583);
                        // Each try goes to the server rather than a cache. Redirects are not
                        // followed, and the timeout comes from the request.
                        webRequest.CachePolicy = new RequestCachePolicy(RequestCacheLevel.BypassCache);
                        webRequest.AllowAutoRedirect = false;
                        webRequest.KeepAlive = true;
                        webRequest.Timeout = request.Timeout;
                        response = (HttpWebResponse)webRequest.GetResponse();
                        stream = response.GetResponseStream();
                        // The reply is decoded with the encoding named by a resource string, not
                        // any charset the response reports.
                        reader = new StreamReader(stream, Encoding.GetEncoding(ResourceStrings.LookupString(3525)));
                        request.Reply = reader.ReadToEnd();
                        reader.Close();
                        stream.Close();
                        response.Close();
                        // Reply holds the raw reply even on failure, so callers such as
                        // RequestStatus can parse the error from it.
                        success = HasSuccessStatus(request.Reply);
                        if (!success)
                        {
                            lastError = ResourceStrings.LookupString(3571) + request.Reply;
                        }

                        // A reply that arrives without a success status still ends the loop; the
                        // server is not asked again.
                        break;
                    }
                    catch (WebException ex)
                    {
                        // GetResponse can throw before a response exists, so the response may
                        // still be null here; an error status's response comes with the exception.
                        if (response != null)
                        {
                            response.Close();
                        }

                        if (ex.Response != null)
                        {
                            ex.Response.Close();
                        }

                        // After the last failed attempt this holds the error from that attempt
                        // only.
                        lastError = string.Format(ResourceStrings.LookupString(3356), request.Caption, ex.Message);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(requestLock);
                }
            }

            return success;
        }

        internal static Uri BuildRequestUri(DownloadRequest request, Dictionary<string, string> values)
        {
            StringBuilder builder;
            Dictionary<string, string> decoded = null;
            if (values != null)
            {
                // Decoded values feed both the signature and the URL. Values that were not
                // replaced are appended as they are, with no URL escaping.
                decoded = DecodeValues(values);
            }

            // The signed string is built from the decoded values before any replacement. The URL,
            // by contrast, carries the replaced value under ReplacementKey.
            string query = BuildQueryString(decoded, request);
            builder = new StringBuilder("");
            builder.AppendFormat(ResourceStrings.LookupString(3421), request.Source.ToString(), request.Name);
            if (decoded != null)
            {
                foreach (var pair in decoded)
                {
                    string value = pair.Value;
                    if (pair.Key == request.ReplacementKey)
                    {
                        value = ApplyReplacements(value);
                    }

                    builder.AppendFormat(ResourceStrings.LookupString(3404), pair.Key, value);
                }
            }

            // The MD5 of the sorted query string and the api key come last in the URL.
            builder.AppendFormat(ResourceStrings.LookupString(3397), ComputeMd5Hash(query), apiKey);
            return new Uri(builder.ToString(), UriKind.Absolute);
        }

        internal static bool HasSuccessStatus(string response)
        {
            string status;
            bool result = false;
            if (!string.IsNullOrEmpty(response))
            {
                // A reply counts as successful only when the status value read from it equals the
                // success string exactly. An empty or null reply is false.
                status = ExtractBetween(response, ResourceStrings.LookupString(3426));
                if (status == ResourceStrings.LookupString(3736))
                {
                    result = true;
                }
            }

            return result;
        }

        internal static string ParseResult(string response)
        {
            string data = default;
            // The default message is returned for an empty or null reply. An error status is
            // formatted with its code and data. Any other status, including an empty one, is
            // appended to a prefix.
            string result = ResourceStrings.LookupString(3743);
            if (!string.IsNullOrEmpty(response))
            {
                string text = response;
                string status = ExtractBetween(text, ResourceStrings.LookupString(3426));
                if (status == ResourceStrings.LookupString(3736))
                {
                    result = ResourceStrings.LookupString(3733);
                }
                else if (status == ResourceStrings.LookupString(3714))
                {
                    int code = ExtractInt(text);
                    data = ExtractData(text);
                    result = string.Format(ResourceStrings.LookupString(3716), code, data);
                }
                else
                {
                    result = ResourceStrings.LookupString(3750) + status;
                }
            }

            return result;
        }

        internal static int ExtractInt(string response)
        {
            string text = ExtractBetween(response, ResourceStrings.LookupString(3788));
            int value;
            if (!int.TryParse(text, out value))
            {
                // ExtractBetween returns "" when the field is missing, so a missing or non-numeric
                // code gives -2.
                value = -2;
            }

            return value;
        }

        internal static string ExtractData(string response)
        {
            return ExtractBetween(response, ResourceStrings.LookupString(3834));
        }

        internal static string ExtractBetween(string text, string name)
        {
            string result = "";
            int offset = default;
            int index;
            if (!string.IsNullOrEmpty(text))
            {
                // A match at index 0 counts as not found. Reading starts name.Length + 2
                // characters after the match: a 4-character name found at index 10 is read from
                // index 16.
                index = text.IndexOf(name + ResourceStrings.LookupString(3838), StringComparison.CurrentCulture);
                offset = name.Length + 2;
                if (index > 0 && index + offset < text.Length)
                {
                    text = text.Substring(index + offset);
                    index = text.IndexOf(ResourceStrings.LookupString(2507), StringComparison.CurrentCulture);
                    // The value ends before the next terminator string. A terminator at position
                    // 0, meaning an empty value, or no terminator at all gives "".
                    if (index > 0)
                    {
                        result = text.Substring(0, index);
                    }
                }
            }

            return result;
        }

        internal static string ExtractTagContent(string text, string tag)
        {
            int start = default, end = default;
            string result = "";
            string openTag;
            int tagIndex;
            if (!string.IsNullOrEmpty(text))
            {
                openTag = ResourceStrings.LookupString(2523) + tag;
                if (text.Contains(openTag))
                {
                    tagIndex = text.IndexOf(openTag, StringComparison.CurrentCulture);
                    // Content starts after the first '>' that follows the opening marker. The
                    // closing marker plus tag is searched from there.
                    start = text.IndexOf('>', tagIndex);
                    if (start >= 0)
                    {
                        end = text.IndexOf(ResourceStrings.LookupString(3837) + tag, start, StringComparison.CurrentCulture);
                        start++;
                        // Empty content, or a missing closing marker (end is -1), returns "".
                        if (end > start)
                        {
                            result = text.Substring(start, end - start);
                        }
                    }
                }
            }

            return result;
        }

        internal static Dictionary<string, string> DecodeValues(Dictionary<string, string> values)
        {
            string value;
            Dictionary<string, string> result = null;
            if (values != null)
            {
                result = new Dictionary<string, string>();
                Encoding encoding = requestEncoding;
                foreach (var pair in values)
                {
                    // Encoding and then decoding turns any character requestEncoding cannot
                    // represent into the encoder fallback string. Null input returns null rather
                    // than an empty dictionary.
                    value = encoding.GetString(encoding.GetBytes(pair.Value));
                    result.Add(pair.Key, value);
                }
            }

            return result;
        }

        internal static string ApplyReplacements(string text)
        {
            string result = text;
            // Replacements run one after another on the running result, so a later entry also acts
            // on text inserted by an earlier one. The order of entries matters.
            foreach (var pair in replacements)
            {
                result = result.Replace(pair.Key, pair.Value);
            }

            return result;
        }

        internal static string BuildQueryString(Dictionary<string, string> values, DownloadRequest request)
        {
            Dictionary<string, string> parameters;
            string[] keys, parameterValues;
            int index;
            StringBuilder builder = new StringBuilder();
            // BuildParameters has already written the decoded secret into builder, so the string
            // starts with the secret. The sorted pairs follow it.
            parameters = BuildParameters(values, builder, request.Name);
            keys = new string[parameters.Count];
            parameterValues = new string[parameters.Count];
            parameters.Keys.CopyTo(keys, 0);
            parameters.Values.CopyTo(parameterValues, 0);
            // Keys are sorted with the default culture-sensitive string comparison, and the values
            // are moved in step with them. Secret S with pairs b=2 and a=1 gives "S" + "a1" +
            // "b2", with the method and key entries at their sorted places.
            Array.Sort(keys, parameterValues);
            for (index = 0; index < parameters.Count; index++)
            {
                builder.Append(keys[index]);
                builder.Append(parameterValues[index]);
            }

            return builder.ToString();
        }

        internal static Dictionary<string, string> BuildParameters(Dictionary<string, string> values, StringBuilder builder, string method)
        {
            Dictionary<string, string> result;
            string secret = Session.gc(encodedSecret);
            if (values != null)
            {
                result = new Dictionary<string, string>();
                foreach (var pair in values)
                {
                    // This copies the caller's values so the method and api key entries are not
                    // added to the caller's dictionary.
                    result.Add(pair.Key, pair.Value);
                }
            }
            else
            {
                result = new Dictionary<string, string>();
            }

            builder.Append(secret);
            if (!string.IsNullOrEmpty(method))
            {
                // Add throws if the values already hold the method or api key field name. A null
                // or empty method leaves the method entry out.
                result.Add(ResourceStrings.LookupString(3824), method);
            }

            result.Add(ResourceStrings.LookupString(3819), apiKey);
            return result;
        }

        internal static string ComputeMd5Hash(string text)
        {
            byte[] hash = default;
            int index = default;
            MD5 md5 = MD5.Create();
            // Encoding.Default depends on the runtime and system, so text that is not ASCII may
            // hash differently on another machine. Each of the 16 hash bytes is formatted with the
            // format string from resources.
            hash = md5.ComputeHash(Encoding.Default.GetBytes(text));
            var builder = new StringBuilder();
            for (index = 0; index < hash.Length; index++)
            {
                builder.Append(hash[index].ToString(ResourceStrings.LookupString(3811)));
            }

            return builder.ToString();
        }

        static PhotoService()
        {
            // Dictionary.Add throws on a duplicate key, so every search string here must be
            // distinct, or the type fails to initialize.
            var map = new Dictionary<string, string>();
            map.Add(ResourceStrings.LookupString(4023), ResourceStrings.LookupString(4021));
            map.Add(ResourceStrings.LookupString(4009), ResourceStrings.LookupString(4015));
            map.Add(ResourceStrings.LookupString(2507), ResourceStrings.LookupString(4046));
            map.Add(ResourceStrings.LookupString(4034), ResourceStrings.LookupString(4032));
            map.Add(ResourceStrings.LookupString(3689), ResourceStrings.LookupString(3695));
            map.Add(ResourceStrings.LookupString(3683), ResourceStrings.LookupString(3681));
            map.Add(ResourceStrings.LookupString(2472), ResourceStrings.LookupString(4056));
            map.Add(ResourceStrings.LookupString(2514), ResourceStrings.LookupString(4060));
            map.Add(ResourceStrings.LookupString(3986), ResourceStrings.LookupString(3984));
            map.Add(ResourceStrings.LookupString(3988), ResourceStrings.LookupString(3978));
            map.Add(ResourceStrings.LookupString(3663), ResourceStrings.LookupString(3661));
            map.Add(ResourceStrings.LookupString(3649), ResourceStrings.LookupString(3655));
            map.Add(ResourceStrings.LookupString(6271), ResourceStrings.LookupString(3671));
            map.Add(ResourceStrings.LookupString(6265), ResourceStrings.LookupString(3659));
            map.Add(ResourceStrings.LookupString(3982), ResourceStrings.LookupString(3980));
            map.Add(ResourceStrings.LookupString(3968), ResourceStrings.LookupString(3974));
            map.Add(ResourceStrings.LookupString(3634), ResourceStrings.LookupString(3632));
            replacements = map;
            var fields = new Dictionary<UploadPhotoArgument, string>();
            fields.Add(UploadPhotoArgument.Token, ResourceStrings.LookupString(7567));
            fields.Add(UploadPhotoArgument.WidthPixels, ResourceStrings.LookupString(4026));
            fields.Add(UploadPhotoArgument.HeightPixels, ResourceStrings.LookupString(4028));
            fields.Add(UploadPhotoArgument.SizeBytes, ResourceStrings.LookupString(3707));
            fields.Add(UploadPhotoArgument.Filename, ResourceStrings.LookupString(3696));
            uploadFields = fields;
            requestEncoding = Encoding.GetEncoding(ResourceStrings.LookupString(4003), new EncoderReplacementFallback(ResourceStrings.LookupString(3968)), new DecoderReplacementFallback(ResourceStrings.LookupString(3714)));
            baseDate = new DateTime(1933, 10, 25, 6, 7, 8, 371);
            clientLabel = ResourceStrings.LookupString(3814);
            retryCount = 2;
            // Bitness is computed once here and reused by every WMI query.
            platformBits = GetPlatformBits();
            siteName = ResourceStrings.LookupString(3685);
            baseUri = new Uri(ResourceStrings.LookupString(3593), UriKind.Absolute);
            // Until Configure runs, requests go to the base URI itself.
            endpointUri = new Uri(ResourceStrings.LookupString(3593), UriKind.Absolute);
            syncLock = new object();
            requestLock = new object();
            encodedSecret = ResourceStrings.LookupString(4048);
            apiKey = ResourceStrings.LookupString(3636);
            lastError = "";
        }
    }
}
