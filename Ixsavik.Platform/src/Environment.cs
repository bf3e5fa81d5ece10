/*
 * Supplies the current user's Documents folder path, looked up anew on each read.
 */
namespace Ixsavik.Platform
{
    public static class Environment
    {
      public static string SpecialFolder
      {
        get
        {
          // The global:: prefix keeps this class's own Environment name from shadowing
          // System.Environment.
          return global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.MyDocuments);
        }
      }
  }
}
