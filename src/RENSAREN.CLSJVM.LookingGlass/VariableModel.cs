namespace RENSAREN.CLSJVM.LookingGlass
{
    /// <summary>
    /// A variable of a method of a class file.
    /// </summary>
    public class VariableModel
    {
        #region Properties

        public VariableType VariableType { get; set; }

        /// <summary>
        /// The variable's field descriptor, like "[Ljava/lang/String;".
        /// </summary>
        public string DescriptorString { get; set; }

        /// <summary>
        /// The name, where the class file records it (MethodParameters or
        /// LocalVariableTable); else null.
        /// </summary>
        public string Name { get; set; }

        #endregion // Properties
    }
}
