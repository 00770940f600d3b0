using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Manifest.ValviliaPackage;
using Xunit;

namespace JaldeMex.Tests.Engine
{
    /// <summary>
    /// The dependencies that the engine adds to the components of an uninstall or an upgrade.
    /// </summary>
    public class ComponentDependencyExtractorTests
    {
        private static ComponentInfo Component(string name, params string[] requiredNames) => new ComponentInfo
        {
            Name = name,
            Label = name + "_1.0.0.0_1",
            Version = "1.0.0.0",
            Build = "1.0.0.1",
            Requirements = new Requirements
            {
                new Requires { RequiresType = RequiresType.all, RequiresProduct = new List<RequiresEntry>(), RequiresValvilia = new List<RequiresEntry>() },
                new Requires
                {
                    RequiresType = RequiresType.all,
                    RequiresProduct = new List<RequiresEntry>(),
                    RequiresValvilia = requiredNames.Select(n => new RequiresEntry { Name = n, MinVersion = new Version(1, 0) }).ToList()
                }
            }
        };

        [Fact]
        public void EveryComponentThatAllMustBePresentIsADependency()
        {
            var tool = Component("Tool", "Runtime", "Library");
            var available = new List<ComponentInfo> { tool, Component("Runtime"), Component("Library") };

            var dependencies = new ComponentDependencyExtractor().GetDependencies(available, new List<ComponentInfo> { tool });

            Assert.Equal(new[] { "Library", "Runtime", "Tool" }, dependencies.Select(c => c.Name).OrderBy(n => n));
        }
    }
}
