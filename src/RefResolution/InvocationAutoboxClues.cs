using System;
using System.Collections.Generic;
using System.Text;

namespace RENSAREN.CLSJVM.RefResolution
{
  /// <summary>
  /// Before a method (like System.out.println) is resolved against a set of arguments, 
  /// CATER records, per argument, whether that argument is autoboxed and which 
  /// builtin class (like java.lang.Integer) boxes it.
  /// </summary>
  public class InvocationAutoboxClues
  {
    /// <summary>
    /// Default constructor with no predefined arg clues.
    /// </summary>
    public InvocationAutoboxClues() { }

    /// <summary>
    /// Add a clue for the next argument (indicating 'no autobox possible').
    /// </summary>
    public virtual void AllocateArg()
    {
        // The two lists run in parallel: entry i of each describes argument i, so every change
        // must touch both.
        autoBoxFlags.Add(false);
        // "NA" marks an argument with no boxing class.
        autoBoxClasses.Add("NA");
    }

    /// <summary>
    /// Mark the last arg as autoboxed, naming the builtinClass to use.
    /// </summary>
    public virtual void LastIsAutoBox(string builtinClass)
    {
        // Needs a prior AllocateArg. On empty lists the index is -1 and the assignment throws
        // ArgumentOutOfRangeException.
        int lastIndex = autoBoxFlags.Count - 1;
        autoBoxFlags[lastIndex] = true;
        autoBoxClasses[lastIndex] = builtinClass;
    }

    public virtual void Clear()
    {
        autoBoxFlags.Clear();
        autoBoxClasses.Clear();
    }

    public virtual void Absorb(InvocationAutoboxClues xclues)
    {
    	// Clearing first makes this a replace, not an append. Absorbing itself leaves both lists
    	// empty, because the source is cleared before it is copied.
    	Clear();
        autoBoxFlags.AddRange(xclues.autoBoxFlags);
        autoBoxClasses.AddRange(xclues.autoBoxClasses);
    }

    /// <summary>
    /// Test whether the arg at 'index' is auto-boxed.
    /// </summary>
    public virtual bool TestAutoBox(int index)
    {
        // Indices past the end read as not boxed, but a negative index still throws.
        if (index >= autoBoxFlags.Count)
            return false;
        return autoBoxFlags[index];
    }

    /// <summary>
    /// Find out which builtinClass to use for the autoboxed arg at 'index'.
    /// </summary>
    public virtual string FindAutoBoxClass(int index)
    {
      // There is no bounds check here, so an out-of-range index throws. A non-boxed argument
      // returns "NA".
      return autoBoxClasses[index];
    }

    #region System.Object Overrides

    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("Flags: ");
      sb.Append(string.Join(", ", autoBoxFlags));
      sb.Append("\nClasses: ");
      sb.Append(string.Join(", ", autoBoxClasses));
      return sb.ToString();
    }

    #endregion of Object Overrides

    #region Properties

    /// <summary>
    /// True as soon as one argument is flagged, and false when there are no arguments.
    /// </summary>
    public virtual bool AutoBox
    {
      get
      {
        // Do we have any auto-boxed (bridged) args present?
        int i = 0;
        int size = autoBoxFlags.Count;
        bool presence = false;

        for (i = 0; i < size; i++)
        {
          if (TestAutoBox(i))
          {
            presence = true;
            break;
          }
        }

        return presence;
      }
    }

    #endregion of Properties

    #region Fields

    private List<bool> autoBoxFlags = new List<bool>();
    private List<string> autoBoxClasses = new List<string>();

    #endregion Fields
  }
}
