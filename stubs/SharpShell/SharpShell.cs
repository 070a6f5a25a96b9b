// Stand-in for the SharpShell package, which no registry here serves: the attributes and base
// classes that ArchivePreviewHandler uses, and the calls that the host (Explorer) makes on a
// preview handler: IInitializeWithFile.Initialize hands it the file, IPreviewHandler.SetWindow
// and DoPreview show its preview in the host's window.
using System;
using System.Drawing;
using System.Windows.Forms;
using SharpShell.Interop;

namespace SharpShell.Attributes
{
    public enum AssociationType
    {
        ClassOfExtension,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PreviewHandlerAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class COMServerAssociationAttribute : Attribute
    {
        public COMServerAssociationAttribute(AssociationType associationType, params string[] associations)
        {
            this.AssociationType = associationType;
            this.Associations = associations;
        }

        public AssociationType AssociationType { get; }

        public string[] Associations { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisplayNameAttribute : Attribute
    {
        public DisplayNameAttribute(string displayName) => this.DisplayName = displayName;

        public string DisplayName { get; }
    }
}

namespace SharpShell.Interop
{
    public interface IInitializeWithFile
    {
        void Initialize(string pszFilePath, uint grfMode);
    }

    public interface IPreviewHandler
    {
        void SetWindow(IntPtr hwnd, Rectangle rect);

        void DoPreview();
    }
}

namespace SharpShell.SharpPreviewHandler
{
    public abstract class PreviewHandlerControl : UserControl
    {
    }

    public abstract class SharpPreviewHandler : IInitializeWithFile, IPreviewHandler
    {
        private IntPtr _hostWindow;

        private Rectangle _bounds;

        public string SelectedFilePath { get; private set; }

        protected abstract PreviewHandlerControl DoPreview();

        void IInitializeWithFile.Initialize(string pszFilePath, uint grfMode) => this.SelectedFilePath = pszFilePath;

        void IPreviewHandler.SetWindow(IntPtr hwnd, Rectangle rect)
        {
            this._hostWindow = hwnd;
            this._bounds = rect;
        }

        /// <summary>
        /// Places the control that DoPreview makes in the window given to SetWindow.
        /// </summary>
        void IPreviewHandler.DoPreview()
        {
            var host = Control.FromHandle(this._hostWindow) ?? throw new InvalidOperationException("SetWindow was given no window of this process.");
            var control = this.DoPreview();
            control.Bounds = this._bounds;
            host.Controls.Add(control);
        }
    }
}
