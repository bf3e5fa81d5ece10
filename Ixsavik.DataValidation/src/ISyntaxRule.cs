using System.ComponentModel;

namespace Ixsavik.DataValidation
{
  /// <summary>
  /// Defines a syntax rule.
  /// </summary>
  public interface ISyntaxRule : INotifyPropertyChanged
  {
    /// <summary>
    /// The pattern
    /// </summary>
    string Pattern { get; }

    /// <summary>
    /// The description
    /// </summary>
    string Description { get; }
  }
}
