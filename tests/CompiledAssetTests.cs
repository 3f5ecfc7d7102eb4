/*
 * Checks lookups of classes, fields and methods read from the fixture's classpath: modifiers,
 * superclass and interfaces, field types, parameter names, overload matching, varargs,
 * constructors and static initializers. It also checks NotFound answers, including when the path
 * starts with a .jar file that is not an archive. Parameters turns source-style type names into
 * the parameter criteria FindMethod takes.
 */
using System.Collections.Generic;
using System.IO;
using RENSAREN.CLSJVM.RefResolution;
using Xunit;

namespace RENSAREN.CLSJVM.Tests
{
    /// <summary>
    /// Classes that were only compiled, in a folder or inside a jar.
    /// </summary>
    [Collection("Java")]
    public class CompiledAssetTests(JavaFixture java)
    {
        /// <summary>
        /// Each name is parsed into element name, array flag and dimensions, e.g.
        /// "java.lang.Object[]" gives java.lang.Object, true, 1; the last argument is always false.
        /// </summary>
        private static List<ParameterCriteria> Parameters(params string[] types)
        {
            List<ParameterCriteria> result = new List<ParameterCriteria>();
            foreach (string type in types)
            {
                TypeData data = TypeData.Parse(type);
                result.Add(new ParameterCriteria(new TypeCriteria(data.TypeName, data.IsArray, data.ArrayDimensions, false)));
            }
            return result;
        }

        [Fact]
        public void FindsCompiledClassesFieldsAndMethodsInAFolderAndAJar()
        {
            CodeAssetsLibrary library = java.NewLibrary();

            FindResults<ClassData> circle = library.FindClass(new ClassCriteria("shapes.Circle"));
            Assert.Equal(QueryResult.Success, circle.Result);
            Assert.Equal(AssetOrigin.Compiled, circle.Data.AssetOrigin);
            // The whole flag set is compared, Super included, so an extra or missing flag fails
            // the test.
            Assert.Equal(MemberAccessModifiers.Public | MemberAccessModifiers.Final | MemberAccessModifiers.Super, circle.Data.Modifiers);
            Assert.Equal("shapes.Shape", circle.Data.Superclass.FullClassName);

            FindResults<ClassData> counter = library.FindClass(new ClassCriteria("tools.Counter"));
            Assert.Equal(QueryResult.Success, counter.Result);
            Assert.Equal("java.lang.Comparable", Assert.Single(counter.Data.ImplementedInterfaces).FullClassName);

            FindResults<FieldData> grid = library.FindField(new FieldCriteria(new ClassCriteria("shapes.Shape"), "grid"));
            Assert.Equal(QueryResult.Success, grid.Result);
            Assert.Equal("int", grid.Data.TypeName);
            Assert.Equal(2, grid.Data.Type.ArrayDimensions);

            FindResults<MethodData> add = library.FindMethod(new MethodCriteria(new ClassCriteria("tools.Counter"), "add", Parameters("long", "java.lang.String")));
            Assert.Equal(QueryResult.Success, add.Result);
            Assert.Equal("tools.Counter", add.Data.ReturnTypeName);
            // Parameter names come from the class file; index 1 is the String parameter.
            Assert.Equal("reason", add.Data.Parameters[1].ParameterName);

            // A second lookup of the same field and method must give values equal to the first by
            // both Equals and FunctionalEquals.
            FieldData gridAgain = library.FindField(new FieldCriteria(new ClassCriteria("shapes.Shape"), "grid")).Data;
            Assert.Equal(grid.Data, gridAgain);
            Assert.True(grid.Data.FunctionalEquals(gridAgain));
            MethodData addAgain = library.FindMethod(new MethodCriteria(new ClassCriteria("tools.Counter"), "add", Parameters("long", "java.lang.String"))).Data;
            Assert.True(add.Data.Equals(addAgain));
            Assert.True(add.Data.FunctionalEquals(addAgain));
        }

        [Fact]
        public void MatchesCompiledMethodsExactlyByWideningAndByKind()
        {
            CodeAssetsLibrary library = java.NewLibrary();
            ClassCriteria circle = new ClassCriteria("shapes.Circle");

            FindResults<MethodData> scale = library.FindMethod(new MethodCriteria(circle, "scale", Parameters("double")));
            Assert.Equal(QueryResult.Success, scale.Result);
            Assert.Equal("factor", scale.Data.Parameters[0].ParameterName);
            // Without parameter criteria, more than one scale matches, and the answer is
            // MultipleMatches rather than a pick.
            Assert.Equal(QueryResult.MultipleMatches, library.FindMethod(new MethodCriteria(circle, "scale")).Result);

            // The int criterion is matched by a resize whose declared parameter is short, so
            // matching is not by exact type alone.
            FindResults<MethodData> resize = library.FindMethod(new MethodCriteria(circle, "resize", Parameters("int")));
            Assert.Equal(QueryResult.Success, resize.Result);
            Assert.Equal("short", resize.Data.Parameters[0].TypeName);

            // The trailing varargs parameter is written as the array Object[]; both the method and
            // that parameter report IsVarArgs.
            FindResults<MethodData> join = library.FindMethod(new MethodCriteria(circle, "join", Parameters("java.lang.String", "java.lang.Object[]")));
            Assert.True(join.Data.IsVarArgs);
            Assert.True(join.Data.Parameters[1].IsVarArgs);
            Assert.True(join.Data.Modifiers.HasFlag(MemberAccessModifiers.Static));

            // A constructor is looked up by the class's simple name together with
            // MethodType.Constructor.
            FindResults<MethodData> constructor = library.FindMethod(new MethodCriteria(circle, "Circle", Parameters("double"), null, MethodType.Constructor));
            Assert.Equal(QueryResult.Success, constructor.Result);
            Assert.True(constructor.Data.IsConstructor);

            // The static initializer is asked for with an empty name and null parameters.
            FindResults<MethodData> initializer = library.FindMethod(new MethodCriteria(new ClassCriteria("java.lang.Integer"), "", null, null, MethodType.StaticInitializer));
            Assert.Equal(QueryResult.Success, initializer.Result);
        }

        [Fact]
        public void MissingCompiledClassesAndMembersAreNotFound()
        {
            CodeAssetsLibrary library = java.NewLibrary();
            ClassCriteria circle = new ClassCriteria("shapes.Circle");

            // Square, a field radius, scale taking a String and any rotate are all absent and each
            // gives NotFound.
            Assert.Equal(QueryResult.NotFound, library.FindClass(new ClassCriteria("shapes.Square")).Result);
            Assert.Equal(QueryResult.NotFound, library.FindField(new FieldCriteria(circle, "radius")).Result);
            Assert.Equal(QueryResult.NotFound, library.FindMethod(new MethodCriteria(circle, "scale", Parameters("java.lang.String"))).Result);
            Assert.Equal(QueryResult.NotFound, library.FindMethod(new MethodCriteria(circle, "rotate")).Result);

            // A text file named corrupt.jar is put ahead of the classpath; the lookup must still
            // answer NotFound instead of throwing.
            string corrupt = Path.Combine(java.Root, "corrupt.jar");
            File.WriteAllText(corrupt, "no archive");
            CodeAssetsLibrary withCorruptJar = java.NewLibrary(corrupt + Path.PathSeparator + java.Classpath);
            Assert.Equal(QueryResult.NotFound, withCorruptJar.FindClass(new ClassCriteria("shapes.Square")).Result);
        }
    }
}
