using Microsoft.Office.Interop.Excel;
using System;
using System.IO;
using System.Windows.Forms;
using SharedLibrary;
using System.Reflection;
using log4net;

  namespace DRARAVANExcelAddIn
{
    class EventHandlingMethods
    {
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static bool suppressBeforeSave = true;
        static bool closing = false;

        public static void Application_WorkbookOpen(Workbook book)
        {

            if (book == null)
            {
                return;
            }
            DocInfo.LoadDocumentInfo(book.CustomDocumentProperties);

            if (DocInfo.isDRARAVANDoc)
            {
                CustomPropertyUtil.CreateBoolean(book.CustomDocumentProperties, "draravanIsSaved", true);
                CustomPropertyUtil.CreateBoolean(book.CustomDocumentProperties, "draravanCurVer", true);
                CustomPropertyUtil.CreateString(book.CustomDocumentProperties, "draravanModifiedBy", "");

                // if this is not done, the "draravanIsSaved" document property gets rolled back to false
                // after a short delay for some reason.
                book.Saved = false;
                // Save raises WorkbookBeforeSave, which suppressBeforeSave is set to skip, so the
                // flags just created are written as they stand.
                suppressBeforeSave = true;
                book.Save();
            }
        }

        public static void Application_WorkbookBeforeSave(Workbook book, bool SaveAsUI, ref bool Cancel)
        {
            if (book == null)
            {
                return;
            }
            // Only the save made on open is skipped; the flag is then cleared for every later save.
            if (suppressBeforeSave)
            {
                suppressBeforeSave = false;
                return;
            }
            // Stores the value DocInfo.draravanIsSaved held before this save, then resets it, so each
            // save marks the file unsaved unless the flag was set again.
            CustomPropertyUtil.SetBoolean(book.CustomDocumentProperties, "draravanIsSaved", DocInfo.draravanIsSaved);
            DocInfo.draravanIsSaved = false;
        }

        public static void Application_WorkbookBeforeClose(Workbook book, ref bool cancel)
        {
            if (book == null)
            {
                return;
            }
            if (closing)
            { return; }

            if (!DocInfo.isDRARAVANDoc) { return; }
            // Both the stored flag and Excel's own Saved state must be true.
            bool isSaved = CustomPropertyUtil.GetBoolean(book.CustomDocumentProperties, "draravanIsSaved") && book.Saved;
            if (!isSaved && CustomPropertyUtil.GetBoolean(book.CustomDocumentProperties, "draravanCurVer"))
            {
                using (SaveForm saveForm = new SaveForm())
                {
                    saveForm.StartPosition = FormStartPosition.CenterParent;

                    if (saveForm.ShowDialog() == DialogResult.Yes)
                    {
                        // Stops Excel's close so the add-in closes the book itself after uploading; if
                        // the upload fails, the book stays open.
                        cancel = true;

                        String filename = Path.Combine(Path.GetTempPath(), book.Name);
                        book.SaveCopyAs(filename);
                        if (WSFunctions.UpdateDocument(Globals.Ribbons.DRARAVANRibbon, book.CustomDocumentProperties, filename, book))
                        {
                            // Counted before Close, which removes this book from Workbooks.
                            bool isLast = Globals.ThisAddIn.Application.Workbooks.Count == 1;
                            CustomPropertyUtil.SetBoolean(book.CustomDocumentProperties, "draravanIsSaved", true);
                            DocInfo.saveDocumentProperties(book.CustomDocumentProperties);
                            book.Saved = false;
                            // The Close below raises BeforeClose again, and this flag makes it return
                            // at once.
                            closing = true;
                            book.Close(false);
                            closing = false;
                            if (isLast)
                            {
                                Globals.ThisAddIn.Application.Quit();
                            }
                        }
                    }
                }
            }
        }
    }
}
