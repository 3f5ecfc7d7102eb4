/*
 * Lazily creates one shared instance per library type T through Activator, which also allows
 * non-public constructors. ResetInstance drops it so the next Instance read builds a fresh one.
 */
using System;

namespace RENSAREN.CLSJVM.RefResolution
{
    // Singleton pattern using Template-based approach
    public static class CodeAssetsLibrarySingleton<T> where T : CodeAssetsLibrary
    {
        private static T instance = null;

        public static void ResetInstance()
        {
            CodeAssetsLibrarySingleton<T>.instance = null;
        }

        public static T GetNewInstance()
        {
            // Always builds a separate instance and leaves the shared one untouched.
            return Activator.CreateInstance(typeof(T), true) as T;
        }

        public static T Instance
        {
          get
          {
              if (CodeAssetsLibrarySingleton<T>.instance == null)
              {
                  CodeAssetsLibrarySingleton<T>.instance = Activator.CreateInstance(typeof(T), true) as T;
              }
              return CodeAssetsLibrarySingleton<T>.instance;
            }
        }
    }
}
