using System;
using Microsoft.Office.Tools.Ribbon;
using SharedLibrary.Resources;

namespace SharedLibrary
{
    /// <summary>
    /// Sets the ribbon captions from the shared resources.
    /// </summary>
    public static class RibbonLocalization
    {
        /// <summary>
        /// Sets the captions of the groups, buttons and labels. Labels still holding a designer
        /// placeholder get a neutral value, so values already filled by RibbonFunctions stay.
        /// </summary>
        /// <param name="ribbon">the ribbon being loaded</param>
        public static void LocalizeRibbon(IDNARibbon ribbon)
        {
            ribbon.groupDocumentInfo.Label = Resource.groupDocumentInfo;
            ribbon.groupBaseFunctions.Label = Resource.groupBaseFunctions;
            ribbon.groupLoggedIn.Label = Resource.groupLoggedIn;
            ribbon.groupPluginVer.Label = Resource.groupPluginVer;

            ribbon.SaveButton.Label = Resource.buttonSave;
            ribbon.LoginButton.Label = Resource.buttonLogin;
            ribbon.LogoutButton.Label = Resource.buttonLogout;
            ribbon.OpenDRARAVANButton.Label = Resource.buttonOpenDRARAVAN;

            ReplacePlaceholder(ribbon.labelDocumentName, "-", "label1");
            ReplacePlaceholder(ribbon.labelLastSaved, Resource.lastSavedtoDRARAVAN, "Last saved to DRARAVAN");
            ReplacePlaceholder(ribbon.labelDateTime, "-", "label2", "label3");
            ReplacePlaceholder(ribbon.labelUserName, "-", "username");
            ReplacePlaceholder(ribbon.labelDRARAVANName, string.Empty, "Info", "info");
            ribbon.labelPluginVer.Label = ribbon.GetType().Assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// Sets text only when the label still shows one of the placeholders.
        /// </summary>
        private static void ReplacePlaceholder(RibbonLabel label, string text, params string[] placeholders)
        {
            if (Array.IndexOf(placeholders, label.Label) >= 0)
            {
                label.Label = text;
            }
        }
    }
}
