// The library's one short example: it does a caller's part and no more.
//   dotnet run --project example -- <classpath> <class> [<method> <argument type>...]
using System;
using System.Linq;
using RENSAREN.CLSJVM.RefResolution;

namespace RENSAREN.CLSJVM.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int result = 2;

            if (args.Length < 2 || args.Any(string.IsNullOrEmpty))
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- <classpath> <class> [<method> <argument type>...]");
            }
            else
            {
                result = Run(args[0], args[1], args.Skip(2).ToArray());
            }
            return result;
        }

        /// <summary>
        /// Finds the class and prints it; with a method name and argument types, picks the method the call invokes.
        /// </summary>
        private static int Run(string classpath, string className, string[] call)
        {
            int result = 0;
            CodeAssetsLibrary library = CodeAssetsLibrarySingleton<CodeAssetsLibrary>.Instance;
            library.CodeLibraryMessage += (sender, message) =>
            {
                if (message.Type == CodeAssetLibraryMessageType.Warning || message.Type == CodeAssetLibraryMessageType.Error)
                {
                    Console.Error.WriteLine(message);
                }
            };
            library.Initialize(new LibraryConfiguration(classpath, false));

            try
            {
                FindResults<ClassData> found = library.FindClass(new ClassCriteria(className));
                if (found.Result == QueryResult.NotFound)
                {
                    throw new ClassNotFoundException("Class " + className + " not found.");
                }
                Console.WriteLine("class:      " + found.Data);
                Console.WriteLine("descriptor: " + found.Data.Descriptor);
                Console.WriteLine("ancestors:  " + string.Join(", ", library.FindAncesters(className)));
                Console.WriteLine("interfaces: " + string.Join(", ", library.FindImplementedInterfaces(className)));

                if (call.Length > 0)
                {
                    InvocationAutoboxClues clues = new InvocationAutoboxClues();
                    ArgumentList arguments = new ArgumentList(call.Skip(1).Select(type => new Argument(TypeData.Parse(type))).ToArray());
                    MethodData method = library.FindMatchingMethod(className, call[0], arguments, null, clues, null);

                    Console.WriteLine($"method:     {method.HostClass.FullClassName}.{method.MethodName}({string.Join(", ", method.Parameters)})");
                    Console.WriteLine("descriptor: " + method.Descriptor);
                    for (int i = 0; i < arguments.ArgumentArray.Length; i++)
                    {
                        if (clues.TestAutoBox(i))
                        {
                            Console.WriteLine($"autobox:    argument {i + 1} as {clues.FindAutoBoxClass(i)}");
                        }
                    }
                }
            }
            catch (Exception e) when (e is ClassNotFoundException || e is NoSuchMethodException)
            {
                Console.Error.WriteLine(e.Message);
                result = 1;
            }
            return result;
        }
    }

    /// <summary>
    /// The arguments of a call, as a parser of the caller would hand them in.
    /// </summary>
    public class ArgumentList(IMethodArgument[] arguments) : IArgumentList
    {
        public IMethodArgument[] ArgumentArray { get; set; } = arguments;
    }

    /// <summary>
    /// One argument of a call: an expression of a known type, which is its own prime expression.
    /// </summary>
    public class Argument : IMethodArgument, IExpression
    {
        public Argument(TypeData type)
        {
            Prime = this;
            ExpressionType = type;
        }

        public IExpression Prime { get; set; }

        public bool Literal { get; set; }

        public string BasicValue { get; set; }

        public int CheckedState { get; set; }

        public bool Checked { get; set; }

        public bool DataSource { get; set; }

        public TypeData ExpressionType { get; set; }
    }
}
