/*
 * A command name with its arguments; both stay null until set.
 */
namespace Common.Models;

public class ContextMenuCommandData
{
    public string Command { get; set; }
    public string[] Arguments { get; set; }
}
