/*
 * Builds the Java test data once for every test class in the "Java" collection and deletes it on
 * Dispose. The constructor finds javac, derives the JDK folder from it and creates a fresh
 * temporary Root. It then runs javac, jar and jimage in order (each jar step needs its javac
 * output) and ends by joining the classpath. Run fails with the tool's error text whenever a tool
 * exits with a non-zero code.
 */
using System;
using System.Diagnostics;
using System.IO;
using RENSAREN.CLSJVM.RefResolution;
using Xunit;

namespace RENSAREN.CLSJVM.Tests
{
    /// <summary>
    /// Compiles the Java sources under java/ with javac: shapes and calls into a
    /// class folder (with -g), tools into lib/tools.jar (with -parameters), extra
    /// into libs/extra.jar (reached through the wildcard libs/*); and takes the
    /// JDK's java.lang classes, java.io.Serializable and java.util.Locale with jimage.
    /// </summary>
    public class JavaFixture : IDisposable
    {
        public JavaFixture()
        {
            string sources = Path.Combine(AppContext.BaseDirectory, "java");
            FileSystemInfo javac = new FileInfo(Which("javac"));
            // javac is often a symbolic link. ResolveLinkTarget(true) follows it to the final
            // file, or returns null when it is not a link, and the two GetDirectoryName calls then
            // strip "javac" and "bin".
            string jdk = Path.GetDirectoryName(Path.GetDirectoryName((javac.ResolveLinkTarget(true) ?? javac).FullName));

            Root = Directory.CreateTempSubdirectory("clsjvm-").FullName;
            ClassFolder = Path.Combine(Root, "classes");
            JarFile = Path.Combine(Root, "lib", "tools.jar");
            JdkFolder = Path.Combine(Root, "jdk", "java.base");
            // jar cf writes into lib and libs, and neither of those folders is created by any of
            // the tool steps.
            Directory.CreateDirectory(Path.Combine(Root, "lib"));
            Directory.CreateDirectory(Path.Combine(Root, "libs"));

            Run(jdk, "javac", "-g", "-d", ClassFolder, Path.Combine(sources, "shapes", "*.java"), Path.Combine(sources, "calls", "*.java"));
            Run(jdk, "javac", "-parameters", "-d", Path.Combine(Root, "tools"), Path.Combine(sources, "tools", "Counter.java"));
            // -C switches into the tools output folder, so the jar stores classes under their
            // package paths, such as tools/Counter.class.
            Run(jdk, "jar", "cf", JarFile, "-C", Path.Combine(Root, "tools"), ".");
            Run(jdk, "javac", "-d", Path.Combine(Root, "extra"), Path.Combine(sources, "extra", "Extra.java"));
            Run(jdk, "jar", "cf", Path.Combine(Root, "libs", "extra.jar"), "-C", Path.Combine(Root, "extra"), ".");
            // This extracts classes from the JDK's lib/modules into Root/jdk/java.base, which is
            // JdkFolder. [A-Za-z]+ keeps only top-level java.lang classes, leaving out nested ($)
            // classes and subpackages.
            Run(jdk, "jimage", "extract", "--include", @"regex:/java\.base/java/(lang/[A-Za-z]+|io/Serializable|util/Locale)\.class",
                "--dir", Path.Combine(Root, "jdk"), Path.Combine(jdk, "lib", "modules"));

            // Classpath order: class folder, jar, libs wildcard, then the JDK classes.
            Classpath = string.Join(Path.PathSeparator, ClassFolder, JarFile, Path.Combine(Root, "libs", "*"), JdkFolder);
        }

        public string Root { get; }

        public string ClassFolder { get; }

        public string JarFile { get; }

        public string JdkFolder { get; }

        /// <summary>
        /// The class folder, the jar, the libs/* wildcard and the JDK classes.
        /// </summary>
        public string Classpath { get; }

        /// <summary>
        /// The library as a caller gets it, initialized on the given classpath (by default all of the above).
        /// </summary>
        public CodeAssetsLibrary NewLibrary(string classpath = null, bool verbose = false)
        {
            // Unlike GetNewInstance, which some tests use, this takes Instance and initializes it
            // again on each call.
            CodeAssetsLibrary result = CodeAssetsLibrarySingleton<CodeAssetsLibrary>.Instance;
            result.Initialize(new LibraryConfiguration(classpath ?? Classpath, verbose));
            return result;
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }

        private static string Which(string program)
        {
            string result = null;
            string javaHome = Environment.GetEnvironmentVariable("JAVA_HOME");
            // JAVA_HOME's bin folder comes first, so it wins over a javac found on PATH.
            string path = (string.IsNullOrEmpty(javaHome) ? "" : Path.Combine(javaHome, "bin") + Path.PathSeparator)
                          + Environment.GetEnvironmentVariable("PATH");

            foreach (string folder in path.Split(Path.PathSeparator))
            {
                // The first folder that holds the program wins. Empty entries, such as those from
                // a doubled separator, are skipped.
                if (result == null && folder.Length > 0 && File.Exists(Path.Combine(folder, program)))
                {
                    result = Path.Combine(folder, program);
                }
            }
            return result ?? throw new InvalidOperationException(program + " is not on the PATH: the tests need OpenJDK 17.");
        }

        private static void Run(string jdk, string tool, params string[] arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(Path.Combine(jdk, "bin", tool)) { RedirectStandardError = true };
            foreach (string argument in arguments)
            {
                // Process.Start runs no shell here, so nothing else expands the pattern. Each
                // *.java argument is replaced with every .java file in its folder.
                if (argument.EndsWith("*.java", StringComparison.Ordinal))
                {
                    foreach (string file in Directory.GetFiles(Path.GetDirectoryName(argument), "*.java"))
                    {
                        start.ArgumentList.Add(file);
                    }
                }
                else
                {
                    start.ArgumentList.Add(argument);
                }
            }
            using Process process = Process.Start(start);
            // The error stream is read to the end before WaitForExit, so the tool cannot block on
            // a full stderr pipe while the test waits for it.
            string errors = process.StandardError.ReadToEnd();
            process.WaitForExit();
            if (process.ExitCode != 0)
            {
                throw new InvalidOperationException($"{tool} failed: {errors}");
            }
        }
    }

    /// <summary>
    /// Tests marked [Collection("Java")] share one JavaFixture, which is built once and disposed
    /// after all of them finish.
    /// </summary>
    [CollectionDefinition("Java")]
    public class JavaCollection : ICollectionFixture<JavaFixture>
    {
    }
}
