namespace Common.Enums;

/// <summary>
/// The outcome of checking an archive password.
/// </summary>
public enum PasswordValidateType
{
    Success,
}
