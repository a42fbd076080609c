/*
 * Tracks whether Word documents carrying the add-in's custom properties have been uploaded, and
 * offers an upload when one closes unsaved. On open, DocInfo is loaded from the document's custom
 * properties and the tracking flags are reset. Before each save, the pending flag held in DocInfo
 * is written into the document. Before close, those properties together with Word's own Saved
 * state decide whether SaveForm is shown. The handlers share static state through DocInfo and
 * suppressBeforeSave.
 */
using log4net;
using SharedLibrary;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;
using System.IO;

namespace DallaRia
{
    class EventHandlingMethods
    {
        private static readonly HashSet<string> DraravanSaveInProgress = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// One-shot switch: when set, the next BeforeSave skips the property update and clears the
        /// switch.
        /// </summary>
        public static bool suppressBeforeSave = false;
        public static void Application_DocumentOpen(Document doc)
        {
            DocInfo.LoadDocumentInfo(doc.CustomDocumentProperties);

            if (DocInfo.isDRARAVANDoc)
            {
                if (doc != null)
                {
                    // A freshly opened document starts out marked as saved and current, with no
                    // modifier recorded.
                    CustomPropertyUtil.CreateBoolean(doc.CustomDocumentProperties, "draravanIsSaved", true);
                    CustomPropertyUtil.CreateBoolean(doc.CustomDocumentProperties, "draravanCurVer", true);
                    CustomPropertyUtil.CreateString(doc.CustomDocumentProperties, "draravanModifiedBy", "");
                }
            }
        }

        public static void Application_DocumentBeforeSave(Document doc, ref bool SaveAsUI, ref bool Cancel)
        {
            if (suppressBeforeSave)
            {
                suppressBeforeSave = false;
                return;
            }
            // Records the pending flag, then resets it so a later save records false unless
            // something sets it true again.
            CustomPropertyUtil.SetBoolean(doc.CustomDocumentProperties, "draravanIsSaved", DocInfo.draravanIsSaved);
            DocInfo.draravanIsSaved = false;
        }

        /// <summary>
        /// Asks whether to save a changed current document back before it closes.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="cancel"></param>
        public static void Application_DocumentBeforeClose(Document doc, ref bool cancel)
        {
            Thread.Sleep(200);  //Insert a 200ms delay
                                //Exit if not a DRARAVAN document - just to make things a bit faster
            if (!DocInfo.isDRARAVANDoc)
            {
                return;
            }
            var Saved = CustomPropertyUtil.GetBoolean(doc.CustomDocumentProperties, "draravanIsSaved");
            // Prompts unless both flags report saved or draravanCurVer is false; e.g.
            // draravanIsSaved true, doc.Saved false and draravanCurVer true shows the form.
            if (!((Saved && doc.Saved) || !CustomPropertyUtil.GetBoolean(doc.CustomDocumentProperties, "draravanCurVer")))
            {
                using (SaveForm saveForm = new SaveForm())
                {
                    saveForm.StartPosition = FormStartPosition.CenterParent;
                    if (saveForm.ShowDialog() == DialogResult.Yes)
                    {
                        // Word's close is stopped, and the document is closed here only after a
                        // successful upload; if the upload fails it stays open.
                        cancel = true; //Cancel is used to stop the close
                        string tmpName = Path.GetTempPath() + doc.Name;
                        //Save locally first
                        ((IPersistFile)doc).Save(tmpName, false);
                        if (WSFunctions.UpdateDocument(Globals.Ribbons.DRARAVANRibbon, doc.CustomDocumentProperties, tmpName, doc))
                        {
                            // Counted before Close, since closing lowers the document count.
                            bool isLast = Globals.ThisAddIn.Application.Documents.Count == 1;
                            // Marking both flags saved means the BeforeClose raised by the Close
                            // below shows no prompt.
                            CustomPropertyUtil.SetBoolean(doc.CustomDocumentProperties, "draravanIsSaved", true);
                            DocInfo.saveDocumentProperties(doc.CustomDocumentProperties);
                            doc.Saved = true;
                            doc.Close(WdSaveOptions.wdDoNotSaveChanges, Type.Missing, Type.Missing);
                            if (isLast)
                                Globals.ThisAddIn.Application.Quit(Type.Missing, Type.Missing, Type.Missing);
                        }
                    }
                }
            }
        }
    }
}
