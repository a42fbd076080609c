using SharedLibrary;
using Excel = Microsoft.Office.Interop.Excel;

namespace DRARAVANExcelAddIn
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
            this.Application.WorkbookOpen += new Excel.AppEvents_WorkbookOpenEventHandler(Application_WorkbookOpen);
            this.Application.WorkbookBeforeSave += new Excel.AppEvents_WorkbookBeforeSaveEventHandler(EventHandlingMethods.Application_WorkbookBeforeSave);
            this.Application.WorkbookBeforeClose += new Excel.AppEvents_WorkbookBeforeCloseEventHandler(EventHandlingMethods.Application_WorkbookBeforeClose);
        }

        /// <summary>
        /// After the workbook is read, the ribbon is enabled for a DRARAVAN workbook and disabled for any other.
        /// </summary>
        private void Application_WorkbookOpen(Excel.Workbook book)
        {
            EventHandlingMethods.Application_WorkbookOpen(book);
            if (DocInfo.isDRARAVANDoc)
            {
                RibbonFunctions.EnableDRARAVANRibbon(Globals.Ribbons.DRARAVANRibbon, book.CustomDocumentProperties, book);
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
