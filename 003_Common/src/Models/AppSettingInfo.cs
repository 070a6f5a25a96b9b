/*
 * Application settings; new instances start with Explore on, Directly as the decompress behavior,
 * an empty format list and no language.
 */
using System.Collections.Generic;

using Common.Enums;

namespace Common.Models;

public class AppSettingInfo
{
    public ArchiveLanguage Language { get; set; }
    public bool IsAssociated { get; set; }
    public bool IsRecommended { get; set; }
    public bool IsExplore { get; set; } = true;
    public DeCompressBehavior Behavior { get; set; } = DeCompressBehavior.Directly;
    public List<string> AssociatedFileFormat { get; set; } = [];
}
