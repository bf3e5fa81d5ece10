using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace Ixsavik.DataValidation
{
  /// <summary>
  /// Represents the syntax validatpr base class.
  /// </summary>
  public class SyntaxValidator : BindableObject, ISyntaxValidator
  {
    #region Constructor

    /// <summary>
    /// Create a new <see cref="SyntaxValidator"/> instance.
    /// </summary>
    public SyntaxValidator()
    {
      m_rules = new List<ISyntaxRule>();
      m_violations = new List<ISyntaxRule>();
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Add a new <see cref="ISyntaxRule"/> to the list of rule.
    /// </summary>
    /// <param name="rule">A syntax rule.</param>
    public void AddRule(ISyntaxRule rule)
    {
      // already contains the rule - nothing to do
      if (m_rules.Contains(rule))
        return;

      // from here the rule was successfully added to the rule list
      m_rules.Add(rule);
      // Each rule is added only once, so this handler is attached at most once per rule and a
      // change evaluates once.
      rule.PropertyChanged += OnSyntaxRulePropertyChanged;

      // evaluate the rule
      Evaluate();
    }

    #endregion

    #region Private event handlers

    private void OnSyntaxRulePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // any change in the rule must raise a new evaluation
      Evaluate();
    }

    #endregion

    #region Private attributes

    private string m_input;
    private List<ISyntaxRule> m_rules;
    private List<ISyntaxRule> m_violations;
    public bool _isValid;

    #endregion

    #region ISyntaxValidator implementation

    public virtual string Input
    {
      get { return m_input; }
      set
      {
        // Setting the same text again skips evaluation and raises no events.
        if (m_input == value) return;

        m_input = value;
        Evaluate();
      }
    }

    /// <summary>
    /// Overrided to test the state of the current instance.
    /// </summary>
    /// <see cref="ISyntaxValidator.IsValid"/>
    public virtual bool IsValid
    {
      get
      {
        return _isValid;
      }
      set
      {
        this._isValid = value;
        RaisePropertyChanged("IsValid");

      }
    }

    /// <see cref="ISyntaxValidator.CanBeEmpty"/>
    public bool CanBeEmpty { get; set; }

    private string[] _violationsMessages = new string[] { };

    public string[] ViolationsMessages
    {
      get { return this._violationsMessages; }
      set { this._violationsMessages = value; }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Evaluation process
    /// </summary>
    public virtual void Evaluate()
    {
      // clear data
      m_violations.Clear();

      // Nothing to do
      if (Input == null)
      {
        // A null input leaves IsValid and the messages as they were and only raises "ViolationsMessages".
        RaisePropertyChanged("ViolationsMessages");
        return;
      }

      // We are empty and are allowed to be
      if (CanBeEmpty && string.IsNullOrEmpty(Input))
      {
        // Rules are not run here, so the messages from the last evaluation stay unchanged.
        _isValid = true;
        RaisePropertyChanged("IsValid");
        return;
      }

      // Handle other cases
      foreach (var rule in m_rules)
      {
        // A rule with no pattern never fails.
        if (rule.Pattern == null)
          continue;

        // Match, not a full-string test: a pattern without ^ and $ passes when any part of the
        // input matches.
        if (!new Regex(rule.Pattern).Match(Input).Success)
        {
          m_violations.Add(rule);
        }
      }

      List<string> messages = new List<string>();
      foreach (var rule in m_violations)
      {
        messages.Add(rule.Description);
      }
      // One message per failed rule, in the order the rules were added.
      ViolationsMessages = messages.ToArray();
      RaisePropertyChanged("ViolationsMessages");
      // Set after the messages so listeners of IsValid read the new messages.
      _isValid = m_violations.Count == 0;
      RaisePropertyChanged("IsValid");
    }

    #endregion
  }
}
