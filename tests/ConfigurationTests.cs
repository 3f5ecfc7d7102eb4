using RENSAREN.CLSJVM.RefResolution;
using Xunit;

namespace RENSAREN.CLSJVM.Tests
{
    /// <summary>
    /// Job 1: configuring the library on a classpath.
    /// </summary>
    [Collection("Java")]
    public class ConfigurationTests(JavaFixture java)
    {
        [Fact]
        public void ResetOnANewClasspathForgetsTheOldClasspathsClasses()
        {
            CodeAssetsLibrary library = java.NewLibrary();
            Assert.Equal(QueryResult.Success, library.FindClass(new ClassCriteria("tools.Counter")).Result);
            Assert.Equal(QueryResult.Success, library.FindClass(new ClassCriteria("shapes.Circle")).Result);

            library.Reinitialize(new LibraryConfiguration(java.ClassFolder, false));
            Assert.Equal(QueryResult.NotFound, library.FindClass(new ClassCriteria("tools.Counter")).Result);
            Assert.Equal(QueryResult.Success, library.FindClass(new ClassCriteria("shapes.Circle")).Result);

            library.ResetSession(java.JarFile);
            Assert.Equal(QueryResult.NotFound, library.FindClass(new ClassCriteria("shapes.Circle")).Result);
            Assert.Equal(QueryResult.Success, library.FindClass(new ClassCriteria("tools.Counter")).Result);
        }
    }
}
