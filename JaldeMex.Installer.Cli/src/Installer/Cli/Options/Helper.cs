namespace JaldeMex.Installer.Cli.Options
{
    using System.Reflection;
    using CommandLine.Text;

    /// <summary>
    /// Builds the help screen header from this assembly's full name.
    /// </summary>
    public class Helper
    {
        public HelpText Help
        {
            get
            {
                // A new HelpText is created on every read, so nothing is cached.
                return new HelpText(SentenceBuilder.Create(), Assembly.GetExecutingAssembly().FullName, "JaldeMex 2018");
            }
        }
    }
}
