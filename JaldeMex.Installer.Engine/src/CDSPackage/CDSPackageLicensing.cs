using Mono.Cecil;
using Mono.Cecil.Cil;
using System;
using System.Linq;
using System.IO;

namespace JaldeMex.Installer.Engine.CDSPackage
{
    /// <summary>
    /// Static class that provides tools to manage CDSPackage.
    /// </summary>
    public static class CDSPackageLicensing
    {
        /// <summary>
        /// Return if the provided plugin's assembly stream requires licensing.
        /// </summary>
        /// <param name="assemblyStream">Plugin assembly stream.</param>
        /// <returns>True if requires licensing, false if not.</returns>
        public static bool PlugInRequiresLicense(Stream assemblyStream)
        {
            // Reads the assembly metadata with Mono.Cecil without loading it into the process.
            var asm = AssemblyDefinition.ReadAssembly(assemblyStream);

            // Matched by the attribute's simple name only, so any namespace with that name counts.
            if (!asm.CustomAttributes.Any(ca => ca.AttributeType.Name.Equals("LicenseProtectionAttribute", StringComparison.OrdinalIgnoreCase)))
            {
                // Without the attribute, a reference to an assembly named CodeMeter also means a
                // licence is needed.
                return asm.MainModule.AssemblyReferences.Any(anr => anr.Name.Equals("CodeMeter", StringComparison.OrdinalIgnoreCase));
            }

            return true;
        }

        /// <summary>
        /// Return if the provided plugin's assembly file requires licensing.
        /// </summary>
        /// <param name="assemblyPath">Plugin assembly path.</param>
        /// <returns>True if requires licensing, false if not.</returns>
        public static bool PlugInRequiresLicense(string assemblyPath)
        {
            // The file stream is closed once the check returns or throws.
            using (Stream stream = File.OpenRead(assemblyPath))
            {
                return PlugInRequiresLicense(stream);
            }
        }
    }
}
