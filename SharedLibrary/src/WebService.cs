/*
 * Provides lower-level HTTP helpers: a multipart POST used for uploads, a session check with TUID
 * re-login as fallback, logout, and a modification check against the stored revision. Session
 * state comes from static DocInfo fields. checkJsessionValid, LogoutDRARAVAN and CheckIsModified
 * go through WSFunctions.CallHttp, while sendHttpRequest builds its own client and sends both
 * stored cookies. LogoutDRARAVAN clears the in-memory session and the stored session data whatever
 * the server answers.
 */
using log4net;
using Office = Microsoft.Office.Core;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Net;
using SharedLibrary.Resources;

namespace SharedLibrary
{
    public class WebService
    {

        private AppDataHandler handler = new AppDataHandler();
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // open http client for post, file upload and so
        public static string sendHttpRequest(string url, NameValueCollection values, NameValueCollection files = null, string timestamp = "")
        {
            try
            {
                var handler = new HttpClientHandler
                {
                    CookieContainer = new System.Net.CookieContainer()
                };
                // Unlike CallHttp, this sends JSESSIONID and DRARAVAN-TUID together whenever each
                // is stored.
                if (!String.IsNullOrEmpty(DocInfo.jsessionId))
                {
                    handler.CookieContainer.Add(new Uri(url), new System.Net.Cookie("JSESSIONID", DocInfo.jsessionId));
                }
                if (!String.IsNullOrEmpty(DocInfo.draravanTuid))
                {
                    handler.CookieContainer.Add(new Uri(url), new System.Net.Cookie("DRARAVAN-TUID", DocInfo.draravanTuid));
                }

                using (var client = new HttpClient(handler))
                using (var content = new MultipartFormDataContent())
                {
                    // Add form values
                    if (values != null)
                    {
                        foreach (string key in values.Keys)
                        {
                            // A null value is sent as an empty field.
                            content.Add(new StringContent(values[key] ?? "", Encoding.UTF8), key);
                        }
                    }

                    // Add files
                    if (files != null)
                    {
                        foreach (string key in files.Keys)
                        {
                            var filePath = files[key];
                            if (File.Exists(filePath))
                            {
                                // The StreamContent owns this FileStream and is disposed with the
                                // multipart content at the end of the using block.
                                // FileShare.ReadWrite lets the file stay open elsewhere while it
                                // is read.
                                var fileContent = new StreamContent(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                                fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                                content.Add(fileContent, key, Path.GetFileName(filePath));
                            }
                        }
                    }

                    var response = client.PostAsync(url, content).GetAwaiter().GetResult();
                    // The body is read before the cleanup below, so a failed delete cannot lose
                    // the response.
                    var responseBody = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    // delete temp file
                    if (files != null)
                    {
                        foreach (string key in files.Keys)
                        {
                            var filePath = files[key];
                            if (File.Exists(filePath))
                            {
                                try
                                {
                                    // Delete errors are swallowed, so a file still in use is left
                                    // for the caller's own cleanup.
                                    File.Delete(filePath);
                                }
                                catch {}
                            }
                        }
                    }
                    // Success is not judged here; callers parse the body to decide.
                    return responseBody;
                }
            }
            catch (Exception ex)
            {
                log.Error("Error sending file via HttpClient", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns non-null only for a response whose success flag is true. A missing session
        /// triggers a TUID re-login when a TUID is stored.
        /// </summary>
        public static DRARAVANResponse checkJsessionValid()
        {
            DRARAVANResponse draravanResponse = GetSessionInfo();
            // With no valid session but a stored TUID, a silent re-login is tried, and its result
            // is checked for success like the session's.
            if (draravanResponse == null && !String.IsNullOrEmpty(DocInfo.draravanTuid))
            {
                // trying to re-login with TUID
                draravanResponse = WSFunctions.Login(DocInfo.username, null);
            }
            if ((draravanResponse == null) || (!draravanResponse.success))
            {
                return null;
            }
            return draravanResponse;
        }

        public static DRARAVANResponse GetSessionInfo()
        {
            // Without a stored session id and username no request is made, and the null lets
            // checkJsessionValid try the TUID.
            if (string.IsNullOrEmpty(DocInfo.jsessionId) || String.IsNullOrEmpty(DocInfo.username))
            {
                return null;
            }
            // showErr is false, so an expired session yields null without a dialog.
            return WSFunctions.CallHttp("command/m.sys/currentUser", false);
        }

        public static void LogoutDRARAVAN(IDNARibbon ribbon)
        {
            try
            {
                // Errors are suppressed for the server call. The finally clears state even if this
                // call or the ribbon updates throw.
                WSFunctions.CallHttp("logout", false);
                RibbonFunctions.PopulateUserNameLabel(false, ribbon);
                RibbonFunctions.ShowHideLoginOutButtons(false, ribbon);
            }
            finally
            {
                // DocInfo.username is kept, since it names the stored record that
                // DeleteSessionAndTuid removes.
                DocInfo.name = null;
                DocInfo.jsessionId = null;
                DocInfo.draravanTuid = null;
                AppDataHandler.DeleteSessionAndTuid(DocInfo.username);
            }
        }

        /// <summary>
        /// Returns null when logged out or unmodified. ERR.01004 is passed through, deletedFromDRARAVAN
        /// is returned for other failures, and otherwise the modified value.
        /// </summary>
        public static string CheckIsModified()
        {
            // Without a session id no request is made, and null reads as unmodified.
            if(String.IsNullOrEmpty(DocInfo.jsessionId))
            {
                return null;
            }
            StringBuilder urlBuilder = new StringBuilder();
            // The revision is appended directly to isModifiedUrl, e.g. revision "7" becomes the
            // final path segment.
            urlBuilder.Append(DocInfo.isModifiedUrl);
            urlBuilder.Append(DocInfo.attRevision);
            // showErr is true, so server errors other than the pass-through ids show a dialog
            // before this method maps the null result.
            DRARAVANResponse draravanResponse = WSFunctions.CallHttp(urlBuilder.ToString(), true);
            // Checked first, because CallHttp returns this response with success false, which the
            // next test would otherwise map to deletedFromDRARAVAN.
            if (draravanResponse?.data?.errorId == "ERR.01004")
            {
                return draravanResponse.data.errorId;
            }
            if(draravanResponse == null || !draravanResponse.success)
            {
                return Resource.deletedFromDRARAVAN;
            }
            // The server's modified value is returned as given, and an empty or null value means
            // unmodified.
            if (!string.IsNullOrEmpty((string)draravanResponse.data.modified))
            {
                return draravanResponse.data.modified;
            }
            return null;
        }
    }
}
