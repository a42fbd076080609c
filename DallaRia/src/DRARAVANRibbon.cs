/*
 * Adds a Word ribbon tab whose buttons save the active document to DRARAVAN, log in or out, and
 * open the document's DRARAVAN page, while labels show document, save, user and plugin details.
 * InitializeComponent builds the controls and wires each button to its click handler, and the Load
 * event then localizes them. The handlers read state from the active document's custom properties
 * and from DocInfo. They hand network work and label updates to WSFunctions, WebService and
 * RibbonFunctions, passing this ribbon along. The explicit IDNARibbon members expose the same
 * controls to that shared code.
 */
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;
using SharedLibrary;
using SharedLibrary.Resources;
using File = System.IO.File;
using Word = Microsoft.Office.Interop.Word;

namespace DallaRia
{
    /// <summary>
    /// Word ribbon for DRARAVAN. It implements IDNARibbon so shared code can update these controls
    /// without knowing the host.
    /// </summary>
    public class DRARAVANRibbon : RibbonBase, SharedLibrary.IDNARibbon
    {
        /// <summary>
        /// Dispose disposes this container only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public RibbonGroup groupBaseFunctions;
        public RibbonLabel labelLastSaved;
        public RibbonLabel labelDateTime;
        public RibbonGroup groupLoggedIn;
        public RibbonTab tab1;
        public RibbonLabel labelUserName;
        public RibbonLabel labelDRARAVANName;
        public RibbonGroup groupDocumentInfo;
        public RibbonLabel labelDocumentName;
        public RibbonLabel labelPluginVer;
        public RibbonGroup groupPluginVer;
        public RibbonButton OpenDRARAVANButton;
        public RibbonButton SaveButton;
        public RibbonButton LoginButton;
        public RibbonButton LogoutButton;

        /// <summary>
        /// The base constructor supplies the ribbon factory that InitializeComponent uses through
        /// this.Factory to create every control.
        /// </summary>
        public DRARAVANRibbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        private void DRARAVANRibbon_Load(object sender, RibbonUIEventArgs e)
        {
            // This runs on Load, after InitializeComponent has set the fixed English labels.
            RibbonLocalization.LocalizeRibbon(this);
        }

        /// <summary>
        /// Button Save (from Ribbon)
        /// - save document to DRARAVAN
        /// </summary>
        private void SaveButton_Click(object sender, RibbonControlEventArgs e)
        {
            // The handler works on whichever document is active at click time, not on a document
            // captured earlier.
            var doc = Globals.ThisAddIn.Application.ActiveDocument;

            // Do not save a document that is already saved and has no changes
            if (CustomPropertyUtil.GetBoolean(doc.CustomDocumentProperties, "draravanIsSaved") && doc.Saved) return;

            // save docx for in temp folder - for Edge on W10 (do not work with Word api doc path directly - document is blocked in Edge)
            IPersistFile pf = (IPersistFile)doc;
            // The temp name is built only from doc.Name, so two open documents with the same name,
            // such as Report.docx, write to the same temp file.
            var docPath = System.IO.Path.GetTempPath() + doc.Name;
            // Passing false saves a copy: the open document keeps its own path and Saved state,
            // and only the temp file is sent to DRARAVAN.
            pf.Save(docPath, false);

            // A false result is the only case that shows a message, and success shows nothing.
            if (!WSFunctions.UpdateDocument(this, doc.CustomDocumentProperties, docPath, doc))
            {
                // document was not saved to DRARAVAN successfully
                MessageBox.Show(Resource.unsuccessfulSaveMessage);
            }
        }

        /// <summary>
        /// Button Login (from Ribbon)
        /// - open login dialog
        /// - refresh login state if the document has a DRARAVAN version
        /// </summary>
        private void LoginButton_Click(object sender, RibbonControlEventArgs e)
        {
            // The document is read before the DocInfo check, but it is used only on the paths
            // after that check.
            var doc = Globals.ThisAddIn.Application.ActiveDocument;

            // Documents not linked to DRARAVAN never get a login attempt.
            if (!DocInfo.isDRARAVANDoc)
            {
                MessageBox.Show(Resource.notDRARAVANLoginMessage);
                return;
            }

            // if document has a DRARAVAN version - check login state
            if (!string.IsNullOrEmpty(CustomPropertyUtil.GetString(doc.CustomDocumentProperties, "draravanVersion")))
            {
                // check if user is logged as external user or loggedin in web browser
                bool loggedIn = WebService.checkJsessionValid() != null;
                // The || short-circuits, so a valid session skips the browser login entirely.
                if (loggedIn || WSFunctions.LoginWithBrowser(doc.CustomDocumentProperties))
                {
                    // The buttons and the user name label are always switched together, shown here
                    // and hidden in the failure path below.
                    RibbonFunctions.ShowHideLoginOutButtons(true, this);
                    RibbonFunctions.PopulateUserNameLabel(true, this);
                    // populate last saved label related to given DRARAVAN document version (if exists)
                    RibbonFunctions.PopulateTimeDateLabel(this, doc.CustomDocumentProperties, doc);
                    // This return keeps a logged-in user from also seeing the login dialog.
                    return;
                }

                // Both branches return, so the login dialog below is reached only when draravanVersion
                // is missing or empty.
                RibbonFunctions.ShowHideLoginOutButtons(false, this);
                RibbonFunctions.PopulateUserNameLabel(false, this);
                return;
            }

            // show login dialog
            WSFunctions.OpenLoginDialog(this, doc.CustomDocumentProperties, doc);
        }

        /// <summary>
        /// LogoutButton (from Ribbon)
        /// - user is loged out
        /// </summary>
        private void LogoutButton_Click(object sender, RibbonControlEventArgs e)
        {
            // Logout needs no document, so it works even when DocInfo does not mark the document
            // as a DRARAVAN one.
            WebService.LogoutDRARAVAN(this);
        }

        /// <summary>
        /// Open document in DRARAVAN web (from Ribbon)
        /// </summary>
        private void OpenDRARAVANButton_Click(object sender, RibbonControlEventArgs e)
        {
            // Opens the DRARAVAN address stored for the current document.
            WSFunctions.AddLink(DocInfo.draravanDocUrl);
        }

        /// <summary>
        /// Owned components are released before the base ribbon is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The tab, the groups and the ribbon stay in suspended layout while the handlers are
        /// attached and items are added, and are resumed at the end. The order in which items are
        /// added to each group is the order they appear on screen.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DRARAVANRibbon));
            this.tab1 = this.Factory.CreateRibbonTab();
            this.groupDocumentInfo = this.Factory.CreateRibbonGroup();
            this.labelDocumentName = this.Factory.CreateRibbonLabel();
            this.groupBaseFunctions = this.Factory.CreateRibbonGroup();
            this.labelLastSaved = this.Factory.CreateRibbonLabel();
            this.labelDateTime = this.Factory.CreateRibbonLabel();
            this.groupLoggedIn = this.Factory.CreateRibbonGroup();
            this.labelUserName = this.Factory.CreateRibbonLabel();
            this.labelDRARAVANName = this.Factory.CreateRibbonLabel();
            this.groupPluginVer = this.Factory.CreateRibbonGroup();
            this.labelPluginVer = this.Factory.CreateRibbonLabel();
            this.OpenDRARAVANButton = this.Factory.CreateRibbonButton();
            this.SaveButton = this.Factory.CreateRibbonButton();
            this.LoginButton = this.Factory.CreateRibbonButton();
            this.LogoutButton = this.Factory.CreateRibbonButton();
            this.tab1.SuspendLayout();
            this.groupDocumentInfo.SuspendLayout();
            this.groupBaseFunctions.SuspendLayout();
            this.groupLoggedIn.SuspendLayout();
            this.groupPluginVer.SuspendLayout();
            this.SuspendLayout();
            // 
            // tab1
            // 
            this.tab1.ControlId.ControlIdType = RibbonControlIdType.Office;
            this.tab1.Groups.Add(this.groupDocumentInfo);
            this.tab1.Groups.Add(this.groupBaseFunctions);
            this.tab1.Groups.Add(this.groupLoggedIn);
            this.tab1.Groups.Add(this.groupPluginVer);
            this.tab1.Label = "DRARAVAN";
            this.tab1.Name = "tab1";
            // 
            // groupDocumentInfo
            // 
            this.groupDocumentInfo.Items.Add(this.labelDocumentName);
            this.groupDocumentInfo.Items.Add(this.OpenDRARAVANButton);
            this.groupDocumentInfo.Label = "DRARAVAN document information";
            this.groupDocumentInfo.Name = "groupDocumentInfo";
            // 
            // labelDocumentName
            // 
            this.labelDocumentName.Label = "label1";
            this.labelDocumentName.Name = "labelDocumentName";
            // 
            // groupBaseFunctions
            // 
            this.groupBaseFunctions.Items.Add(this.SaveButton);
            this.groupBaseFunctions.Items.Add(this.labelLastSaved);
            this.groupBaseFunctions.Items.Add(this.labelDateTime);
            this.groupBaseFunctions.Label = "Basic functions";
            this.groupBaseFunctions.Name = "groupBaseFunctions";
            // 
            // labelLastSaved
            // 
            this.labelLastSaved.Label = "Last saved to DRARAVAN";
            this.labelLastSaved.Name = "labelLastSaved";
            // 
            // labelDateTime
            // 
            this.labelDateTime.Label = "label2";
            this.labelDateTime.Name = "labelDateTime";
            // 
            // groupLoggedIn
            // 
            this.groupLoggedIn.Items.Add(this.LoginButton);
            this.groupLoggedIn.Items.Add(this.labelUserName);
            this.groupLoggedIn.Items.Add(this.labelDRARAVANName);
            this.groupLoggedIn.Items.Add(this.LogoutButton);
            this.groupLoggedIn.Label = "Logged in as";
            this.groupLoggedIn.Name = "groupLoggedIn";
            // 
            // labelUserName
            // 
            this.labelUserName.Label = "username";
            this.labelUserName.Name = "labelUserName";
            // 
            // labelDRARAVANName
            // 
            this.labelDRARAVANName.Label = "info";
            this.labelDRARAVANName.Name = "labelDRARAVANName";
            // 
            // groupPluginVer
            // 
            this.groupPluginVer.Items.Add(this.labelPluginVer);
            this.groupPluginVer.Label = "Plugin version";
            this.groupPluginVer.Name = "groupPluginVer";
            // 
            // labelPluginVer
            // 
            this.labelPluginVer.Label = "pluginVer";
            this.labelPluginVer.Name = "labelPluginVer";
            // 
            // OpenDRARAVANButton
            // 
            this.OpenDRARAVANButton.Image = ((System.Drawing.Image)(resources.GetObject("OpenDRARAVANButton.Image")));
            this.OpenDRARAVANButton.Label = "Open in DRARAVAN";
            this.OpenDRARAVANButton.Name = "OpenDRARAVANButton";
            this.OpenDRARAVANButton.ShowImage = true;
            this.OpenDRARAVANButton.Click += new RibbonControlEventHandler(this.OpenDRARAVANButton_Click);
            // 
            // SaveButton
            // 
            this.SaveButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.SaveButton.Label = "Save";
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.OfficeImageId = "FileSave";
            this.SaveButton.ShowImage = true;
            this.SaveButton.Click += new RibbonControlEventHandler(this.SaveButton_Click);
            // 
            // LoginButton
            // 
            this.LoginButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.LoginButton.Label = "Login";
            this.LoginButton.Name = "LoginButton";
            this.LoginButton.OfficeImageId = "AdpPrimaryKey";
            this.LoginButton.ShowImage = true;
            this.LoginButton.Click += new RibbonControlEventHandler(this.LoginButton_Click);
            // 
            // LogoutButton
            // 
            this.LogoutButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.LogoutButton.Label = "Logout";
            this.LogoutButton.Name = "LogoutButton";
            this.LogoutButton.OfficeImageId = "Lock";
            this.LogoutButton.ShowImage = true;
            this.LogoutButton.Click += new RibbonControlEventHandler(this.LogoutButton_Click);
            // 
            // DRARAVANRibbon
            // 
            this.Name = "DRARAVANRibbon";
            this.RibbonType = "Microsoft.Word.Document";
            this.Tabs.Add(this.tab1);
            this.Load += new RibbonUIEventHandler(this.DRARAVANRibbon_Load);
            this.tab1.ResumeLayout(false);
            this.tab1.PerformLayout();
            this.groupDocumentInfo.ResumeLayout(false);
            this.groupDocumentInfo.PerformLayout();
            this.groupBaseFunctions.ResumeLayout(false);
            this.groupBaseFunctions.PerformLayout();
            this.groupLoggedIn.ResumeLayout(false);
            this.groupLoggedIn.PerformLayout();
            this.groupPluginVer.ResumeLayout(false);
            this.groupPluginVer.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Lets shared code branch on the host without type-checking the ribbon.
        /// </summary>
        public OfficeType HostType => OfficeType.Word;

        /// <summary>
        /// Each explicit interface member returns the public field itself, so shared code changes
        /// the same control instances that this class created.
        /// </summary>
        RibbonGroup IDNARibbon.groupBaseFunctions => groupBaseFunctions;

        RibbonGroup IDNARibbon.groupLoggedIn => groupLoggedIn;

        RibbonGroup IDNARibbon.groupDocumentInfo => groupDocumentInfo;

        RibbonGroup IDNARibbon.groupPluginVer => groupPluginVer;

        RibbonButton IDNARibbon.SaveButton => SaveButton;

        RibbonButton IDNARibbon.LoginButton => LoginButton;

        RibbonButton IDNARibbon.LogoutButton => LogoutButton;

        RibbonButton IDNARibbon.OpenDRARAVANButton => OpenDRARAVANButton;

        RibbonLabel IDNARibbon.labelLastSaved => labelLastSaved;

        RibbonLabel IDNARibbon.labelDateTime => labelDateTime;

        RibbonLabel IDNARibbon.labelUserName => labelUserName;

        RibbonLabel IDNARibbon.labelDRARAVANName => labelDRARAVANName;

        RibbonLabel IDNARibbon.labelDocumentName => labelDocumentName;

        /// <summary>
        /// Adding a control to IDNARibbon requires a matching field, a factory call in
        /// InitializeComponent and a forwarding member here.
        /// </summary>
        RibbonLabel IDNARibbon.labelPluginVer => labelPluginVer;
    }
}
