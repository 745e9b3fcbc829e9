/*
 * Builds a window with a top panel of job buttons and a sound checkbox, above a list of messages.
 * Each button runs its job on the thread pool and passes ShowMessage as the callback. Job output
 * and any exception message reach the list through BeginInvoke on the UI thread. When the job
 * ends, the embedded finish sound goes to ConfigSysTools.PlayAudio. The checkbox starts from the
 * stored AUDIO setting and saves it on every change.
 */
using AssistantSecurityValmeTec.Properties;
using System;
using System.Threading;
using System.Windows.Forms;

namespace AssistantSecurityValmeTec
{
    class MainForm : Form
    {
        private ListBox messageList = new ListBox { Dock = DockStyle.Fill };
        private FlowLayoutPanel toolPanel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };

        public MainForm()
        {
            Text = "安全助手";
            AddJob("全面体检", ComputerTools.Comprehensive);
            AddJob("一键加速", ComputerTools.Accelerate);
            AddJob("清理内存", ComputerTools.ClearMemory);
            AddJob("清除系统垃圾", ComputerTools.CleanRubbish);
            CheckBox audio = new CheckBox { Text = "声音", Checked = Settings.Default.AUDIO, AutoSize = true };
            audio.CheckedChanged += (sender, e) =>
            {
                Settings.Default.AUDIO = audio.Checked;
                Settings.Default.Save();
            };
            toolPanel.Controls.Add(audio);
            // The Fill list is added before the Top panel, so the panel docks first and the list
            // fills only the space left below it.
            Controls.Add(messageList);
            Controls.Add(toolPanel);
        }

        /// <summary>
        /// 按钮在后台线程运行任务，任务结束时播放提示音
        /// </summary>
        private void AddJob(string name, Action<UserRequestMessage> job)
        {
            Button button = new Button { Text = name, AutoSize = true };
            // Each click queues its own work item, so clicking again while a job runs starts a
            // second run alongside it.
            button.Click += (sender, e) => ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    job(ShowMessage);
                }
                catch (Exception ex)
                {
                    // A failure becomes a single list line, and the finish sound still plays after
                    // it.
                    ShowMessage(ex.Message);
                }
                ConfigSysTools.PlayAudio(GetType().Assembly.GetManifestResourceStream("AssistantSecurityValmeTec.finish.wav"));
            });
            toolPanel.Controls.Add(button);
        }

        private void ShowMessage(string message)
        {
            // Items.Add returns the new index; setting it as TopIndex scrolls the list to the
            // newest line.
            BeginInvoke((Action)(() => messageList.TopIndex = messageList.Items.Add(message)));
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
