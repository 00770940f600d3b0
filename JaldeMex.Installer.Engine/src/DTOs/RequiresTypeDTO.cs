namespace JaldeMex.Installer.Engine.DTOs
{
    /// <summary>
    /// Requires type
    /// </summary>
    public enum RequiresTypeDTO
    {
        /// <summary>
        /// Requires type is unknown
        /// </summary>
        unknown,

        /// <summary>
        /// Requires type is any
        /// </summary>
        any,

        /// <summary>
        /// Requires type is all
        /// </summary>
        all
    }
}
