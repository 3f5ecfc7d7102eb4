using System.Collections.Generic;
using RENSAREN.CLSJVM.RefResolution;
using Xunit;

namespace RENSAREN.CLSJVM.Tests
{
    /// <summary>
    /// Job 2: source assets a caller registers, and finding them.
    /// </summary>
    [Collection("Java")]
    public class SourceAssetTests(JavaFixture java)
    {
        [Fact]
        public void ClassInTheDefaultPackageIsFoundWithItsDefaultConstructor()
        {
            CodeAssetsLibrary library = java.NewLibrary();
            library.RegisterClass(new ClassData("Hello"));

            FindResults<ClassData> hello = library.FindClass(new ClassCriteria("Hello"));
            Assert.Equal(QueryResult.Success, hello.Result);
            Assert.Equal(AssetOrigin.Source, hello.Data.AssetOrigin);

            FindResults<MethodData> constructor = library.FindMethod(new MethodCriteria(new ClassCriteria("Hello"), "Hello", null, null, MethodType.Constructor));
            Assert.Equal(QueryResult.Success, constructor.Result);
            Assert.True(constructor.Data.IsConstructor);
        }
    }
}
