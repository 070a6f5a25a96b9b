/*
 * Holds one archive's path, password and encryption flags, plus the top-level item collection and
 * the flat list of files that LoadItems fills.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ArchivePreviewHandlerLib
{
    public class ArchiveFile
    {
        public string FilePath { get; set; }
        public string? Password { get; set; }
        public bool Encrypted { get; set; }
        public string CodePage { get; set; }
        public bool EncryptedName { get; set; }
        public ObservableCollection<ArchiveItem> ArchiveItems { get; } = [];
        public List<ArchiveItem> AllFileItems { get; } = [];
        public bool ItemsLoaded { get; set; }
        public bool PasswordLoaded { get; internal set; }
    }
}
