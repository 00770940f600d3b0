/*
 * Option set for the UnInstall-Sets verb, naming the product by id and version and the sets to
 * remove. Every option is required.
 */
using System.Collections.Generic;
using CommandLine;

namespace JaldeMex.WebInstaller.Cli.Options
{
    [Verb("UnInstall-Sets", HelpText = "Uninstall set/s")]
    public class UnInstallSets : IUninstallDetails
    {
        [Option("productId", Required = true,
            HelpText =
                "Id of the product, list of Ids is available by commands Get-AvailableProducts and Get-InstalledProductList")
        ]
        public string ProductId { get; set; }

        [Option("productVersion", Required = true,
            HelpText =
                "Version of the product, list of versions is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 1.0.0.0)")
        ]
        public string Version { get; set; }

        /// <summary>
        /// Set names may contain spaces, so the help example quotes the whole list. The parser then
        /// splits it at each semicolon, giving three set names for that example.
        /// </summary>
        [Option("sets", Separator = ';', Required = true,
            HelpText = "Sets to uninstall (example: \"Great Machine components;Program Machine Safety;Advanced Engineering tools\"")
        ]
        public IEnumerable<string> Sets { get; set; }
    }
}
