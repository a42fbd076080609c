using System.Windows.Forms;
using SharedLibrary.Resources;

namespace SharedLibrary
{
    /// <summary>
    /// Tells that a newer version is on DRARAVAN and asks whether to download it and replace the open file.
    /// </summary>
    public class NotCurrentVersionForm : Form
    {
        private Label labelMessage;
        private Button buttonYes;
        private Button buttonNo;

        /// <summary>
        /// Yes answers DialogResult.Yes, No answers DialogResult.No.
        /// </summary>
        public NotCurrentVersionForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.labelMessage = new Label();
            this.buttonYes = new Button();
            this.buttonNo = new Button();
            this.SuspendLayout();
            // 
            // labelMessage
            // 
            this.labelMessage.Location = new System.Drawing.Point(12, 12);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(336, 60);
            this.labelMessage.Text = Resource.notCurrentVersionMessage;
            // 
            // buttonYes
            // 
            this.buttonYes.DialogResult = DialogResult.Yes;
            this.buttonYes.Location = new System.Drawing.Point(192, 80);
            this.buttonYes.Name = "buttonYes";
            this.buttonYes.Size = new System.Drawing.Size(75, 25);
            this.buttonYes.TabIndex = 0;
            this.buttonYes.Text = Resource.buttonYes;
            // 
            // buttonNo
            // 
            this.buttonNo.DialogResult = DialogResult.No;
            this.buttonNo.Location = new System.Drawing.Point(273, 80);
            this.buttonNo.Name = "buttonNo";
            this.buttonNo.Size = new System.Drawing.Size(75, 25);
            this.buttonNo.TabIndex = 1;
            this.buttonNo.Text = Resource.buttonNo;
            // 
            // NotCurrentVersionForm
            // 
            this.AcceptButton = this.buttonYes;
            this.CancelButton = this.buttonNo;
            this.ClientSize = new System.Drawing.Size(360, 117);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.buttonYes);
            this.Controls.Add(this.buttonNo);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NotCurrentVersionForm";
            this.Text = Resource.warningReplaceTitle;
            this.ResumeLayout(false);
        }
    }
}
