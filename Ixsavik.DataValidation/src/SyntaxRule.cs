using System.ComponentModel;

namespace Ixsavik.DataValidation
{
  /// <summary>
  /// Represents a syntax rule implementation.
  /// </summary>
  public class SyntaxRule : BindableObject, ISyntaxRule
  {
    #region Pattern Constants

    /// <summary>
    /// A pattern to validate email
    /// Eg. user@domain.com 
    /// Anchored, so the whole input must be one address ending in a suffix of two or more letters.
    /// </summary>
    public const string EMAIL_PATTERN_NAMEATSUBDOMAINDOTDOMAIN = @"^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[A-Za-z]{2,}$";

    /// <summary>
    /// A pattern to only check if the string is not empty.
    /// </summary>
    public const string NON_EMPTY = "^(?!\\s*$).+";

    /// <summary>
    /// A pattern to validate a string between 6 and 30 chars.
    /// </summary>
    public const string LENGTH_6_TO_30 = @"^.{6,30}$";

    /// <summary>
    /// A pattern to validate a string between 3 and 30 chars.
    /// </summary>
    public const string LENGTH_3_TO_30 = @"^.{3,30}$";

    /// <summary>
    /// A pattern to validate a string between 1 and 50 chars.
    /// </summary>
    public const string LENGTH_1_TO_50 = @"^.{1,50}$";

    /// <summary>
    /// A pattern to validate a string between 0 and 30 chars.
    /// </summary>
    public const string TEXT_MAX_LENGTH_30 = @"^[\s\S]{0,30}$";

    /// <summary>
    /// A pattern to validate a string between 0 and 1500 chars.
    /// </summary>
    public const string TEXT_MAX_LENGTH_1500 = @"^[\s\S]{0,1500}$";

    /// <summary>
    /// A pattern to validate a string with only 4 chars.
    /// </summary>
    public const string LENGTH_4 = @"^.{4}$";

    /// <summary>
    /// A pattern that has only alphanumeric chars
    /// </summary>
    public const string ALPHANUMERIC = @"^[a-zA-Z0-9._]*$";

    /// <summary>
    /// A pattern that is liked ALPHANUMERIC but also accepts spaces.
    /// </summary>
    public const string ALPHANUMERICWITHSPACE = @"^[a-zA-Z0-9._ ]*$";

    /// <summary>
    /// A pattern that is like AlphaNumeric with space but also accepts some special chars.
    /// </summary>
    public const string ALPHANUMERICWITHSPACEANDSPECIALCHARS = @"^[a-zA-Z0-9 ._@+-]*$";

    /// <summary>
    /// A pattern than only contains numbers
    /// </summary>
    public const string NUMERIC = @"^[0-9._]*$";

    /// <summary>
    /// A pattern that only accepts year.
    /// </summary>
    public const string VALID_YEAR = @"^(19|20)\d{2}$";

    #endregion

    #region Constuctors

    /// <summary>
    /// Create a new <see cref="SyntaxRule"/> instance.
    /// </summary>
    /// <param name="pattern">A regex pattern.</param>
    /// <param name="description">An error description</param>
    public SyntaxRule(string pattern, string description)
    {
      // Both go through the property setters, so a subscriber attached later sees no event for
      // these first values.
      Pattern = pattern;
      Description = description;
    }

    #endregion

    #region Private members
    private string m_pattern;
    private string m_description;
    #endregion
    #region ISyntaxRule implementation

    /// <summary>
    /// A null pattern is skipped by the validator's evaluation rather than counted as a violation.
    /// </summary>
    public string Pattern
    {
      get { return m_pattern; }
      set
      {
        // Equal values raise no change event, so setting the same pattern again does not trigger a
        // new evaluation in a validator that holds this rule.
        if (value == m_pattern) return;
        m_pattern = value;
        // Validators that hold this rule listen to this event and re-evaluate their input.
        RaisePropertyChanged("Pattern");
      }
    }

    /// <summary>
    /// The text a validator adds to its violation messages when the pattern does not match.
    /// </summary>
    public string Description
    {
      get { return m_description; }
      set
      {
        if (value == m_description) return;
        m_description = value;
        RaisePropertyChanged("Description");
      }
    }
    #endregion
  }
}
