/*
 * Checks the AssignmentKind that AssignToQuery gives for a source type assigned to a target type,
 * one test per family: class hierarchy, primitives, boxing, null and arrays. Type turns a
 * source-style name into a TypeCriteria, and Kind runs the query and keeps only the kind. Where
 * Valid is checked, ToSuperClass comes with true and None with false.
 */
using System;
using RENSAREN.CLSJVM.RefResolution;
using Xunit;

namespace RENSAREN.CLSJVM.Tests
{
    /// <summary>
    /// The assignment conversion from one type to another, grouped by the branch that decides it.
    /// </summary>
    [Collection("Java")]
    public class AssignmentTests(JavaFixture java)
    {
        /// <summary>
        /// The names Type treats as primitive; "null" is not among them, so it goes through the
        /// class branch as a plain TypeCriteria.
        /// </summary>
        private static readonly string[] Primitives = { "boolean", "byte", "char", "short", "int", "long", "float", "double" };

        /// <summary>
        /// For example, "int[][]" parses to TypeName int with two dimensions; int is in Primitives,
        /// so ForPrimitive("int") is wrapped by ForArray(element, 2), while "shapes.Circle" gives a
        /// plain TypeCriteria.
        /// </summary>
        private static TypeCriteria Type(string name)
        {
            TypeData type = TypeData.Parse(name);
            bool primitive = Array.IndexOf(Primitives, type.TypeName) >= 0;
            TypeCriteria element = primitive ? TypeCriteria.ForPrimitive(type.TypeName) : new TypeCriteria(type.TypeName);
            return type.IsArray ? TypeCriteria.ForArray(element, type.ArrayDimensions) : element;
        }

        private AssignmentKind Kind(CodeAssetsLibrary library, string source, string target)
        {
            return library.AssignToQuery(Type(source), Type(target)).Kind;
        }

        [Fact]
        public void ClassAssignsToItsSuperClassAndInterfaceAndByCastBack()
        {
            CodeAssetsLibrary library = java.NewLibrary();

            AssignmentResults toShape = library.AssignToQuery(Type("shapes.Circle"), Type("shapes.Shape"));
            Assert.Equal(AssignmentKind.ToSuperClass, toShape.Kind);
            Assert.True(toShape.Valid);
            Assert.Equal(AssignmentKind.ToInterface, Kind(library, "shapes.Circle", "shapes.Named"));
            // Going down the hierarchy, or to an interface the source does not declare, is
            // reported as one of the ByCast kinds, not as None.
            Assert.Equal(AssignmentKind.ToSubClassByCast, Kind(library, "shapes.Shape", "shapes.Circle"));
            Assert.Equal(AssignmentKind.ToInterfaceByCast, Kind(library, "shapes.Shape", "java.lang.Runnable"));
            // Circle carries the Final modifier (CompiledAssetTests asserts it), and here the
            // assignment to Runnable gives None, unlike the cast from Shape above.
            AssignmentResults finalToInterface = library.AssignToQuery(Type("shapes.Circle"), Type("java.lang.Runnable"));
            Assert.Equal(AssignmentKind.None, finalToInterface.Kind);
            Assert.False(finalToInterface.Valid);

            // ClassKey takes the simple name, then the package; the registered classes join the
            // compiled hierarchy, so Cube reaches both its direct superclass and shapes.Shape two
            // steps up as ToSuperClass.
            library.RegisterClass(new ClassData("app.Square", MemberAccessModifiers.Public, superclass: new ClassKey("Shape", "shapes")));
            library.RegisterClass(new ClassData("app.Cube", MemberAccessModifiers.Public, superclass: new ClassKey("Square", "app")));
            Assert.Equal(AssignmentKind.ToSuperClass, Kind(library, "app.Cube", "app.Square"));
            Assert.Equal(AssignmentKind.ToSuperClass, Kind(library, "app.Cube", "shapes.Shape"));
        }

        [Fact]
        public void PrimitivesWidenNarrowAsConstantsOrNeedACast()
        {
            CodeAssetsLibrary library = java.NewLibrary();

            Assert.Equal(AssignmentKind.Identity, Kind(library, "int", "int"));
            Assert.Equal(AssignmentKind.WideningPrimitive, Kind(library, "int", "long"));
            // A narrowing from int is NarrowingConstant, while double to int needs a cast, and
            // boolean converts to no numeric type at all.
            Assert.Equal(AssignmentKind.NarrowingConstant, Kind(library, "int", "byte"));
            Assert.Equal(AssignmentKind.NarrowingPrimitiveCast, Kind(library, "double", "int"));
            Assert.Equal(AssignmentKind.None, Kind(library, "boolean", "int"));
        }

        [Fact]
        public void PrimitivesBoxAndBoxesUnbox()
        {
            CodeAssetsLibrary library = java.NewLibrary();

            Assert.Equal(AssignmentKind.Boxing, Kind(library, "int", "java.lang.Integer"));
            // int boxes to Integer and then widens to Number; reaching Short needs a narrowing
            // first, so the kind ends in Cast.
            Assert.Equal(AssignmentKind.BoxingThenWideningReference, Kind(library, "int", "java.lang.Number"));
            Assert.Equal(AssignmentKind.NarrowingPrimitiveThenBoxingCast, Kind(library, "int", "java.lang.Short"));
            Assert.Equal(AssignmentKind.Unboxing, Kind(library, "java.lang.Integer", "int"));
            Assert.Equal(AssignmentKind.UnboxingThenWideningPrimitive, Kind(library, "java.lang.Integer", "long"));
            Assert.Equal(AssignmentKind.UnboxingThenNarrowingPrimitiveCast, Kind(library, "java.lang.Integer", "short"));
            Assert.Equal(AssignmentKind.None, Kind(library, "java.lang.String", "int"));
        }

        [Fact]
        public void NullAssignsToReferencesOnly()
        {
            CodeAssetsLibrary library = java.NewLibrary();

            // null goes to any reference type but to no primitive.
            Assert.Equal(AssignmentKind.NullToReference, Kind(library, "null", "java.lang.String"));
            Assert.Equal(AssignmentKind.None, Kind(library, "null", "int"));
        }

        [Fact]
        public void ArraysWidenToTheirElementsSuperTypesAndCastBack()
        {
            CodeAssetsLibrary library = java.NewLibrary();

            // An array widens to Serializable and to an array of its element's supertype; the
            // reverse, and Object to an array, need a cast, and arrays of different primitives do
            // not convert.
            Assert.Equal(AssignmentKind.WideningArrayReference, Kind(library, "int[]", "java.io.Serializable"));
            Assert.Equal(AssignmentKind.WideningArrayReference, Kind(library, "shapes.Circle[]", "shapes.Shape[]"));
            Assert.Equal(AssignmentKind.ArrayByCast, Kind(library, "shapes.Shape[]", "shapes.Circle[]"));
            Assert.Equal(AssignmentKind.ArrayByCast, Kind(library, "java.lang.Object", "java.lang.String[]"));
            Assert.Equal(AssignmentKind.None, Kind(library, "int[]", "long[]"));
        }
    }
}
