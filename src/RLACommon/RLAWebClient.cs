/*
 * Talks to remote licensing and chat servers over HTTP: it fetches a server list from central
 * addresses, then sends encrypted JSON queries, file uploads and file downloads to the servers
 * that list names. The list lives in _serverList under fSrvListsLock and must be loaded first, by
 * UpdateServerLists, CopyServerLists or one of the setters; otherwise queries fail with a "no
 * servers" error. QueryServer and DownloadFile work on a deep copy of that list and walk each
 * server with a fixed number of retries. A server that answers a query is moved to the front of
 * the live list, so it is asked first next time. Uploads go through UploadFile as a multipart POST
 * that can be cancelled, and downloads go through a temporary ".part" file watched by a timer,
 * with progress and completion passed on as events.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using Newtonsoft.Json;
using ASLanguage;

using Timer = System.Threading.Timer;

namespace RLACommon
{
    /// <summary>
    /// Holds one shared web client, fWebCl, for server-list fetches and plain queries;
    /// fServerUseLock serialises those calls. Uploads and downloads each build their own request or
    /// client. Dispose cancels any upload and disposes fWebCl, after which the methods that check
    /// fDisposed return defaults.
    /// </summary>
    public sealed class RLAWebClient : IDisposable
    {
        #region Static Fields

        /// <summary>
        /// Static, so the version string is read once per process and shared by all instances;
        /// AppVersion fills it lazily.
        /// </summary>
        private static string _appVersion;

        #endregion

        #region Data Members

        private readonly string _baseUrlPath;
        private const string SRV_GETSERVERS_FUNC = "getservers.pl";

        /// <summary>
        /// Created by UploadFile for each upload, signalled by CancelUpload, and disposed and
        /// cleared by OnFileUploadCompleted under fUploadCancelLock.
        /// </summary>
        private CancellationTokenSource _fileUploadCancellationTokenSource;

        /// <summary>
        /// Non-null only while the private DownloadFile is running, so CancelDownload and the
        /// watchdog in CheckDownloadStatus can reach the active download.
        /// </summary>
        private InternalWebClient _downloadWebClient;
        /// <summary>
        /// Set when a download starts and on every progress event; CheckDownloadStatus measures the
        /// stall time from it.
        /// </summary>
        private DateTime _lastDownloadProgressChanged;
        /// <summary>
        /// Ticks once a second during a download to run CheckDownloadStatus; disposed in the
        /// download's finally block.
        /// </summary>
        private Timer _downloadMonitorTimer;

        public event EventHandler<FileUploadProgressChangedEventArgs> FileUploadProgressChanged;

        /// <summary>
        /// Called from the upload worker task, so handlers run on a thread-pool thread, not the UI
        /// thread.
        /// </summary>
        public void OnFileUploadProgressChanged(object sender, FileUploadProgressChangedEventArgs e)
        {
            FileUploadProgressChanged?.Invoke(sender, e);
        }

        public event EventHandler<FileUploadCompletedEventArgs> FileUploadCompleted;

        /// <summary>
        /// The token source is disposed before handlers run, so a CancelUpload made after
        /// completion finds null and does nothing. Like the progress event, this runs on the upload
        /// worker thread.
        /// </summary>
        public void OnFileUploadCompleted(object sender, FileUploadCompletedEventArgs e)
        {
            lock (fUploadCancelLock)
            {
                if (_fileUploadCancellationTokenSource != null)
                {
                    _fileUploadCancellationTokenSource.Dispose();
                    _fileUploadCancellationTokenSource = null;
                }
            }

            FileUploadCompleted?.Invoke(sender, e);
        }

        /// <summary>
        /// A detached snapshot of the timer values from the server list, so callers can read them
        /// without holding fSrvListsLock.
        /// </summary>
        public sealed class TimeValues
        {
            public int InactiveChat { get; set; }
            public int ActiveChat { get; set; }
            public int TimeOut { get; set; }
            public int Update { get; set; }
            public int GetActiveUsers { get; set; }
            public int GetAllUsers { get; set; }

         public TimeValues(int inactiveChat, int activeChat, int timeout, int update, int getActiveUsers, int getAllUsers)
         {
            InactiveChat = inactiveChat;
            ActiveChat = activeChat;
            TimeOut = timeout;
            Update = update;
            GetActiveUsers = getActiveUsers;
            GetAllUsers = getAllUsers;
         }
      }

        /// <summary>
        /// Returns the cached value when it is non-empty; otherwise it reads the executing
        /// assembly's version. On any failure it traces and returns null, and fUpdateServerList
        /// then sends no app-version parameter.
        /// </summary>
        public String AppVersion
        {
            get
            {
                try
                {
                    if (!String.IsNullOrEmpty(_appVersion))
                    {
                        return _appVersion;
                    }
                    return _appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Exception in RLAWebClient.AppVersion: " + ex.Message);
                }

                return null;
            }
        }

        /// <summary>
        /// Sent as the user-agent header on list, query and download calls only when non-empty;
        /// UploadFile assigns it to the request whatever its value.
        /// </summary>
        public string UserAgent { get; set; } = "FluidSIM RLA Client";

        /// <summary>
        /// Read once at type initialisation from the "CentralServerList" app setting, split on ';'
        /// with empty entries dropped. The two built-in addresses are used only when the key is
        /// absent. A setting made only of semicolons gives an empty array, so UpdateServerLists
        /// tries nothing and returns false.
        /// </summary>
        private static String[]
           CENTRAL_SERVER_LIST =
              System.Configuration.ConfigurationManager.AppSettings["CentralServerList"]?.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries) ??
              new String[] { "http://www.central-licensing.example",
                             "http://www.central-licensing-us.example/cgi" };

        /// <summary>
        /// Backing fields for MaxRetriesOnError and RetryDelayInMilliseconds; their setters clamp
        /// negative values to 0.
        /// </summary>
        private int retriesOnError = 3;
        private int retryDelayInMilliseconds = 2000;
        /// <summary>
        /// fServerUseLock serialises every use of fWebCl (list fetches and queries).
        /// fChangePrimaryServer takes fSrvListsLock while fServerUseLock is held, so the lock order
        /// is fServerUseLock first and fSrvListsLock second.
        /// </summary>
        private readonly object fServerUseLock = new Object();
        private readonly object fUploadLock = new Object();
        private readonly object fUploadCancelLock = new Object();
        private readonly object fDownloadLock = new Object();
        private readonly object fSrvListsLock = new Object();
        /// <summary>
        /// A single client reused for every list fetch and non-upload query; headers and
        /// QueryString set by one call stay set for the next. Its Timeout is handed to each
        /// download client.
        /// </summary>
        private InternalWebClient fWebCl = new InternalWebClient(16000);
        /// <summary>
        /// fUpdateServerList attaches a ServerResponse to a failing exception's Data under this
        /// key, and UpdateServerLists reads it back to report the bad reply.
        /// </summary>
        private readonly string responseDictionaryKey = "Server-Response";

        /// <summary>
        /// Null until loaded. UpdateServerLists and CopyServerLists replace it wholesale; the
        /// setters, OverrideServer and fChangePrimaryServer change it in place.
        /// </summary>
        private JsonServerListReply _serverList;

        /// <summary>
        /// UTF-8 makes DownloadString decode server replies as UTF-8, whatever charset the response
        /// declares.
        /// </summary>
        public RLAWebClient(string baseUrlPath)
        {
            _baseUrlPath = baseUrlPath;
            fWebCl.Encoding = Encoding.UTF8;
        }

        /// <summary>
        /// Uses the same base path and a deep copy of the other client's server list, but gets its
        /// own web client, locks and an empty set of event subscribers.
        /// </summary>
        public RLAWebClient(RLAWebClient other)
           : this(other._baseUrlPath)
        {
            CopyServerLists(other);
        }

        /// <summary>
        /// Returns 0 after disposal or when no list or upload section is loaded, so callers cannot
        /// tell "no limit known" from a limit of zero.
        /// </summary>
        public Int64 GetMaxUploadSize()
        {
            if (fDisposed)
            {
                return 0;
            }
            
            lock (fSrvListsLock)
            {
                if (null == _serverList || null == _serverList.Upload)
                {
                    return 0;
                }
                return _serverList.Upload.MaxFileSize;
            }
        }

        /// <summary>
        /// Returns null after disposal or when the list has no timer section; otherwise it copies
        /// the six values out under the lock.
        /// </summary>
        public TimeValues GetTimeValues()
        {
            if (fDisposed)
            {
                return null;
            }
            
            lock (fSrvListsLock)
            {
                if (null == _serverList || null == _serverList.Timers)
                {
                    return null;
                }
                var timers = _serverList.Timers;
                return new TimeValues(timers.InactiveChat,
                                      timers.ActiveChat,
                                      timers.TimeOut,
                                      timers.Update,
                                      timers.GetActiveUsers,
                                      timers.GetAllUsers);
            }
        }

        /// <summary>
        /// Tries the central addresses in order until one returns a parseable list. Only JSON, web
        /// and not-supported failures are caught; any other exception propagates. After several
        /// failures, error holds the message of the last one, and invalidServerResponse the last
        /// response attached to any failure.
        /// </summary>
        public bool UpdateServerLists(ref String error,
                                      ref ServerResponse invalidServerResponse)
        {
            if (fDisposed)
            {
                return false;
            }

            // invalidServerResponse is not reset, so the caller's value stays unless a failure
            // supplies a new one.
            error = null;

            JsonServerListReply serverList = null;
            lock (fServerUseLock)
            {
                Log.WriteLine("Querying available servers.");
                foreach (string url in CENTRAL_SERVER_LIST)
                {
                    // Once one address has produced a list, the remaining loop iterations skip
                    // their request.
                    if (null == serverList)
                    {
                        try
                        {
                            Log.WriteLine("Getting serverlist from {0}.", url);
                            fUpdateServerList(url + _baseUrlPath + SRV_GETSERVERS_FUNC,
                                              ref serverList);
                            // Logs the parsed list as indented JSON, not the raw reply text.
                            Log.WriteLine("Reply: {0}", JsonConvert.SerializeObject(serverList, Newtonsoft.Json.Formatting.Indented));
                        }
                        catch (Exception ex)
                        {
                            if (ex is JsonException ||
                                ex is WebException ||
                                ex is NotSupportedException)
                            {
                                Log.WriteLine("Failed getting reply from {0}: {1}", url, ex);

                                error = ex.Message;
                                // Only failures that fUpdateServerList decorated carry a
                                // ServerResponse; for example, a WebException without a usable
                                // response leaves invalidServerResponse untouched.
                                if (ex.Data != null &&
                                    ex.Data.Contains(responseDictionaryKey))
                                {
                                    invalidServerResponse =
                                        (ServerResponse)ex.Data[responseDictionaryKey];
                                }
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                }
            }

            // Stored even when null: a round in which every address fails drops the previously
            // loaded list, and later queries report that no servers are available until a list is
            // set again.
            lock (fSrvListsLock)
            {
                _serverList = serverList;
                return _serverList != null;
            }
        }

        /// <summary>
        /// Copying from itself only reports whether a list exists. Otherwise it holds its own lock,
        /// then the source's lock, and deep-copies so later reordering in either client does not
        /// affect the other. It returns whether a list is now present.
        /// </summary>
        public bool CopyServerLists(RLAWebClient rlaWebClient)
        {
            if (fDisposed)
            {
                return false;
            }
            
            lock (fSrvListsLock)
            {
                if (ReferenceEquals(rlaWebClient, this))
                {
                    return _serverList != null;
                }

                lock (rlaWebClient.fSrvListsLock)
                {
                    _serverList = rlaWebClient?._serverList?.DeepCopy();
                }
                return _serverList != null;
            }
        }

        /// <summary>
        /// Creates a default list when none is loaded, then replaces the chat or license list with
        /// a single entry for serverAddress. The second null check covers CreateWithDefaultValues
        /// giving null. Exceptions are traced and yield false.
        /// </summary>
        public bool OverrideServer(string serverAddress, bool isChatServer)
        {
            try
            {
                if (fDisposed)
                {
                    return false;
                }
                
                Debug.Assert(null != serverAddress);

                lock (fSrvListsLock)
                {
                    if (_serverList == null)
                    {
                        _serverList = JsonServerListReply.CreateWithDefaultValues();
                    }

                    if (_serverList == null)
                    {
                        return false;
                    }

                    if (isChatServer)
                    {
                        _serverList.ServerList.Chat = new List<string> { serverAddress };
                    }
                    else
                    {
                        _serverList.ServerList.License = new List<string> { serverAddress };
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in RLAWebClient.OverrideServer: " + ex.Message);
            }
            
            return false;
        }

        /// <summary>
        /// Compares by count and then entry by entry at the same index, ignoring case, so order
        /// matters. With a stored list ["A","b"], ["a","B"] counts as the same and ["b","a"] as
        /// different. Null and empty both count as zero entries. If no list is loaded, a default
        /// list is created as a side effect, and exceptions yield false.
        /// </summary>
        public bool IsDifferentLicenseServerList(List<string> licenseServers)
        {
            try
            {
                if (fDisposed)
                {
                    return false;
                }
                
                lock (fSrvListsLock)
                {
                    if (_serverList == null)
                    {
                        _serverList = JsonServerListReply.CreateWithDefaultValues();
                    }

                    var serverFields = _serverList.ServerList;
                    
                    var count1 = serverFields.License == null ? 0 : serverFields.License.Count;
                    var count2 = licenseServers == null ? 0 : licenseServers.Count;
                    if (count1 != count2)
                    {
                        return true;
                    }

                    if (count1 > 0)
                    {
                        for (int i = 0; i < count1; i++)
                        {
                            if (!String.Equals(licenseServers[i],
                                               serverFields.License[i],
                                               StringComparison.OrdinalIgnoreCase))
                            {
                                return true;
                            }
                        }
                    } 
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in RLAWebClient.IsDifferentLicenseServerList: " + ex.Message);
            }
            
            return false;
        }

        /// <summary>
        /// A null or empty argument is ignored, so this never clears the license list. The caller's
        /// list object is stored, not copied, so fChangePrimaryServer's reordering later acts on
        /// that same list.
        /// </summary>
        public void SetLicenseServers(List<string> licenseServers)
        {
            try
            {
                if (fDisposed)
                {
                    return;
                }
                
                lock (fSrvListsLock)
                {
                    if (_serverList == null)
                    {
                        _serverList = JsonServerListReply.CreateWithDefaultValues();
                    }
                    
                    if (licenseServers != null && licenseServers.Count > 0)
                    {
                        _serverList.ServerList.License = licenseServers;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in RLAWebClient.SetLicenseServers: " + ex.Message);
            }
        }

        /// <summary>
        /// Unlike SetLicenseServers, this accepts null or empty, and chat queries then fail in
        /// GetServerList with the "no chat servers" error.
        /// </summary>
        public void SetChatServers(List<string> chatServers)
        {
            try
            {
                if (fDisposed)
                {
                    return;
                }
                
                lock (fSrvListsLock)
                {
                    if (_serverList == null)
                    {
                        _serverList = JsonServerListReply.CreateWithDefaultValues();
                    }
                    
                    _serverList.ServerList.Chat = chatServers;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in RLAWebClient.SetChatServers: " + ex.Message);
            }
        }

        /// <summary>
        /// When true, CreateQueryString adds no_sync=1, so the flag reaches queries, downloads and
        /// uploads alike.
        /// </summary>
        public bool SendNoSyncFlag { get; set; }

        /// <summary>
        /// Convenience overload that drops the reply content type and the raw reply text.
        /// </summary>
        public ReturnT
           QueryServer<ReturnT>(Form parentWin,
                                Object jsonQuery,
                                String function,
                                String token,
                                String secret,
                                String fileToUpload,
                                bool isChatQuery,
                                ref String error) where ReturnT : JsonReply
        {
            string replyContentType;
            string rawReply;
            return QueryServer<ReturnT>(parentWin, jsonQuery, function, token, secret, fileToUpload, isChatQuery, ref error, out replyContentType, out rawReply);
        }

        /// <summary>
        /// Returns null with error set when no server list exists, the query cannot be built, every
        /// attempt fails or the request is aborted. On a non-null reply, error is set to the
        /// reply's formatted ErrorMessage, which may be empty.
        /// </summary>
        public ReturnT
           QueryServer<ReturnT>(Form parentWin,
                                Object jsonQuery,
                                String function,
                                String token,
                                String secret,
                                String fileToUpload,
                                bool isChatQuery,
                                ref String error,
                                out string replyContentType,
                                out string rawReply) where ReturnT : JsonReply
        {
            error = null;
            rawReply = null;
            replyContentType = null;

            if (fDisposed)
            {
                return null;
            }
            
            // The deep copy is iterated, so concurrent list changes cannot disturb the loop; the
            // original reference is kept so the answering server can be promoted in the live list.
            var (originalServerList, serverList) = GetServerList(isChatQuery, ref error);
            if (serverList == null)
            {
                return null;
            }

            // Built once and reused for every server and retry, so all attempts send the same
            // encrypted payload.
            var httpRequestValues = CreateQueryString(token, secret, jsonQuery, ref error);
            if (httpRequestValues == null)
            {
                // return error
                return null;
            }

            // Held for the whole retry loop, including sleeps, because the loop uses the shared
            // fWebCl; list fetches and other queries wait meanwhile.
            lock (fServerUseLock)
            {
                var reply = default(ReturnT);
                // Each server gets MaxRetriesOnError attempts with a delay between them. With the
                // defaults 3 and 2000 ms and two servers, that is up to 6 attempts and 4 sleeps,
                // about 8 s of waiting plus request time. With MaxRetriesOnError at 0, no request
                // is made at all.
                var servers = isChatQuery ? serverList.ServerList.Chat : serverList.ServerList.License;

                foreach (var server in servers)
                {
                    for (int i = 0; i < MaxRetriesOnError; ++i)
                    {
                        try
                        {
                            // The URL is server root + base path + function.
                            reply = fGetServerReply<ReturnT>(string.Format("{0}{1}{2}", server, _baseUrlPath, function),
                                                             httpRequestValues,
                                                             secret,
                                                             fileToUpload,
                                                             out replyContentType,
                                                             out rawReply);
                            // A null reply still ends the query at once, with no further retries
                            // or servers. error keeps whatever an earlier failed attempt left in
                            // it.
                            if (reply == null)
                            {
                                Log.WriteLine("{0}: invalid server reply for query: (token: {1}, secret: {2}) {3}", server, token, "***", JsonConvert.SerializeObject(jsonQuery, Newtonsoft.Json.Formatting.Indented));
                            }
                            else
                            {
                                error = JsonReply.FormatMessage(reply.ErrorMessage, true);
                                // Promotes this server in the live list so the next query tries it
                                // first.
                                fChangePrimaryServer(server, originalServerList, isChatQuery);
                            }

                            // Queued on the UI thread through BeginInvoke, so returning the reply
                            // does not wait for the message box.
                            fShowStatusMessageBox(parentWin, reply);
                            return reply;
                        }
                        catch (Exception ex)
                        {
                            // Unwraps a reflection wrapper to its inner exception; if there is
                            // none, the wrapper itself is rethrown.
                            if (ex is TargetInvocationException &&
                                null == (ex = ex.InnerException))
                            {
                                throw;
                            }

                            // A malformed or undecryptable JSON reply counts as a failed attempt
                            // and is retried.
                            if (ex is JsonException)
                            {
                                error = ASLang.Translate("~The_license_server_has_sent_an_erroneous_reply_");
                            }
                            else if (ex is WebException ||
                                     ex is NotSupportedException)
                            {
                                // Cancellation ends the whole query at once; no more retries or
                                // servers are tried.
                                if (ex is WebException webEx &&
                                    webEx.Status == WebExceptionStatus.RequestCanceled)
                                {
                                    Log.WriteLine("{0}: Query was aborted: (token: {1}, secret: {2}) {3}", server, token, "***", JsonConvert.SerializeObject(jsonQuery, Newtonsoft.Json.Formatting.Indented));
                                    error = ASLang.Translate("~The_request_was_aborted_");
                                    return default(ReturnT);
                                }

                                error = ex.Message;
                            }
                            else
                            {
                                // Any other exception type leaves the method and abandons the
                                // remaining servers.
                                throw;
                            }
                        }

                        // The secret is masked as "***", but the token and the full plain query
                        // are logged.
                        Log.WriteLine("{0}: failed getting reply for query: (token: {1}, secret: {2}) {3}\n{4}", server, token, "***", JsonConvert.SerializeObject(jsonQuery, Newtonsoft.Json.Formatting.Indented), error);

                        // There is no sleep after a server's last attempt, so the next server is
                        // tried immediately.
                        if (i < MaxRetriesOnError - 1)
                        {
                            Thread.Sleep(RetryDelayInMilliseconds);
                        }
                    }
                }

                return default(ReturnT);
            }
        }


        /// <summary>
        /// Deep-copies the live list under the lock and checks that the wanted chat or license list
        /// has at least one entry. It returns (original, copy) on success, or (null, null) with a
        /// translated error in error.
        /// </summary>
        private (JsonServerListReply originalServerList, JsonServerListReply serverList) GetServerList(bool isChatQuery,
                                                                                                       ref String error)
        {
            JsonServerListReply origList, copiedList;
            lock (fSrvListsLock)
            {
                origList = _serverList;
                copiedList = _serverList?.DeepCopy();
            }

            if (copiedList == null ||
                copiedList.ServerList == null)
            {
                error = ASLang.Translate("~No_available_license_servers_");
                return (null, null);
            }

            if (isChatQuery)
            {
                if (copiedList.ServerList.Chat == null ||
                    copiedList.ServerList.Chat.Count == 0)
                {
                    error = ASLang.Translate("~There_are_no_chat_servers_available_");
                    return (null, null);
                }
            }
            else if (copiedList.ServerList.License == null ||
                     copiedList.ServerList.License.Count == 0)
            {
                error = ASLang.Translate("~There_are_no_license_servers_available_");
                return (null, null);
            }

            return (origList, copiedList);
        }

        /// <summary>
        /// token is added only when non-empty. The query object is always serialised and encrypted
        /// with secret under the "json" key, so a null query is sent as the encryption of "null".
        /// Only JsonException is turned into a null result with an error; other exceptions
        /// propagate.
        /// </summary>
        private NameValueCollection CreateQueryString(string token, string secret, object jsonQuery,
            ref string error)
        {
            var queryString = new NameValueCollection();

            if (!string.IsNullOrEmpty(token))
            {
                queryString.Add("token", token);
            }

            try
            {
                var jsonString = JsonConvert.SerializeObject(jsonQuery);
                queryString.Add("json", Encryptor.EncryptText(jsonString, secret));
            }
            catch (JsonException)
            {
                error = ASLang.Translate("~An_internal_application_error_occurred_Json_query_could_not_be_prepared");
                return null;
            }

            if (SendNoSyncFlag)
            {
                queryString.Add("no_sync", "1");
            }

            return queryString;
        }

        /// <summary>
        /// Only signals the token; the upload worker sees it after the current 64 KiB chunk has
        /// been written.
        /// </summary>
        public void CancelUpload()
        {
            if (fDisposed)
            {
                return;
            }
            
            lock (fUploadCancelLock)
            {
                _fileUploadCancellationTokenSource?.Cancel();
            }
        }

        private bool fDisposed;
        /// <summary>
        /// Cancels first, so a running upload stops before the shared client goes away. Repeated
        /// calls after the first only repeat the cancellation attempt.
        /// </summary>
        public void Dispose()
        {
            CancelUpload();

            if (fDisposed)
            {
                return;
            }
            fDisposed = true;

            fWebCl.Dispose();
        }

        /// <summary>
        /// Sends a GET with the user agent and, when known, an app-version query parameter, then
        /// parses the reply. On failure it attaches a ServerResponse under responseDictionaryKey
        /// and rethrows the same exception, so UpdateServerLists can report what came back.
        /// </summary>
        private void fUpdateServerList(String url,
                                       ref JsonServerListReply serverList)
        {
            if (!String.IsNullOrEmpty(UserAgent))
            {
                fWebCl.Headers["user-agent"] = UserAgent;
            }

            if (!String.IsNullOrWhiteSpace(AppVersion))
            {
                var queryParams = new NameValueCollection
                                  {
                                     { "app-version", AppVersion }
                                  };
                fWebCl.QueryString = queryParams;
            }

            String result = null;
            String responseContentType = null;
            try
            {
                result = fWebCl.DownloadString(url);

                responseContentType = fWebCl.ResponseContentType;

                serverList = JsonConvert.DeserializeObject<JsonServerListReply>(result);
            }
            catch (WebException wex)
            {
                // ServerResponse.Create builds its value from the failed response; when it gives
                // null, nothing is attached.
                ServerResponse info = ServerResponse.Create(wex.Response);
                if (info != null)
                {
                    wex.Data.Add(responseDictionaryKey, info);
                }
                throw;
            }
            catch (JsonException jex)
            {
                // The raw reply is saved to a log file for inspection, and its content type and
                // body travel with the exception.
                var filePath = Log.SaveToFile(result);
                if (filePath != null)
                {
                    Log.WriteLine("Server response of type {0} saved to {1}.",
                                  responseContentType,
                                  filePath);
                }
                jex.Data.Add(responseDictionaryKey, new ServerResponse(responseContentType, result));
                throw;
            }
        }

        /// <summary>
        /// Without a file, it sends a GET through the shared fWebCl with the query string as URL
        /// parameters. With a file, it sends a multipart POST through UploadFile, one at a time
        /// under fUploadLock. Both paths hand the reply text to DecryptJson with the same secret
        /// that encrypted the query.
        /// </summary>
        private ReturnT fGetServerReply<ReturnT>(String url,
                                                 NameValueCollection queryString,
                                                 String secret,
                                                 String fileToUpload,
                                                 out String replyContentType,
                                                 out String rawReply) where ReturnT : JsonReply
        {
            String result = null;
            rawReply = null;
            
            // result is still null here, so replyContentType starts out null.
            replyContentType = result;
            if (fileToUpload == null)
            {
                fWebCl.QueryString = queryString;

                if (!String.IsNullOrEmpty(UserAgent))
                {
                    fWebCl.Headers["user-agent"] = UserAgent;
                }

                rawReply = result = fWebCl.DownloadString(url);
                replyContentType = fWebCl.ResponseContentType;
            }
            else
            {
                lock (fUploadLock)
                {
                    var ev = UploadFile(url, queryString, fileToUpload);
                    // Web failures are rethrown so QueryServer's retry loop treats upload failures
                    // like query failures. Other upload errors and cancellation leave result null.
                    if (ev != null && ev.Error is WebException)
                    {
                        throw ev.Error;
                    }
                    if (ev != null && ev.Result != null && !ev.Cancelled)
                    {
                        try
                        {
                            // Reply bytes are decoded as ASCII; decoding errors are swallowed and
                            // leave result null.
                            rawReply = result = Encoding.ASCII.GetString(ev.Result);
                            replyContentType = ev.ResponseContentType;
                        }
                        catch (Exception ex)
                        {
                            if (!(ex is ArgumentException ||
                                  ex is DecoderFallbackException))
                            {
                                throw;
                            }
                        }
                    }
                }
            }
            
            return DecryptJson<ReturnT>(result, secret, 0);
        }

        /// <summary>
        /// Decrypts with encKey and parses the JSON; a null from DecryptText gives null without
        /// parsing. A JSON read failure with a non-blank key is retried once with an empty key. For
        /// example, depth 0 with a key fails, then depth 1 runs with "": a non-null result is
        /// returned, while a null result or a second failure rethrows a JSON error.
        /// </summary>
        private T DecryptJson<T>(string encryptedResponseString,
                                 string encKey,
                                 int recursionDepth) where T : class
        {
            string decryptedResponseString;
            try
            {
                decryptedResponseString = Encryptor.DecryptText(encryptedResponseString, encKey);
                if (decryptedResponseString == null)
                {
                    // decryption has failed
                    return null;
                }
                return JsonConvert.DeserializeObject<T>(decryptedResponseString);
            }
            catch (JsonReaderException jre)
            {
                // The encryption could be disabled on the logging server.
                if (!String.IsNullOrWhiteSpace(encKey))
                {
                    const int maxRecursion = 1;
                    if (recursionDepth < maxRecursion)
                    {
                        var result = DecryptJson<T>(encryptedResponseString,
                                                    String.Empty,
                                                    ++recursionDepth);
                        if (result != null)
                        {
                            return result;
                        }
                    }
                }
                throw jre;
            }
        }

        /// <summary>
        /// Uses the same server walk and retry scheme as QueryServer, but without fServerUseLock
        /// and without promoting the server that succeeded. It returns true on the first successful
        /// attempt; otherwise false, with error from the last attempt.
        /// </summary>
        public bool DownloadFile(Object jsonQuery,
                                 String function,
                                 String token,
                                 String secret,
                                 bool isChatQuery,
                                 String filePath,
                                 ref String error)
        {
            var (_, serverList) = GetServerList(isChatQuery, ref error);
            if (serverList == null)
            {
                return false;
            }

            var servers = isChatQuery ? serverList.ServerList.Chat : serverList.ServerList.License;
            
            var queryString = CreateQueryString(token, secret, jsonQuery, ref error);
            if (queryString == null)
            {
                return false;
            }

            foreach (var server in servers)
            {
                for (int i = 0; i < MaxRetriesOnError; ++i)
                {
                    if (DownloadFile(string.Format("{0}{1}{2}", server, _baseUrlPath, function),
                                     queryString,
                                     filePath,
                                     ref error))
                    {
                        return true;
                    }

                    Log.WriteLine("{0}: File download failed for query: (token: {1}, secret: {2}) {3}\n{4}", server, token, "***", JsonConvert.SerializeObject(jsonQuery, Newtonsoft.Json.Formatting.Indented), error);

                    if (i < MaxRetriesOnError - 1)
                    {
                        Thread.Sleep(RetryDelayInMilliseconds);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Each attempt gets a new client with fWebCl's Timeout and writes to filePath + ".part",
        /// copying over filePath only after a complete download. A failed attempt therefore leaves
        /// any existing target file untouched. The call blocks until the asynchronous download
        /// ends.
        /// </summary>
        private bool DownloadFile(String url,
                                  NameValueCollection values,
                                  String filePath,
                                  ref String error)
        {
            lock (fDownloadLock)
            {
                try
                {
                    using (var wc = _downloadWebClient = new InternalWebClient(fWebCl.Timeout))
                    {
                        _downloadWebClient.DownloadProgressChanged +=
                                           DownloadWebClient_DownloadProgressChanged;
                        _downloadWebClient.DownloadFileCompleted +=
                                           DownloadWebClient_DownloadFileCompleted;

                        var uri = new Uri(url);

                        if (values != null)
                        {
                            _downloadWebClient.QueryString = values;
                        }

                        if (!String.IsNullOrEmpty(UserAgent))
                        {
                            _downloadWebClient.Headers["User-Agent"] = UserAgent;
                        }

                        _downloadWebClient.Headers.Add("Accept", "application/octet-stream");

                        String tempFile = filePath + ".part";

                        // Reset before the watchdog starts, so the stall time is measured from the
                        // start of this attempt.
                        _lastDownloadProgressChanged = DateTime.Now;
                        // First tick after one second, then every second until the finally block
                        // disposes the timer.
                        _downloadMonitorTimer = new Timer(CheckDownloadStatus, this, 1000, 1000);

                        Task.Run(async () => { await _downloadWebClient.DownloadFileTaskAsync(uri, tempFile); }).GetAwaiter().GetResult();

                        // Overwrites an existing target, then removes the temporary file.
                        File.Copy(tempFile, filePath, true);
                        File.Delete(tempFile);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    // Removes a partial file so the next attempt starts clean.
                    String tempFile = filePath + ".part";
                    if (File.Exists(tempFile))
                    {
                        File.Delete(tempFile);
                    }

                    // Unwraps an AggregateException if one arrives, so a cancelled download is
                    // recognised either way.
                    if ((ex is AggregateException aex ? aex.InnerException : ex) is WebException wex &&
                        wex.Status == WebExceptionStatus.RequestCanceled)
                    {
                        error = wex.Message;

                        // With any download handler subscribed, a cancellation is reported as
                        // success (true), with error holding the cancellation message. Without
                        // handlers it falls through to false, and the public DownloadFile retries.
                        if (FileDownloadProgressChanged != null ||
                            FileDownloadCompleted != null)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        error = ex.Message;
                    }
                }
                finally
                {
                    // Handlers are detached and the field cleared so CancelDownload and the
                    // watchdog stop seeing this client.
                    _downloadWebClient.DownloadProgressChanged -= DownloadWebClient_DownloadProgressChanged;
                    _downloadWebClient.DownloadFileCompleted -= DownloadWebClient_DownloadFileCompleted;
                    _downloadWebClient = null;

                    if (_downloadMonitorTimer != null)
                    {
                        _downloadMonitorTimer.Dispose();
                        _downloadMonitorTimer = null;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Works only when nobody subscribes to the download events. It cancels the download once
        /// no progress has been seen for longer than the client's Timeout, taken as milliseconds.
        /// For example, with a Timeout of 16000, a last progress 17 s ago triggers CancelAsync, and
        /// the attempt then fails and is retried.
        /// </summary>
        public void CheckDownloadStatus(Object stateInfo)
        {
            // Copied to a local because the download's finally block may clear the field while
            // this runs on a timer thread.
            var downloadWebClient = _downloadWebClient;
            if (null == FileDownloadProgressChanged &&
                null == FileDownloadCompleted &&
                downloadWebClient != null)
            {
                if (DateTime.Now.Subtract(_lastDownloadProgressChanged).TotalMilliseconds > downloadWebClient.Timeout)
                {
                    downloadWebClient.CancelAsync();
                }
            }
        }

        private void DownloadWebClient_DownloadProgressChanged(object sender,
                                                               DownloadProgressChangedEventArgs e)
        {
            // Refreshing the timestamp here is what keeps the watchdog from cancelling a download
            // that is still moving.
            _lastDownloadProgressChanged = DateTime.Now;

            FileDownloadProgressChanged?.Invoke(sender, e);
        }

        private void DownloadWebClient_DownloadFileCompleted(object sender,
                                                             AsyncCompletedEventArgs e)
        {
            FileDownloadCompleted?.Invoke(sender, e);
        }

        /// <summary>
        /// Subscribing to either event turns off the stall watchdog and makes a cancelled download
        /// count as success.
        /// </summary>
        public event DownloadProgressChangedEventHandler FileDownloadProgressChanged;
        public event AsyncCompletedEventHandler FileDownloadCompleted;

        /// <summary>
        /// Cancels only the download currently in progress; with nothing running, it does nothing.
        /// </summary>
        public void CancelDownload()
        {
            if (fDisposed)
            {
                return;
            }
            
            _downloadWebClient?.CancelAsync();
        }

        /// <summary>
        /// Builds the whole multipart body in memory, including the full file, and then writes it
        /// to the request in 64 KiB chunks. It raises progress after each chunk and stops when
        /// cancellation is requested. It blocks the caller until the worker finishes, and returns
        /// the same event args it raises through FileUploadCompleted.
        /// </summary>
        public FileUploadCompletedEventArgs UploadFile(string url,
                                                       NameValueCollection values,
                                                       string fileToUpload)
        {
            // A new token source for each upload; CancelUpload reaches it until
            // OnFileUploadCompleted disposes and clears it.
            _fileUploadCancellationTokenSource = new CancellationTokenSource();
            var token = _fileUploadCancellationTokenSource.Token;

            var task = Task.Run(() =>
            {
                FileUploadCompletedEventArgs eventArgs = null;

                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    request.Method = "POST";
                    request.UserAgent = UserAgent;

                    // Proxy credentials are applied only when both user name and password are set.
                    if (ProxyCredentials.proxyUserName != null &&
                        ProxyCredentials.proxyPassword != null)
                    {
                        request.Proxy.Credentials = new NetworkCredential(ProxyCredentials.proxyUserName, ProxyCredentials.proxyPassword);
                    }

                    using (var stream = new FileStream(fileToUpload, FileMode.Open, FileAccess.Read))
                    {
                        // The boundary comes from the current tick count in hex. The header
                        // carries it bare, each delimiter in the body gets a "--" prefix, and the
                        // closing delimiter also gets a "--" suffix, as multipart/form-data
                        // requires.
                        string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
                        request.ContentType = "multipart/form-data; boundary=" + boundary;
                        boundary = "--" + boundary;

                        using (var requestStream = new MemoryStream())
                        {
                            var buffer = Encoding.ASCII.GetBytes(boundary + "\r\n");
                            requestStream.Write(buffer, 0, buffer.Length);

                            // Each form value becomes its own text part: headers are encoded as
                            // ASCII, values as UTF-8.
                            foreach (string key in values.Keys)
                            {
                                buffer = Encoding.ASCII.GetBytes(
                                    string.Format("Content-Disposition: form-data; name=\"{0}\"{1}" +
                                                  "Content-Type: text/plain; charset=utf-8{1}{1}", key,
                                        "\r\n"));
                                requestStream.Write(buffer, 0, buffer.Length);
                                buffer = Encoding.UTF8.GetBytes(values[key] + "\r\n");
                                requestStream.Write(buffer, 0, buffer.Length);
                                buffer = Encoding.ASCII.GetBytes(boundary + "\r\n");
                                requestStream.Write(buffer, 0, buffer.Length);
                            }

                            // The file goes last, as a part named "file" with a fixed file name
                            // and a binary content type.
                            buffer = Encoding.ASCII.GetBytes(
                                "Content-Disposition: form-data; name=\"file\"; filename=\"file\"\r\n");
                            requestStream.Write(buffer, 0, buffer.Length);
                            buffer = Encoding.ASCII.GetBytes(string.Format("Content-Type: {0}{1}{1}",
                                "application/octet-stream", "\r\n"));
                            requestStream.Write(buffer, 0, buffer.Length);
                            stream.CopyTo(requestStream);
                            buffer = Encoding.ASCII.GetBytes("\r\n");
                            requestStream.Write(buffer, 0, buffer.Length);
                            buffer = Encoding.ASCII.GetBytes(boundary + "--" + "\r\n");
                            requestStream.Write(buffer, 0, buffer.Length);

                            // Rewound so the body can be read back; setting ContentLength to the
                            // full body means the request is sent with a fixed length, not
                            // chunked.
                            requestStream.Position = 0L;
                            request.ContentLength = requestStream.Length;

                            using (Stream requestWriteStream = request.GetRequestStream())
                            {
                                long dataLength = requestStream.Length;
                                buffer = new byte[1024 * 64];
                                long bytesSent = 0;
                                int size;
                                // Progress counts bytes of the whole body, not just the file. For
                                // a 153600-byte body, events report 65536, 131072 and 153600
                                // bytes.
                                while ((size = requestStream.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    requestWriteStream.Write(buffer, 0, size);
                                    bytesSent += size;

                                    if (!token.IsCancellationRequested)
                                    {
                                        OnFileUploadProgressChanged(this, new FileUploadProgressChangedEventArgs(bytesSent, dataLength));
                                    }
                                    else
                                    {
                                        // Raises completion as cancelled and stops writing, so
                                        // fewer bytes than ContentLength are sent.
                                        eventArgs = new FileUploadCompletedEventArgs(true, null, null, null);
                                        OnFileUploadCompleted(this, eventArgs);
                                        break;
                                    }
                                }

                                requestWriteStream.Flush();
                                requestWriteStream.Close();
                            }

                            requestStream.Close();
                        }

                        stream.Close();
                    }

                    // A cancelled upload returns without reading a response.
                    if (token.IsCancellationRequested)
                    {
                        return eventArgs;
                    }

                    using (WebResponse response = request.GetResponse())
                    {
                        using (Stream responseStream = response.GetResponseStream())
                        {
                            using (MemoryStream memStream = new MemoryStream())
                            {
                                responseStream.CopyTo(memStream);
                                byte[] result = memStream.ToArray();
                                string responseContentType = response.ContentType;

                                // The whole response is buffered as bytes; fGetServerReply decodes
                                // it later.
                                eventArgs = new FileUploadCompletedEventArgs(false, result, responseContentType, null);
                                OnFileUploadCompleted(this, eventArgs);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A cancelled upload has completed already; closing its short request stream throws.
                    if (eventArgs == null || !eventArgs.Cancelled)
                    {
                        // Any other failure, such as a missing file or a network error, is
                        // reported through the completed event with Error set and no result.
                        eventArgs = new FileUploadCompletedEventArgs(false, null, null, ex);
                        OnFileUploadCompleted(this, eventArgs);
                    }
                }

                return eventArgs;
            }, token);

            // Blocks the calling thread until the worker task has finished.
            task.GetAwaiter().GetResult();

            return task.Result;
        }

        /// <summary>
        /// Shows a box only when a window is given and the reply carries a status message. The
        /// status icon strings "Info", "Warning" and "Error" map to icons; anything else gets no
        /// icon. Exceptions from BeginInvoke are swallowed, so a window that cannot take the call
        /// simply shows nothing.
        /// </summary>
        private void fShowStatusMessageBox(Form parentWin,
                                           JsonReply reply)
        {
            if (reply == null)
            {
                return;
            }

            if (String.IsNullOrEmpty(reply.StatusMessage))
            {
                return;
            }

            MessageBoxIcon icon = MessageBoxIcon.None;
            switch (reply.StatusIcon)
            {
                case "Info":
                    icon = MessageBoxIcon.Information;
                    break;
                case "Warning":
                    icon = MessageBoxIcon.Exclamation;
                    break;
                case "Error":
                    icon = MessageBoxIcon.Error;
                    break;
                default:
                    // noop
                    break;
            }

            if (parentWin != null)
            {
                try
                {
                    parentWin.BeginInvoke((MethodInvoker)delegate()
                    {
                        MessageBox.Show(parentWin,
                                        JsonReply.FormatMessage(reply.StatusMessage, false),
                                        parentWin.Text, MessageBoxButtons.OK, icon);
                    });
                }
                catch
                {
                    // noop
                }
            }
        }

        /// <summary>
        /// Moves the server that answered to index 0 of the list captured at query start, which is
        /// the live list unless it was replaced meanwhile. For example, [A,B,C] answered by C
        /// becomes [C,A,B]. String comparison here is by value and case-sensitive.
        /// </summary>
        private void fChangePrimaryServer(String server,
                                          JsonServerListReply serverList,
                                          bool isChat)
        {
            lock (fSrvListsLock)
            {
                // reorder server list, so that the reply provider is queried first next time
                var servers = isChat ? serverList.ServerList.Chat : serverList.ServerList.License;
                if (servers[0] != server)
                {
                    Log.WriteLine("Changing primary {0} url to {1}", isChat ? "chat" : "license", server);
                    servers.Remove(server);
                    servers.Insert(0, server);
                }
            }
        }

        public int MaxRetriesOnError
        {
            get
            {
                return retriesOnError;
            }
            set
            {
                // Negative values become 0, and 0 means QueryServer and DownloadFile make no
                // attempts at all.
                retriesOnError = (value >= 0) ? value : 0;
            }
        }

        public int RetryDelayInMilliseconds
        {
            get
            {
                return retryDelayInMilliseconds;
            }
            set
            {
                // Negative values become 0, so retries then follow each other without pause.
                retryDelayInMilliseconds = (value >= 0) ? value : 0;
            }
        }
        #endregion

        /// <summary>
        /// TotalBytesToSend is the full multipart body length, headers and boundaries included, not
        /// only the file size.
        /// </summary>
        public class FileUploadProgressChangedEventArgs
        {
            public long BytesSent { get; private set; }
            public long TotalBytesToSend { get; private set; }

            public FileUploadProgressChangedEventArgs(long bytesSent, long totalBytes)
            {
                BytesSent = bytesSent;
                TotalBytesToSend = totalBytes;
            }
        }

        /// <summary>
        /// A cancelled upload has only Cancelled set; a successful one has Result and
        /// ResponseContentType; a failed one has Error.
        /// </summary>
        public class FileUploadCompletedEventArgs
        {
            public bool Cancelled { get; private set; }
            public Exception Error { get; private set; }
            public byte[] Result { get; private set; }
            public string ResponseContentType { get; set; }

            public FileUploadCompletedEventArgs(bool cancelled,
                                                byte[] result,
                                                string responseContentType,
                                                Exception exception)
            {
                Cancelled = cancelled;
                Result = result;
                ResponseContentType = responseContentType;
                Error = exception;
            }
        }
    }
}
