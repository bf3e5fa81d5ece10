/*
 * Extends the regex-based validator with a strength threshold. Construction registers a
 * 6-to-30-character length rule with the caller's message. IsValid requires both that the base
 * rules pass and that Strength reaches MinimalStrength. Evaluate adds a weakness message after the
 * base rule pass.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ixsavik.DataValidation
{
  public class PasswordValidator : SyntaxValidator, IPasswordValidator  
  {
    #region Constants

    ///<summary>
    /// Minimal length constant,
    ///</summary>
    private const string MINLENGTH = ".{6,}";

    ///<summary>
    /// Length max enhancer constant
    ///</summary>
    private const string LENGTH_ENHANCER = ".{10,}";

    ///<summary>
    /// Containst at least one number.
    ///</summary>
    protected const string PASSWORD_STRENGTH_NUMERIC_ENHANCER = @"[0-9]";

    ///<summary>
    /// Contains at least one lower character.
    ///</summary>
    protected const string PASSWORD_STRENGTH_LOWERCASE_ENHANCER = @"[a-z]";

    ///<summary>
    /// Contains at least one upper character.
    ///</summary>
    protected const string PASSWORD_STRENGTH_UPPERCASE_ENHANCER = @"[A-Z]";

    ///<summary>
    /// Contains at least one hard character.
    ///</summary>
    protected const string PASSWORD_STRENGTH_SPECIALCHAR_ENHANCER = @"[.,_]";
    #endregion

    #region Private members
    /// <summary>
    /// Both fields start at NotDefined, so with the defaults Strength &gt;= MinimalStrength holds
    /// and the strength check passes.
    /// </summary>
    private PasswordStrength m_strength = PasswordStrength.NotDefined;
    private PasswordStrength m_minimalStrength = PasswordStrength.NotDefined;
    public PasswordValidator(string tooShortErrorString):base()
    {
            AddRule(new SyntaxRule(SyntaxRule.LENGTH_6_TO_30, tooShortErrorString));
    }
    #endregion

    #region IPasswordValidator implementation

    public PasswordStrength Strength
    {
      get { return m_strength; }
      private set
      {
        // Setting an equal value returns early with no notifications; otherwise IsValid and
        // ViolationsMessages are raised too, since both depend on the strength comparison.
        if (m_strength == value) return;
        m_strength = value;
        RaisePropertyChanged("Strength");
        RaisePropertyChanged("ViolationsMessages");
        RaisePropertyChanged("IsValid");
      }
    }

    public PasswordStrength MinimalStrength
    {
      get
      {
        return m_minimalStrength;
      }
      set
      {
        if (m_minimalStrength == value) return;
        m_minimalStrength = value;
        RaisePropertyChanged("MinimalStrength");
        RaisePropertyChanged("ViolationsMessages");
        RaisePropertyChanged("IsValid");
      }
    }

    public override bool IsValid
    {
      get
      {
        // The strength check is computed on each read rather than stored.
        return base.IsValid && IsStrongEnough;
      }
    }

    #endregion
    protected bool IsStrongEnough
    {
      get
      {
        // A null input counts as strong enough, in line with the base Evaluate, which does nothing
        // for a null input.
        if (Input==null)
        {
            return true;
        }
        else
        {
            return Strength >= MinimalStrength;
        }
      }
    }
    public override void Evaluate()
    {
      // The base pass must run first, because it rebuilds ViolationsMessages, which this method
      // then extends. For example, input "abc" with MinimalStrength Basic and Strength NotDefined
      // yields the length message plus "password is too weak".
      base.Evaluate();

      List<string> violations = new List<string>(ViolationsMessages);

      if (!IsStrongEnough) 
          violations.Add("password is too weak");

      ViolationsMessages = violations.ToArray();

    }
  }
}
