namespace JaldeMex.RepositoryService.Client.ValviliaExtensions
{
    using System;
    using System.ComponentModel.Composition;

    /// <summary>
    /// Exports a class as an <see cref="IValviliaExtension"/> together with the name of the package
    /// folder it handles; InstallationItemFinder reads the name as the export's metadata.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ValviliaExtensionAttribute : ExportAttribute, IValviliaExtensionData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValviliaExtensionAttribute"/> class.
        /// </summary>
        public ValviliaExtensionAttribute()
            : base(typeof(IValviliaExtension))
        {
        }

        /// <summary>
        /// Gets or sets the name of the package folder the extension handles.
        /// </summary>
        public string ExtensionName { get; set; }
    }
}
