// Stand-in for Microsoft Office's shared library (Microsoft.Office.Core): the custom document
// properties that Office keeps in each document file, read and written here with DocumentFormat.OpenXml.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.CustomProperties;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.VariantTypes;

namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoTrue = -1, msoFalse = 0, msoTriStateMixed = -2 }

    public enum MsoDocProperties { msoPropertyTypeNumber = 1, msoPropertyTypeBoolean, msoPropertyTypeDate, msoPropertyTypeString, msoPropertyTypeFloat }

    public enum RibbonControlSize { RibbonControlSizeRegular, RibbonControlSizeLarge }

    public class DocumentProperty
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class DocumentProperties : IEnumerable
    {
        readonly List<DocumentProperty> items = new List<DocumentProperty>();

        public DocumentProperty this[object index]
        {
            get { return items.FirstOrDefault(p => p.Name == (string)index) ?? throw new ArgumentException("No document property " + index); }
        }

        public DocumentProperty Add(string Name, bool LinkToContent, object Type = null, object Value = null, object LinkSource = null)
        {
            if (items.Any(p => p.Name == Name))
            {
                throw new ArgumentException("Document property " + Name + " exists");
            }
            var property = new DocumentProperty { Name = Name, Value = Value };
            items.Add(property);
            return property;
        }

        public IEnumerator GetEnumerator() => items.GetEnumerator();

        /// <summary>
        /// The custom properties stored in a .docx, .xlsx or .pptx file.
        /// </summary>
        public static DocumentProperties Read(string path)
        {
            var props = new DocumentProperties();
            using (var package = Open(path, false))
            {
                var root = package.GetPartsOfType<CustomFilePropertiesPart>().FirstOrDefault()?.Properties;
                foreach (var p in root?.Elements<CustomDocumentProperty>() ?? Enumerable.Empty<CustomDocumentProperty>())
                {
                    props.items.Add(new DocumentProperty { Name = p.Name, Value = p.VTBool != null ? (object)(p.VTBool.Text == "true") : p.InnerText });
                }
            }
            return props;
        }

        /// <summary>
        /// Replaces the custom properties stored in the file with these.
        /// </summary>
        public void Write(string path)
        {
            using (var package = Open(path, true))
            {
                var part = package.GetPartsOfType<CustomFilePropertiesPart>().FirstOrDefault() ?? package.AddNewPart<CustomFilePropertiesPart>();
                var root = new Properties();
                int id = 2;
                foreach (var p in items)
                {
                    var property = new CustomDocumentProperty { FormatId = "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}", PropertyId = id++, Name = p.Name };
                    if (p.Value is bool b)
                        property.VTBool = new VTBool(b ? "true" : "false");
                    else
                        property.VTLPWSTR = new VTLPWSTR(Convert.ToString(p.Value));
                    root.Append(property);
                }
                part.Properties = root;
            }
        }

        static OpenXmlPackage Open(string path, bool write)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".docx": return WordprocessingDocument.Open(path, write);
                case ".xlsx": return SpreadsheetDocument.Open(path, write);
                default: return PresentationDocument.Open(path, write);
            }
        }
    }

    public class CommandBars
    {
        readonly Dictionary<string, Action> commands;

        public CommandBars(Dictionary<string, Action> commands) { this.commands = commands; }

        public void ExecuteMso(string idMso) => commands[idMso]();
    }

    /// <summary>
    /// Not an Office type: what Word's Document, Excel's Workbook and PowerPoint's Presentation share
    /// here. The file's bytes are read on open, so the file itself is not kept locked.
    /// </summary>
    public abstract class OfficeFile
    {
        readonly byte[] content;

        protected OfficeFile(string fileName)
        {
            FullName = System.IO.Path.GetFullPath(fileName);
            content = File.ReadAllBytes(FullName);
            CustomDocumentProperties = DocumentProperties.Read(FullName);
        }

        public DocumentProperties CustomDocumentProperties { get; }
        public string FullName { get; }
        public string Name => System.IO.Path.GetFileName(FullName);
        public string Path => System.IO.Path.GetDirectoryName(FullName);

        public void SaveCopyAs(string Filename)
        {
            File.WriteAllBytes(Filename, content);
            CustomDocumentProperties.Write(Filename);
        }
    }

    /// <summary>
    /// Not an Office type: what Word's Document and Excel's Workbook share here: their save and close
    /// raise their application's events.
    /// </summary>
    public abstract class EditedFile : OfficeFile
    {
        protected EditedFile(string fileName) : base(fileName) { }

        /// <summary>
        /// False once the file has changes not yet written to it.
        /// </summary>
        public bool Saved { get; set; } = true;

        public void Save()
        {
            if (CancelSave())
            {
                return;
            }
            SaveCopyAs(FullName);
            Saved = true;
        }

        /// <summary>
        /// Closing never saves here: the add-ins only close without saving.
        /// </summary>
        public void Close(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null) => Remove();

        protected abstract bool CancelSave();
        protected abstract void Remove();
    }

    /// <summary>
    /// Not an Office type: the open documents of one application (Documents, Workbooks,
    /// Presentations); the last one opened is the active one.
    /// </summary>
    public class OfficeFiles<T> : IEnumerable<T> where T : OfficeFile
    {
        readonly List<T> files = new List<T>();
        readonly Func<string, T> create;
        readonly Action<T> opened;

        public OfficeFiles(Func<string, T> create, Action<T> opened)
        {
            this.create = create;
            this.opened = opened;
        }

        public int Count => files.Count;

        public T Open(string FileName)
        {
            T file = create(FileName);
            files.Add(file);
            opened(file);
            return file;
        }

        internal T Active => files.LastOrDefault();

        /// <summary>
        /// Raises the application's before-close event, also when a handler closes the file itself,
        /// and removes the file unless a handler cancels.
        /// </summary>
        internal void Close(T file, Func<bool> beforeClose)
        {
            if (!beforeClose())
            {
                files.Remove(file);
            }
        }

        public IEnumerator<T> GetEnumerator() => files.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => files.GetEnumerator();
    }
}
