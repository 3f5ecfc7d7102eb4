using System;

namespace RENSAREN.CLSJVM.RefResolution
{
  /// <summary>
  /// Where the O/S offers a jar-filter that only delivers 
  /// matching jar candidates, we port that as well.
  /// </summary>
  public class SysJarFilter : DetectFilenameFilter
  {
    public virtual bool Accept(FileSystemItem dir, string name)
    {
      // The ordinal match is case-sensitive, so "LIB.JAR" is rejected.
      return name.EndsWith(".jar", StringComparison.Ordinal);
    }
  }
}
