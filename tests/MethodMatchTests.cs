/*
 * Checks which method FindMatchingMethod chooses for a call, given the types of its arguments.
 * This covers exact overloads, a primitive int argument, a null argument, an impossible call,
 * boxing to an Object parameter, and varargs. The argument types are built with the example's
 * ArgumentList, and an InvocationAutoboxClues object records whether boxing was needed.
 */
using System.Linq;
using RENSAREN.CLSJVM.Example;
using RENSAREN.CLSJVM.RefResolution;
using Xunit;

namespace RENSAREN.CLSJVM.Tests
{
    /// <summary>
    /// The method a call with given argument types invokes.
    /// </summary>
    [Collection("Java")]
    public class MethodMatchTests(JavaFixture java)
    {
        /// <summary>
        /// A call's arguments as the example, doing the caller's part, builds them.
        /// </summary>
        private static IArgumentList Arguments(params string[] types)
        {
            // Each type string goes through TypeData.Parse, is wrapped in an Argument, and joins
            // the list in the order given.
            return new ArgumentList(types.Select(type => new Argument(TypeData.Parse(type))).ToArray());
        }

        [Fact]
        public void CallPicksTheExactOverload()
        {
            CodeAssetsLibrary library = java.NewLibrary();
            // FindMatchingMethod fills the clues object, which the test then reads for boxing.
            InvocationAutoboxClues clues = new InvocationAutoboxClues();

            MethodData take = library.FindMatchingMethod("calls.Calls", "take", Arguments("java.lang.String"), null, clues, null);

            Assert.Equal("(Ljava/lang/String;)V", take.Descriptor);
            Assert.False(clues.AutoBox);
        }

        [Fact]
        public void IntArgumentPromotesToAShortParameter()
        {
            CodeAssetsLibrary library = java.NewLibrary();
            InvocationAutoboxClues clues = new InvocationAutoboxClues();

            // For an int argument, small(short) is chosen without setting AutoBox.
            MethodData small = library.FindMatchingMethod("calls.Calls", "small", Arguments("int"), null, clues, null);

            Assert.Equal("(S)V", small.Descriptor);
            Assert.False(clues.AutoBox);
        }

        [Fact]
        public void NullArgumentFitsOnlyAReferenceParameter()
        {
            CodeAssetsLibrary library = java.NewLibrary();

            // An argument of type "null" picks the take overload with a String parameter.
            MethodData take = library.FindMatchingMethod("calls.Calls", "take", Arguments("null"), null, new InvocationAutoboxClues(), null);

            Assert.Equal("(Ljava/lang/String;)V", take.Descriptor);
        }

        [Fact]
        public void ImpossibleCallThrowsNoSuchMethod()
        {
            CodeAssetsLibrary library = java.NewLibrary();

            // A boolean fits no take overload, so the call throws instead of returning null.
            Assert.Throws<NoSuchMethodException>(() => library.FindMatchingMethod("calls.Calls", "take", Arguments("boolean"), null, new InvocationAutoboxClues(), null));
        }

        [Fact]
        public void BooleanArgumentBoxesToBoolean()
        {
            CodeAssetsLibrary library = java.NewLibrary();
            InvocationAutoboxClues clues = new InvocationAutoboxClues();

            MethodData any = library.FindMatchingMethod("calls.Calls", "any", Arguments("boolean"), null, clues, null);

            Assert.Equal("java.lang.Object", any.Parameters[0].TypeName);
            // Passing a boolean to Object needs boxing, and FindAutoBoxClass(0) gives the box
            // class chosen for the argument at index 0.
            Assert.Equal("java.lang.Boolean", clues.FindAutoBoxClass(0));
        }

        [Fact]
        public void VarargsCallsNeedOnlyTheFixedArguments()
        {
            CodeAssetsLibrary library = java.NewLibrary();

            // A single String matches String.format(String, Object...), because the varargs part
            // may be empty.
            MethodData format = library.FindMatchingMethod("java.lang.String", "format", Arguments("java.lang.String"), null, new InvocationAutoboxClues(), null);

            Assert.Equal("(Ljava/lang/String;[Ljava/lang/Object;)Ljava/lang/String;", format.Descriptor);
            // Arguments() is empty, and the call still matches all.
            Assert.Equal("all", library.FindMatchingMethod("calls.Calls", "all", Arguments(), null, new InvocationAutoboxClues(), null).MethodName);
        }
    }
}
