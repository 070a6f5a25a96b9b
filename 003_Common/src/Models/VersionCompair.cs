/*
 * One available version; record equality compares Details by list reference, not by contents.
 */
using System.Collections.Generic;

namespace Common.Models;

public record VersionCompair
{
    public string? Version { get; set; }
    public string? Platform { get; set; }
    public string? Url { get; set; }
    public List<string>? Details { get; set; }
}
