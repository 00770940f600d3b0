using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using Xunit;

namespace JaldeMex.Tests.Cli
{
    /// <summary>
    /// Runs the installer command line (JaldeMex.Installer.Cli's build output) under Mono as a user would, in a home and data
    /// folder of its own, against the download-server stand-in over stubs/server (started here on the port that
    /// the program's App.config names, when nothing listens there yet).
    /// </summary>
    public sealed class CliFixture : IDisposable
    {
        private const int ServerPort = 8765;
        private readonly Process _server;

        public CliFixture()
        {
            RepoRoot = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(RepoRoot, "JaldeMex.sln")))
            {
                RepoRoot = Path.GetDirectoryName(RepoRoot.TrimEnd(Path.DirectorySeparatorChar));
            }

            ServerPath = Path.Combine(RepoRoot, "stubs", "server");
            Home = Path.Combine(Path.GetTempPath(), "jaldemex-cli-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
            // Short: Mono's IPC channel sockets (the repository service's) go there, and a socket path holds 107 bytes at most.
            TempPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "jm" + Guid.NewGuid().ToString("N").Substring(0, 8))).FullName;
            Run("bash", Path.Combine(ServerPath, "make.sh"), ServerPath);
            if (!IsListening())
            {
                _server = Process.Start(new ProcessStartInfo("python3", $"-m http.server --bind 127.0.0.1 {ServerPort}")
                {
                    WorkingDirectory = ServerPath, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
                });
                for (int i = 0; i < 50 && !IsListening(); i++)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        public string RepoRoot { get; }

        public string ServerPath { get; }

        public string Home { get; }

        public string TempPath { get; }

        public string SourceFile => Path.Combine(ServerPath, "ProductList.sepl");

        /// <summary>
        /// Runs the command line with these arguments and answers its exit code and what it printed.
        /// </summary>
        public (int ExitCode, string Output) Cli(params string[] args) =>
            Run("mono", Path.Combine(Bin, "JaldeMex.Installer.Cli.exe") + " " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")));

        /// <summary>
        /// Runs a program of the command line's folder (or on the path) in the command line's environment.
        /// </summary>
        public (int ExitCode, string Output) Run(string program, string arguments) =>
            Run(File.Exists(Path.Combine(Bin, program)) ? Path.Combine(Bin, program) : program, arguments, Bin);

        /// <summary>
        /// Copies a folder with all it holds, such as the sample repository before a test alters it.
        /// </summary>
        public static void CopyFolder(string source, string copy)
        {
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(copy, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        private string Bin => Path.Combine(RepoRoot, "JaldeMex.Installer.Cli", "bin", "Debug");

        public void Dispose()
        {
            if (_server != null && !_server.HasExited)
            {
                _server.Kill();
            }

            Directory.Delete(Home, true);
            Directory.Delete(TempPath, true);
        }

        private (int, string) Run(string program, string arguments, string workingDirectory)
        {
            var startInfo = new ProcessStartInfo(program, arguments)
            {
                WorkingDirectory = workingDirectory, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            startInfo.EnvironmentVariables["HOME"] = Home;
            startInfo.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(Home, "data");
            startInfo.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(Home, "config");
            // A temp folder per fixture, so runs that start the repository service at the same time don't collide.
            startInfo.EnvironmentVariables["TMPDIR"] = TempPath;
            startInfo.EnvironmentVariables["PATH"] = workingDirectory + ":" + System.Environment.GetEnvironmentVariable("PATH");
            startInfo.EnvironmentVariables["LD_LIBRARY_PATH"] = workingDirectory;
            using (var process = Process.Start(startInfo))
            {
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(600000), program + " " + arguments + " did not end");
                return (process.ExitCode, output + error.Result);
            }
        }

        private static bool IsListening()
        {
            try
            {
                using (new TcpClient("127.0.0.1", ServerPort))
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }

    [CollectionDefinition("Cli")]
    public sealed class CliCollection : ICollectionFixture<CliFixture>
    {
    }
}
