using System.Collections.Generic;
using System.ComponentModel;

namespace Ixsavik.DataValidation
{
  /// <summary>
  /// Represents the base syntax validator interface.
  /// </summary>
  public interface ISyntaxValidator : INotifyPropertyChanged
  {
    /// <summary>
    /// The input
    /// </summary>
    string Input { get; set; }

    /// <summary>
    /// If set to true allow an empty string to be valid.
    /// </summary>
    /// <remarks>
    ///   This is only used in the default implmeentation.
    /// </remarks>
    bool CanBeEmpty { get; set; }

    /// <summary>
    /// A flag that clarify if the syntax if ok or not.
    /// </summary>
    bool IsValid { get; set; }

    /// <summary>
    /// List all the current syntax violations.
    /// </summary>
    string[] ViolationsMessages { get; set; }
  }
}
