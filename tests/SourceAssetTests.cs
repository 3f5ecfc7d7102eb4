/*
 * Checks classes, fields and methods that a caller registers from source, and finding them again
 * with criteria. The tests cover exact matches, several matches when no types are given, a
 * parameter reached by promotion, a class in the default package with its default constructor, and
 * refused input. Registered assets report AssetOrigin.Source, which keeps them apart from compiled
 * classes on the fixture's classpath.
 */
using System;
using System.Collections.Generic;
using RENSAREN.CLSJVM.RefResolution;
using Xunit;

namespace RENSAREN.CLSJVM.Tests
{
    /// <summary>
    /// Source assets a caller registers, and finding them.
    /// </summary>
    [Collection("Java")]
    public class SourceAssetTests(JavaFixture java)
    {
        /// <summary>
        /// Parameters are named by position, so ("int", "int") gives p0 and p1.
        /// </summary>
        private static List<ParameterData> Parameters(params string[] types)
        {
            List<ParameterData> result = new List<ParameterData>();
            foreach (string type in types)
            {
                result.Add(new ParameterData("p" + result.Count, TypeData.Parse(type)));
            }
            return result;
        }

        /// <summary>
        /// The criteria describe a method of app.Main by name and parameter types only.
        /// </summary>
        private static MethodCriteria Call(string methodName, params string[] types)
        {
            List<ParameterCriteria> parameters = new List<ParameterCriteria>();
            foreach (string type in types)
            {
                parameters.Add(new ParameterCriteria(new TypeCriteria(type)));
            }
            // The parameter list is never null here, even for an empty call, so the query always
            // constrains the parameter count.
            return new MethodCriteria(new ClassCriteria("app.Main"), methodName, parameters);
        }

        [Fact]
        public void RegisteredClassFieldAndMethodAreFound()
        {
            CodeAssetsLibrary library = java.NewLibrary();
            ClassData host = new ClassData("app.Main", MemberAccessModifiers.Public);
            library.RegisterClass(host);
            library.RegisterField(new FieldData(host, "count", MemberAccessModifiers.Private, "int"));
            library.RegisterMethod(new MethodData("run", host, "void", MemberAccessModifiers.Public, false, false, Parameters("java.lang.String")));

            FindResults<ClassData> found = library.FindClass(new ClassCriteria("app.Main"));
            Assert.Equal(QueryResult.Success, found.Result);
            // Assert.Same shows the lookup returns the registered object itself, not a copy.
            Assert.Same(host, found.Data);
            FindResults<FieldData> count = library.FindField(new FieldCriteria(new ClassCriteria("app.Main"), "count", new TypeCriteria("int")));
            Assert.Equal(QueryResult.Success, count.Result);
            // AssetOrigin.Source marks the field as registered, not read from a compiled class.
            Assert.Equal(AssetOrigin.Source, count.Data.AssetOrigin);
            FindResults<MethodData> run = library.FindMethod(Call("run", "java.lang.String"));
            Assert.Equal(QueryResult.Success, run.Result);
            Assert.Equal("run", run.Data.MethodName);
        }

        [Fact]
        public void MembersAskedWithoutTypesMatchEveryCandidate()
        {
            CodeAssetsLibrary library = java.NewLibrary();
            ClassData host = new ClassData("app.Main");
            library.RegisterClass(host);
            library.RegisterField(new FieldData(host, "count", MemberAccessModifiers.None, "int"));
            // A second field with the same name but another type is accepted as well, as are the
            // two run overloads below.
            library.RegisterField(new FieldData(host, "count", MemberAccessModifiers.None, "long"));
            library.RegisterMethod(new MethodData("run", host, "void", MemberAccessModifiers.None, false, false, Parameters("int")));
            library.RegisterMethod(new MethodData("run", host, "void", MemberAccessModifiers.None, false, false, Parameters("int", "int")));

            // With no type given, both fields match, so the result is MultipleMatches rather than
            // one picked at random.
            Assert.Equal(QueryResult.MultipleMatches, library.FindField(new FieldCriteria(new ClassCriteria("app.Main"), "count")).Result);
            // With no parameter criteria, run(int) and run(int, int) both match.
            Assert.Equal(QueryResult.MultipleMatches, library.FindMethod(new MethodCriteria(new ClassCriteria("app.Main"), "run")).Result);
            // Giving a field type narrows the two fields down to the long one.
            Assert.Equal("long", library.FindField(new FieldCriteria(new ClassCriteria("app.Main"), "count", new TypeCriteria("long"))).Data.TypeName);
        }

        [Fact]
        public void IntArgumentFindsAShortParameterThroughPromotion()
        {
            CodeAssetsLibrary library = java.NewLibrary();
            ClassData host = new ClassData("app.Main");
            library.RegisterClass(host);
            library.RegisterMethod(new MethodData("resize", host, "void", MemberAccessModifiers.None, false, false, Parameters("short")));

            // resize(short) is found for an int argument.
            FindResults<MethodData> resize = library.FindMethod(Call("resize", "int"));

            Assert.Equal(QueryResult.Success, resize.Result);
            // A long argument finds no resize at all.
            Assert.Equal(QueryResult.NotFound, library.FindMethod(Call("resize", "long")).Result);
        }

        [Fact]
        public void ClassInTheDefaultPackageIsFoundWithItsDefaultConstructor()
        {
            CodeAssetsLibrary library = java.NewLibrary();
            // "Hello" has no dot, so it lands in the default package.
            library.RegisterClass(new ClassData("Hello"));

            FindResults<ClassData> hello = library.FindClass(new ClassCriteria("Hello"));
            Assert.Equal(QueryResult.Success, hello.Result);
            Assert.Equal(AssetOrigin.Source, hello.Data.AssetOrigin);

            // No constructor was registered for Hello, yet a constructor lookup succeeds.
            FindResults<MethodData> constructor = library.FindMethod(new MethodCriteria(new ClassCriteria("Hello"), "Hello", null, null, MethodType.Constructor));
            Assert.Equal(QueryResult.Success, constructor.Result);
            Assert.True(constructor.Data.IsConstructor);
        }

        [Fact]
        public void BadInputIsRefused()
        {
            CodeAssetsLibrary library = java.NewLibrary();
            ClassData host = new ClassData("app.Main");

            // A null asset gives ArgumentNullException, and an empty name gives ArgumentException.
            Assert.Throws<ArgumentNullException>(() => library.RegisterClass(null));
            Assert.Throws<ArgumentException>(() => library.RegisterClass(new ClassData("")));
            Assert.Throws<ArgumentNullException>(() => library.RegisterField(null));
            Assert.Throws<ArgumentException>(() => library.RegisterField(new FieldData(host, "")));
            // A field with no host class gives ArgumentException rather than
            // ArgumentNullException, because the field object itself is not null.
            Assert.Throws<ArgumentException>(() => library.RegisterField(new FieldData(null, "count")));
            Assert.Throws<ArgumentNullException>(() => library.RegisterMethod(null));
            Assert.Throws<ArgumentException>(() => library.RegisterMethod(new MethodData("", host)));
            // The same holds for a method with no host class.
            Assert.Throws<ArgumentException>(() => library.RegisterMethod(new MethodData("run", null)));
            // The cast selects the FindClass overload that takes ClassCriteria, and a null
            // criteria is refused.
            Assert.Throws<ArgumentNullException>(() => library.FindClass((ClassCriteria)null));
        }
    }
}
