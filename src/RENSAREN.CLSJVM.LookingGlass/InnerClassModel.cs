namespace RENSAREN.CLSJVM.LookingGlass
{
    /// <summary>
    /// An entry of the InnerClasses attribute.
    /// </summary>
    public class InnerClassModel
    {
        #region Properties

        /// <summary>
        /// Whether the entry has no inner name, i.e. names an anonymous class.
        /// </summary>
        public bool Anonymous { get; set; }

        #endregion // Properties
    }
}
