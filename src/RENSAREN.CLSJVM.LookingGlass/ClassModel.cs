using System.Collections.Generic;
using RENSAREN.CLSJVM.RefResolution;

namespace RENSAREN.CLSJVM.LookingGlass
{
    /// <summary>
    /// What a class file holds of one class, as ModelFileIO reads it.
    /// </summary>
    public class ClassModel
    {
        #region Properties

        /// <summary>
        /// The class's access_flags (the values of MemberAccessModifiers).
        /// </summary>
        public int Modifiers { get; set; }

        public bool Interface
        {
            get { return ((MemberAccessModifiers)Modifiers).HasFlag(MemberAccessModifiers.Interface); }
        }

        public bool Final
        {
            get { return ((MemberAccessModifiers)Modifiers).HasFlag(MemberAccessModifiers.Final); }
        }

        /// <summary>
        /// The dotted name of the super class, or "NONE" when there is none.
        /// </summary>
        public string SuperClassName { get; set; }

        /// <summary>
        /// The dotted names of the interfaces the class declares.
        /// </summary>
        public List<string> InterfaceList { get; } = new List<string>();

        /// <summary>
        /// The InnerClasses entries that describe this class itself.
        /// </summary>
        public List<InnerClassModel> InnerClasses { get; } = new List<InnerClassModel>();

        public List<FieldModel> Fields { get; } = new List<FieldModel>();

        public List<MethodModel> Methods { get; } = new List<MethodModel>();

        #endregion // Properties
    }
}
