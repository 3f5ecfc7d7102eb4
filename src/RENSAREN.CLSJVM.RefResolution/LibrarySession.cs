/*
 * Holds one resolution session: dictionaries of resolved classes, fields and methods keyed by
 * their keys, plus a private BinaryClassAssetManager that is separate from that class's static
 * shared instance. Both ResetSession overloads clear the dictionaries and rebuild the locator,
 * which also empties the class-file cache. RedefineClasspath rebuilds only the locator.
 */
using System.Collections.Generic;

namespace RENSAREN.CLSJVM.RefResolution
{

    /// <summary>
    /// A LibrarySession stores machine resources for a session including
    /// classes, fields, and methods.
    /// </summary>
    public class LibrarySession
    {
        private readonly Dictionary<ClassKey, ClassData> classes;
        private readonly Dictionary<FieldKey, FieldData> fields;
        private readonly Dictionary<MethodKey, MethodData> methods;

        private readonly BinaryClassAssetManager binaryClassAssetManager;

        public LibrarySession(string classpath)
        {
            Classpath = classpath;
            classes = new Dictionary<ClassKey, ClassData>();
            fields = new Dictionary<FieldKey, FieldData>();
            methods = new Dictionary<MethodKey, MethodData>();
            binaryClassAssetManager = new BinaryClassAssetManager(classpath);
        }

        /// <summary>
        /// Entries already resolved from the old classpath stay in the three dictionaries.
        /// </summary>
        public void RedefineClasspath(string classpath)
        {
            Classpath = classpath;
            binaryClassAssetManager.RecreateLocator(classpath);
        }

        /// <summary>
        /// Keeps the current classpath but discards every resolved entry and cached class file.
        /// </summary>
        public void ResetSession()
        {
            classes.Clear();
            fields.Clear();
            methods.Clear();
            binaryClassAssetManager.RecreateLocator(Classpath);
        }

        public void ResetSession(string classpath)
        {
            Classpath = classpath;
            classes.Clear();
            fields.Clear();
            methods.Clear();
            binaryClassAssetManager.RecreateLocator(classpath);
        }

        // Indicates current classpath
        public string Classpath
        {
            get; private set;
        }

        public BinaryClassAssetManager ClassManager
        {
            get
            {
                return binaryClassAssetManager;
            }
        }

        /// <summary>
        /// The dictionary is returned directly, so callers add to and read from the session's own
        /// store.
        /// </summary>
        public Dictionary<ClassKey, ClassData> Classes
        {
            get
            {
                return classes;
            }
        }

        public Dictionary<FieldKey, FieldData> Fields
        {
            get
            {
                return fields;
            }
        }

        public Dictionary<MethodKey, MethodData> Methods
        {
            get
            {
                return methods;
            }
        }
    }
}
