/*
 * Reads and writes an Office document's property collection through COM. Each property object
 * taken from the enumeration is released after use. Values are always written back as string
 * properties.
 */
using log4net;
using Microsoft.Office.Core;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace SharedLibrary
{
    class OfficePropertyFunctions
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Maps each property name to its value when that value is a string. Non-string values such
        /// as dates or numbers map to null. Two properties with the same name would make
        /// Dictionary.Add throw. An empty collection returns null rather than an empty dictionary.
        /// </summary>
        public static Dictionary<string, string> CastDocProperties(DocumentProperties officeProp)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();

            foreach (DocumentProperty item in officeProp)
            {
                ret.Add(item.Name, item.Value as string);
                if (Marshal.IsComObject(item)) Marshal.ReleaseComObject(item);
            }

            if (ret.Count == 0)
            {
                return null;
            }

            return ret;
        }

        public static void SetDocProperty(string name, string value, DocumentProperties officeProp)
        {
            foreach (DocumentProperty item in officeProp)
            {
                // The name match is exact and case-sensitive. The first match is updated and the
                // loop stops.
                if (item.Name == name)
                {
                    item.Value = value;
                    if (Marshal.IsComObject(item)) Marshal.ReleaseComObject(item);
                    return;
                }
                if (Marshal.IsComObject(item)) Marshal.ReleaseComObject(item);
            }

            // When no name matched, a new string property is added that is not linked to content.
            officeProp.Add(name, false, MsoDocProperties.msoPropertyTypeString, value);
        }

    }
}
