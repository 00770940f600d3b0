using System;
using System.Collections.Generic;
using System.IO;
using JaldeMex.Installer.WindowsApi;
using JaldeMex.Installer.WindowsApi.WindowsApi;
using Xunit;

namespace JaldeMex.Tests.WindowsInstaller
{
    public class MsiHandlerTests
    {
        [Fact]
        public void PackageIsInstalledQueriedAndRemovedThroughMsiHandler()
        {
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var installDir = Path.Combine(root, "Program Files", "Tool");
            var upgradeCode = Guid.NewGuid();
            var package = Path.Combine(root, "tool.msi");
            Directory.CreateDirectory(root);
            File.WriteAllText(package, "ProductName=Tool\nProductCode=" + Guid.NewGuid().ToString("B") +
                "\nUpgradeCode=" + upgradeCode.ToString("B") + "\nProductVersion=2.1.0\nFile=bin/tool.txt|tool\n");
            var dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "data"));
            var messages = new List<Msi.INSTALLMESSAGE>();
            Msi.InstallUiHandlerRecord handler = (context, type, record) =>
            {
                messages.Add((Msi.INSTALLMESSAGE)(type & 0xff000000));
                return 1;
            };
            try
            {
                Assert.Equal(Msi.MSI_ERROR.ERROR_SUCCESS, MsiHandler.InstallMsi(package, "INSTALLDIR=\"" + installDir + "\"", handler));
                Assert.Contains(Msi.INSTALLMESSAGE.ActionStart, messages);
                Assert.True(File.Exists(Path.Combine(installDir, "bin", "tool.txt")));

                Assert.True(MsiHandler.IsUpgradeCodeInstalled(upgradeCode, out var productCode));
                var properties = new Dictionary<string, string> { { "InstallLocation", "" }, { "VersionString", "" } };
                MsiHandler.GetInstalledProductProperties(new Guid(productCode), properties);
                Assert.Equal(installDir, properties["InstallLocation"]);
                Assert.Equal("2.1.0", properties["VersionString"]);

                Assert.Equal(Msi.MSI_ERROR.ERROR_SUCCESS,
                    MsiHandler.UnInstallMsi(productCode, Msi.INSTALLLEVEL.Maximum, Msi.INSTALLSTATE.Absent, handler));
                Assert.False(MsiHandler.IsUpgradeCodeInstalled(upgradeCode, out _));
                Assert.False(Directory.Exists(installDir));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
                Directory.Delete(root, true);
            }
        }
    }
}
