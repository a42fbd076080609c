/*
 * Signs the user in through WSFunctions and, on success, refreshes the ribbon and closes with OK.
 * If the server answers with errorId 2FA_REQUIRED, the password row is swapped for the server's
 * two-line message and a code box, and later clicks send the code. Any other failed answer leaves
 * the dialog as it is for another try, and Cancel or Esc closes it with DialogResult.Cancel.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Core;
using SharedLibrary.Resources;

namespace SharedLibrary
{
    /// <summary>
    /// Login dialog with user name and password, and a one-time code when the server asks for it.
    /// </summary>
    public class LoginForm : Form
    {
        /// <summary>
        /// Not read by the form itself; they are passed to RibbonFunctions only after a successful
        /// login.
        /// </summary>
        private readonly IDNARibbon ribbon;
        private readonly DocumentProperties props;
        private readonly object officeApp;
        // Set once the server answered 2FA_REQUIRED; the next Login click sends the code.
        private bool otpRequired;

        private Label labelUsername;
        private TextBox textBoxUsername;
        private Label labelPassword;
        private TextBox textBoxPassword;
        private Label labelOtpLine1;
        private Label labelOtpLine2;
        private Label labelCode;
        private TextBox textBoxCode;
        private Button buttonLogin;
        private Button buttonCancel;

        /// <summary>
        /// Creates the dialog; the ribbon and document are updated after a successful login.
        /// </summary>
        public LoginForm(IDNARibbon ribbon, DocumentProperties props, object officeApp)
        {
            this.ribbon = ribbon;
            this.props = props;
            this.officeApp = officeApp;
            InitializeComponent();
            textBoxUsername.Text = DocInfo.username;
        }

        private void buttonLogin_Click(object sender, EventArgs e)
        {
            DRARAVANResponse answer = otpRequired
                ? WSFunctions.OTPLogin(textBoxUsername.Text, textBoxCode.Text)
                : WSFunctions.Login(textBoxUsername.Text, textBoxPassword.Text);
            // null: WSFunctions already showed the error, so the dialog stays open.
            if (answer == null)
            {
                return;
            }
            if (answer.success)
            {
                RibbonFunctions.ShowHideLoginOutButtons(true, ribbon);
                RibbonFunctions.PopulateUserNameLabel(true, ribbon);
                RibbonFunctions.PopulateTimeDateLabel(ribbon, props, officeApp);
                // Setting DialogResult before Close makes ShowDialog return OK; Cancel comes from
                // buttonCancel's own DialogResult.
                DialogResult = DialogResult.OK;
                Close();
                return;
            }
            // data is dynamic (a JToken), so == is used; Equals would fail on a JValue.
            if (answer.data != null && answer.data.errorId == "2FA_REQUIRED")
            {
                // Both entries are read, so parseOtpMessage must return at least two.
                string[] lines = WSFunctions.parseOtpMessage((string)answer.data.message);
                labelOtpLine1.Text = lines[0];
                labelOtpLine2.Text = lines[1];
                // The first message line sits at the password row's position (y 44), so the two
                // swap in place.
                labelPassword.Visible = textBoxPassword.Visible = false;
                labelOtpLine1.Visible = labelOtpLine2.Visible = labelCode.Visible = textBoxCode.Visible = true;
                // Never reset on this form, so the password is not sent again after this point.
                otpRequired = true;
                textBoxCode.Focus();
            }
        }

        private void InitializeComponent()
        {
            this.labelUsername = new Label();
            this.textBoxUsername = new TextBox();
            this.labelPassword = new Label();
            this.textBoxPassword = new TextBox();
            this.labelOtpLine1 = new Label();
            this.labelOtpLine2 = new Label();
            this.labelCode = new Label();
            this.textBoxCode = new TextBox();
            this.buttonLogin = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // labelUsername
            // 
            this.labelUsername.Location = new System.Drawing.Point(12, 15);
            this.labelUsername.Name = "labelUsername";
            this.labelUsername.Size = new System.Drawing.Size(95, 20);
            this.labelUsername.Text = Resource.labelUsername;
            // 
            // textBoxUsername
            // 
            this.textBoxUsername.Location = new System.Drawing.Point(110, 12);
            this.textBoxUsername.Name = "textBoxUsername";
            this.textBoxUsername.Size = new System.Drawing.Size(200, 20);
            this.textBoxUsername.TabIndex = 0;
            // 
            // labelPassword
            // 
            this.labelPassword.Location = new System.Drawing.Point(12, 44);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new System.Drawing.Size(95, 20);
            this.labelPassword.Text = Resource.labelPassword;
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Location = new System.Drawing.Point(110, 41);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.PasswordChar = '*';
            this.textBoxPassword.Size = new System.Drawing.Size(200, 20);
            this.textBoxPassword.TabIndex = 1;
            // 
            // labelOtpLine1
            // 
            this.labelOtpLine1.Location = new System.Drawing.Point(12, 44);
            this.labelOtpLine1.Name = "labelOtpLine1";
            this.labelOtpLine1.Size = new System.Drawing.Size(298, 20);
            this.labelOtpLine1.Visible = false;
            // 
            // labelOtpLine2
            // 
            this.labelOtpLine2.Location = new System.Drawing.Point(12, 66);
            this.labelOtpLine2.Name = "labelOtpLine2";
            this.labelOtpLine2.Size = new System.Drawing.Size(298, 20);
            this.labelOtpLine2.Visible = false;
            // 
            // labelCode
            // 
            this.labelCode.Location = new System.Drawing.Point(12, 93);
            this.labelCode.Name = "labelCode";
            this.labelCode.Size = new System.Drawing.Size(95, 20);
            this.labelCode.Text = Resource.labelCode;
            this.labelCode.Visible = false;
            // 
            // textBoxCode
            // 
            this.textBoxCode.Location = new System.Drawing.Point(110, 90);
            this.textBoxCode.Name = "textBoxCode";
            this.textBoxCode.Size = new System.Drawing.Size(200, 20);
            this.textBoxCode.TabIndex = 2;
            this.textBoxCode.Visible = false;
            // 
            // buttonLogin
            // 
            this.buttonLogin.Location = new System.Drawing.Point(154, 125);
            this.buttonLogin.Name = "buttonLogin";
            this.buttonLogin.Size = new System.Drawing.Size(75, 25);
            this.buttonLogin.TabIndex = 3;
            this.buttonLogin.Text = Resource.buttonLogin;
            this.buttonLogin.Click += new EventHandler(this.buttonLogin_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(235, 125);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 25);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = Resource.buttonCancel;
            // 
            // LoginForm
            // 
            this.AcceptButton = this.buttonLogin;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(322, 162);
            this.Controls.Add(this.labelUsername);
            this.Controls.Add(this.textBoxUsername);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.labelOtpLine1);
            this.Controls.Add(this.labelOtpLine2);
            this.Controls.Add(this.labelCode);
            this.Controls.Add(this.textBoxCode);
            this.Controls.Add(this.buttonLogin);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = Resource.loginTitle;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
