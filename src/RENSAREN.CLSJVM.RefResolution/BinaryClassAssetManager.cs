/*
 * Keeps a classpath locator and a per-name cache of parsed class files, and exposes one shared
 * static instance of it. InitializeClassPath replaces that instance only when there is none yet or
 * the classpath string differs, while ResetClassPath always replaces it. GetInstance must come
 * after one of the two. LoadClass serves cached entries without I/O, and otherwise reads the
 * locator's stream fully into memory, wraps it in BinaryClassData and caches it. RecreateLocator
 * swaps the locator and empties the cache together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RENSAREN.CLSJVM.LookingGlass;

namespace RENSAREN.CLSJVM.RefResolution
{
    /// <summary>
    /// Loads and stores binary class assets in-memory for rapid access.
    /// </summary>
    public class BinaryClassAssetManager
    {
        private ClassPathProcessor locator;
        private Dictionary<string, BinaryClassData> ccache = new Dictionary<string, BinaryClassData>();
        private static BinaryClassAssetManager singleton;
        private static string currentClasspath;

        public static void InitializeClassPath(string classpath)
        {
            // Example: a second call with the same classpath keeps the existing instance and its
            // cache, but a call with a different classpath builds a new instance and drops every
            // cached class. Two null classpaths compare equal here.
            if (singleton == null || !string.Equals(currentClasspath, classpath, StringComparison.Ordinal))
            {
                singleton = new BinaryClassAssetManager(classpath);
                currentClasspath = classpath;
            }
        }
        /// <summary>
        /// Replaces the instance even when the classpath is unchanged, so the class cache always
        /// starts empty.
        /// </summary>
        public static void ResetClassPath(string classpath)
        {
            singleton = new BinaryClassAssetManager(classpath);
            currentClasspath = classpath;
        }
        public static BinaryClassAssetManager GetInstance()
        {
            if (singleton == null)
            {
                throw new InvalidOperationException("The InitializeClassPath(classpath) method must be invoked before GetInstance().");
            }
            return singleton;
        }

        /// <summary>
        /// Only asks the locator whether a container holds the class; nothing is read or cached.
        /// </summary>
        public bool Exists(string className)
        {
            bool response = false;
            response = locator.Contains(className);
            return response;
        }

        /// <summary>
        /// With except true, a missing class raises ClassNotFoundException; with except false it
        /// returns null. Only a JVMIOException from GetInputStream is translated this way.
        /// </summary>
        public BinaryClassData LoadClass(string className, bool except = true)
        {
            BinaryClassData data = null;
            Stream stream = null;

            MemoryStream byteStream = new MemoryStream();
            byte[] buffer = new byte[8192];
            int count = 0;

            // fetch cached version if exists
            if (ccache.ContainsKey(className))
            {
                return ccache[className];
            }

            try
            {
                stream = locator.GetInputStream(className);
            }
            catch (JVMIOException e)
            {
                if (except)
                {
                    throw new ClassNotFoundException("Class could not be found.", e);
                }
                return null;
            }

            // Reads 8 KB chunks until Read returns 0, because a single Read may return fewer bytes
            // than the class file holds.
            while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                byteStream.Write(buffer, 0, count);
            }
            stream.Close();

            // The BinaryClassData constructor parses the bytes here, so parsing finishes before
            // anything is cached.
            data = new BinaryClassData(className, byteStream.ToArray(), this);
            byteStream.Close();

            // cache class for future accesses
            ccache[className] = data;

            return data;
        }

        public ClassPathProcessor Locator
        {
            get
            {
                return this.locator;
            }
        }

        internal BinaryClassAssetManager(string classpath)
        {
            locator = new ClassPathProcessor(classpath);
        }

        /// <summary>
        /// The cache is cleared together with the locator so that classes read from the old
        /// classpath are not served.
        /// </summary>
        internal void RecreateLocator(string classpath)
        {
            locator = new ClassPathProcessor(classpath);
            ccache.Clear();
        }

    }
}
