/*
 * Shows, hides and fills the DRARAVAN ribbon groups, labels and buttons from session state kept in
 * the static DocInfo and from the document's custom properties. EnableDRARAVANRibbon validates the
 * session, then refreshes every label in a finally block, so the ribbon is redrawn even when the
 * session check throws. PopulateTimeDateLabel compares the server's modification answer with the
 * draravanCurVer property. It then either enables saving or marks the document as stale and offers
 * to download and replace it. A server answer of ERR.01004 is resolved through the case's
 * attachment list in TryHandleAttachments.
 */
using log4net;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Interop.Word;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace SharedLibrary
{
    public class RibbonFunctions
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Only the three groups are hidden. The buttons and labels inside them keep their current
        /// state.
        /// </summary>
        public static void DisableDRARAVANRibbon(IDNARibbon ribbon)
        {
            ribbon.groupBaseFunctions.Visible = false;
            ribbon.groupLoggedIn.Visible = false;
            ribbon.groupDocumentInfo.Visible = false;
        }
        public static void EnableDRARAVANRibbon(IDNARibbon ribbon, DocumentProperties props, Object officeApp)
        {
            ribbon.groupBaseFunctions.Visible = true;
            ribbon.groupLoggedIn.Visible = true;
            ribbon.groupDocumentInfo.Visible = true;

            // This stays false unless checkJsessionValid returns a response. If that call throws,
            // the finally block still draws the logged-out state and the exception propagates.
            bool sessionValid = false;

            // WSFunctions validation runs before the WebService check below, and that check alone
            // decides sessionValid.
            WSFunctions.ValidateJsession(ribbon, props, officeApp);

            try
            {
                DRARAVANResponse draravanResponse = WebService.checkJsessionValid();

                if (draravanResponse != null)
                {
                    DocInfo.name = draravanResponse.data.name;
                    sessionValid = true;
                }
                else
                {
                    // With no response, the stored session and tuid for the current
                    // DocInfo.username are deleted.
                    AppDataHandler.DeleteSessionAndTuid(DocInfo.username);
                }
            }
            finally
            {
                PopulateDRARAVANNameLabel(ribbon);
                // This reads the DocInfo.name set above. It shows "-" when there is no username or
                // the session is not valid.
                PopulateUserNameLabel(sessionValid, ribbon);
                ShowHideLoginOutButtons(sessionValid, ribbon);
                // The return value is discarded here. The call may still show dialogs and replace
                // the open document.
                PopulateTimeDateLabel(ribbon, props, officeApp);
                PopulateDocumentNameLabel(ribbon);
            }
        }

        public static void PopulateDRARAVANNameLabel(IDNARibbon ribbon)
        {
            ribbon.labelDRARAVANName.Label = DocInfo.GetHostname();
        }

        public static void PopulateDocumentNameLabel(IDNARibbon ribbon)
        {
            ribbon.labelDocumentName.Label = DocInfo.draravanDocName;
        }

        public static void PopulateUserNameLabel(bool sessionValid, IDNARibbon ribbon)
        {
            if (string.IsNullOrEmpty(DocInfo.username) || !sessionValid)
            {
                ribbon.labelUserName.Label = "-";
                return;
            }
            ribbon.labelUserName.Label = DocInfo.name;
        }

        public static void ShowHideLoginOutButtons(bool sessionValid, IDNARibbon ribbon)
        {
            if (!sessionValid)
            {
                ribbon.LoginButton.Visible = true;
                ribbon.LogoutButton.Visible = false;
            }
            else
            {
                ribbon.LoginButton.Visible = false;
                ribbon.LogoutButton.Visible = true;
            }
        }
        /// <summary>
        /// Returns true only when the server reports no modification and draravanCurVer is true. Other
        /// paths return false, except the final download-and-replace, whose result is returned.
        /// </summary>
        public static bool PopulateTimeDateLabel(IDNARibbon ribbon, DocumentProperties props, Object officeApp)
        {
            // Returns true if there's no errors how so ever.

            string modifiedResponse = WebService.CheckIsModified();
            bool attIsCurrent = CustomPropertyUtil.GetBoolean(props, "draravanCurVer");

            // Example: a null response with draravanCurVer true enables Save and shows the
            // last-saved time. A null response with draravanCurVer false falls through to the else
            // branch below.
            if (modifiedResponse == null && attIsCurrent)
            {
                ribbon.SaveButton.Enabled = true;
                ribbon.labelLastSaved.Label = Resources.Resource.lastSavedtoDRARAVAN;
                ribbon.labelDateTime.Label = DocInfo.GetDateTimeLastSaved();

                return true;
            }


            // For this code the current file is found through the case's attachment list rather
            // than through draravanAttId.
            if (modifiedResponse == "ERR.01004")
            {
                // A true result leaves draravanCurVer, the label and the Save button untouched and
                // still ends at the final return false.
                if (!TryHandleAttachments(ribbon, props, officeApp))
                {
                    CustomPropertyUtil.SetBoolean(props, "draravanCurVer", false);
                    ribbon.labelLastSaved.Label = Resources.Resource.modifiedInDRARAVAN;
                    ribbon.SaveButton.Enabled = false;
                    return false;
                }
            }
            else
            {
                // Any other response, including null when draravanCurVer is false, is treated as the
                // name of whoever modified the document and kept in draravanModifiedBy.
                CustomPropertyUtil.SetString(props, "draravanModifiedBy", modifiedResponse);


                ribbon.labelLastSaved.Label = Resources.Resource.modifiedInDRARAVAN;
                ribbon.labelDateTime.Label = CustomPropertyUtil.GetString(props, "draravanModifiedBy");
                ribbon.SaveButton.Enabled = false; // Must be here otherwise it ignores it. Atleast for PowerPoint...
                // Clearing draravanCurVer makes a later call take this stale path even if the
                // server then reports no modification.
                CustomPropertyUtil.SetBoolean(props, "draravanCurVer", false);


                // PowerPoint, presentation - not supported fully by DRARAVAN.
                if (officeApp is Microsoft.Office.Interop.PowerPoint.Presentation)
                {
                    MessageBox.Show(Resources.Resource.revMissmatchMessagePart1 + "\n" + Resources.Resource.revMissmatchMessagePart2, Resources.Resource.warningReplaceTitle);
                    return false;
                }


                // On Yes, the link uses the draravanAttId property and the escaped
                // draravanAttName. For example, "a b.docx" becomes "a%20b.docx".
                if (ShowNotCurrentVersionForm())
                {
                    string attachmentFilename = CustomPropertyUtil.GetString(props, "draravanAttName");
                    string escapedName = Uri.EscapeDataString(attachmentFilename);
                    string downLink = DocInfo.DRARAVANHost + "content/m.sys/download/" + CustomPropertyUtil.GetString(props, "draravanAttId") + "/" + escapedName;
                    return WSFunctions.DownloadAndReplaceDocument(ribbon, props, officeApp, downLink, attachmentFilename);
                }
            }
            // Reached when the user declines the dialog, or when ERR.01004 handling returned true.
            return false;
        }

        static public bool ShowNotCurrentVersionForm()
        {
            // The form is disposed by using. Only DialogResult.Yes counts; closing the form or any
            // other button gives false.
            using (NotCurrentVersionForm notCurrentVersionForm = new NotCurrentVersionForm { StartPosition = FormStartPosition.CenterParent })
            {
                if (notCurrentVersionForm.ShowDialog() == DialogResult.Yes) return true;
            }
            return false;
        }

        private static bool TryHandleAttachments(IDNARibbon ribbon, DocumentProperties props, Object officeApp)
        {
            string caseId = CustomPropertyUtil.GetString(props, "draravanDocId");
            // Only the first page of at most 25 attachments is requested, so a CONTENT entry
            // beyond it is treated as missing.
            string downloadList = "command/m.sys/getAttachments/" + caseId + "?page=1&start=0&limit=25";

            DRARAVANResponse draravanResponse = WSFunctions.CallHttp(downloadList);
            // A failed call stops here. Otherwise the list is read from the raw response body.
            if (draravanResponse == null || !draravanResponse.success)
            {
                ribbon.labelDateTime.Label = Resources.Resource.err01004msg;
                return false;
            }
            // The list is parsed from WSFunctions.LastRawResponse, not from the draravanResponse
            // object returned by CallHttp.
            DRARAVANListResponse draravanListResponse = JSONFunctions.DeserializeJSon<DRARAVANListResponse>(WSFunctions.LastRawResponse);

            // The first attachment whose purpose is exactly "CONTENT" wins. The null-conditional
            // operators turn a failed parse or missing data into the not-found case.
            JSONResponseData fileData = draravanListResponse?.data?.FirstOrDefault(x => x.purpose == "CONTENT");

            if (fileData == null)
            {
                MessageBox.Show("Error: ERR.01004\n" + Resources.Resource.err01004msg, @"Error");
                ribbon.labelDateTime.Label = Resources.Resource.err01004msg;
                return false;
            }

            string attachmentFilename = fileData.name ?? "";
            // The extension is compared in lower case, so "Report.DOCX" gives ".docx". A name with
            // no extension gives "" and mismatches for both Word and Excel.
            string fileExtension = Path.GetExtension(attachmentFilename)?.ToLowerInvariant() ?? "";

            // Only Word documents and Excel workbooks are checked. Any other object type counts as
            // no mismatch and continues to the dialog.
            bool wordMismatch = officeApp is Document && fileExtension != ".docx";
            bool excelMismatch = officeApp is Workbook && fileExtension != ".xlsx";

            // A presentation always returns false here: with a warning when the attachment is
            // .pptx, and with an error otherwise.
            if (officeApp is Microsoft.Office.Interop.PowerPoint.Presentation)
            {
                if (fileExtension == ".pptx")
                {
                    MessageBox.Show(Resources.Resource.revMissmatchMessagePart1 + "\n" + Resources.Resource.revMissmatchMessagePart2, Resources.Resource.warningReplaceTitle);
                    ribbon.labelDateTime.Label = Resources.Resource.warningReplaceTitle;
                }
                else
                {
                    MessageBox.Show("Error: ERR.01004\n" + Resources.Resource.err01004msg, @"Error");
                }
                return false;
            }

            if (wordMismatch || excelMismatch)
            {
                // Names the expected and the found extension. For example, a Word document with a
                // ".pdf" attachment shows ".docx" and ".pdf".
                MessageBox.Show(Resources.Resource.fileMissmatchPt1 + "\n" + Resources.Resource.fileMissmatchPt2 + " " + (officeApp is Document ? ".docx" : ".xlsx") + " " + Resources.Resource.fileMissmatchPt3 + " " + fileExtension + ".", Resources.Resource.fileMissmatchTitle);

                ribbon.labelDateTime.Label = Resources.Resource.fileMissmatchTitle;
                return false;
            }

            // Declining leaves the document unchanged and marks the date label with the
            // replace-warning title.
            if (!ShowNotCurrentVersionForm())
            {
                ribbon.labelDateTime.Label = Resources.Resource.warningReplaceTitle;
                return false;
            }

            string escapedName = Uri.EscapeDataString(attachmentFilename);
            // The link uses the attachment's draravanAtt from the list rather than the stored
            // draravanAttId property.
            string downLink = DocInfo.DRARAVANHost + "content/m.sys/download/" + fileData.draravanAtt + "/" + escapedName;
            return WSFunctions.DownloadAndReplaceDocument(ribbon, props, officeApp, downLink, attachmentFilename);
        }
    }
}
