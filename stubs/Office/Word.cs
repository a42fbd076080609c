// Stand-in for Word's object model (Microsoft.Office.Interop.Word): the application with its open
// documents and the document events the add-in hooks; documents are real .docx files.
using System;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveOptions { wdDoNotSaveChanges = 0, wdSaveChanges = -1, wdPromptToSaveChanges = -2 }

    public delegate void ApplicationEvents4_DocumentOpenEventHandler(Document Doc);
    public delegate void ApplicationEvents4_DocumentBeforeSaveEventHandler(Document Doc, ref bool SaveAsUI, ref bool Cancel);
    public delegate void ApplicationEvents4_DocumentBeforeCloseEventHandler(Document Doc, ref bool Cancel);

    public class Application
    {
        public Application()
        {
            Documents = new OfficeFiles<Document>(path => new Document(this, path), doc => DocumentOpen?.Invoke(doc));
        }

        public event ApplicationEvents4_DocumentOpenEventHandler DocumentOpen;
        public event ApplicationEvents4_DocumentBeforeSaveEventHandler DocumentBeforeSave;
        public event ApplicationEvents4_DocumentBeforeCloseEventHandler DocumentBeforeClose;

        public OfficeFiles<Document> Documents { get; }
        public Document ActiveDocument => Documents.Active;

        public void Quit(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null)
        {
            foreach (Document doc in new System.Collections.Generic.List<Document>(Documents))
            {
                // Close ignores SaveChanges here, so even wdSaveChanges closes without saving,
                // unlike Word, which saves changed documents first.
                doc.Close(SaveChanges);
            }
        }

        internal bool OnBeforeSave(Document doc)
        {
            bool saveAsUI = false, cancel = false;
            DocumentBeforeSave?.Invoke(doc, ref saveAsUI, ref cancel);
            return cancel;
        }

        internal bool OnBeforeClose(Document doc)
        {
            bool cancel = false;
            DocumentBeforeClose?.Invoke(doc, ref cancel);
            return cancel;
        }
    }

    public class Document : EditedFile, IPersistFile
    {
        internal Document(Application application, string fileName) : base(fileName)
        {
            Application = application;
        }

        public Application Application { get; }

        protected override bool CancelSave() => Application.OnBeforeSave(this);

        protected override void Remove() => Application.Documents.Close(this, () => Application.OnBeforeClose(this));

        void IPersistFile.Save(string pszFileName, bool fRemember) => SaveCopyAs(pszFileName);
        /// <summary>
        /// The stub gives an empty class id, unlike Word's documents, which report their own class.
        /// </summary>
        void IPersistFile.GetClassID(out Guid pClassID) => pClassID = Guid.Empty;
        int IPersistFile.IsDirty() => Saved ? 1 : 0;
        void IPersistFile.Load(string pszFileName, int dwMode) => throw new NotSupportedException();
        void IPersistFile.SaveCompleted(string pszFileName) { }
        void IPersistFile.GetCurFile(out string ppszFileName) => ppszFileName = FullName;
    }
}
