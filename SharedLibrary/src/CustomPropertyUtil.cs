using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using Microsoft.Office.Core;
using log4net;

namespace SharedLibrary
{
    /// <summary>
    /// Small util class for custom properties
    /// </summary>
    public static class CustomPropertyUtil
    {
        // Define Logger
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Create a new boolean prop
        /// </summary>
        /// <param name="props">props</param>
        /// <param name="propName">name</param>
        /// <param name="value">value</param>
        public static void CreateBoolean(DocumentProperties props, string propName, bool value)
        {
            try
            {
                // Adds the property only when it is absent; an existing one keeps its value and
                // type. The name match is case-sensitive.
                if (props.Cast<DocumentProperty>().FirstOrDefault(p => p.Name == propName) == null)
                {
                    props.Add(propName, false, MsoDocProperties.msoPropertyTypeBoolean, value, Type.Missing);
                }
            }
            catch (Exception ex) { LogError("EnsureProperty", ex); }
        }
        /// <summary>
        /// Set a boolean
        /// </summary>
        /// <param name="props">props</param>
        /// <param name="propName">name</param>
        /// <param name="value">value</param>
        public static void SetBoolean(DocumentProperties props, string propName, bool value)
        {
            try
            {
                // Fails, and is only logged, when the property does not exist, so CreateBoolean
                // has to run first.
                props[propName].Value = value;
            }
            catch (Exception ex) { LogError("Set", ex); }
        }
        /// <summary>
        /// Get a boolean value
        /// </summary>
        /// <param name="props">props</param>
        /// <param name="propName">name</param>
        /// <returns>Value</returns>
        public static bool GetBoolean(DocumentProperties props, string propName)
        {
            try
            {
                // A missing property or a value that cannot be converted reads as true.
                return Convert.ToBoolean(props[propName].Value);
            }
            catch { return true; } // Default true
        }

        /// <summary>
        /// Create a new string value
        /// </summary>
        /// <param name="props">props</param>
        /// <param name="propName">name</param>
        /// <param name="value">value</param>
        public static void CreateString(DocumentProperties props, string propName, string value)
        {
            try
            {
                if (props.Cast<DocumentProperty>().FirstOrDefault(p => p.Name == propName) == null)
                {
                    props.Add(propName, false, MsoDocProperties.msoPropertyTypeString, value, Type.Missing);
                }
            }
            catch (Exception ex) { LogError("EnsureProperty", ex); }
        }
        /// <summary>
        /// Set a string
        /// </summary>
        /// <param name="props">props</param>
        /// <param name="propName">name</param>
        /// <param name="value">value</param>
        public static void SetString(DocumentProperties props, string propName, string value)
        {
            try
            {
                props[propName].Value = value;
            }
            catch (Exception ex) { LogError("Set", ex); }
        }
        /// <summary>
        /// Get a string value
        /// </summary>
        /// <param name="props">props</param>
        /// <param name="propName">name</param>
        /// <returns>Value</returns>
        public static string GetString(DocumentProperties props, string propName)
        {
            try
            {
                // A missing property reads as null.
                return Convert.ToString(props[propName].Value);
            }
            catch { return null; } // default null
        }

        /// <summary>
        /// Get unique key for document instance
        /// </summary>
        /// <param name="document">office document</param>
        /// <returns>key</returns>
        private static string GetKey(object document)
        {
            // An empty key makes BeginSave and EndSave do nothing.
            if (document == null)
            {
                return string.Empty;
            }

            try
            {
                // Word Application
                if (document is Microsoft.Office.Interop.Word.Document doc)
                {
                    // An unsaved document has no Path, so its Name is the key. Once saved, the
                    // FullName is the key, so BeginSave and EndSave match only while the path is
                    // unchanged.
                    return string.IsNullOrEmpty(doc.Path) ? doc.Name : doc.FullName;
                }
                // Excel Application
                if (document is Microsoft.Office.Interop.Excel.Workbook book)
                {
                    return string.IsNullOrEmpty(book.Path) ? book.Name : book.FullName;
                }
                // Power point Application
                if (document is Microsoft.Office.Interop.PowerPoint.Presentation presentation)
                {
                    return string.IsNullOrEmpty(presentation.Path) ? presentation.Name : presentation.FullName;
                }
                // Fallback
                return document.GetHashCode().ToString();
            }
            catch { return Guid.NewGuid().ToString(); }
        }

        // instance documents
        private static readonly HashSet<string> InProgress = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Marks the given document as being saved.
        /// </summary>
        /// <param name="document">the document being saved</param>
        public static void BeginSave(object document)
        {
            string key = GetKey(document);
            if (!string.IsNullOrEmpty(key))
            {
                InProgress.Add(key);
            }
        }

        public static void EndSave(object document)
        {
            string key = GetKey(document);
            if (!string.IsNullOrEmpty(key))
            {
                InProgress.Remove(key);
            }
        }

        /// <summary>
        /// Centralized logger
        /// </summary>
        /// <param name="context">context</param>
        /// <param name="ex">exception</param>
        private static void LogError(string context, Exception ex)
        {
            // The fixed prefix groups every message from this class in the log.
            log.Error($"[DraravanSaveStateManager] Error in {context}: {ex.Message}", ex);
        }
    }
}
