/*
 * Declares the verbs and options that the CommandLineParser library maps the command line onto:
 * each class is one verb, named by its Verb attribute, and the parser fills an instance of the
 * matching class from the named options. Parsing of a verb fails when an option marked Required is
 * missing.
 */
using System.Collections.Generic;
using CommandLine;

namespace JaldeMex.Installer.CommandLineOptions
{
    [Verb("installValvilia", HelpText = @"Install valvilia via double click")]
    public class Options
    {
        [Option("source", Required = true, HelpText = @"AddOn Path")]
        public string Path { get; set; }
    }

    /// <summary>
    /// Holds no options, so this verb carries nothing but its name.
    /// </summary>
    [Verb("Lunch - CustomizePage", HelpText = @"Install valvilia via double click")]
    public class CustomizePageOptions
    {
    }

    [Verb("OpenAddOnPage", HelpText = @"OpenAddOnPage")]
    public class OpenAddOnPage
    {
        [Option("product", Required = true , HelpText = @"")]
        public string Product { get; set; }

        [Option("version", Required = true , HelpText = @"")]
        public string Version { get; set; }

    }

    [Verb("OpenCustomizePage", HelpText = @"OpenCustomizePage")]
    public class OpenCustomizePage
    {
        [Option("product", Required = true, HelpText = @"")]
        public string Product { get; set; }

        [Option("version", Required = true, HelpText = @"")]
        public string Version { get; set; }


        /// <summary>
        /// Separator splits one argument on semicolons, so LXM62;LXM52 yields the two items LXM62
        /// and LXM52. Being optional, it may be left out without failing the parse.
        /// </summary>
        [Option("installComponents", Separator = ';', Required = false, HelpText = @"Components to install ex: LXM62;LXM52")]
        public IEnumerable<string> Components { get; set; }
    }

    [Verb("FullInstall", HelpText = @"Install full product")]
    public class FullInstall
    {
        [Option("product", Required = true, HelpText = @"")]
        public string Product { get; set; }

        [Option("version", Required = true , HelpText = @"")]
        public string Version { get; set; }

        [Option("source", Required = true, HelpText = @"")]
        public string Source { get; set; }


        /// <summary>
        /// Split the same way as installComponents: en;fr yields en and fr.
        /// </summary>
        [Option("languages", Separator = ';', Required = false, HelpText = @"languages ex : en;fr;de;ch")]
        public IEnumerable<string> Languages { get; set; }

    }
}
