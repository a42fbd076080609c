/*
 * Declares an enum of Office hosts and an interface that exposes a ribbon's groups, buttons and
 * labels as read-only properties, so shared code can reach each host's ribbon controls through one
 * type.
 */
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.Office.Interop.Word;
using Application = Microsoft.Office.Interop.Word.Application;
using Document = Microsoft.Office.Interop.Word.Document;
using System.Windows.Forms;

namespace SharedLibrary
{
    /// <summary>
    /// Word is set to 0 explicitly, and Excel and PowerPoint follow as 1 and 2, so reordering
    /// members changes any stored or cast integer values.
    /// </summary>
    public enum OfficeType
    {
        Word = 0,
        Excel,
        PowerPoint
    }

    /// <summary>
    /// Interface for the DRARAVAN ribbon of each Office host
    /// </summary>
    public interface IDNARibbon
    {
        #region Groups
        RibbonGroup groupBaseFunctions { get; }
        RibbonGroup groupLoggedIn { get; }
        RibbonGroup groupDocumentInfo { get; }
        RibbonGroup groupPluginVer { get; }
        #endregion

        #region buttons
        RibbonButton SaveButton { get; }
        RibbonButton LoginButton { get; }
        RibbonButton LogoutButton { get; }
        RibbonButton OpenDRARAVANButton { get; }
        #endregion

        #region labels
        RibbonLabel labelLastSaved { get; }
        RibbonLabel labelDateTime { get; }
        RibbonLabel labelUserName { get; }
        RibbonLabel labelDRARAVANName { get; }

        RibbonLabel labelDocumentName { get; }
        RibbonLabel labelPluginVer { get; }
        #endregion
    }
}
