using System;
using System.Collections.Generic;
using JaldeMex.Utilities;

namespace JaldeMex.Installer.Engine.Product
{
    /// <summary>
    /// Public interface IVersion.
    /// </summary>
    public interface IVersion
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        string Id { get; set; }

        /// <summary>
        /// Gets or sets the build.
        /// </summary>
        /// <value>The build.</value>
        string Build { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>The version.</value>
        Version Version { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        string Description { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        InstallationStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the product specification.
        /// </summary>
        /// <value>The product specification.</value>
        string ProductSpecification { get; set; }

        /// <summary>
        /// Gets or sets the add on list.
        /// </summary>
        /// <value>The add on list.</value>
        string AddOnList { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is installed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is installed; otherwise, <c>false</c>.
        /// </value>
        bool IsInstalled { get; set; }

        /// <summary>
        /// Minimum installed version of the project (based on MEI version) that is required for current version installation.
        /// </summary>
        string MeiMinimumInstalledVersion { get; set; }

        /// <summary>
        /// Gets or sets the label of the product.
        /// </summary>
        string ProductLabel { get; set; }

        /// <summary>
        /// ReleaseInformation object.
        /// </summary>
        Dictionary<string, string> ReleaseInformation { get; set; }

        /// <summary>
        /// Gets or sets the documentation path.
        /// </summary>
        /// <value>The path of the documentation.</value>
        string DocumentationPath { get; set; }
    }
}
