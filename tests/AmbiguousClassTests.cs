/*
 * Checks how AmbiguousClassCriteria resolves a simple class name against a list of candidate
 * packages: for classes on the fixture's classpath, for classes registered by hand, and for inner
 * and anonymous classes. Each test asks the fixture for a library and queries it only through
 * FindClass.
 */
using System.Collections.Generic;
using RENSAREN.CLSJVM.RefResolution;
using Xunit;

namespace RENSAREN.CLSJVM.Tests
{
    /// <summary>
    /// A simple class name resolved across candidate packages.
    /// </summary>
    [Collection("Java")]
    public class AmbiguousClassTests(JavaFixture java)
    {
        [Fact]
        public void SimpleNameIsFoundInTheFirstCandidatePackageThatHoldsIt()
        {
            CodeAssetsLibrary library = java.NewLibrary();
            List<string> packages = new List<string>() { "java.util", "shapes", "tools" };

            // java.util comes first in the list, yet the result is shapes.Circle, so a package
            // that lacks the name is passed over and the search goes on.
            FindResults<ClassData> circle = library.FindClass(new AmbiguousClassCriteria(packages, "Circle"));
            Assert.Equal(QueryResult.Success, circle.Result);
            Assert.Equal("shapes.Circle", circle.Data.FullClassName);

            // When no candidate package holds the name, the result is NotFound, yet Data is still
            // a ClassData, whose full name is the bare simple name.
            FindResults<ClassData> square = library.FindClass(new AmbiguousClassCriteria(packages, "Square"));
            Assert.Equal(QueryResult.NotFound, square.Result);
            Assert.Equal("Square", square.Data.FullClassName);
        }

        [Fact]
        public void RegisteredInnerAndAnonymousClassesAreFound()
        {
            CodeAssetsLibrary library = java.NewLibrary();
            // The flags are set directly on these instances; Assert.Same below requires that the
            // very objects registered come back, not copies.
            ClassData inner = new ClassData("p.Outer.Inner", innerNamedClass: true);
            ClassData anonymous = new ClassData("p.Outer.1", anonymousClass: true);
            library.RegisterClass(inner);
            library.RegisterClass(anonymous);

            // Package q comes first and has no Outer, so the match comes from p; the outer and
            // inner simple names are passed separately.
            FindResults<ClassData> foundInner = library.FindClass(AmbiguousClassCriteria.ForInnerClass(new List<string>() { "q", "p" }, "Outer", "Inner"));
            Assert.Equal(QueryResult.Success, foundInner.Result);
            Assert.Same(inner, foundInner.Data);

            // The number 1 is the one that the registered name p.Outer.1 ends with.
            FindResults<ClassData> foundAnonymous = library.FindClass(AmbiguousClassCriteria.ForAnonymousClass(new List<string>() { "p" }, "Outer", 1));
            Assert.Equal(QueryResult.Success, foundAnonymous.Result);
            Assert.Same(anonymous, foundAnonymous.Data);
        }

        [Fact]
        public void CompiledInnerAndAnonymousClassesAreFoundAndMarked()
        {
            CodeAssetsLibrary library = java.NewLibrary();
            List<string> packages = new List<string>() { "shapes" };

            // Classes read from the classpath get InnerNamedClass or AnonymousClass set, while the
            // plain Outer gets neither, as asserted at the end.
            FindResults<ClassData> inner = library.FindClass(AmbiguousClassCriteria.ForInnerClass(packages, "Outer", "Inner"));
            Assert.Equal(QueryResult.Success, inner.Result);
            Assert.True(inner.Data.InnerNamedClass);

            FindResults<ClassData> anonymous = library.FindClass(AmbiguousClassCriteria.ForAnonymousClass(packages, "Outer", 1));
            Assert.Equal(QueryResult.Success, anonymous.Result);
            Assert.True(anonymous.Data.AnonymousClass);

            FindResults<ClassData> outer = library.FindClass(new AmbiguousClassCriteria(packages, "Outer"));
            Assert.False(outer.Data.InnerNamedClass || outer.Data.AnonymousClass);
        }
    }
}
