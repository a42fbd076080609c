using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using log4net;
using Microsoft.Office.Core;

namespace SharedLibrary
{
    /// <summary>
    /// DocInfo class handles the custom properties of the document
    /// </summary>
    public class DocInfo
    {
        /// <summary>
        /// All fields are static, so the process holds one shared set of document and session
        /// values, not one per document.
        /// </summary>
        public static string username { get; set; }
        public static string name { get; set; }
        public static string jsessionId { get; set; }
        public static string DRARAVANHost { get; set; }
        public static string updateUrl { get; set; }
        public static string isModifiedUrl { get; set; }
        public static string DocID { get; set; }
        public static bool isDRARAVANDoc { get; set; }
        public static string attRevision { get; set; }
        public static string attPurpose { get; set; }
        public static string modifiedDate { get; set; }
        public static string modifiedTime { get; set; }
        public static string draravanTuid { get; set; }
        public static bool draravanIsSaved { get; set; }
        public static string draravanDocName { get; set; }

        public static string draravanDocUrl { get; set; }

        /// <summary>
        /// default constructor
        /// </summary>
        public DocInfo()
        {
            // Constructing an instance resets every shared field, including the session values.
            username = null;
            name = null;
            jsessionId = null;
            DRARAVANHost = null;
            updateUrl = null;
            isModifiedUrl = null;
            DocID = null;
            isDRARAVANDoc = false;
            attRevision = null;
            attPurpose = null;
            modifiedDate = null;
            modifiedTime = null;
            draravanTuid = null;
            draravanIsSaved = false;
            draravanDocName = null;
            draravanDocUrl = null;
        }

        /// <summary>
        /// Load the document info for the attached document properties.
        /// </summary>
        /// <param name="props">documentProperties of the document.</param>
        public static void LoadDocumentInfo(DocumentProperties props)
        {
            LoadInfo(OfficePropertyFunctions.CastDocProperties(props));
        }

        /// <summary>
        /// Load the document info for the attached document properties.
        /// </summary>
        /// <param name="docProperties">dictionary with information about the document.</param>
        public static void LoadInfo(Dictionary<string, string> docProperties)
        {
            // A null dictionary clears only the document fields; username, jsessionId, draravanTuid,
            // draravanIsSaved, draravanDocName and draravanDocUrl keep their values.
            if (docProperties == null)
            {
                DRARAVANHost = null;
                isModifiedUrl = null;
                updateUrl = null;
                DocID = null;
                isDRARAVANDoc = false;
                attRevision = null;
                attPurpose = null;
                modifiedDate = null;
                modifiedTime = null;
                return;
            }

            String value;

            // A property missing from the dictionary leaves the previous value in place, so values
            // from an earlier document can remain unless the fields were reset first.
            if (docProperties.TryGetValue("draravanUpdateUrl", out value))
            {
                updateUrl = value;
            }
            if (docProperties.TryGetValue("draravanIsModifiedUrl", out value))
            {
                isModifiedUrl = value;
            }
            if (docProperties.TryGetValue("draravanAttRev", out value))
            {
                attRevision = value;
            }
            if (docProperties.TryGetValue("draravanAttPurpose", out value))
            {
                attPurpose = value;
            }
            if (docProperties.TryGetValue("draravanUrl", out value))
            {
                DRARAVANHost = value;
            }
            if (docProperties.TryGetValue("draravanAttModifiedDate", out value))
            {
                modifiedDate = value;
            }
            if (docProperties.TryGetValue("draravanAttModifiedTime", out value))
            {
                modifiedTime = value;
            }
            if (docProperties.TryGetValue("draravanDocId", out value))
            {
                DocID = value;
            }
            if (docProperties.TryGetValue("draravanDocName", out value))
            {
                draravanDocName = value;
            }
            if (docProperties.TryGetValue("draravanDocUrl", out value))
            {
                draravanDocUrl = value;
            }

            // DocID and the modified date and time are not required. This line only ever sets
            // true; false comes from the null path above or the constructor.
            if (updateUrl != null && attRevision != null && attPurpose != null && DRARAVANHost != null && isModifiedUrl != null)
            {
                isDRARAVANDoc = true;
            }
        }

        /// <summary>
        /// Save the document info to the attached document properties.
        /// </summary>
        /// <param name="props">props of the document.</param>
        public static void saveDocumentProperties(DocumentProperties props)
        {
            // write prop to document
            OfficePropertyFunctions.SetDocProperty("draravanAttModifiedDate", modifiedDate, props);
            // Only the date, time and revision are written back; the other fields are only read
            // from the document.
            OfficePropertyFunctions.SetDocProperty("draravanAttModifiedTime", modifiedTime, props);
            OfficePropertyFunctions.SetDocProperty("draravanAttRev", attRevision, props);
        }

        /// <summary>
        /// takes username, jsession and tuid from the cached app data
        /// </summary>
        /// <param name="data"></param>
        public static void LoadAppData(JSONSessionAppData data)
        {
            // data must not be null. Its name is not copied, so DocInfo.name stays as it was.
            username = data.username;
            jsessionId = data.jSessionID;
            draravanTuid = data.draravanTuid;
        }

        /// <summary>
        /// Extracts the hostname from the DRARAVANHost.
        /// </summary>
        /// <returns>DRARAVANHosts hostname</returns>
        public static string GetHostname()
        {
            if (DRARAVANHost != null)
            {
                return DRARAVANHost.Split('/')[2];
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Gets the date and time when the document was last saved.
        /// </summary>
        /// <returns>the date and time saved as a string</returns>
        public static string GetDateTimeLastSaved()
        {
            // Both parts are needed; either one missing gives the "/" placeholder.
            if (modifiedDate != null && modifiedTime != null)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(modifiedDate);
                sb.Append(" ");
                sb.Append(modifiedTime);

                return sb.ToString();
            }
            else
                return "/";
        }

        public static void SetTimeLastSaved()
        {
            // Local time. The ':' is the current culture's time separator, while '.' in the date
            // is literal, so together they read "dd.MM.yyyy HH:mm".
            modifiedTime = DateTime.Now.ToString("HH:mm");
            modifiedDate = DateTime.Now.ToString("dd.MM.yyyy");
        }

        /// <summary>
        /// generates the edit URL.
        /// </summary>
        /// <returns>the edit url</returns>
        public static string GetEditUrl()
        {
            // The path is appended with no separator, so the link is well formed only when DRARAVANHost
            // ends with a slash. A null DRARAVANHost or DocID adds nothing.
            StringBuilder sb = new StringBuilder();

            sb.Append(DRARAVANHost);
            sb.Append("content/m.document/editContent/");
            sb.Append(DocID);

            return sb.ToString();
        }
    }
}
