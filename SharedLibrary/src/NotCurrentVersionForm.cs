using SharedLibrary.Resources;

namespace SharedLibrary
{
    /// <summary>
    /// Tells that a newer version is on DRARAVAN and asks whether to download it and replace the open file.
    /// </summary>
    public class NotCurrentVersionForm : SaveForm
    {
        /// <summary>
        /// Yes answers DialogResult.Yes, No answers DialogResult.No.
        /// </summary>
        public NotCurrentVersionForm() : base(Resource.notCurrentVersionMessage, Resource.warningReplaceTitle)
        {
        }
    }
}
