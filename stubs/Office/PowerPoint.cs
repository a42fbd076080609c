// Stand-in for PowerPoint's object model (Microsoft.Office.Interop.PowerPoint): presentations are real
// .pptx files, and the FileSave command saves the active one.
using System;
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSaveAsFileType { ppSaveAsDefault = 11 }

    public class Application
    {
        public Application()
        {
            Presentations = new OfficeFiles<Presentation>(path => new Presentation(this, path), p => { });
            CommandBars = new CommandBars(new Dictionary<string, Action> { ["FileSave"] = () => ActivePresentation.Save() });
        }

        public OfficeFiles<Presentation> Presentations { get; }
        public Presentation ActivePresentation => Presentations.Active;
        public CommandBars CommandBars { get; }
    }

    public class Presentation : OfficeFile, _Presentation
    {
        internal Presentation(Application application, string fileName) : base(fileName)
        {
            Application = application;
        }

        public Application Application { get; }

        public MsoTriState Saved { get; set; } = MsoTriState.msoTrue;

        public void Save()
        {
            SaveCopyAs(FullName);
            Saved = MsoTriState.msoTrue;
        }

        object _Presentation.CustomDocumentProperties => CustomDocumentProperties;

        /// <summary>
        /// The stub ignores the file format and font embedding arguments and writes the bytes read
        /// on open with the current custom properties, unlike PowerPoint, which saves in the
        /// requested format.
        /// </summary>
        void _Presentation.SaveCopyAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts) => SaveCopyAs(FileName);
    }
}
