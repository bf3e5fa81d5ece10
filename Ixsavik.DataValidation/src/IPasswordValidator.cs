namespace Ixsavik.DataValidation
{
  /// <summary>
  /// Defines the strength of a password.
  /// The bigger the value the stronger the password.
  /// </summary>
  public enum PasswordStrength
  {
    ///<summary>
    /// No password was set
    ///</summary>
    NotDefined = -1,

    ///<summary>
    /// To short password
    ///</summary>
    TooShort = 0,

    ///<summary>
    /// A weak password
    ///</summary>
    Weak,

    ///<summary>
    /// A simple password
    ///</summary>
    Basic,

    ///<summary>
    /// A strong password
    ///</summary>
    Strong,

    ///<summary>
    /// The optimal password contain all possible criteria's
    ///</summary>
    Optimal
  }

  /// <summary>
  /// Strength is read-only here. MinimalStrength can be set by callers, and a change raises
  /// MinimalStrength, ViolationsMessages and IsValid.
  /// </summary>
  public interface IPasswordValidator : ISyntaxValidator
  {

    /// <summary>
    /// Represents the strength of the validated password.
    /// </summary>
    PasswordStrength Strength { get; }

    /// <summary>
    /// Represents the minimal strength allowed by this password validator.
    /// </summary>
    PasswordStrength MinimalStrength { get; set; }
  }
}
