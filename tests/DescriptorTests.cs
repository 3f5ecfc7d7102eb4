/*
 * Checks that classes, fields and methods give JVM descriptor strings, both for assets registered
 * from source and for classes compiled into the fixture's class folder.
 */
using System.Collections.Generic;
using RENSAREN.CLSJVM.RefResolution;
using Xunit;

namespace RENSAREN.CLSJVM.Tests
{
    /// <summary>
    /// JVM descriptors of classes, fields, methods and types.
    /// </summary>
    [Collection("Java")]
    public class DescriptorTests(JavaFixture java)
    {
        [Fact]
        public void RegisteredAndCompiledAssetsGiveTheirDescriptors()
        {
            CodeAssetsLibrary library = java.NewLibrary();
            ClassData host = new ClassData("app.Main");
            // The type "java.lang.String[]" becomes "[Ljava/lang/String;": dots turn into slashes
            // and each array dimension adds a leading '['.
            FieldData names = new FieldData(host, "names", MemberAccessModifiers.Private, "java.lang.String[]", true);
            MethodData run = new MethodData("run", host, "long[][]", MemberAccessModifiers.Public, false, false,
                new List<ParameterData>() { new ParameterData("count", TypeData.Parse("int")), new ParameterData("flag", TypeData.Parse("boolean")) });
            library.RegisterClass(host);
            library.RegisterField(names);
            library.RegisterMethod(run);

            Assert.Equal("Lapp/Main;", library.FindClass(new ClassCriteria("app.Main")).Data.Descriptor);
            Assert.Equal("[Ljava/lang/String;", library.FindField(new FieldCriteria(new ClassCriteria("app.Main"), "names")).Data.Descriptor);
            // The parameters int and boolean give "IZ", and the return type long[][] gives "[[J".
            Assert.Equal("(IZ)[[J", library.FindMethod(new MethodCriteria(new ClassCriteria("app.Main"), "run")).Data.Descriptor);
            // A field created without a type reports "V".
            Assert.Equal("V", new FieldData(host, "untyped").Descriptor);

            FindResults<MethodData> join = library.FindMethod(new MethodCriteria(new ClassCriteria("shapes.Circle"), "join"));
            // The varargs parameter Object... appears as an array, "[Ljava/lang/Object;".
            Assert.Equal("(Ljava/lang/String;[Ljava/lang/Object;)Ljava/lang/String;", join.Data.Descriptor);
            // A constructor is asked for by the class's simple name with MethodType.Constructor,
            // and its descriptor always returns V.
            FindResults<MethodData> constructor = library.FindMethod(new MethodCriteria(new ClassCriteria("shapes.Circle"), "Circle", null, null, MethodType.Constructor));
            Assert.Equal("(D)V", constructor.Data.Descriptor);
        }
    }
}
