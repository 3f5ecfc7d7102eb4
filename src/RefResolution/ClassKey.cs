using System;

namespace RENSAREN.CLSJVM.RefResolution
{
  /// <summary>
  /// As CATER performs class-chasing and building the overall 
  /// code model, a ClassKey is a lookup key that gets used to 
  /// look up classes in the collection.
  /// </summary>
  public class ClassKey
  {
    #region Constructors

    /// <summary>
    /// Both names are null here, so FullClassName is null and ToString prints "(null)".
    /// </summary>
    public ClassKey()
    {
      ClassName = null;
      PackageName = null;
    }

    public ClassKey(string className, string packageName)
    {
      ClassName = className;
      PackageName = packageName;
    }

    #endregion // Constructors

    #region System.Object Overrides

    /// <summary>
    /// Strings compare ordinally with ==, and two nulls match. Equals and GetHashCode read settable
    /// properties, so changing a key held in a dictionary or set makes it unfindable.
    /// </summary>
    public override bool Equals(object obj)
    {
      ClassKey other = obj as ClassKey;
      return other != null &&
             this.ClassName == other.ClassName &&
             this.PackageName == other.PackageName;
    }

    public override int GetHashCode()
    {
      // With both names null this is 17*31*31 = 16337.
      return unchecked(17 * 31 + (ClassName != null ? ClassName.GetHashCode() : 0)) * 31 +
               (PackageName != null ? PackageName.GetHashCode() : 0);
    }

    public override string ToString()
    {
      return FullClassName ?? "(null)";
    }

    #endregion // System.Object Overrides

    #region Properties

    /// <summary>
    /// Just the name, stripped of its package name. Just a "stand-alone"
    /// simple name of the class. Note that this purposely excludes the package,
    /// and possibly dollar-sign exclusion and other nesting factors.
    /// </summary>
    public string ClassName
    {
      get
      {
        return className;
      }
      // Null and empty are allowed. "Map.Entry" splits in two and passes, while "a.b.C" and "A..B"
      // split in three and throw.
      set
      {
        // "NestingClass" is recognized as "Outer.Inner" with a dot
        // required to separate them.
        // Don't allow names like "This.Is.Bad"

        if (!string.IsNullOrEmpty(value) 
            && value.Split('.').Length > 2)
          throw new ArgumentException("ClassName cannot have more than one dot. " + 
                                      "One dot is allowed to separate the outer and " + 
                                      "inner class names.");
        className = value;
      }
    }

    /// <summary>
    /// The sys-resolved package name of the owning class, just by itself.
    /// </summary>
    public string PackageName { get; set; }

    /// <summary>
    /// Gets or sets the fully qualified class name by combining PackageName and ClassName.
    /// If PackageName is null or empty, returns ClassName only (likely a root package class).
    ///
    /// NOTE WELL: If the Setter (value) specifies no '.'-dot, then it is assumed to be the root 
    /// package - and the package it sets is null.
    /// 
    /// If the current ClassName is nested, the number of '.'-dots it contains determines how  
    /// many dots-worth of class name chunks are taken before the rest is used as the package name.
    /// </summary>
    public string FullClassName
    {
        get
        {
            if (string.IsNullOrEmpty(PackageName))
                return ClassName;
            if (string.IsNullOrEmpty(ClassName))
                return PackageName;

            return PackageName + "." + ClassName;
        }

        // isNestingClass is taken from the current ClassName before anything is assigned, so the
        // split depends on the prior state. Set ClassName first when a nested name must be kept.
        set
        {
            // Are we a nested outer class? (dots are allowed to link 'outer' and 'in' class names)

            bool isNestingClass 
              = !string.IsNullOrEmpty(ClassName) && ClassName.Contains(".");

            // Split the provided value by the dot character, to 
            // see how many parts there are.

            if (value == null)
                throw new ArgumentNullException("value");

            // For a flat name the part after the last dot is the class, so "java.util.List" gives
            // class "List" and package "java.util".
            if (!isNestingClass)
            {
                // No dots in className -- treat value as the entire 
                // class name and set package to null (or root)..

                int lastDot = value.LastIndexOf('.');
                if (lastDot >= 0)
                {
                    ClassName   = value.Substring(lastDot+1);
                    PackageName = value.Substring(0, lastDot);
                }
                else
                {
                    ClassName   = value;
                    PackageName = null;
                }
                return;
            }

            string[] classParts = ClassName.Split('.');
            string[] valueParts = value.Split('.');

            // A nested name keeps as many trailing parts as ClassName has. With ClassName
            // "Map.Entry", "java.util.Map.Entry" gives package "java.util" and class "Map.Entry".
            // No branch can make the ClassName setter throw, since at most two parts reach it.
            if (valueParts.Length > classParts.Length)
            {
                // More parts in value => The first part(s) are the package.

                int numPackageParts = valueParts.Length - classParts.Length;
                PackageName = string.Join(".", valueParts, 0, numPackageParts);
                ClassName = string.Join(".", valueParts, numPackageParts, classParts.Length);
            }
            else
            {
                // Same number of parts => Full value is the class name => Set Package to null.
                // Fewer parts => Full value is the class name => Set Package to null.

                ClassName = value;
                // A value with no more parts than ClassName becomes the whole class name, so "Foo"
                // replaces "Map.Entry" and drops the nesting.
                PackageName = null;
            }
        }
    }

    /// <summary>
    /// Whether this class's name denotes a nested class, i.e. contains the 
    /// '.'-dot that links outer and inner class names (like TimeZone.Offset).
    /// 
    /// Setting false trims the last nested part; setting true appends a 
    /// placeholder inner class name.
    /// </summary>
    public bool NestingClass
    {
        get
        {
            return !string.IsNullOrEmpty(ClassName) && ClassName.Contains(".");
        }

        // False cuts at the last dot, turning "Map.Entry" into "Map". True appends ".InnerClass",
        // and on a null ClassName that leaves ".InnerClass" alone.
        set
        {
            bool alreadyNesting 
              = !string.IsNullOrEmpty(ClassName) && ClassName.Contains(".");

            if (alreadyNesting == value)
                return;

            if (!value)
            {
                // Trim the last nested part -- to "shave that nesting off".

                int lastDot = ClassName.LastIndexOf('.');
                if (lastDot >= 0)
                    ClassName = ClassName.Substring(0, lastDot);
            }
            else
            {
                // Add a placeholder inner name - and you'll be nesting-named.

                ClassName += ".InnerClass";
            }
        }
    }
    
    #endregion of Properties

    #region Fields

    private string className;

    /// <summary>
    /// OBJECT_NAME and JAVA_LANG_PACKAGE are const and inlined, so OBJECT sees them even though it
    /// is declared first. As static readonly fields they would still be null here.
    /// </summary>
    public static readonly ClassKey OBJECT = new ClassKey(OBJECT_NAME, JAVA_LANG_PACKAGE);
    private const string OBJECT_NAME = "Object";
    private const string JAVA_LANG_PACKAGE = "java.lang";
    #endregion // Fields
  }
}
