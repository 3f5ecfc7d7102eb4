using System;

namespace RENSAREN.CLSJVM.RefResolution
{
  /// <summary>
  /// Vehicle used to "dynamically type" in the style of any Java Class Object, 
  /// though the appearance is still "static" in style. This is the kind that any type 
  /// of RefResolution can use for its own anonymous purposes, and the kind of ware that 
  /// CATER regards as a simple Member or Class Reference container.
  /// </summary>
  public class BasePassable : IRefResolutionPassable
  {
    /// <summary>
    /// We allow construction, and also the Properties can be set afterwards.
    /// </summary>
    public BasePassable(string type, int dimension, string descriptor, string name)
    {
      // Values are stored as given with no checks, so null strings and any dimension are accepted.
      // Equals is not overridden, so two passables with equal values stay distinct as keys.
      Type = type;
      Dimension = dimension;
      Descriptor = descriptor;
      Name = name;
    }

    #region Properties

    public string Type { get; set; }

    public int Dimension { get; set; }

    public string Descriptor { get; set; }

    public string Name { get; set; }

    #endregion of Properties
  }
}
