/*
 * One selectable language; record equality compares all three strings.
 */
namespace Common.Models;

public record ArchiveLanguage
{
    public string? Code { get; set; }
    public string? Description { get; set; }
    public string? DescriptionResourceKey { get; set; }
}
