using System;
using System.Diagnostics;
using System.IO;
using Autofac;
using JaldeMex.Installer.Engine.Facade;
using Xunit;

namespace JaldeMex.Tests.Engine
{
    /// <summary>
    /// The engine in this process, wired by the command line's own container, in a data folder of its own
    /// (XDG_DATA_HOME, where SpecialFolders puts every folder on Unix), over the sample repository in stubs/server
    /// (ServerPath, the folder that UpdateProductList takes).
    /// Each NewFacade() stands for the installer started again on the same machine.
    /// </summary>
    public sealed class EngineFixture : IDisposable
    {
        private readonly string _dataHome = System.Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public EngineFixture()
        {
            RepoRoot = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(RepoRoot, "JaldeMex.sln")))
            {
                RepoRoot = Path.GetDirectoryName(RepoRoot.TrimEnd(Path.DirectorySeparatorChar));
            }

            ServerPath = Path.Combine(RepoRoot, "stubs", "server");
            using (var make = Process.Start(new ProcessStartInfo("bash", Path.Combine(ServerPath, "make.sh")) { UseShellExecute = false }))
            {
                make.WaitForExit();
                Assert.Equal(0, make.ExitCode);
            }

            Home = Path.Combine(Path.GetTempPath(), "jaldemex-engine-" + Guid.NewGuid().ToString("N"));
            System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Home, "data"));
        }

        public string RepoRoot { get; }

        public string ServerPath { get; }

        public string Home { get; }

        public string Data => Path.Combine(Home, "data");

        /// <summary>
        /// A Facade on a fresh engine, resolved as the command line resolves it.
        /// </summary>
        public Facade NewFacade() => NewScope().Resolve<Facade>();

        /// <summary>
        /// A fresh engine's scope, for the services that share it with its Facade.
        /// </summary>
        public ILifetimeScope NewScope()
        {
            var builder = (ContainerBuilder)Type.GetType("JaldeMex.Installer.Cli.Container, JaldeMex.Installer.Cli", true)
                .GetMethod("RegisterServices").Invoke(null, null);
            return builder.Build().BeginLifetimeScope();
        }

        public void Dispose()
        {
            System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
            if (Directory.Exists(Home))
            {
                Directory.Delete(Home, true);
            }
        }
    }

    [CollectionDefinition("Engine")]
    public sealed class EngineCollection : ICollectionFixture<EngineFixture>
    {
    }
}
