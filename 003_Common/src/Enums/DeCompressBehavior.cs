namespace Common.Enums;

/// <summary>
/// What happens when an archive is decompressed.
/// </summary>
public enum DeCompressBehavior
{
    Directly,
}
