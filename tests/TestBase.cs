using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Windows.Forms;
using DraravanServer;
using Microsoft.Office.Core;
using Microsoft.Office.Tools;
using Newtonsoft.Json.Linq;
using SharedLibrary;
using Excel = Microsoft.Office.Interop.Excel;
using Word = Microsoft.Office.Interop.Word;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DRARAVAN.Tests
{
    /// <summary>
    /// Each test gets its own copy of the server's sample data, served on a free loopback port, its
    /// own application data folder (the session cache) and a reset DocInfo.
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "draravan-" + Guid.NewGuid().ToString("N"));
        protected readonly Server Server;
        protected readonly List<string> Seen = new List<string>();
        Timer timer;

        protected TestBase()
        {
            string sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(Dir, "data", file.Substring(sample.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Dir, "config"));
            new DocInfo();
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new Server(Path.Combine(Dir, "data"), port);
            Server.Start();
        }

        public void Dispose()
        {
            timer?.Dispose();
            Server.Dispose();
        }

        /// <summary>
        /// Answers the modal dialogs that the code opens on this thread, one answer each time a
        /// dialog is found open, in order; each dialog found is noted in Seen by type and title. A
        /// dialog found with no answer left is closed.
        /// </summary>
        protected void Answer(params Action<Form>[] answers)
        {
            var queue = new Queue<Action<Form>>(answers);
            bool posted = false;
            timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (form == null || posted)
                {
                    return;
                }
                Seen.Add(form.GetType().Name + ": " + form.Text);
                Action<Form> answer = queue.Count > 0 ? queue.Dequeue() : f => f.Close();
                // Answered from the dialog's own message loop, where the timer goes on ticking for
                // the dialogs that the answer itself opens.
                posted = true;
                form.BeginInvoke(new Action(() =>
                {
                    posted = false;
                    answer(form);
                }));
            };
            timer.Start();
        }

        protected static Action<Form> Press(DialogResult result) => form => form.DialogResult = result;

        /// <summary>
        /// Signs in as anna, which also caches the session, and downloads an attachment as a user
        /// does from the web page.
        /// </summary>
        protected string Download(string attId, string name)
        {
            DocInfo.DRARAVANHost = Server.Url;
            WSFunctions.Login("anna", "anna123");
            string path = Path.Combine(Dir, name);
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Add("Cookie", "JSESSIONID=" + DocInfo.jsessionId);
                File.WriteAllBytes(path, client.GetByteArrayAsync(Server.Url + "content/m.sys/download/" + attId + "/" + name).Result);
            }
            return path;
        }

        /// <summary>
        /// Starts Word with the add-in as Office does: the add-in is loaded before the document opens.
        /// </summary>
        protected static Word.Application StartWord(out IDNARibbon ribbon)
        {
            var app = new Word.Application();
            var addIn = new DallaRia.ThisAddIn(new Factory(), app);
            addIn.Load();
            ribbon = (IDNARibbon)addIn.Ribbons[0];
            return app;
        }

        protected static Excel.Application StartExcel(out IDNARibbon ribbon)
        {
            var app = new Excel.Application();
            var addIn = new DRARAVANExcelAddIn.ThisAddIn(new Factory(), app);
            addIn.Load();
            ribbon = (IDNARibbon)addIn.Ribbons[0];
            return app;
        }

        protected static string Property(string file, string name) => Convert.ToString(DocumentProperties.Read(file)[name].Value);

        protected JObject Database() => JObject.Parse(File.ReadAllText(Path.Combine(Dir, "data", "db.json")));

        protected void SaveDatabase(JObject db) => File.WriteAllText(Path.Combine(Dir, "data", "db.json"), db.ToString());
    }
}
