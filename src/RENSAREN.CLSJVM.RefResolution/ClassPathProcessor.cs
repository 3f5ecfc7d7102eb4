/*
 * Maps dotted Java class names to the directory or jar that holds their .class file, and opens a
 * stream to those bytes. Jars from JAVA_HOME/lib that pass SysJarFilter are registered during
 * construction, ahead of the classpath's own entries. FindContainer searches every directory
 * before any jar, takes the first hit and memoizes it. GetInputStream keeps the archive behind a
 * returned jar entry stream open until the next GetInputStream or Close, so only one such stream
 * is usable at a time. The Expand methods turn short names into qualified ones by probing
 * FindContainer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.IO.Compression;

namespace RENSAREN.CLSJVM.RefResolution
{
    public class ClassPathProcessor
    {

        private readonly List<string> jarFiles = new List<string>();
        private readonly List<string> directories = new List<string>();

        /// <summary>
        /// Only successful lookups are stored, so a missing class is searched for again on each
        /// request; the map is never cleared within an instance.
        /// </summary>
        private readonly Dictionary<String, String> containers = new Dictionary<String, String>(); // hash table of class file locations

        private String javaHome;

        /// <summary>
        /// The archive backing the last jar entry stream handed out, kept open because that stream
        /// reads through it.
        /// </summary>
        private ZipArchive CurrentZipFile;

        /// <summary>
        /// A null classpath leaves only the system jars to search.
        /// </summary>
        internal ClassPathProcessor(string primedClassPath)
        {
            SetUp();
            if (primedClassPath != null)
            {
                LoadClassPath(primedClassPath);
            }
        }

        public virtual void SetUp()
        {
            // When JAVA_HOME is unset or empty, no system jars are added.
            javaHome = GetJavaHome();
            if (!string.IsNullOrEmpty(javaHome))
            {
                LoadSystemJars(javaHome);    //Load system jars into class tree
            }
        }

        private void LoadSystemJars(String javaHome)
        {
            string lib_directory = javaHome + FileSystemItem.Separator + "lib";
            FileSystemItem dir = new FileSystemItem(lib_directory);
            // Only listed files that exist are added, by their full path.
            foreach (string extLibName in dir.List(new SysJarFilter()))
            {
                FileInfo file = new FileInfo(extLibName);
                if (file.Exists)
                {
                    jarFiles.Add(file.FullName);
                }
            }
        }
        /// <summary>
        /// Example: ("List", "java.util") returns "java.util.List" if a container holds it, and
        /// null otherwise.
        /// </summary>
        public virtual String ExpandNameUsingNamespace(String className, String namespaceStr)
        {
            String result = null;
            String testName = null;

            // Java namespaces are always separated with a dot ('.') char.
            testName = namespaceStr+"."+className;

            if (this.FindContainer(testName) != null)
            {
                result = testName;
            }
            return result;
        }

        /// <summary>
        /// A dotted name that is found is returned unchanged. Otherwise the first using entry that
        /// forms a findable name wins, so list order decides ties. Example: "Map.Entry" with
        /// "java.util" probes "java.util.Map.Entry".
        /// </summary>
        public virtual string ExpandNameViaUsing(string className, List<object> usingList)
        {
            string result = null;
            int i = 0;
            string testName = null;

            // Use test only if className is not fully qualified
            if (className.Contains(".") && FindContainer(className) != null)
            {
                return className;
            }
            for (i = 0; i < usingList.Count; i++)
            {
                testName = usingList[i].ToString() + "." + className;
                if (testName != null && FindContainer(testName) != null)
                {
                    result = testName;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// A wildcard import "java.util.*" forms "java.util.List" for "List". A single import wins
        /// only when it ends with ".List". An entry matching neither form re-tests the previous
        /// candidate, which had already failed.
        /// </summary>
        public virtual string ExpandNameViaImports(string className, List<object> importsList)
        {
            string result = null;
            int i = 0;
            string s = null;
            string testName = null;

            // Use test only if className is not fully qualified
            if (className.Contains(".") && FindContainer(className) != null)
            {
                return className;
            }
            for (i = 0; i < importsList.Count; i++)
            {
                s = importsList[i].ToString();
                // if package ends in wildcard..
                if (s.EndsWith("*", StringComparison.Ordinal))
                {
                    testName = s.Substring(0, (s.Length - 1)) + className;
                }
                // if import statement ends with this file name..
                if (s.EndsWith("." + className, StringComparison.Ordinal))
                {
                    testName = s;
                }
                if (testName != null && FindContainer(testName) != null)
                {
                    result = testName;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Disposing the archive invalidates any jar stream returned earlier.
        /// </summary>
        public virtual void Close()
        {
            if (CurrentZipFile != null)
            {
                CurrentZipFile.Dispose();
            }
            CurrentZipFile = null;
        }

        /// <summary>
        /// Splits on the first character of FileSystemItem.PathSeparator. Tokens ending in "*" are
        /// expanded to jars, existing directories are added, and existing files ending in ".jar"
        /// (case-sensitive) are added. Any other token is ignored without error.
        /// </summary>
        public virtual void LoadClassPath(String classPath)
        {
            if (classPath == null)
            {
                return;
            }

            foreach (String token in classPath.Split(FileSystemItem.PathSeparator[0]))
            {
                if (token.EndsWith("*", StringComparison.Ordinal))
                {
                    ExpandWildcardEntry(token);
                    continue;
                }

                if (System.IO.Directory.Exists(token))
                {
                    directories.Add(token);
                }
                if (System.IO.File.Exists(token) && token.EndsWith(".jar", StringComparison.Ordinal))
                {
                    jarFiles.Add(token);
                }
            }
        }

        public virtual bool Contains(String className)
        {
            bool result = false;
            result = this.FindContainer(className) != null;
            return result;
        }

        /// <summary>
        /// Example: "java.lang.String" becomes "java/lang/String.class". Directories are checked
        /// first, then jars in list order, and the first container that holds the file is returned,
        /// or null.
        /// </summary>
        public virtual String FindContainer(String className)
        {
            String result = null;
            int k = 0;
            String entryFilename = null;
            String entry = null;
            if (containers.ContainsKey(className))
            {
                return (containers[className]);
            }
            entryFilename = InternalClassName(className) + ".class";
            k = 0;
            for (; k < directories.Count; k++)
            {
                entry = directories[k];
                if (IsFileContainedByDir(entryFilename, entry))
                {
                    result = entry;
                    break;
                }
            }
            if (result == null)
            {
                k = 0;
                for (; k < jarFiles.Count; k++)
                {
                    entry = jarFiles[k];
                    if (IsFileContainedByZip(entryFilename, entry))
                    {
                        result = entry;
                        break;
                    }
                }
            }
            // Only hits are memoized, so a class that appears later on disk can still be found.
            if (result != null)
            {
                containers[className] = result;
            }
            return result;
        }

        /// <summary>
        /// The caller owns the returned stream. The previous archive is closed first, so an earlier
        /// jar stream stops working once this runs.
        /// </summary>
        public virtual Stream GetInputStream(String className)
        {
            String container = FindContainer(className);
            String entryFilename = InternalClassName(className) + ".class";

            if (container == null)
            {
                throw new JVMIOException("Class data could not be retrieved.");
            }
            Stream data = null;

            Close();
            // Containers ending in .jar or .zip are read as archives; any other container is
            // treated as a directory.
            if (container.EndsWith(".jar", StringComparison.Ordinal) || container.EndsWith(".zip", StringComparison.Ordinal))
            {
                // Not wrapped in using, because the entry stream reads through the archive; it is
                // disposed later by Close.
                var zipFile = new ZipArchive(new FileStream(container, FileMode.Open, FileAccess.Read, FileShare.Read), ZipArchiveMode.Read);
                var fileEntry = zipFile.GetEntry(entryFilename);
                if (fileEntry == null)
                {
                    // Disposed before throwing so the jar's file handle is not kept open.
                    zipFile.Dispose();
                    throw new JVMIOException("Class data could not be retrieved.");
                }

                data = fileEntry.Open();
                CurrentZipFile = zipFile;
            }
            else
            {
                data = new System.IO.FileStream(container + FileSystemItem.Separator + entryFilename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                CurrentZipFile = null;
            }
            return data;
        }

        public static String GetJavaHome()
        {
            return Environment.GetEnvironmentVariable("JAVA_HOME");
        }

        /// <summary>
        /// Only dots are rewritten. Example: "a.B$C" becomes "a/B$C".
        /// </summary>
        private String InternalClassName(String external)
        {
            StringBuilder buffer = new StringBuilder(external);
            int index = 0;

            for (index = 0; index < buffer.Length; index++)
            {
                if (buffer[index] == '.')
                {
                    buffer[index] = '/';
                }
            }
            return buffer.ToString();
        }

        /// <summary>
        /// The existence check is followed by an exact-case walk, so on a case-insensitive file
        /// system "foo/bar.class" does not satisfy a lookup of "foo/Bar.class".
        /// </summary>
        private bool IsFileContainedByDir(String filename, String dir)
        {
            bool result = false;
            FileSystemItem fsi = new FileSystemItem(dir + FileSystemItem.Separator + filename);
            if (fsi.Exists)
            {
                result = IsExactCaseMatch(dir, filename);
            }
            return result;
        }

        /// <summary>
        /// Each segment before the last must match a subdirectory name ordinally, and the last must
        /// match a file name. Example: "java/lang/String.class" needs directory java, then
        /// directory lang, then file String.class.
        /// </summary>
        private bool IsExactCaseMatch(string baseDir, string relativeSlashPath)
        {
            bool result = true;
            string[] segments = relativeSlashPath.Split('/');
            string currentPath = baseDir;
            int i = 0;

            for (i = 0; i < segments.Length && result; i++)
            {
                bool isLast = i == (segments.Length - 1);
                string candidate = null;
                if (!System.IO.Directory.Exists(currentPath))
                {
                    result = false;
                    break;
                }

                candidate = isLast
                    ? FindExactCaseEntry(System.IO.Directory.EnumerateFiles(currentPath), segments[i])
                    : FindExactCaseEntry(System.IO.Directory.EnumerateDirectories(currentPath), segments[i]);

                if (candidate == null)
                {
                    result = false;
                }
                else
                {
                    currentPath = candidate;
                }
            }

            return result;
        }

        private string FindExactCaseEntry(IEnumerable<string> entries, string segment)
        {
            string result = null;

            foreach (string entry in entries)
            {
                if (string.Equals(System.IO.Path.GetFileName(entry), segment, StringComparison.Ordinal))
                {
                    result = entry;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Opens and disposes the archive on every check, so a lookup that misses reopens each jar.
        /// Unreadable or corrupt archives are reported on stderr and counted as not containing the
        /// file, so the search continues.
        /// </summary>
        private bool IsFileContainedByZip(String filename, String zipFile)
        {
            bool result = false;
            // retrieve data
            try
            {
                using (var zip = new ZipArchive(new FileStream(zipFile, FileMode.Open, FileAccess.Read, FileShare.Read), ZipArchiveMode.Read))
                {
                    if (zip.GetEntry(filename) != null)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ze) when (ze is IOException || ze is InvalidDataException || ze is UnauthorizedAccessException)
            {
                Console.Error.WriteLine(ze.StackTrace);
            }
            return result;
        }

        private void ExpandWildcardEntry(String token)
        {
            String baseDir = null;
            String[] jarCandidates = null;
            int k = 0;

            baseDir = token.TrimEnd('*').TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (string.IsNullOrEmpty(baseDir) || !System.IO.Directory.Exists(baseDir))
            {
                return;
            }

            jarCandidates = Directory.GetFiles(baseDir, "*.jar", SearchOption.TopDirectoryOnly);
            for (k = 0; k < jarCandidates.Length; k++)
            {
                if (!jarFiles.Contains(jarCandidates[k]))
                {
                    jarFiles.Add(jarCandidates[k]);
                }
            }
        }
    }
}
