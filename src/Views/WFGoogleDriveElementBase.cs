using LTools.Common.UIElements;
using LTools.SDK;

namespace Cyvevio.WelvaLin.GoogleDrive.Views
{
    /// <summary>The base of the Google Drive activities, with the design view <typeparamref name="T"/>.</summary>
    public abstract class WFGoogleDriveElementBase<T> : CyvevioComponent<T> where T : new()
    {
        protected WFGoogleDriveElementBase(IWFContainer container) : base(container) { }
    }
}
