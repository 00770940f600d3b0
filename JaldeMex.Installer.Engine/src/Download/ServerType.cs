namespace JaldeMex.Installer.Engine.Download
{
    /// <summary>
    /// Server type
    /// </summary>
    public enum ServerType
    {
        /// <summary>
        /// Production server url
        /// </summary>
        ProductionServer,

        /// <summary>
        /// Pre production server
        /// </summary>
        PreproductionServer,

        /// <summary>
        /// Field test production server
        /// </summary>
        FieldTestProductionServer,

        /// <summary>
        /// None, an LD softwrare.
        /// </summary>
        None
    }
}
