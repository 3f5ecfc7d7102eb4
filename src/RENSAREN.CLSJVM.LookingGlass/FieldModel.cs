namespace RENSAREN.CLSJVM.LookingGlass
{
    /// <summary>
    /// A field of a class file.
    /// </summary>
    public class FieldModel
    {
        #region Properties

        public string Name { get; set; }

        /// <summary>
        /// The Java name of the field's element type: "int", "java.lang.String".
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// The number of array dimensions of the field's type.
        /// </summary>
        public int Dimension { get; set; }

        #endregion // Properties
    }
}
