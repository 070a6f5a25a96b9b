/*
 * A file or folder node in the archive tree, with sizes, times stored as formatted strings, child
 * items and a link to its parent folder. Name is always derived as the last segment of Path.
 */
using System.Collections.ObjectModel;
using System.IO;

namespace ArchivePreviewHandlerLib
{
    public record ArchiveItem
    {
        public string Path { get; set; }

        public string Name => System.IO.Path.GetFileName(Path);

        public bool IsFolder { get; set; }

        public bool Encrypted { get; set; }

        public string Password { get; set; }

        public long Size { get; set; }

        public long PackedSize { get; set; }

        public string ModifiedTime { get; set; }

        public string CreatedTime { get; set; }

        public string AccessedTime { get; set; }

        public ObservableCollection<ArchiveItem> SubArchiveItems { get; } = [];

        public ArchiveItem ParentDirItem { get; set; }

        public bool IsBackItem { get; set; } = false;
        public bool IsRootDirectory { get; set; }
    }
}
