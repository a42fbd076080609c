/*
 * Talks to the DRARAVAN server for an Office add-in: it handles login by password, one-time code
 * or browser TUID, checks the session, uploads the open document and replaces it with the server's
 * latest copy. Login state lives in static DocInfo fields (jsessionId, draravanTuid, username,
 * name). The login branch of CallHttp fills these fields and persists them through AppDataHandler,
 * and later requests send them back as cookies. UpdateDocument and DownloadAndReplaceDocument
 * first call ValidateJsession, which may show a login dialog or start a browser login before any
 * transfer. The HTTP calls block the calling thread by waiting on HttpClient tasks, and problems
 * are reported to the user in message boxes.
 */
using log4net;
using System;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Linq;
using Microsoft.Office.Core;
using SharedLibrary.Resources;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Collections.Specialized;
using Word = Microsoft.Office.Interop.Word;
using Workbook = Microsoft.Office.Interop.Excel.Workbook;
using System.IO;

namespace SharedLibrary
{
    public class WSFunctions
    {
        /// <summary>
        /// Logger named after the declaring type, used for upload and download failures and for an
        /// aborted browser login.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holds the body of the latest CallHttp response. It is set before parsing, so it keeps
        /// the text even when parsing fails, and each call that gets a body overwrites it.
        /// </summary>
        public static string LastRawResponse { get; private set; }
        /// <summary>
        /// POSTs when json is non-null and GETs otherwise, against DocInfo.DRARAVANHost + serviceUrl.
        /// Each call gets a fresh cookie container, so only the cookies added here are sent. On a
        /// 2xx status the parsed response is returned. On any other status the result is null,
        /// unless showErr is true and the error id is one of the two handled below.
        /// </summary>
        private static DRARAVANResponse CallHttp(string serviceUrl, string json, string tuid, string username, bool showErr)
        {
            // The service path is concatenated directly onto the host string, e.g. "login" or
            // "command/m.sys/currentUser".
            string url = DocInfo.DRARAVANHost + serviceUrl;
            // The handler and client are disposed at the end of each call, so cookies the server
            // sets exist only in this container. The login branch below reads them out before
            // disposal.
            using (var handler = new HttpClientHandler { UseCookies = true, CookieContainer = new System.Net.CookieContainer() })
            using (var client = new HttpClient(handler))
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.UserAgent.ParseAdd("DRARAVAN Office Add-in");

                // Attach DRARAVAN-TUID for TUID-based login
                if (!string.IsNullOrEmpty(tuid))
                {
                    // A given tuid takes precedence: no JSESSIONID is sent alongside it, even when
                    // one is stored.
                    handler.CookieContainer.Add(new Uri(url), new System.Net.Cookie("DRARAVAN-TUID", tuid));
                }
                // Attach JSESSIONID for session-based login
                else if (string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(DocInfo.jsessionId))
                {
                    handler.CookieContainer.Add(new Uri(url), new System.Net.Cookie("JSESSIONID", DocInfo.jsessionId));
                }

                // Exceptions from sending, reading or the login bookkeeping land in the catch
                // below. Parse failures are swallowed by the inner try and do not reach it.
                try
                {
                    HttpResponseMessage response;
                    // Only a null json selects GET; an empty string still POSTs.
                    if (json != null)
                    {
                        var content = new StringContent(json, Encoding.UTF8, "application/json");
                        response = client.PostAsync(url, content).GetAwaiter().GetResult();
                    }
                    else
                    {
                        response = client.GetAsync(url).GetAwaiter().GetResult();
                    }

                    // The body is read for every status, so error payloads can still be parsed for
                    // their errorId.
                    var responseBody = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    DRARAVANResponse draravanResponse = null;
                    try {
                        LastRawResponse = responseBody;
                        // Parse failures leave draravanResponse null, which sends a non-success
                        // response to the raw status-and-body dialog.
                        draravanResponse = JSONFunctions.DeserializeJSon<DRARAVANResponse>(responseBody);
                    }
                    catch { }

                    // Any 2xx status counts as success here, whatever the parsed body says.
                    if (response.IsSuccessStatusCode)
                    {
                        // If login succeeded, store DRARAVAN-TUID if returned
                        if (serviceUrl.Equals("login"))
                        {
                            // If several DRARAVAN-TUID cookies are set, the last non-empty one wins.
                            // The value is null when none was returned.
                            var tuidCookie = handler.CookieContainer.GetCookies(new Uri(url)).Cast<System.Net.Cookie>().Where(c => c.Name == "DRARAVAN-TUID" && !string.IsNullOrEmpty(c.Value)).LastOrDefault()?.Value;
                            // The JSESSIONID is read from the same container after the response.
                            // It is null if the server set none, and that null then replaces
                            // DocInfo.jsessionId.
                            string jSessionId = handler.CookieContainer.GetCookies(new Uri(url))["JSESSIONID"]?.Value;

                            // These assignments overwrite the previous login state in memory and,
                            // through SaveSessionInfo, in stored app data, including with null
                            // cookie values.
                            DocInfo.jsessionId = jSessionId;
                            DocInfo.name = draravanResponse.data.name;
                            DocInfo.draravanTuid = tuidCookie;
                            DocInfo.username = draravanResponse.data.username;
                            AppDataHandler appDataHandler = new AppDataHandler();
                            appDataHandler.SaveSessionInfo(DocInfo.username, DocInfo.name, jSessionId, tuidCookie);
                        }
                        // The parsed response is returned even if its own success flag is false;
                        // checkJsessionValid tests that flag itself.
                        return draravanResponse;
                    }
                    // When showErr is false, every non-2xx status skips all dialogs and ends at
                    // the final return null.
                    if (showErr) {
                        // A 404 always gets the fixed resource message, and its body is ignored.
                        if (response.StatusCode == HttpStatusCode.NotFound)
                        {
                            MessageBox.Show(Resource.errorMessageNotFound, Resource.errorMessageNotFoundHeader);
                        }
                        else
                        {
                            if (draravanResponse?.data != null)
                            {
                                // These two error ids skip the error dialog, and the response is
                                // handed back so the caller can handle them itself.
                                if (draravanResponse.data.errorId == "2FA_REQUIRED")
                                {
                                    return draravanResponse;
                                }
                                if (draravanResponse.data.errorId == "ERR.01004")
                                {
                                    return draravanResponse;
                                }
                               // Any other error id with a data object is shown through
                               // showDraravanError, and the method then returns null.
                               showDraravanError(draravanResponse);
                            }
                            else
                            {
                                // When the body did not parse into a data object, the raw status
                                // code and body are shown instead.
                                MessageBox.Show($"Error: {response.StatusCode}\n{responseBody}");

                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // The exception is shown as a login failure whatever the service path was,
                    // then rethrown, so CallHttp's callers still receive it.
                    System.Threading.Thread.Sleep(200);
                    MessageBox.Show("Login failed: " + ex.Message);
                    throw ex;
                }
            }

            // Reached for every non-2xx response except the two pass-through error ids above.
            return null;
        }

        /// <summary>
        /// GET with no explicit tuid or username, so the stored JSESSIONID is sent if present. This
        /// overload shows errors.
        /// </summary>
        public static DRARAVANResponse CallHttp(string serviceUrl)
        {
            return CallHttp(serviceUrl, true);
        }

        public static DRARAVANResponse CallHttp(string serviceUrl, bool showErr)
        {
            // A null json makes the private CallHttp issue a GET.
            return CallHttp(serviceUrl, null, null, null, showErr);
        }
        /// <summary>
        /// Sends the given TUID as a cookie with a login body asking the server to wait for that
        /// TUID. LoginWithBrowser calls this after opening the authorize page with the same TUID.
        /// On a 2xx response, CallHttp stores the returned cookies and user data.
        /// </summary>
        public static DRARAVANResponse BrowserLogin(string tuid, bool showErr)
        {
            string json = "{\"waitForTUID\": true}";
            return CallHttp("login", json, tuid, null, showErr);
        }

        /// <summary>
        /// With a password, this is a normal login that shows errors. With a null password, it is a
        /// silent re-login using the stored DRARAVAN-TUID, as checkJsessionValid does.
        /// </summary>
        public static DRARAVANResponse Login(string username, string password)
        {
            JSONLogin login;
            if (password != null)
            {
               // Username and password are sent with no session cookie, because a username is
               // passed.
               login = new JSONLogin(username, password);
               return CallHttp("login", JSONFunctions.SerializeJSon<JSONLogin>(login, false), null, username, true);
            }
            else
            {
               // checkJsessionValid takes this path only when a TUID is stored, so the TUID cookie
               // is what authenticates the request. With showErr false, a failed re-login returns
               // null quietly.
               login = new JSONLogin(username);
               return CallHttp("login", JSONFunctions.SerializeJSon<JSONLogin>(login, false), DocInfo.draravanTuid, username, false);
            }
        }

        /// <summary>
        /// Posts the username and one-time code with errors shown. Like a password login, it sends
        /// no session cookie, and on success it stores the new session through CallHttp's login
        /// branch.
        /// </summary>
        public static DRARAVANResponse OTPLogin(string username, string otpToken)
        {
            JSONLogin login = new JSONLogin(username, otpToken, "");
            return CallHttp("login", JSONFunctions.SerializeJSon<JSONLogin>(login, false), null, username, true);
        }

        /// <summary>
        /// parse an ISO timestamp, trimming fractional seconds to 7 digits, and format it as local time
        /// </summary>
        public static string ParseDateTime(string isoTime)
        {
            // Null, empty or whitespace input gives an empty string instead of a parse error.
            if (string.IsNullOrWhiteSpace(isoTime))
            {
                return string.Empty;
            }

            // Worked example: a fraction of "123456789" (nine digits) is cut to "1234567" and
            // rebuilt as prefix + ".1234567Z". DateTime ticks hold at most seven fractional
            // digits.
            int dotIndex = isoTime.IndexOf('.');
            // Only strings with both a '.' and a 'Z' are rebuilt, and anything after the 'Z' is
            // dropped. Strings carrying an offset such as "+01:00" are parsed unchanged.
            if (dotIndex > 0)
            {
                int zIndex = isoTime.IndexOf('Z');
                if (zIndex > 0)
                {
                    // Extract milliseconds portion
                    string msPart = isoTime.Substring(dotIndex + 1, zIndex - dotIndex - 1);

                    // Trim to 7 digits if longer
                    if (msPart.Length > 7)
                    {
                        // Shorter fractions are kept as they are. Only the part beyond seven
                        // digits is cut.
                        msPart = msPart.Substring(0, 7);
                    }

                    // Rebuild the ISO string
                    isoTime = isoTime.Substring(0, dotIndex + 1) + msPart + "Z";
                }
            }

            // Parse
            var draravanTime = DateTime.Parse(isoTime, null, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal);
            // AssumeUniversal reads zone-less input as UTC and AdjustToUniversal yields a UTC
            // value, so ToLocalTime shifts it exactly once. Input that DateTime.Parse rejects
            // raises a FormatException to the caller.
            var localTime = draravanTime.ToLocalTime();
            // The value is formatted with the current culture's general date and time pattern.
            return localTime.ToString(System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Uploads tempFile as multipart field "file", together with the current revision as field
        /// "rev", to DRARAVANHost + updateUrl. On success it records the save time and the new
        /// revision, refreshes the ribbon, writes the document properties and saves the Office
        /// document locally. It returns false when session validation, the first label refresh or
        /// the upload fails, or on an exception. It returns true after a server-reported failure,
        /// once that error has been shown.
        /// </summary>
        public static bool UpdateDocument(IDNARibbon ribbon, DocumentProperties props, string tempFile, object officeApp)
        {
            NameValueCollection values = new NameValueCollection();
            NameValueCollection files = new NameValueCollection();
            values.Add("rev", DocInfo.attRevision);
            StringBuilder urlBuilder = new StringBuilder();
            urlBuilder.Append(DocInfo.DRARAVANHost);
            urlBuilder.Append(DocInfo.updateUrl);
            string url = urlBuilder.ToString();
            // files maps a form field name to a path. sendHttpRequest reads the file from that
            // path and tries to delete it after posting.
            files.Add("file", tempFile);

            // Validate the JSESSIONID before the upload
            if (!ValidateJsession(ribbon, props, officeApp))
            {
                // This return comes before the try, so its finally does not run: no wait form is
                // shown and tempFile is not deleted.
                return false;
            }

            // The wait form appears only after validation, so any login dialog or browser wait
            // above is not covered by it.
            WaitForm wf = new WaitForm(Resource.waitFormMessage);
            try
            {
                wf.Show();
                wf.Refresh();
                // The ribbon label refresh runs before the upload, and a false result aborts the
                // upload. The finally still deletes the temp file.
                if (!RibbonFunctions.PopulateTimeDateLabel(ribbon, props, officeApp))
                {
                    return false;
                }

                string result = WebService.sendHttpRequest(url, values, files);
                // sendHttpRequest returns null on an exception, so a network failure ends here
                // with false and no dialog.
                if (string.IsNullOrEmpty(result))
                {
                    return false;
                }

                DRARAVANResponse draravanResponse = JSONFunctions.DeserializeJSon<DRARAVANResponse>(result);

                if (draravanResponse.success)
                {
                    DocInfo.SetTimeLastSaved();
                    // The revision returned by the server replaces the local one and becomes the
                    // "rev" sent on the next upload and the suffix of the next modification check.
                    DocInfo.attRevision = draravanResponse.data.rev;
                    // Refreshed again so the label reflects the save time just recorded.
                    RibbonFunctions.PopulateTimeDateLabel(ribbon, props, officeApp);
                    DocInfo.saveDocumentProperties(props);
                    DocInfo.draravanIsSaved = true;

                    // Word
                    if (officeApp is Microsoft.Office.Interop.Word.Document docWord)
                    {
                        // Marking the document unsaved makes Save write it to disk even when
                        // Office sees no pending changes.
                        docWord.Saved = false;
                        docWord.Save();

                    }

                    // Excel
                    if (officeApp is Microsoft.Office.Interop.Excel.Workbook wbExcel)
                    {
                        // Same forced save for an Excel workbook.
                        wbExcel.Saved = false;
                        wbExcel.Save();                     
                    }

                    // PowerPoint
                    if (officeApp is Microsoft.Office.Interop.PowerPoint.Presentation pre)
                    {
                        // PowerPoint uses MsoTriState for Saved and saves through the FileSave
                        // ribbon command instead of a Save call.
                        pre.Saved = MsoTriState.msoFalse;
                        pre.Application.CommandBars.ExecuteMso("FileSave");
                    }
                }
                else
                {
                    // The server's error is shown, but the method still returns true.
                    showDraravanError(draravanResponse);
                }
            }
            catch (Exception ex)
            {
                log.Error("exception on updating document", ex);
                return false;
            }
            finally
            {
                // File.Delete raises no error when the file is already gone, e.g. after
                // sendHttpRequest removed it.
                System.Threading.Thread.Sleep(500);
                System.IO.File.Delete(tempFile);
                wf.Hide();
                wf.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Downloads downloadUrl to a temp file, closes the open Word document or Excel workbook
        /// without saving, copies the download over the document's path and reopens it. Any other
        /// document type gets an error message after the download. The success message appears from
        /// the finally only when a replacement happened.
        /// </summary>
        public static bool DownloadAndReplaceDocument(IDNARibbon ribbon, DocumentProperties props, object officeApp, string downloadUrl, string fileName)
        {
            // Validate the JSESSIONID before the download
            if (!ValidateJsession(ribbon, props, officeApp))
            {
                return false;
            }
            WaitForm wf = new WaitForm(Resource.waitReplaceFormMessage);
            bool replaced = false;
            try
            {
                // Example: DocID "42" and fileName "report.docx" give "42_latest.docx" in the temp
                // folder. FileMode.Create below overwrites an earlier download with that name.
                string latestPath = Path.Combine(Path.GetTempPath(), DocInfo.DocID + "_latest" + System.IO.Path.GetExtension(fileName));
                wf.Show();
                wf.Refresh();
                // download with HttpClient
                using (var handler = new System.Net.Http.HttpClientHandler { UseCookies = true, CookieContainer = new System.Net.CookieContainer() })
                using (var client = new System.Net.Http.HttpClient(handler))
                {
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("*/*"));
                    client.DefaultRequestHeaders.UserAgent.ParseAdd("DRARAVAN Office Add-in");
                    // Only JSESSIONID is sent, not the TUID. ValidateJsession above returned true,
                    // so a session was just confirmed.
                    handler.CookieContainer.Add(new Uri(downloadUrl), new System.Net.Cookie("JSESSIONID", DocInfo.jsessionId));
                    var response = client.GetAsync(downloadUrl).GetAwaiter().GetResult();
                    // A non-2xx response writes no temp file and ends in a message and false.
                    if (response.IsSuccessStatusCode)
                    {
                        using (var stream = response.Content.ReadAsStreamAsync().GetAwaiter().GetResult())
                        using (var fs = new System.IO.FileStream(latestPath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
                        {
                            stream.CopyTo(fs);
                        }
                    }
                    else
                    {
                        MessageBox.Show($"Download failed: {response.StatusCode}", "Error");
                        return false;
                    }
                }


                // The Application and path are read before Close, since both are needed to reopen
                // the file once the document is closed.
                Word.Document wordDoc = officeApp as Word.Document;
                if (wordDoc != null)
                {
                    var app = wordDoc.Application;
                    string docPath = wordDoc.FullName;
                    wordDoc.Close(Word.WdSaveOptions.wdDoNotSaveChanges);
                    // Waits until the file can be opened exclusively. After five failed tries it
                    // throws an IOException, which the catch below reports.
                    WaitToFreeUpFile(docPath);

                    // The copy overwrites the document on disk. Local unsaved changes were already
                    // discarded by the close.
                    System.IO.File.Copy(latestPath, docPath, true);
                    app.Documents.Open(docPath);
                    replaced = true;
                    return true;
                }

                Workbook wb = officeApp as Workbook;
                if (wb != null)
                {
                    // Only the workbook branch sets draravanIsSaved, and it does so before
                    // closing.
                    DocInfo.draravanIsSaved = true;

                    var app = wb.Application;
                    string docPath = wb.FullName;
                    wb.Close(false);
                    WaitToFreeUpFile(docPath);

                    System.IO.File.Copy(latestPath, docPath, true);
                    app.Workbooks.Open(docPath);
                    replaced = true;
                    return true;
                }

                // Any other object, such as a PowerPoint presentation, reaches this message after
                // the download.
                MessageBox.Show(Resource.errorFindingDocumentType);
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(Resource.errorDownload + "\n" + ex.Message, "Error");
                log.Error("DownloadAndReplaceDocument failed", ex);
                return false;
            }
            finally
            {
                System.Threading.Thread.Sleep(500);
                wf.Hide();
                wf.Dispose();
                // replaced is set only after reopening succeeds, so the success message never
                // follows a failure. It shows after the wait form is gone.
                if (replaced)
                {
                    MessageBox.Show(Resource.messageLatestDownload, Resource.messageSuccess);
                }
            }
        }

        /// <summary>
        /// ShowDialog blocks until the login form closes. ValidateJsession depends on that before
        /// it rechecks the session.
        /// </summary>
        public static void OpenLoginDialog(IDNARibbon ribbon, DocumentProperties props, object officeApp)
        {
            LoginForm lf = new LoginForm(ribbon, props, officeApp);
            lf.ShowDialog();
        }

        /// <summary>
        /// Returns true at once if the session is valid, including after a silent TUID re-login.
        /// Otherwise documents with a draravanVersion property use browser login and others get the
        /// login dialog. The session is then checked again.
        /// </summary>
        public static bool ValidateJsession(IDNARibbon ribbon, DocumentProperties props, object officeApp)
        {
            // checkJsessionValid may itself perform a silent TUID re-login before returning.
            if (WebService.checkJsessionValid() != null)
            {
                return true;
            }
            if (!String.IsNullOrEmpty(CustomPropertyUtil.GetString(props, "draravanVersion")))
            {
                // LoginWithBrowser's own result is ignored here, because the recheck below decides
                // the outcome.
                WSFunctions.LoginWithBrowser(props);
            }
            else
            {
                WSFunctions.OpenLoginDialog(ribbon, props, officeApp);
            }
            return WebService.checkJsessionValid() != null;
        }

        public static void AddLink(string url)
        {
            // UseShellExecute hands the URL to the shell's default handler, so an http(s) address
            // opens in the default browser. LoginWithBrowser checks the scheme before calling
            // this.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = url, UseShellExecute = true });
        }

        /// <summary>
        /// extract and show error from response
        /// </summary>
        public static void showDraravanError(DRARAVANResponse response)
        {
                // The server's time is converted to local time and used as the dialog caption. An
                // empty time gives an empty caption.
                string errorId = response.data.errorId;
                string message = response.data.message;
                string timestamp = WSFunctions.ParseDateTime((string)response.data.time);
                MessageBox.Show("Error: " + errorId + "\n" + message, timestamp);
        }

        /// <summary>
        /// Splits the message on &lt;br&gt;, &lt;br/&gt; or &lt;br /&gt; in any case and returns
        /// the first two lines with tags stripped and whitespace trimmed. The array always has two
        /// slots, and a slot stays null when the message has fewer lines. Example: "Code
        /// sent&lt;br/&gt;&lt;b&gt;Enter it&lt;/b&gt;" gives ["Code sent", "Enter it"].
        /// </summary>
        public static string[] parseOtpMessage(string message)
        {
            // Split on <br> or <br /> or <br/>
            string[] lines = Regex.Split(message, @"<br\s*/?>", RegexOptions.IgnoreCase);

            string[] result = new string[2];
            for (int i = 0; i < lines.Length && i < 2; i++)
            {
                // The lazy pattern removes each tag on its own. A greedy pattern would also delete
                // the text between the first '<' and the last '>'.
                result[i] = Regex.Replace(lines[i], "<.*?>", string.Empty).Trim();
            }

            return result;

        }

        /// <summary>
        /// Makes up to five exclusive-open attempts 300 ms apart, about 1.5 s of waiting in all. A
        /// missing path is created empty by OpenOrCreate, and the callers' copy then overwrites it.
        /// </summary>
        public static void WaitToFreeUpFile(string path)
        {
            const int maxRetries = 5;
            const int delayMs = 300;

            for (int i = 0; i < maxRetries; i++)
            {
                try
                {
                    using (File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                    {
                        return; // Success, file is free
                    }
                }
                catch (IOException)
                {
                    System.Threading.Thread.Sleep(delayMs); // Wait and retry
                }
            }

            // Reached only after every attempt raised an IOException, including the sleep after
            // the last one.
            throw new IOException($"File '{path}' is still locked after several attempts.");
        }

        // to generate a new TUID
        public static string GenerateTuid() => Guid.NewGuid().ToString("D").ToLowerInvariant();

        /// <summary>
        /// Generates and stores a new TUID, opens the server's authorize page in the browser with
        /// that TUID and the document id, then waits behind a wait form while BrowserLogin posts
        /// with the same TUID. It returns true when that login gets a 2xx response. The new TUID
        /// stays in DocInfo even when the URL check fails.
        /// </summary>
        public static bool LoginWithBrowser(DocumentProperties props)
        {
            DocInfo.draravanTuid = GenerateTuid();
            // The text is appended directly, so the draravanUrl property must end with '/'.
            string authorizeUrl = CustomPropertyUtil.GetString(props, "draravanUrl") + "info/m.sys/authorize?newTUID=" + DocInfo.draravanTuid + "&redirectToId=" + DocInfo.DocID;
            // Only absolute http or https URLs are handed to the shell, so other draravanUrl
            // values are never launched.
            if (!Uri.TryCreate(authorizeUrl, UriKind.Absolute, out Uri authorizeUri)
                || (authorizeUri.Scheme != Uri.UriSchemeHttp && authorizeUri.Scheme != Uri.UriSchemeHttps))
            {
                log.Error("browser login aborted: document server URL is not an http(s) address");
                return false;
            }
            WSFunctions.AddLink(authorizeUrl);
            using (var wait = new WaitForm(Resource.loginWait))
            {
                return wait.RunWithWait<bool>(() =>
                {
                    // showErr is false, so a failed login returns null without a dialog and the
                    // result becomes false.
                    return BrowserLogin(DocInfo.draravanTuid, false) != null;
                });
            }
        }


    }
}
