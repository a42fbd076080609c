/*
 * Yes/No dialog whose buttons set DialogResult themselves, so ShowDialog returns Yes or No with no
 * click handler; Enter means Yes and Esc means No. Subclasses reuse it through the protected
 * constructor with their own text.
 */
using System.Windows.Forms;
using SharedLibrary.Resources;

namespace SharedLibrary
{
    /// <summary>
    /// Asks whether to save the document to DRARAVAN before closing.
    /// </summary>
    public class SaveForm : Form
    {
        private Label labelMessage;
        private Button buttonYes;
        private Button buttonNo;

        /// <summary>
        /// Yes answers DialogResult.Yes, No answers DialogResult.No.
        /// </summary>
        public SaveForm() : this(Resource.saveFormMessage, Resource.formTitle)
        {
        }

        /// <summary>
        /// The same question with another message and title.
        /// </summary>
        protected SaveForm(string message, string title)
        {
            // Must run first, since it creates labelMessage.
            InitializeComponent();
            labelMessage.Text = message;
            Text = title;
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
            // SaveForm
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
            this.Name = "SaveForm";
            this.ResumeLayout(false);
        }
    }
}
