/*
 * Builds the configuration window the same way for each test, with its services resolved from a
 * Unity container loaded from the app configuration, and shows it so its controls can be driven.
 * Tests reach controls by name. One test edits the config object held by the property grid, clicks
 * save and reads the stored config back. The other clicks start and stop and polls the status
 * label until it reports the expected Java service state.
 */
using System.Windows.Forms;
using MineVio.Infrastructure.Helpers;
using MineVio.ServiceLogic.IBLL;
using Microsoft.Practices.Unity.Configuration;
using Unity;
using Xunit;

namespace MineVio.Tests
{
    /// <summary>
    /// The configuration window as Program builds it, under Xvfb.
    /// </summary>
    public class SetupTests : InstallFolderTest
    {
        private readonly Setup setup;

        public SetupTests()
        {
            var container = new UnityContainer().LoadConfiguration();
            setup = new Setup(Helper.GetLogger("ConfigurationUI", "Main"), container.Resolve<IJavaServiceBLL>(), container.Resolve<IServiceConfigBLL>());
            setup.Show();
        }

        /// <summary>
        /// Searches all nested child controls and takes the first match; a missing name throws
        /// IndexOutOfRangeException.
        /// </summary>
        private T Find<T>(string name) where T : Control => (T)setup.Controls.Find(name, true)[0];

        /// <summary>
        /// True once the status label ends with ": " plus any one of the given states;
        /// Application.DoEvents is handed to WaitFor too.
        /// </summary>
        private bool WaitForStatus(params string[] statuses) =>
            WaitFor(() => System.Array.Exists(statuses, s => Find<Label>("lblStatus").Text.EndsWith(": " + s)), Application.DoEvents);

        [Fact]
        public void SaveWritesTheEditedConfig()
        {
            // Edits go straight to the grid's selected object, and the test expects save to
            // persist them.
            var config = (ServiceLogic.Entities.ServiceConfigEntity)Find<PropertyGrid>("configGrid").SelectedObject;
            config.EnableProxy = true;
            config.ProxyServer = "127.0.0.1";
            config.ProxyPort = 3128;

            Find<Button>("btnSave").PerformClick();

            Assert.Equal("127.0.0.1:3128", ReadConfig().ProxyServer + ":" + ReadConfig().ProxyPort);
        }

        [Fact]
        public void StartAndStopShowTheJavaServiceStatus()
        {
            // Before start either stopped state is accepted as the initial status.
            Assert.True(WaitForStatus("NotStarted", "PortReleased"));

            Find<Button>("btnStart").PerformClick();
            Assert.True(WaitForStatus("Alive"));

            Find<Button>("btnStop").PerformClick();
            Assert.True(WaitForStatus("NotStarted", "PortReleased"));
        }

        public override void Dispose()
        {
            // The window is disposed before the base cleanup runs.
            setup.Dispose();
            base.Dispose();
        }
    }
}
