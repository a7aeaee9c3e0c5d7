/*
 * Treats a uniquely named temp folder, reached by a file URI, as the upgrade server, and gives
 * each test a fresh install: version.txt set to "1.9.0", the temp folder cleared, and the config
 * pointed at that server. Publish zips a package whose only entry is version.txt holding the given
 * version. It then writes a version.xml manifest naming the package and its MD5. The tests check
 * that AutoUpgrade installs a newer package and keeps a copy of it, and that RollBack restores
 * 1.9.0. They also check that a same version or a wrong MD5 leaves the files and config untouched.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using MineVio.Infrastructure.Helpers;
using Xunit;

namespace MineVio.Tests
{
    /// <summary>
    /// The upgrade server is a folder of files, reached by a file URL.
    /// </summary>
    public class UpgradeTests : InstallFolderTest
    {
        /// <summary>
        /// A GUID folder name keeps each test instance's server apart.
        /// </summary>
        private readonly string server = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        private readonly string installed = Path.Combine(Helper.InstallLocation, "version.txt");

        public UpgradeTests()
        {
            File.WriteAllText(installed, "1.9.0");
            // Leftover packages from earlier runs are removed so the temp-folder assertions see
            // only this test's files.
            if (Directory.Exists(Helper.TEMP_FOLDER_PATH)) Directory.Delete(Helper.TEMP_FOLDER_PATH, true);
            ChangeConfig(c => { c.UpgradeServerUrl = new Uri(server).AbsoluteUri; c.ServerVersionFile = "version.xml"; c.LocalVersion = "1.9.0"; });
        }

        private void Publish(string version, string md5 = null)
        {
            var package = Path.Combine(server, "package.zip");
            // ZipArchiveMode.Create refuses an existing file, so any earlier package is deleted
            // first; File.Delete ignores a missing file.
            File.Delete(package);
            using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("version.txt").Open()))
            {
                writer.Write(version);
            }
            using (var hash = MD5.Create())
            {
                // BitConverter gives dash-separated uppercase hex, so removing the dashes leaves
                // 32 hex digits; a supplied md5 takes its place.
                md5 = md5 ?? BitConverter.ToString(hash.ComputeHash(File.ReadAllBytes(package))).Replace("-", "");
            }
            File.WriteAllText(Path.Combine(server, "version.xml"),
                $"<UpgradList><Version>{version}</Version><URL>package.zip</URL><MD5>{md5}</MD5></UpgradList>");
        }

        [Fact]
        public void NewerVersionIsInstalledAndRollBackRestoresTheFormerOne()
        {
            Publish("1.10.0");

            // The test expects "1.10.0" to rank above "1.9.0", which a plain string comparison
            // would rank lower.
            Assert.True(Helper.AutoUpgrade(Helper.GetConfig()));
            Assert.Equal("1.10.0", File.ReadAllText(installed));
            Assert.Equal("1.10.0", Helper.GetConfig().LocalVersion);
            Assert.True(File.Exists(Path.Combine(Helper.TEMP_FOLDER_PATH, "1.10.0.zip")));

            Helper.RollBack(Helper.GetConfig().LocalVersion);
            Assert.Equal("1.9.0", File.ReadAllText(installed));
            Assert.Equal("1.9.0", Helper.GetConfig().LocalVersion);
        }

        [Theory]
        [InlineData("1.9.0", null)]
        [InlineData("2.0.0", "00000000000000000000000000000000")]
        public void SameVersionOrWrongMd5ChangesNothing(string version, string md5)
        {
            Publish(version, md5);

            Assert.False(Helper.AutoUpgrade(Helper.GetConfig()));
            Assert.Equal("1.9.0", File.ReadAllText(installed));
            Assert.Equal("1.9.0", Helper.GetConfig().LocalVersion);
            // A refused upgrade must not leave the in-progress flag set.
            Assert.False(Helper.IsUpgradeInProgress);
        }

        public override void Dispose()
        {
            Directory.Delete(server, true);
            File.Delete(installed);
            base.Dispose();
        }
    }
}
