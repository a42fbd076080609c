/*
 * Starts Word or Excel through TestBase, which loads the add-in before any document opens, and
 * checks what the add-in restores into DocInfo and shows on its ribbon. Each test calls new
 * DocInfo() after any sign-in. Values found afterwards therefore come from the session cache in
 * the test's own config folder, not from statics left behind by Login.
 */
using System;
using System.IO;
using System.Windows.Forms;
using SharedLibrary;
using SharedLibrary.Resources;
using Xunit;

namespace DRARAVAN.Tests
{
    /// <summary>
    /// Office loads the add-in, which restores the session and enables or disables its ribbon for
    /// each document that opens.
    /// </summary>
    public class StartTests : TestBase
    {
        [Fact]
        public void StartupRestoresTheCachedSessionAndLocalizesTheRibbon()
        {
            DocInfo.DRARAVANHost = Server.Url;
            WSFunctions.Login("anna", "anna123");
            string session = DocInfo.jsessionId;
            new DocInfo();

            StartExcel(out IDNARibbon ribbon);

            Assert.Equal("anna", DocInfo.username);
            Assert.Equal(session, DocInfo.jsessionId);
            Assert.Equal("Login", ribbon.LoginButton.Label);
            // The version label must match the version of the Excel add-in assembly.
            Assert.Equal(typeof(DRARAVANExcelAddIn.ThisAddIn).Assembly.GetName().Version.ToString(), ribbon.labelPluginVer.Label);
        }

        [Fact]
        public void OpeningADraravanDocumentEnablesTheRibbon()
        {
            string file = Download("1", "report.docx");
            new DocInfo();
            var word = StartWord(out IDNARibbon ribbon);

            // Opening the downloaded file is what makes the add-in treat it as a DRARAVAN document
            // and fill in the ribbon.
            var doc = word.Documents.Open(file);

            Assert.True(DocInfo.isDRARAVANDoc);
            Assert.True(ribbon.groupBaseFunctions.Visible && ribbon.groupLoggedIn.Visible && ribbon.groupDocumentInfo.Visible);
            Assert.Equal(new Uri(Server.Url).Authority, ribbon.labelDRARAVANName.Label);
            Assert.Equal("Anna Novak", ribbon.labelUserName.Label);
            Assert.Equal(Resource.lastSavedtoDRARAVAN, ribbon.labelLastSaved.Label);
            // The expected value is the file's draravanAttModifiedDate and draravanAttModifiedTime
            // custom properties joined by one space, read from the file on disk.
            Assert.Equal(Property(file, "draravanAttModifiedDate") + " " + Property(file, "draravanAttModifiedTime"), ribbon.labelDateTime.Label);
            Assert.Equal("Contract", ribbon.labelDocumentName.Label);
            Assert.True(ribbon.LogoutButton.Visible && !ribbon.LoginButton.Visible && ribbon.SaveButton.Enabled);
            Assert.Equal(true, doc.CustomDocumentProperties["draravanIsSaved"].Value);
            Assert.Equal(true, doc.CustomDocumentProperties["draravanCurVer"].Value);
        }

        [Fact]
        public void APlainDocumentHidesTheGroupsAndRefusesLogin()
        {
            var word = StartWord(out IDNARibbon ribbon);
            Answer(Press(DialogResult.OK));

            // This sample file is opened straight from the copied data rather than downloaded, so
            // it is the plain document. Clicking Login then opens the single dialog that the OK
            // press answers, and that dialog must not be the LoginForm.
            word.Documents.Open(Path.Combine(Dir, "data", "files", "1_1.docx"));
            ribbon.LoginButton.PerformClick();

            Assert.False(ribbon.groupBaseFunctions.Visible || ribbon.groupLoggedIn.Visible || ribbon.groupDocumentInfo.Visible);
            Assert.Single(Seen);
            Assert.DoesNotContain(nameof(LoginForm), Seen[0]);
        }
    }
}
