/*
 * Mutable data class implementing IVersion, with settable properties for identity, build, status,
 * version, product label, release information and documentation path. It has no logic or
 * validation, so its reference-type properties stay null until set.
 */
using System;
using System.Collections.Generic;
using JaldeMex.Utilities;

namespace JaldeMex.Installer.Engine.Product
{
    public class SapVersion : IVersion
    {
        public string Id { get; set; }
        public string Build { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public InstallationStatus Status { get; set; }
        public string ProductSpecification { get; set; }
        public string AddOnList { get; set; }
        public bool IsInstalled { get; set; }
        public Version Version { get; set; }
        public string MeiMinimumInstalledVersion { get; set; }
        public string ProductLabel { get; set; }
        public Dictionary<string, string> ReleaseInformation { get; set; }
        public string DocumentationPath { get; set; }
    }
}
