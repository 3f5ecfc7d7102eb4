/*
 * Checks classpaths built from Eclipse .classpath files. One test saves an entry and loads it
 * back, and shows that a handler with no entries yields ".". The other test loads a hand-written
 * file whose relative and absolute paths must become platform paths that a library can search.
 */
using System.IO;
using RENSAREN.CLSJVM.RefResolution;
using Xunit;

namespace RENSAREN.CLSJVM.Tests
{
    /// <summary>
    /// A classpath built from an Eclipse .classpath file.
    /// </summary>
    [Collection("Java")]
    public class EclipseClassPathTests(JavaFixture java)
    {
        [Fact]
        public void SavedEntriesLoadBackAndNoEntriesGiveTheCurrentFolder()
        {
            string file = Path.Combine(java.Root, "saved.classpath");
            EclipseClassPathHandler handler = new EclipseClassPathHandler();
            handler.Add(new EclipseClassPathEntry() { Kind = "lib", Path = "lib/tools.jar" });
            handler.Save(file);

            // Assert.Single fails unless exactly the one saved entry is loaded back.
            EclipseClassPathEntry entry = Assert.Single(EclipseClassPathHandler.LoadAsXML(file).Entries);
            Assert.Equal("lib", entry.Kind);
            Assert.Equal("lib/tools.jar", entry.Path);
            Assert.Equal(".", new EclipseClassPathHandler().Classpath);
        }

        [Fact]
        public void EntriesUseThisPlatformsPathsAndTheirClassesAreFound()
        {
            string file = Path.Combine(java.Root, ".classpath");
            File.WriteAllText(file,
                "<classpath>\n" +
                "  <classpathentry kind=\"lib\" path=\"lib/tools.jar\"/>\n" +
                $"  <classpathentry kind=\"lib\" path=\"{java.ClassFolder.Replace('\\', '/')}\"/>\n" +
                "</classpath>\n");
            EclipseClassPathHandler handler = new EclipseClassPathHandler();
            // Relative entries such as lib/tools.jar resolve against the project directory, which
            // gives java.JarFile (Root/lib/tools.jar). Here it is set before Load.
            handler.ProjectDirectory = new FileSystemItem(java.Root);
            handler.Load(file);

            // The entries are joined in file order with the platform's path separator.
            Assert.Equal(java.JarFile + Path.PathSeparator + java.ClassFolder, handler.Classpath);
            CodeAssetsLibrary library = java.NewLibrary(handler.Classpath);
            Assert.Equal(QueryResult.Success, library.FindClass(new ClassCriteria("tools.Counter")).Result);
            Assert.Equal(QueryResult.Success, library.FindClass(new ClassCriteria("shapes.Circle")).Result);
        }
    }
}
