/*
 * Immutable pairing of a source name with its SourceMode, both fixed at construction.
 */
using JaldeMex.Installer.Utilities;

namespace JaldeMex.Installer.Engine.SourceHandler
{
    public class Source
    {
        public Source(string name, SourceMode sourceMode)
        {
            Name = name;
            SourceModeType = sourceMode;
        }

        public SourceMode SourceModeType { get; }

        public string Name { get; }
    }
}
