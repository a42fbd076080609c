using SharedLibrary;
using Word = Microsoft.Office.Interop.Word;

namespace DallaRia
{
    public partial class ThisAddIn
    {
        /// <summary>
        /// Restores the cached session and hooks the document events.
        /// </summary>
        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            JSONSessionAppData appData = new AppDataHandler().GetJsessionInfo();
            if (appData != null)
            {
                DocInfo.LoadAppData(appData);
            }
            this.Application.DocumentOpen += new Word.ApplicationEvents4_DocumentOpenEventHandler(Application_DocumentOpen);
            this.Application.DocumentBeforeSave += new Word.ApplicationEvents4_DocumentBeforeSaveEventHandler(EventHandlingMethods.Application_DocumentBeforeSave);
            this.Application.DocumentBeforeClose += new Word.ApplicationEvents4_DocumentBeforeCloseEventHandler(EventHandlingMethods.Application_DocumentBeforeClose);
        }

        /// <summary>
        /// After the document is read, the ribbon is enabled for a DRARAVAN document and disabled for any other.
        /// </summary>
        private void Application_DocumentOpen(Word.Document doc)
        {
            EventHandlingMethods.Application_DocumentOpen(doc);
            if (DocInfo.isDRARAVANDoc)
            {
                RibbonFunctions.EnableDRARAVANRibbon(Globals.Ribbons.DRARAVANRibbon, doc.CustomDocumentProperties, doc);
            }
            else
            {
                RibbonFunctions.DisableDRARAVANRibbon(Globals.Ribbons.DRARAVANRibbon);
            }
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
        }

        #region VSTO generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        #endregion
    }
}
