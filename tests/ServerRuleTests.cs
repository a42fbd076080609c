/*
 * Checks server rules through SharedLibrary's calls against the loopback server that TestBase
 * starts for each test. The rules covered are an upload that claims an outdated revision, a
 * browser sign-in that releases a waiting login, and a modified-check made with a session the
 * server never issued. Each test first points DocInfo.DRARAVANHost at that server, either directly
 * or through Download.
 */
using System.Collections.Specialized;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SharedLibrary;
using SharedLibrary.Resources;
using Xunit;

namespace DRARAVAN.Tests
{
    /// <summary>
    /// The server rules the jobs rest on, through SharedLibrary's own calls.
    /// </summary>
    public class ServerRuleTests : TestBase
    {
        [Fact]
        public void AStaleRevisionIsRefused()
        {
            string file = Download("1", "report.docx"), copy = Path.Combine(Dir, "copy.docx");
            string url = Server.Url + "command/m.sys/upload/1";
            File.Copy(file, copy);
            // Both uploads send rev 1. Once the first is accepted, the second's revision is out of
            // date, so the server must refuse it with ERR.01005.
            var first = JSONFunctions.DeserializeJSon<DRARAVANResponse>(WebService.sendHttpRequest(url, new NameValueCollection { { "rev", "1" } }, new NameValueCollection { { "file", copy } }));
            var second = JSONFunctions.DeserializeJSon<DRARAVANResponse>(WebService.sendHttpRequest(url, new NameValueCollection { { "rev", "1" } }, new NameValueCollection { { "file", file } }));

            Assert.True(first.success);
            Assert.False(second.success);
            Assert.Equal("ERR.01005", (string)second.data.errorId);
        }

        [Fact]
        public void ABrowserSignInEndsTheWaitAndTheTuidSignsInAgainSilently()
        {
            DocInfo.DRARAVANHost = Server.Url;
            string tuid = WSFunctions.GenerateTuid();
            // BrowserLogin runs on a pool thread because it waits for the browser side, and half a
            // second later it must still be waiting.
            var wait = Task.Run(() => WSFunctions.BrowserLogin(tuid, false));
            Thread.Sleep(500);
            Assert.False(wait.IsCompleted);

            new HttpClient().GetStringAsync(Server.Url + "info/m.sys/authorize?newTUID=" + tuid + "&redirectToId=1").Wait();

            Assert.True(wait.Result.success);
            Assert.Equal("Anna Novak", DocInfo.name);
            Assert.Equal(tuid, DocInfo.draravanTuid);
            // Clearing the session makes checkJsessionValid obtain a new one, with no password
            // given after the browser sign-in.
            DocInfo.jsessionId = null;
            Assert.NotNull(WebService.checkJsessionValid());
            Assert.NotNull(DocInfo.jsessionId);
        }

        [Fact]
        public void AFailedModifiedCheckShowsTheErrorAndReportsTheDocumentDeleted()
        {
            DocInfo.DRARAVANHost = Server.Url;
            // "ended" is not a session the server issued, so the check fails; the OK press answers
            // the single dialog it opens.
            DocInfo.jsessionId = "ended";
            DocInfo.isModifiedUrl = "command/m.sys/isModified/1/";
            DocInfo.attRevision = "1";
            Answer(Press(DialogResult.OK));

            Assert.Equal(Resource.deletedFromDRARAVAN, WebService.CheckIsModified());
            Assert.Single(Seen);
        }
    }
}
