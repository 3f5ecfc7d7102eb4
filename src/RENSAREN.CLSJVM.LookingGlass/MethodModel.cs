using System.Collections.Generic;
using RENSAREN.CLSJVM.RefResolution;

namespace RENSAREN.CLSJVM.LookingGlass
{
    /// <summary>
    /// A method of a class file.
    /// </summary>
    public class MethodModel
    {
        #region Properties

        /// <summary>
        /// The method's name; for a constructor the class's name after its package,
        /// the name constructors are looked up by.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The method's access_flags.
        /// </summary>
        internal MemberAccessModifiers Modifiers { get; set; }

        /// <summary>
        /// Whether the class file names the method &lt;init&gt;.
        /// </summary>
        public bool Constructor { get; set; }

        /// <summary>
        /// Whether the class file names the method &lt;clinit&gt;.
        /// </summary>
        public bool StaticInitializer { get; set; }

        public bool Public { get { return Modifiers.HasFlag(MemberAccessModifiers.Public); } }

        public bool Private { get { return Modifiers.HasFlag(MemberAccessModifiers.Private); } }

        public bool Protected { get { return Modifiers.HasFlag(MemberAccessModifiers.Protected); } }

        public bool Static { get { return Modifiers.HasFlag(MemberAccessModifiers.Static); } }

        public bool Final { get { return Modifiers.HasFlag(MemberAccessModifiers.Final); } }

        public bool Synchronized { get { return Modifiers.HasFlag(MemberAccessModifiers.Synchronized); } }

        public bool Native { get { return Modifiers.HasFlag(MemberAccessModifiers.Native); } }

        public bool Abstract { get { return Modifiers.HasFlag(MemberAccessModifiers.Abstract); } }

        public bool Vararg { get { return Modifiers.HasFlag(MemberAccessModifiers.VarArgs); } }

        /// <summary>
        /// The Java name of the return type's element type, "void" included.
        /// </summary>
        public string ReturnsType { get; set; }

        public int ReturnsDimension { get; set; }

        /// <summary>
        /// One variable per parameter, in order.
        /// </summary>
        public List<VariableModel> Variables { get; } = new List<VariableModel>();

        #endregion // Properties
    }
}
