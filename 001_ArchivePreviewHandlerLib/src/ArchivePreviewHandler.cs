/*
 * A shell preview handler registered through SharpShell for .zip, .7z, .rar, .gz and .tar files.
 * Each preview creates a new ArchivePreviewControl and hands it the selected path, which the
 * control loads once its handle exists.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SharpShell.Attributes;
using SharpShell.SharpPreviewHandler;

namespace ArchivePreviewHandlerLib
{
    [PreviewHandler]
    [ComVisible(true)]
    [COMServerAssociation(AssociationType.ClassOfExtension, ".zip", ".7z", ".rar", ".gz", ".tar")]
    [Guid("3A18E7A4-2A1E-4D6C-A1B4-8F1E07F0B6C3")]
    [DisplayName("Archive Preview Handler")]
    public class ArchivePreviewHandler : SharpPreviewHandler
    {
        protected override PreviewHandlerControl DoPreview()
        {
            var control = new ArchivePreviewControl();
            // With no selected path, an empty control is returned.
            if (!string.IsNullOrEmpty(SelectedFilePath))
                control.SetArchivePath(SelectedFilePath);
            return control;
        }
    }
}
