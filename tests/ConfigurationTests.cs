/*
 * Checks how a library is set up on a classpath and what each setup call leaves behind: classes
 * found through a folder, a jar and a wildcard, jars under JAVA_HOME's lib folder, the events and
 * messages raised on initializing, what ResetSession forgets, and which configurations are
 * refused. Most tests take the library from the fixture's NewLibrary, which initializes it again
 * on every call. The tests that count events or feed bad input use GetNewInstance instead.
 */
using System;
using System.Collections.Generic;
using RENSAREN.CLSJVM.RefResolution;
using Xunit;

namespace RENSAREN.CLSJVM.Tests
{
    /// <summary>
    /// Configuring the library on a classpath.
    /// </summary>
    [Collection("Java")]
    public class ConfigurationTests(JavaFixture java)
    {
        [Fact]
        public void InitializeFindsClassesOfAFolderAJarAndAWildcard()
        {
            CodeAssetsLibrary library = java.NewLibrary();

            Assert.Equal(QueryResult.Success, library.FindClass(new ClassCriteria("shapes.Circle")).Result);
            Assert.Equal(QueryResult.Success, library.FindClass(new ClassCriteria("tools.Counter")).Result);
            Assert.Equal(QueryResult.Success, library.FindClass(new ClassCriteria("extra.Extra")).Result);
        }

        [Fact]
        public void JarsInTheJavaHomeLibFolderAreOnTheClasspath()
        {
            // The variable is process-wide and the fixture's Which also reads it, so the old value
            // is kept here and put back in finally.
            string javaHome = Environment.GetEnvironmentVariable("JAVA_HOME");
            try
            {
                // The fixture's Root holds lib/tools.jar, so tools.Counter can only come from
                // JAVA_HOME's lib folder, because the classpath given is just the class folder.
                Environment.SetEnvironmentVariable("JAVA_HOME", java.Root);
                CodeAssetsLibrary library = java.NewLibrary(java.ClassFolder);

                Assert.Equal(QueryResult.Success, library.FindClass(new ClassCriteria("tools.Counter")).Result);
            }
            finally
            {
                Environment.SetEnvironmentVariable("JAVA_HOME", javaHome);
            }
        }

        [Fact]
        public void StateChangesAndOnlyWantedVerboseMessagesAreRaised()
        {
            CodeAssetsLibrary library = CodeAssetsLibrarySingleton<CodeAssetsLibrary>.GetNewInstance();
            List<string> events = new List<string>();
            List<CodeAssetLibraryMessageType> messages = new List<CodeAssetLibraryMessageType>();
            // Each event is recorded as "EventType Phase" in the order it is raised.
            library.LibraryStateChanged += (sender, change) => events.Add(change.EventType + " " + change.Phase);
            library.CodeLibraryMessage += (sender, message) => messages.Add(message.Type);

            library.Initialize(new LibraryConfiguration(java.ClassFolder, false));
            Assert.Equal(new[] { "LibraryInitialized Before", "LibraryInitialized After" }, events);
            // With verbose false, initializing raises no message at all.
            Assert.Empty(messages);

            library.Reinitialize(new LibraryConfiguration(java.ClassFolder, true));
            // Entries 0 and 1 come from Initialize, so the fourth entry is the After event of
            // Reinitialize.
            Assert.Equal("LibraryReinitialized After", events[3]);
            Assert.Contains(CodeAssetLibraryMessageType.Verbose, messages);
        }

        [Fact]
        public void ResetSessionForgetsRegisteredClasses()
        {
            CodeAssetsLibrary library = java.NewLibrary();
            library.RegisterClass(new ClassData("app.Main"));

            // ResetSession without arguments keeps the classpath but drops classes registered
            // through RegisterClass.
            library.ResetSession();

            Assert.Equal(QueryResult.NotFound, library.FindClass(new ClassCriteria("app.Main")).Result);
        }

        [Fact]
        public void ResetOnANewClasspathForgetsTheOldClasspathsClasses()
        {
            CodeAssetsLibrary library = java.NewLibrary();
            Assert.Equal(QueryResult.Success, library.FindClass(new ClassCriteria("tools.Counter")).Result);
            Assert.Equal(QueryResult.Success, library.FindClass(new ClassCriteria("shapes.Circle")).Result);

            // Reinitializing on the class folder alone removes the jar, so Counter is no longer
            // found.
            library.Reinitialize(new LibraryConfiguration(java.ClassFolder, false));
            Assert.Equal(QueryResult.NotFound, library.FindClass(new ClassCriteria("tools.Counter")).Result);
            Assert.Equal(QueryResult.Success, library.FindClass(new ClassCriteria("shapes.Circle")).Result);

            // Passing the jar makes it the only classpath, which reverses the result of the
            // previous two lookups.
            library.ResetSession(java.JarFile);
            Assert.Equal(QueryResult.NotFound, library.FindClass(new ClassCriteria("shapes.Circle")).Result);
            Assert.Equal(QueryResult.Success, library.FindClass(new ClassCriteria("tools.Counter")).Result);
        }

        [Fact]
        public void BadConfigurationsAreRefused()
        {
            CodeAssetsLibrary library = CodeAssetsLibrarySingleton<CodeAssetsLibrary>.GetNewInstance();

            Assert.Throws<ArgumentNullException>(() => library.Initialize(null));
            // A null object and a null classpath both give ArgumentNullException, while the
            // malformed entries below give ArgumentException: a trailing colon and space, a NUL
            // character, and a file that is neither a folder nor a jar.
            Assert.Throws<ArgumentNullException>(() => library.Initialize(new LibraryConfiguration(null, false)));
            Assert.Throws<ArgumentException>(() => library.Initialize(new LibraryConfiguration(java.ClassFolder + ": ", false)));
            Assert.Throws<ArgumentException>(() => library.Initialize(new LibraryConfiguration("lib/a\0.jar", false)));
            Assert.Throws<ArgumentException>(() => library.Initialize(new LibraryConfiguration("notes.txt", false)));
        }
    }
}
