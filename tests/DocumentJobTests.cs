/*
 * Drives the add-in end to end: each test downloads an attachment from the server replacement,
 * opens it in a stub Word, Excel or PowerPoint that carries the add-in's ribbon, and then checks
 * the server's JSON database, the file's draravan custom properties, the ribbon labels and the
 * dialogs the add-in showed. The actions handed to Answer answer the dialogs one each, in the
 * order the dialogs appear. Seen lists each shown dialog as its form name, a colon and its title.
 * The helpers change the server's data between download and open, so that the open finds a newer
 * revision or a replaced attachment.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Office.Core;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Newtonsoft.Json.Linq;
using SharedLibrary;
using SharedLibrary.Resources;
using Xunit;

namespace DRARAVAN.Tests
{
    /// <summary>
    /// The user's jobs on an open DRARAVAN document, through the ribbon buttons and Office's own
    /// events, against the server replacement.
    /// </summary>
    public class DocumentJobTests : TestBase
    {
        /// <summary>
        /// Names and texts alternate, so the array needs an even length, or the read at i + 1 runs
        /// past its end; Find searches nested controls, and every form answered this way must have
        /// a button named buttonLogin.
        /// </summary>
        static Action<Form> Type(params string[] nameAndText) => form =>
        {
            for (int i = 0; i < nameAndText.Length; i += 2)
            {
                form.Controls.Find(nameAndText[i], true)[0].Text = nameAndText[i + 1];
            }
            ((Button)form.Controls.Find("buttonLogin", true)[0]).PerformClick();
        };

        /// <summary>
        /// Takes an index into the database's attachments array, not an attachment id: the tests
        /// pass 0 for the report downloaded as 1 and 1 for the workbook downloaded as 2.
        /// </summary>
        int Revisions(int attachment) => Database()["attachments"][attachment]["revisions"].Count();

        /// <summary>
        /// Marks attachment 1 removed and adds the file under another name as attachment 3 of its case.
        /// </summary>
        void ReplaceAttachment(string name)
        {
            // The replacement reuses 1_1.docx as its only revision, so its content is the old
            // report; only the name, and with it the extension that the type check sees, comes
            // from the caller.
            JObject db = Database();
            db["attachments"][0]["removed"] = true;
            ((JArray)db["attachments"]).Add(new JObject
            {
                ["id"] = 3, ["caseId"] = 1, ["name"] = name, ["purpose"] = "CONTENT",
                ["revisions"] = new JArray(new JObject { ["rev"] = 1, ["file"] = "1_1.docx", ["user"] = "anna", ["time"] = "2026-01-06T10:00:00.000Z" })
            });
            // Written back before the add-in starts, so the open that follows finds attachment 1
            // removed.
            SaveDatabase(db);
        }

        /// <summary>
        /// Uploads a copy of the downloaded report as revision 2 of attachment 1.
        /// </summary>
        void UploadNewerRevision(string file)
        {
            // The copy is what gets posted, so the downloaded file keeps its properties, which
            // still give revision 1, and stays the file the test opens.
            File.Copy(file, Path.Combine(Dir, "copy.docx"));
            // The rev field is 1, the revision the upload was made from; the server stores the
            // upload as revision 2, the 1_2.docx that a later test deletes.
            WebService.sendHttpRequest(Server.Url + "command/m.sys/upload/1", new System.Collections.Specialized.NameValueCollection { { "rev", "1" } },
                new System.Collections.Specialized.NameValueCollection { { "file", Path.Combine(Dir, "copy.docx") } });
        }

        [Fact]
        public void LogoutKeepsOnlyTheUserNameAndLoginAsksForTheOneTimeCode()
        {
            var word = StartWord(out IDNARibbon ribbon);
            word.Documents.Open(Download("1", "report.docx"));
            var console = new StringWriter();
            // The server replacement prints the one-time code to the console, and the code form's
            // handler reads it from this writer.
            Console.SetOut(console);
            string[] otpLines = null;
            // The handlers are used only from the LoginButton click below, one for each dialog:
            // the failed login, its error box, the second login and the code form.
            Answer(
                Type("textBoxUsername", "bor", "textBoxPassword", "wrong"),
                Press(DialogResult.OK),
                Type("textBoxUsername", "bor", "textBoxPassword", "bor123"),
                form =>
                {
                    otpLines = new[] { form.Controls.Find("labelOtpLine1", true)[0].Text, form.Controls.Find("labelOtpLine2", true)[0].Text };
                    // For example, a printed line "bor: 482913" gives 482913; the handler runs
                    // when the code form shows, after the code was printed.
                    Type("textBoxCode", Regex.Match(console.ToString(), @"bor: (\d{6})").Groups[1].Value)(form);
                });

            ribbon.LogoutButton.PerformClick();
            var cached = new AppDataHandler().GetJsessionInfo();
            Assert.True(ribbon.labelUserName.Label == "-" && ribbon.LoginButton.Visible && !ribbon.LogoutButton.Visible);
            Assert.Equal("anna", cached.username);
            // Logout empties the session id and the tuid but keeps the cached user name, as the
            // assert above shows.
            Assert.True(cached.jSessionID == "" && cached.draravanTuid == "");

            ribbon.LoginButton.PerformClick();

            // The code form names where the code went with the address masked, and its labels are
            // copied in the handler because the form is gone by now.
            Assert.Equal(new[] { "Code sent", "to b***@example.com" }, otpLines);
            Assert.Equal("Bor Kranjc", ribbon.labelUserName.Label);
            Assert.True(ribbon.LogoutButton.Visible && !ribbon.LoginButton.Visible);
            Assert.Equal("bor", new AppDataHandler().GetJsessionInfo().username);
            // Four dialogs in all, as queued: a missing or extra dialog fails here.
            Assert.Equal(4, Seen.Count);
        }

        [Fact]
        public void SaveUploadsTheChangedDocumentAsANewRevision()
        {
            string file = Download("1", "report.docx");
            var word = StartWord(out IDNARibbon ribbon);
            // Marking the document changed is what makes the save button upload; the download
            // alone gives an unchanged file.
            word.Documents.Open(file).Saved = false;
            // No handlers: the save shows no dialog, which the final Seen check confirms.
            Answer();

            ribbon.SaveButton.PerformClick();

            Assert.Equal(2, Revisions(0));
            Assert.Equal("2", Property(file, "draravanAttRev"));
            Assert.Equal("True", Property(file, "draravanIsSaved"));
            // The add-in stores the date as day.month.year in local time, compared with today's
            // date formatted the same way.
            Assert.Equal(DateTime.Now.ToString("dd.MM.yyyy"), Property(file, "draravanAttModifiedDate"));
            // The label joins the stored date and time with a single space.
            Assert.Equal(Property(file, "draravanAttModifiedDate") + " " + Property(file, "draravanAttModifiedTime"), ribbon.labelDateTime.Label);
            Assert.Empty(Seen);
        }

        [Fact]
        public void ANewerRevisionOnTheServerIsDownloadedInPlaceOfTheOpenFile()
        {
            string file = Download("1", "report.docx");
            UploadNewerRevision(file);
            var word = StartWord(out IDNARibbon ribbon);
            string modifiedBy = null;
            bool saveEnabled = true;
            // The first handler samples the ribbon while the version dialog is open: by then the
            // label shows who made the newer revision and saving is disabled.
            Answer(form => { modifiedBy = ribbon.labelDateTime.Label; saveEnabled = ribbon.SaveButton.Enabled; form.DialogResult = DialogResult.Yes; }, Press(DialogResult.OK));

            word.Documents.Open(file);

            Assert.Equal("Anna Novak", modifiedBy);
            Assert.False(saveEnabled);
            Assert.Equal(new[] { nameof(NotCurrentVersionForm), "MessageBoxForm" }, Seen.Select(s => s.Split(':')[0]));
            Assert.Equal("2", Property(file, "draravanAttRev"));
            // One document after the open shows the newer revision replaces the open file rather
            // than opening a second one.
            Assert.Equal(1, word.Documents.Count);
            Assert.Equal(Resource.lastSavedtoDRARAVAN, ribbon.labelLastSaved.Label);
        }

        [Fact]
        public void AFailedDownloadOfTheNewerRevisionIsNotReportedAsDone()
        {
            string file = Download("1", "report.docx");
            UploadNewerRevision(file);
            // Removing the server's file for revision 2 makes its download fail after the user has
            // said yes.
            File.Delete(Path.Combine(Dir, "data", "files", "1_2.docx"));
            var word = StartWord(out IDNARibbon ribbon);
            Answer(Press(DialogResult.Yes), Press(DialogResult.OK));

            word.Documents.Open(file);

            // Only an error box follows the yes, with no success message, and the file still names
            // revision 1.
            Assert.Equal(new[] { nameof(NotCurrentVersionForm) + ": " + Resource.warningReplaceTitle, "MessageBoxForm: Error" }, Seen);
            Assert.Equal("1", Property(file, "draravanAttRev"));
        }

        [Fact]
        public void AReplacedAttachmentIsFoundInItsCaseAndDownloaded()
        {
            string file = Download("1", "report.docx");
            // The replacement keeps the .docx extension, so it matches the open file and is
            // downloaded.
            ReplaceAttachment("report-v2.docx");
            var word = StartWord(out IDNARibbon ribbon);
            Answer(Press(DialogResult.Yes), Press(DialogResult.OK));

            word.Documents.Open(file);

            // Only the first dialog is checked here; the second handler answers whatever box
            // follows.
            Assert.Equal(nameof(NotCurrentVersionForm), Seen[0].Split(':')[0]);
            Assert.Equal("3", Property(file, "draravanAttId"));
            Assert.Equal("report-v2.docx", Property(file, "draravanAttName"));
            Assert.Equal(1, word.Documents.Count);
        }

        [Fact]
        public void AReplacementOfAnotherTypeIsRefused()
        {
            string file = Download("1", "report.docx");
            // An .xlsx replacement for an open .docx is refused without asking and without
            // downloading.
            ReplaceAttachment("report.xlsx");
            var word = StartWord(out IDNARibbon ribbon);
            Answer(Press(DialogResult.OK));

            word.Documents.Open(file);

            Assert.Equal(new[] { "MessageBoxForm: " + Resource.fileMissmatchTitle }, Seen);
            // The refusal shows in the ribbon's label as well as in its box, and saving stays
            // disabled.
            Assert.Equal(Resource.fileMissmatchTitle, ribbon.labelDateTime.Label);
            Assert.False(ribbon.SaveButton.Enabled);
            Assert.Equal("1", Property(file, "draravanAttId"));
        }

        [Fact]
        public void ClosingAChangedDocumentAndAnsweringYesUploadsAndClosesIt()
        {
            string file = Download("1", "report.docx");
            var word = StartWord(out IDNARibbon ribbon);
            var doc = word.Documents.Open(file);
            doc.Saved = false;
            // Yes in the save dialog shown on close uploads the document before it is removed.
            Answer(Press(DialogResult.Yes));

            doc.Close();

            Assert.Equal(new[] { nameof(SaveForm) }, Seen.Select(s => s.Split(':')[0]));
            Assert.Equal(0, word.Documents.Count);
            // One new revision on the server from the single close.
            Assert.Equal(2, Revisions(0));
            Assert.Equal("2", Property(file, "draravanAttRev"));
        }

        [Fact]
        public void ExcelSkipsItsOwnSaveOnOpenAndALocalSaveRecordsTheFlag()
        {
            string file = Download("2", "budget.xlsx"), second = Path.Combine(Dir, "second.xlsx");
            File.Copy(file, second);
            var excel = StartExcel(out IDNARibbon ribbon);

            var book = excel.Workbooks.Open(file);
            Assert.Equal("True", Property(file, "draravanIsSaved"));

            book.Saved = false;
            book.Save();
            Assert.Equal("False", Property(file, "draravanIsSaved"));

            // This copy was made before any change, so the True read after its open does not come
            // from the first book's save.
            excel.Workbooks.Open(second);
            Assert.Equal("True", Property(second, "draravanIsSaved"));
        }

        [Fact]
        public void ExcelStillAsksForAnotherBookAfterOneWasUploadedOnClose()
        {
            string file = Download("2", "budget.xlsx"), second = Path.Combine(Dir, "second.xlsx");
            File.Copy(file, second);
            var excel = StartExcel(out IDNARibbon ribbon);
            var book = excel.Workbooks.Open(file);
            var other = excel.Workbooks.Open(second);
            book.Saved = other.Saved = false;
            // Yes for the first book's close, No for the second: both dialogs show, but only the
            // first book is uploaded.
            Answer(Press(DialogResult.Yes), Press(DialogResult.No));

            book.Close();
            other.Close();

            Assert.Equal(new[] { nameof(SaveForm), nameof(SaveForm) }, Seen.Select(s => s.Split(':')[0]));
            Assert.Equal(0, excel.Workbooks.Count);
            // Revision 2 comes from the first book alone; the No adds none.
            Assert.Equal(2, Revisions(1));
        }

        [Fact]
        public void APresentationIsSavedThroughFileSaveAndANewerRevisionOnlyWarns()
        {
            string pptx = Path.Combine(Dir, "slides.pptx"), copy = Path.Combine(Dir, "copy.pptx");
            // A presentation part with an empty presentation is enough for the stub to open the
            // file.
            using (var package = PresentationDocument.Create(pptx, DocumentFormat.OpenXml.PresentationDocumentType.Presentation))
            {
                package.AddPresentationPart().Presentation = new DocumentFormat.OpenXml.Presentation.Presentation();
            }
            // Copying the report's custom properties makes the presentation name attachment 1 at
            // revision 1.
            DocumentProperties.Read(Download("1", "report.docx")).Write(pptx);
            // Word is started only for the add-in's ribbon that UpdateDocument is given;
            // PowerPoint has no add-in here.
            StartWord(out IDNARibbon ribbon);
            var presentation = new PowerPoint.Application().Presentations.Open(pptx);
            // The presentation is opened outside the add-in, so its properties are loaded into
            // DocInfo by hand.
            DocInfo.LoadDocumentInfo(presentation.CustomDocumentProperties);
            Answer(Press(DialogResult.OK));

            // UpdateDocument uploads a saved copy, so the copy is written first, with the
            // properties as they are now.
            presentation.SaveCopyAs(copy);
            Assert.True(WSFunctions.UpdateDocument(ribbon, presentation.CustomDocumentProperties, copy, presentation));
            Assert.Equal("2", Property(pptx, "draravanAttRev"));
            Assert.Equal(MsoTriState.msoTrue, presentation.Saved);

            // Setting the known revision back to 1 makes the server's revision 2 look newer, so
            // the next update only warns.
            DocInfo.attRevision = "1";
            presentation.SaveCopyAs(copy);
            Assert.False(WSFunctions.UpdateDocument(ribbon, presentation.CustomDocumentProperties, copy, presentation));
            // The first update showed nothing; the single OK handler answers this warning, and no
            // upload follows.
            Assert.Equal(new[] { "MessageBoxForm: " + Resource.warningReplaceTitle }, Seen);
            Assert.Equal(2, Revisions(0));
        }
    }
}
