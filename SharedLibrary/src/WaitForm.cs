using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using SharedLibrary.Resources;

namespace SharedLibrary
{
    /// <summary>
    /// Small window showing a message while a longer operation runs.
    /// </summary>
    public class WaitForm : Form
    {
        private Label labelMessage;

        /// <summary>
        /// Creates the window; callers show it with Show or through RunWithWait.
        /// </summary>
        /// <param name="message">text shown in the window</param>
        public WaitForm(string message)
        {
            InitializeComponent();
            labelMessage.Text = message;
        }

        /// <summary>
        /// Runs work off the UI thread while this form is shown modally, closes the form when
        /// work ends and returns its result. An exception in work is rethrown after the form closes.
        /// </summary>
        public T RunWithWait<T>(Func<T> work)
        {
            Task<T> task = null;
            Shown += (s, e) =>
            {
                task = Task.Run(work);
                task.ContinueWith(t => BeginInvoke(new Action(Close)));
            };
            ShowDialog();
            return task.GetAwaiter().GetResult();
        }

        private void InitializeComponent()
        {
            this.labelMessage = new Label();
            this.SuspendLayout();
            // 
            // labelMessage
            // 
            this.labelMessage.Dock = DockStyle.Fill;
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Padding = new Padding(12);
            this.labelMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // WaitForm
            // 
            this.ClientSize = new System.Drawing.Size(320, 90);
            this.ControlBox = false;
            this.Controls.Add(this.labelMessage);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "WaitForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = Resource.formTitle;
            this.ResumeLayout(false);
        }
    }
}
