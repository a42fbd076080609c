/*
 * Builds the Excel workbook ribbon tab with four groups (document info, save, login state, plugin
 * version) and connects its buttons to handlers that hand the work to shared helpers such as
 * WSFunctions, WebService and RibbonFunctions. The controls are exposed through explicit
 * IDNARibbon members, so shared code can change labels and button visibility without depending on
 * this class. Saving first commits any pending cell edit, then uploads a temporary copy when the
 * workbook may hold unsent changes. Logging in takes one of two paths, chosen by whether the
 * workbook carries a draravanVersion property.
 */
using Microsoft.Office.Tools.Ribbon;
using System.Windows.Forms;
using SharedLibrary.Resources;
using SharedLibrary;

namespace DRARAVANExcelAddIn
{
    public partial class DRARAVANRibbon : RibbonBase, IDNARibbon
    {
        /// <summary>
        /// Disposed in Dispose(bool) only when disposing is true and the field is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        internal RibbonTab tab1;
        public RibbonLabel labelDocumentName;
        public RibbonGroup groupDocumentInfo;
        public RibbonLabel labelLastSaved;
        public RibbonGroup groupBaseFunctions;
        public RibbonLabel labelDateTime;
        public RibbonLabel labelUserName;
        public RibbonLabel labelDRARAVANName;
        public RibbonLabel labelPluginVer;
        public RibbonGroup groupLoggedIn;
        public RibbonGroup groupPluginVer;
        public RibbonButton OpenDRARAVANButton;
        public RibbonButton SaveButton;
        public RibbonButton LoginButton;
        public RibbonButton LogoutButton;

        /// <summary>
        /// The factory comes from Globals.Factory, and InitializeComponent must run here, because
        /// every control field stays null until it does.
        /// </summary>
        public DRARAVANRibbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Every control is created through Factory, and layout is suspended on the tab, groups and
        /// ribbon while items are added, then resumed at the end. The order of Items.Add calls sets
        /// the display order within each group. The Label texts set here are only initial values.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DRARAVANRibbon));
            this.tab1 = this.Factory.CreateRibbonTab();
            this.groupDocumentInfo = this.Factory.CreateRibbonGroup();
            this.labelDocumentName = this.Factory.CreateRibbonLabel();
            this.OpenDRARAVANButton = this.Factory.CreateRibbonButton();
            this.groupBaseFunctions = this.Factory.CreateRibbonGroup();
            this.SaveButton = this.Factory.CreateRibbonButton();
            this.labelLastSaved = this.Factory.CreateRibbonLabel();
            this.labelDateTime = this.Factory.CreateRibbonLabel();
            this.groupLoggedIn = this.Factory.CreateRibbonGroup();
            this.LoginButton = this.Factory.CreateRibbonButton();
            this.labelUserName = this.Factory.CreateRibbonLabel();
            this.labelDRARAVANName = this.Factory.CreateRibbonLabel();
            this.LogoutButton = this.Factory.CreateRibbonButton();
            this.groupPluginVer = this.Factory.CreateRibbonGroup();
            this.labelPluginVer = this.Factory.CreateRibbonLabel();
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
            // OpenDRARAVANButton
            // 
            this.OpenDRARAVANButton.Image = ((System.Drawing.Image)(resources.GetObject("OpenDRARAVANButton.Image")));
            this.OpenDRARAVANButton.Label = "Open in DRARAVAN";
            this.OpenDRARAVANButton.Name = "OpenDRARAVANButton";
            this.OpenDRARAVANButton.ShowImage = true;
            this.OpenDRARAVANButton.Click += new RibbonControlEventHandler(this.OpenDRARAVANButton_Click);
            // 
            // groupBaseFunctions
            // 
            this.groupBaseFunctions.Items.Add(this.SaveButton);
            this.groupBaseFunctions.Items.Add(this.labelLastSaved);
            this.groupBaseFunctions.Items.Add(this.labelDateTime);
            this.groupBaseFunctions.Label = "Basic functions";
            this.groupBaseFunctions.Name = "groupBaseFunctions";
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
            // labelLastSaved
            // 
            this.labelLastSaved.Label = "Last saved to DRARAVAN";
            this.labelLastSaved.Name = "labelLastSaved";
            // 
            // labelDateTime
            // 
            this.labelDateTime.Label = "label3";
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
            // LoginButton
            // 
            this.LoginButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.LoginButton.Label = "Logout";
            this.LoginButton.Name = "LoginButton";
            this.LoginButton.OfficeImageId = "AdpPrimaryKey";
            this.LoginButton.ShowImage = true;
            this.LoginButton.Click += new RibbonControlEventHandler(this.LoginButton_Click);
            // 
            // labelUserName
            // 
            this.labelUserName.Label = "username";
            this.labelUserName.Name = "labelUserName";
            // 
            // labelDRARAVANName
            // 
            this.labelDRARAVANName.Label = "Info";
            this.labelDRARAVANName.Name = "labelDRARAVANName";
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
            // DRARAVANRibbon
            // 
            this.Name = "DRARAVANRibbon";
            this.RibbonType = "Microsoft.Excel.Workbook";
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
        /// These explicit members return the same instances as the public fields, so changes made
        /// through IDNARibbon appear on this ribbon.
        /// </summary>
        RibbonGroup IDNARibbon.groupBaseFunctions
        {
            get { return groupBaseFunctions; }
        }

        RibbonGroup IDNARibbon.groupLoggedIn
        {
            get { return groupLoggedIn; }
        }

        RibbonGroup IDNARibbon.groupDocumentInfo
        {
            get { return groupDocumentInfo; }
        }

        RibbonGroup IDNARibbon.groupPluginVer
        {
            get { return groupPluginVer; }
        }

        RibbonButton IDNARibbon.SaveButton
        {
            get { return SaveButton; }
        }

        RibbonButton IDNARibbon.LoginButton
        {
            get { return LoginButton; }
        }

        RibbonButton IDNARibbon.LogoutButton
        {
            get { return LogoutButton; }
        }

        RibbonButton IDNARibbon.OpenDRARAVANButton
        {
            get { return OpenDRARAVANButton; }
        }

        RibbonLabel IDNARibbon.labelLastSaved
        {
            get { return labelLastSaved; }
        }

        RibbonLabel IDNARibbon.labelDateTime
        {
            get { return labelDateTime; }
        }

        RibbonLabel IDNARibbon.labelUserName
        {
            get { return labelUserName; }
        }

        RibbonLabel IDNARibbon.labelDRARAVANName
        {
            get { return labelDRARAVANName; }
        }

        RibbonLabel IDNARibbon.labelDocumentName
        {
            get { return labelDocumentName; }
        }

        RibbonLabel IDNARibbon.labelPluginVer
        {
            get { return labelPluginVer; }
        }

        /// <summary>
        /// Runs after InitializeComponent, so every control already exists when LocalizeRibbon
        /// receives this ribbon.
        /// </summary>
        private void DRARAVANRibbon_Load(object sender, RibbonUIEventArgs e)
        {
            RibbonLocalization.LocalizeRibbon(this);
        }

        /// <summary>
        /// Saves document to DRARAVAN
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveButton_Click(object sender, RibbonControlEventArgs e)
        {

            // The same workbook object is used for the property check, the copy and the upload.
            Microsoft.Office.Interop.Excel.Workbook workbook = Globals.ThisAddIn.Application.ActiveWorkbook;

            //Commits all changes and updates formulas
            if (Globals.ThisAddIn.Application.ActiveCell != null)
            {
                // Must run before SaveCopyAs, otherwise a cell still in edit mode would not be
                // part of the copy sent to DRARAVAN. The true argument makes SendKeys wait until the
                // keystroke is processed.
                Globals.ThisAddIn.Application.SendKeys("^{ENTER}", true);
                Application.DoEvents();
            }
            // The upload is skipped only when draravanIsSaved is true and Excel also reports no unsaved
            // changes. If either is false, a copy is uploaded.
            if (!(CustomPropertyUtil.GetBoolean(workbook.CustomDocumentProperties, "draravanIsSaved") && workbook.Saved))
            {
                // SaveCopyAs leaves the workbook's own file path unchanged. For example, a
                // workbook named Budget.xlsx is copied to Budget.xlsx in the temp folder, and that
                // path is passed to UpdateDocument.
                string newPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), workbook.Name);
                workbook.SaveCopyAs(newPath);
                // Only a false return shows the failure message; a true return shows nothing here.
                if (!WSFunctions.UpdateDocument(this, workbook.CustomDocumentProperties, newPath, workbook))
                {
                    MessageBox.Show(Resource.unsuccessfulSaveMessage);
                }
            }
        }

        /// <summary>
        /// Logs user in. Checks JSessionID and suhld open login dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoginButton_Click(object sender, RibbonControlEventArgs e)
        {
            // Currently open workbook
            Microsoft.Office.Interop.Excel.Workbook workbook = Globals.ThisAddIn.Application.ActiveWorkbook;
            // Checks if opened file is a valid DRARAVAN file
            if (!DocInfo.isDRARAVANDoc)
            {
                // Non-DRARAVAN documents stop here, before any session check.
                MessageBox.Show(Resource.notDRARAVANLoginMessage);
                return;
            }
            // Check for valid version 
            // For now if draravanVersion is set the doc has been opened from DRARAVAN by clicking a link
            if (!string.IsNullOrEmpty(CustomPropertyUtil.GetString(workbook.CustomDocumentProperties, "draravanVersion")))
            {
                // Checks JSESSIONID validity
                bool checkValidity = WebService.checkJsessionValid() != null;
                if (checkValidity || WSFunctions.LoginWithBrowser(workbook.CustomDocumentProperties))
                {
                    // On success the buttons, user name and date labels are all updated. On
                    // failure only the buttons and user name are reset, and the date label keeps
                    // its previous text.
                    RibbonFunctions.ShowHideLoginOutButtons(true, this);
                    RibbonFunctions.PopulateUserNameLabel(true, this);
                    RibbonFunctions.PopulateTimeDateLabel(this, workbook.CustomDocumentProperties, workbook);
                } else
                {
                    RibbonFunctions.ShowHideLoginOutButtons(false, this);
                    RibbonFunctions.PopulateUserNameLabel(false, this);
                }
            }
            else
            {
                // Without draravanVersion, the login dialog is used instead of the session check and
                // browser login.
                WSFunctions.OpenLoginDialog(this, workbook.CustomDocumentProperties, workbook);
            }

        }

        /// <summary>
        /// Logs out user
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LogoutButton_Click(object sender, RibbonControlEventArgs e)
        {
            // The whole logout is handled by WebService, which receives this ribbon as an
            // argument.
            WebService.LogoutDRARAVAN(this);
        }

        /// <summary>
        /// Opens doc url in browser
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenDRARAVANButton_Click(object sender, RibbonControlEventArgs e)
        {
            // The URL comes from the static DocInfo state, not from the workbook's custom
            // properties.
            WSFunctions.AddLink(DocInfo.draravanDocUrl);
        }
    }
}
