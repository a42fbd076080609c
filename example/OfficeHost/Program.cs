// The example that does Office's part: loads the Excel or Word add-in into the Office stand-in, opens
// a file, runs each step and prints the ribbon after it.
using System;
using System.Linq;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;
using Excel = Microsoft.Office.Interop.Excel;
using Word = Microsoft.Office.Interop.Word;

namespace OfficeHost
{
    static class Program
    {
        /// <summary>
        /// WinForms dialogs such as the add-in's forms need the main thread in a single-threaded
        /// apartment.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // Exit code 2 for usage errors; the host name must be exactly lowercase excel or word,
            // followed by the file path.
            if (args.Length < 2 || (args[0] != "excel" && args[0] != "word"))
            {
                Console.Error.WriteLine("usage: OfficeHost excel|word <file> [Login|Logout|Save|OpenDRARAVAN|edit|save|close]...");
                return 2;
            }
            AddInBase addIn;
            Action edit, save, close;
            Action open;
            if (args[0] == "excel")
            {
                var app = new Excel.Application();
                addIn = new DRARAVANExcelAddIn.ThisAddIn(new Factory(), app);
                open = () => app.Workbooks.Open(args[1]);
                // Only marks the file unsaved, so the add-in sees it as changed without any
                // content edit.
                edit = () => app.ActiveWorkbook.Saved = false;
                save = () => app.ActiveWorkbook.Save();
                close = () => app.ActiveWorkbook.Close();
            }
            else
            {
                var app = new Word.Application();
                addIn = new DallaRia.ThisAddIn(new Factory(), app);
                open = () => app.Documents.Open(args[1]);
                edit = () => app.ActiveDocument.Saved = false;
                save = () => app.ActiveDocument.Save();
                close = () => app.ActiveDocument.Close();
            }
            addIn.Load();
            Run("open", open, addIn);
            foreach (string step in args.Skip(2))
            {
                // Lowercase edit, save and close act on the document through Office; any other
                // word names a ribbon button, so Save clicks SaveButton while save calls Save
                // directly. An unknown name makes First throw, which Run reports as an error
                // before going on to the next step.
                Action action = step == "edit" ? edit : step == "save" ? save : step == "close" ? close
                    : () => Controls<RibbonButton>(addIn).First(b => b.Name == step + "Button").PerformClick();
                Run(step, action, addIn);
            }
            // Returns 0 even when steps failed, because Run catches and prints every exception.
            addIn.Unload();
            return 0;
        }

        /// <summary>
        /// Prints a header, runs the step, then dumps the ribbon: each visible group label followed
        /// by its visible controls, with disabled buttons marked, for example "  Login (disabled)".
        /// </summary>
        static void Run(string step, Action action, AddInBase addIn)
        {
            Console.WriteLine("== " + step);
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Console.WriteLine("error: " + ex.Message);
            }
            foreach (RibbonGroup group in addIn.Ribbons.SelectMany(r => r.Tabs).SelectMany(t => t.Groups).Where(g => g.Visible))
            {
                Console.WriteLine("[" + group.Label + "]");
                foreach (RibbonControl control in group.Items.Where(c => c.Visible))
                {
                    Console.WriteLine("  " + control.Label + (control is RibbonButton && !control.Enabled ? " (disabled)" : ""));
                }
            }
        }

        /// <summary>
        /// Searches all items, hidden ones included, so a step can click a button the printed
        /// ribbon does not show.
        /// </summary>
        static System.Collections.Generic.IEnumerable<T> Controls<T>(AddInBase addIn)
        {
            return addIn.Ribbons.SelectMany(r => r.Tabs).SelectMany(t => t.Groups).SelectMany(g => g.Items).OfType<T>();
        }
    }
}
