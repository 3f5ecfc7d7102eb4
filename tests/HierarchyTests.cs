/*
 * Checks class hierarchies built from both registered and compiled classes: superclass chains and
 * their ceiling, directly declared interfaces, methods gathered from superclasses, and lookups of
 * unknown classes. A registered class can name a compiled superclass or interface through a
 * ClassKey, and the hierarchy queries follow that link into the classpath.
 */
using System.Collections.Generic;
using System.Text;
using RENSAREN.CLSJVM.RefResolution;
using Xunit;

namespace RENSAREN.CLSJVM.Tests
{
    /// <summary>
    /// A class's hierarchy, for registered and compiled classes.
    /// </summary>
    [Collection("Java")]
    public class HierarchyTests(JavaFixture java)
    {
        [Fact]
        public void AncestorsRunUpToTheCeilingClass()
        {
            CodeAssetsLibrary library = java.NewLibrary();
            // ClassKey takes the simple name first and then the package, so this gives app.Square
            // the superclass shapes.Shape.
            library.RegisterClass(new ClassData("app.Square", MemberAccessModifiers.Public, null, superclass: new ClassKey("Shape", "shapes")));

            Assert.Equal("shapes.Shape", library.FindSuperClass("shapes.Circle"));
            // java.lang.Object has no superclass, so the result is null and no exception is
            // thrown.
            Assert.Null(library.FindSuperClass("java.lang.Object"));
            // The list starts with the class itself and climbs to java.lang.Object, crossing from
            // the registered app.Square into compiled classes.
            Assert.Equal(new List<string>() { "app.Square", "shapes.Shape", "java.lang.Object" }, library.FindAncesters("app.Square"));
            Assert.True(library.IsInstanceOf("shapes.Circle", "shapes.Shape"));
            Assert.False(library.IsInstanceOf("shapes.Shape", "shapes.Circle"));

            CodeAssetsLibrary ceiling = CodeAssetsLibrarySingleton<CodeAssetsLibrary>.GetNewInstance();
            ceiling.Initialize(new LibraryConfiguration(java.Classpath, false));
            ceiling.CeilingClassName = "shapes.Shape";
            // With CeilingClassName set to shapes.Shape, the chain stops at Shape and includes it,
            // instead of running on to java.lang.Object.
            Assert.Equal(new List<string>() { "shapes.Circle", "shapes.Shape" }, ceiling.FindAncesters("shapes.Circle"));
        }

        [Fact]
        public void DeclaredInterfacesAreReported()
        {
            CodeAssetsLibrary library = java.NewLibrary();
            library.RegisterClass(new ClassData("app.Task", MemberAccessModifiers.Public,
                new List<ClassKey>() { new ClassKey("Runnable", "java.lang") }));
            StringBuilder found = new StringBuilder();

            Assert.Equal(new List<string>() { "shapes.Named" }, library.FindImplementedInterfaces("shapes.Shape"));
            // Only interfaces a class declares itself are listed: Circle extends Shape, which
            // declares Named, and Circle's list is still empty.
            Assert.Empty(library.FindImplementedInterfaces("shapes.Circle"));
            Assert.True(library.IsImplemented("app.Task", "java.lang.Runnable"));
            // With several names, one match is enough, and the StringBuilder receives the name
            // that matched (Named), not java.lang.Runnable.
            Assert.True(library.IsImplemented("shapes.Shape", new[] { "java.lang.Runnable", "shapes.Named" }, found));
            Assert.Equal("shapes.Named", found.ToString());
            Assert.True(library.IsClassInterface("shapes.Named"));
            Assert.False(library.IsClassInterface("shapes.Shape"));
        }

        [Fact]
        public void ClassMethodsIncludeThoseOfSuperClasses()
        {
            CodeAssetsLibrary library = java.NewLibrary();
            ClassData square = new ClassData("app.Square", MemberAccessModifiers.Public, superclass: new ClassKey("Shape", "shapes"));
            library.RegisterClass(square);
            library.RegisterMethod(new MethodData("area", square, "double", MemberAccessModifiers.Public, false, false, null));

            List<MethodData> area = library.GetClassMethods("app.Square", "area");

            // Square's own area and the abstract area inherited from shapes.Shape are both
            // returned.
            Assert.Equal(2, area.Count);
            Assert.Contains(area, method => method.HostClass.FullClassName == "shapes.Shape" && method.Modifiers.HasFlag(MemberAccessModifiers.Abstract));
            // No constructor was registered for Square, but one is still reported.
            Assert.Single(library.GetClassMethods("app.Square", "Square"), method => method.IsConstructor);
            List<MethodData> scale = library.GetClassMethods("shapes.Circle", "scale");
            // Circle's two scale overloads must not compare as equal.
            Assert.NotEqual(0, scale[0].CompareTo(scale[1]));
        }

        [Fact]
        public void UnknownClassesDoNotExist()
        {
            CodeAssetsLibrary library = java.NewLibrary();

            Assert.True(library.ClassExists("shapes.Circle"));
            Assert.False(library.ClassExists("shapes.Square"));
            // ClassExists answers false for an unknown class, while FindSuperClass throws
            // ClassNotFoundException for the same name.
            Assert.Throws<ClassNotFoundException>(() => library.FindSuperClass("shapes.Square"));
        }
    }
}
