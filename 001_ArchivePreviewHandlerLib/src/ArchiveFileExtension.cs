/*
 * Turns a text listing of archive entries into a folder tree of ArchiveItem objects. LoadItems
 * starts after the "----------" separator and splits the rest into one block per "Path = " line,
 * then reads each block's fields. It walks the path's backslash-separated segments down from a
 * hidden root, creating missing folders and adding the block's sizes and times to each folder it
 * passes. Files hang under their last folder and also go into AllFileItems. Finally, the root's
 * children replace the contents of ArchiveItems.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ArchivePreviewHandlerLib
{
    public static class ArchiveFileExtension
    {
        public static void LoadItems(this ArchiveFile archive, List<string> lines)
        {
            // Null or empty input returns at once, leaving the existing ArchiveItems untouched.
            if (lines?.Any() is not true) return;

            // IndexOf gives -1 when the separator is missing, so index becomes 0 and the whole
            // list is scanned.
            var index = lines.IndexOf("----------") + 1;

            // Each index marks the first line of one entry block.
            var allFolderIndexes = new List<int>();
            for (var i = index; i < lines?.Count; i++)
            {
                if (lines[i].StartsWith("Path = ")) allFolderIndexes.Add(i);
            }

            // Root with an empty Path; it is never added to the archive itself, only its children
            // are.
            var root = new ArchiveItem
            {
                IsFolder = true,
                Path = string.Empty,
            };
            for (var i = 0; i < allFolderIndexes.Count; i++)
            {
                string path = null;
                bool isFolder = false;
                long size = 0;
                long packedSize = 0;
                bool encrypted = false;
                string modifiedTime = null;
                string createdTime = null;
                string accessedTime = null;

                // A block runs up to the next Path line, or to the end of the list for the last
                // one: Path lines at 5 and 12 give the block 5 to 11.
                var end = i < allFolderIndexes.Count - 1 ? allFolderIndexes[i + 1] : lines.Count;
                for (var j = allFolderIndexes[i]; j < end; j++)
                {
                    var line = lines[j];
                    if (line.StartsWith("Path = "))
                    {
                        // 7 is the length of "Path = "; leading backslashes are stripped, so
                        // "\a\b.txt" becomes "a\b.txt" and the split below has no empty first
                        // segment.
                        path = line.Substring(7).TrimStart('\\');
                    }
                    else if (line == "Folder = +") // 是文件夹
                    {
                        isFolder = true;
                    }
                    else if (line.StartsWith("Size = "))
                    {
                        // On a parse failure TryParse writes 0, so the size stays 0.
                        long.TryParse(line.Substring(7), out size);
                    }
                    else if (line.StartsWith("Packed Size = "))
                    {
                        // 14 is the length of "Packed Size = ".
                        long.TryParse(line.Substring(14), out packedSize);
                    }
                    else if (line.StartsWith("Attributes = D")) //文件夹
                    {
                        isFolder = true;
                    }
                    else if (line == "Encrypted = +") //是否加密
                    {
                        encrypted = true;
                    }
                    else if (line.StartsWith("Modified = ") && DateTime.TryParse(line.Substring(11), out var dt))
                    {
                        // The fixed year-first format lets the string Max below order times
                        // chronologically.
                        modifiedTime = dt.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    else if (line.StartsWith("Created = ") && DateTime.TryParse(line.Substring(10), out dt))
                    {
                        createdTime = dt.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    else if (line.StartsWith("Accessed = ") && DateTime.TryParse(line.Substring(11), out dt))
                    {
                        accessedTime = dt.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                }

                var parent = root;
                var subPaths = path.Split('\\'); // 一个路径可能是多级文件夹，拆分后再一级一级的加入
                var length = subPaths.Length;
                // For a file, the last segment is its name, so "a\b\c.txt" walks only folders a
                // and b, while a folder entry "a\b" walks both.
                if (!isFolder) length -= 1; //跳过文件名所在的一层

                for (var j = 0; j < length; j++)
                {
                    // Names are matched case-insensitively, so "Docs" and "docs" merge into one
                    // folder node.
                    var folderItem = parent.SubArchiveItems.FirstOrDefault(item => item.IsFolder && string.Equals(item.Name, subPaths[j], StringComparison.OrdinalIgnoreCase));
                    if (folderItem is null)
                    {
                        folderItem = new ArchiveItem
                        {
                            IsFolder = true,
                            Path = Path.Combine(parent.Path, subPaths[j]),
                            IsRootDirectory = parent == root,
                            ParentDirItem = parent
                        };
                        // A new folder goes right after the last folder or back item, keeping
                        // folders ahead of files; with none, -1 + 1 puts it at 0. ToList is needed
                        // because the collection has no FindLastIndex.
                        var insertIndex = parent.SubArchiveItems.ToList().FindLastIndex(item => item.IsFolder || item.IsBackItem) + 1;
                        parent.SubArchiveItems.Insert(insertIndex, folderItem);
                    }

                    //记录每一级文件夹的大小信息
                    folderItem.Size += size;
                    // Every ancestor accumulates: files of 10 and 5 bytes under a\b leave both a
                    // and b with Size 15.
                    folderItem.PackedSize += packedSize;
                    // Max over strings skips nulls, so the first dated entry simply sets the time,
                    // and an all-null pair stays null.
                    folderItem.ModifiedTime = new[] { folderItem.ModifiedTime, modifiedTime }.Max();
                    folderItem.CreatedTime = new[] { folderItem.CreatedTime, createdTime }.Max();
                    folderItem.AccessedTime = new[] { folderItem.AccessedTime, accessedTime }.Max();

                    parent = folderItem;
                }

                // A folder entry only builds or updates the folder chain; no separate leaf item is
                // created for it.
                if (isFolder) continue;

                var archiveItem = new ArchiveItem
                {
                    Path = path,
                    IsFolder = false,
                    Size = size,
                    PackedSize = packedSize,
                    Encrypted = encrypted,
                    ModifiedTime = modifiedTime,
                    CreatedTime = createdTime,
                    AccessedTime = accessedTime,
                    ParentDirItem = parent
                };
                parent.SubArchiveItems.Add(archiveItem);
                // Only files go into AllFileItems, in listing order.
                archive.AllFileItems?.Add(archiveItem);
            }

            // ArchiveItems is get-only, so the same collection instance is cleared and refilled.
            archive?.ArchiveItems?.Clear();
            foreach (var item in root.SubArchiveItems)
            {
                archive?.ArchiveItems?.Add(item);
            }
        }
    }
}
