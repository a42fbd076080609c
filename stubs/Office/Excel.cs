// Stand-in for Excel's object model (Microsoft.Office.Interop.Excel): the application with its open
// workbooks and the workbook events the add-in hooks; workbooks are real .xlsx files.
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookBeforeSaveEventHandler(Workbook Wb, bool SaveAsUI, ref bool Cancel);
    public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);

    public class Application
    {
        public Application()
        {
            Workbooks = new OfficeFiles<Workbook>(path => new Workbook(this, path), wb => WorkbookOpen?.Invoke(wb));
        }

        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        public event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
        public event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;

        public OfficeFiles<Workbook> Workbooks { get; }
        public Workbook ActiveWorkbook => Workbooks.Active;

        /// <summary>
        /// The selected cell of the active workbook; none without a workbook.
        /// </summary>
        public Range ActiveCell => ActiveWorkbook == null ? null : new Range();

        /// <summary>
        /// Keys typed into the stand-in have nothing to act on: no cell is ever in edit mode here.
        /// </summary>
        public void SendKeys(object Keys, object Wait = null) { }

        public void Quit()
        {
            foreach (Workbook wb in new System.Collections.Generic.List<Workbook>(Workbooks))
            {
                wb.Close();
            }
        }

        internal bool OnBeforeSave(Workbook wb)
        {
            bool cancel = false;
            WorkbookBeforeSave?.Invoke(wb, false, ref cancel);
            return cancel;
        }

        internal bool OnBeforeClose(Workbook wb)
        {
            bool cancel = false;
            WorkbookBeforeClose?.Invoke(wb, ref cancel);
            return cancel;
        }
    }

    public class Range { }

    public class Workbook : EditedFile
    {
        internal Workbook(Application application, string fileName) : base(fileName)
        {
            Application = application;
        }

        public Application Application { get; }

        protected override bool CancelSave() => Application.OnBeforeSave(this);

        protected override void Remove() => Application.Workbooks.Close(this, () => Application.OnBeforeClose(this));
    }
}
