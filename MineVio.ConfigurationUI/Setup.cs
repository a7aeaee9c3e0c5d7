/*
 * Edits the service config in a property grid and controls the Java service on the port that
 * config names. The constructor loads the config into the grid once, and every handler reads it
 * back through Config, so grid edits affect start, stop and status even before Save writes them.
 * Start and Stop pass a delegate that takes the port to CallJavaService. That method runs the
 * delegate on a worker thread while the buttons are disabled, then calls RefreshStatus, which
 * writes the service status to the label.
 */
using MineVio.Infrastructure.Interfaces;
using MineVio.ServiceLogic.Entities;
using MineVio.ServiceLogic.IBLL;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace MineVio
{
    /// <summary>
    /// The configuration window: edits and saves the config, shows the status of the Java service on
    /// the configured port, and starts and stops that service.
    /// </summary>
    public partial class Setup : Form
    {
        private readonly ILogWrapper log;
        private readonly IJavaServiceBLL javaServiceBll;
        private readonly IServiceConfigBLL serviceConfigBll;

        public Setup(ILogWrapper log, IJavaServiceBLL javaServiceBll, IServiceConfigBLL serviceConfigBll)
        {
            InitializeComponent();
            this.log = log;
            this.javaServiceBll = javaServiceBll;
            this.serviceConfigBll = serviceConfigBll;
            configGrid.SelectedObject = serviceConfigBll.GetConfig();
        }

        /// <summary>
        /// Casts the grid's object back to its type; it is the same instance GetConfig returned, so
        /// it carries whatever the user has edited.
        /// </summary>
        private ServiceConfigEntity Config
        {
            get { return (ServiceConfigEntity)configGrid.SelectedObject; }
        }

        private async void Setup_Load(object sender, EventArgs e)
        {
            await RefreshStatus();
        }

        private async void btnRefresh_Click(object sender, EventArgs e)
        {
            await RefreshStatus();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                serviceConfigBll.SaveConfig(Config);
                lblStatus.Text = "Config saved.";
            }
            catch (Exception ex)
            {
                log.Error("fail to save config", ex);
                lblStatus.Text = "Fail to save config: " + ex.Message;
            }
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            CallJavaService("start", javaServiceBll.StartService);
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            CallJavaService("stop", javaServiceBll.StopService);
        }

        /// <summary>
        /// Declared async void so the Click handlers can start it without awaiting it; failures of
        /// the call are caught and only logged, and the label's "action..." text is then replaced
        /// by the status that RefreshStatus reads.
        /// </summary>
        private async void CallJavaService(string action, Func<int, bool> call)
        {
            int port = Config.OverridePort;
            lblStatus.Text = string.Format("Java service on port {0}: {1}...", port, action);
            // Keeps the buttons from starting a second call while this one runs; the panel is
            // enabled again before the status refresh.
            buttonPanel.Enabled = false;
            try
            {
                if (!await Task.Run(() => call(port)))
                {
                    log.ErrorFormat("fail to {0} java service on port {1}", action, port);
                }
            }
            catch (Exception ex)
            {
                log.Error("fail to " + action + " java service", ex);
            }
            buttonPanel.Enabled = true;
            await RefreshStatus();
        }

        private async Task RefreshStatus()
        {
            int port = Config.OverridePort;
            try
            {
                var status = await Task.Run(() => javaServiceBll.GetServiceStatus(port));
                lblStatus.Text = string.Format("Java service on port {0}: {1}", port, status);
            }
            catch (Exception ex)
            {
                log.Error("fail to get java service status", ex);
                lblStatus.Text = "Fail to get java service status: " + ex.Message;
            }
        }
    }
}
