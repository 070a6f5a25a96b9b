/*
 * A password paired with its check result, which starts as Success.
 */
using Common.Enums;

namespace Common.Models;

public class PasswordValidateModel
{
    public string? Password { get; set; }
    public PasswordValidateType ValidateType { get; set; } = PasswordValidateType.Success;
}
