namespace RENSAREN.CLSJVM.RefResolution
{
  /// <summary>
  /// Unknown must stay first: as value 0 it is what an unset field of this type holds.
  /// </summary>
  public enum AssetOrigin
  {
    /// <summary>
    /// No 'AssetOrigin' has been set (the default).
    /// </summary>
    Unknown,

    /// <summary>
    /// 'AssetOrigin' for a compiled .class asset (on its own or inside a JAR), 
    /// or a member (method or field) inside of one.
    /// </summary>
    Compiled,

    /// <summary>
    /// 'AssetOrigin' for an asset that is read from the .java source code only.
    /// </summary>
    Source,
  }
}
