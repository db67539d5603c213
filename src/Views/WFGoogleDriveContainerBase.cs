using Cyvevio.WelvaLin.GoogleDrive.GoogleApi;
using LTools.Common.UIElements;
using LTools.SDK;

namespace Cyvevio.WelvaLin.GoogleDrive.Views
{
    /// <summary>The base of the Google Drive scope: it keeps the signed-in drive for the activities inside it.</summary>
    public abstract class WFGoogleDriveContainerBase<T> : CyvevioContainer<T> where T : new()
    {
        protected WFGoogleDriveContainerBase(IWFContainer container) : base(container) { }

        public GoogleDriveInst GDrive { get; set; }
    }
}
