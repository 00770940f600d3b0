/*
 * Fixed prerequisite entry for .NET Framework 3.5 SP1, which passes RequiredComponent its display
 * name, install hint, download address, registry key path and the id "v3.5".
 */
namespace JaldeMex.Installer.Engine.RequiredComponents
{
    public sealed class Framework35SP1 : RequiredComponent
    {
        public Framework35SP1()
            : base("Microsoft.NET Framework 3.5 SP1", "You can download from Microsoft website or activate it in Windows features(Windows 7, Windows 8.1 and Windows 10)", 
                  "https://www.microsoft.com/en-US/download/details.aspx?id=22",
                  @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\v3.5", "v3.5")
        {
        }
    }
}
