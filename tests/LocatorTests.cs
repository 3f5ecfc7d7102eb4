/*
 * Checks how the classpath locator turns short class names into full ones, through import lists,
 * using lists or a single namespace, and how it finds the container and raw bytes of a class. Each
 * test takes the locator from a freshly initialized library's ClassManager.
 */
using System.Collections.Generic;
using System.IO;
using RENSAREN.CLSJVM.RefResolution;
using Xunit;

namespace RENSAREN.CLSJVM.Tests
{
    /// <summary>
    /// Short class names expanded to full ones on the classpath's folders and jars.
    /// </summary>
    [Collection("Java")]
    public class LocatorTests(JavaFixture java)
    {
        [Fact]
        public void ShortNamesExpandThroughImportsUsingsAndNamespaces()
        {
            ClassPathProcessor locator = java.NewLibrary().ClassManager.Locator;

            // Imports are tried in turn: java.util.* has no Circle, so the single import
            // shapes.Circle supplies it.
            Assert.Equal("shapes.Circle", locator.ExpandNameViaImports("Circle", new List<object>() { "java.util.*", "shapes.Circle" }));
            Assert.Equal("tools.Counter", locator.ExpandNameViaImports("Counter", new List<object>() { "shapes.*", "tools.*" }));
            // Neither the single import nor shapes.* covers Square, so the result is null.
            Assert.Null(locator.ExpandNameViaImports("Square", new List<object>() { "shapes.Circle", "shapes.*" }));
            Assert.Equal("tools.Counter", locator.ExpandNameViaUsing("Counter", new List<object>() { "shapes", "tools" }));
            Assert.Equal("shapes.Circle", locator.ExpandNameUsingNamespace("Circle", "shapes"));
            Assert.Null(locator.ExpandNameUsingNamespace("Circle", "tools"));
        }

        [Fact]
        public void SingleImportNamesOnlyItsOwnClass()
        {
            ClassPathProcessor locator = java.NewLibrary().ClassManager.Locator;

            // The single import RuntimeException names only its own class, so Exception is found
            // through java.lang.*.
            Assert.Equal("java.lang.Exception", locator.ExpandNameViaImports("Exception", new List<object>() { "java.lang.RuntimeException", "java.lang.*" }));
        }

        [Fact]
        public void ContainersHoldTheClassData()
        {
            ClassPathProcessor locator = java.NewLibrary().ClassManager.Locator;

            // A class inside a jar reports the jar's path as its container.
            Assert.Equal(java.JarFile, locator.FindContainer("tools.Counter"));
            Assert.True(locator.Contains("shapes.Circle"));
            using Stream stream = locator.GetInputStream("tools.Counter");
            // 0xCA is the first byte of the class-file magic number 0xCAFEBABE.
            Assert.Equal(0xCA, stream.ReadByte());
            // A missing class throws JVMIOException instead of returning an empty stream.
            Assert.Throws<JVMIOException>(() => locator.GetInputStream("shapes.Square"));
        }
    }
}
