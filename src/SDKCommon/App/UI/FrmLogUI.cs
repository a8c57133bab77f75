using System.Drawing;
using System.Windows.Forms;

namespace ValriVik.SDKCommon.App.UI
{
    /// <summary>
    /// A window that shows a diagnostic text. Closing it only hides it, so Instance stays usable.
    /// </summary>
    public class FrmLogUI : Form
    {
        private static FrmLogUI m_instance;
        private readonly TextBox txtLog;

        private FrmLogUI()
        {
            Text = "Log";
            ClientSize = new Size(400, 200);
            txtLog = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
            Controls.Add(txtLog);
            FormClosing += (sender, e) =>
            {
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    Hide();
                }
            };
        }

        public static FrmLogUI Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new FrmLogUI();
                }
                return m_instance;
            }
        }

        public void SetText(string p_text)
        {
            txtLog.Text = p_text;
        }
    }
}
