using System.Drawing;
using System.Windows.Forms;
using ValriVik.BIS;
using ValriVik.SDKCommon.Common;

namespace ValriVik.UI
{
    /// <summary>
    /// Asks for one action's shortcut. FrmMain creates the one instance at start; HotKeyHelper also
    /// uses its HotKeyUc1, without showing it, to decode stored combinations.
    /// </summary>
    public class FrmSelectHotKey : Form
    {
        public static FrmSelectHotKey m_instance;
        public HotKeyUc HotKeyUc1;
        private readonly Label lblAction;
        private WorkKeyModeEnum m_mode;

        public FrmSelectHotKey()
        {
            Text = "Shortcut";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 100);
            lblAction = new Label { Location = new Point(10, 10), AutoSize = true };
            HotKeyUc1 = new HotKeyUc { Location = new Point(10, 35), Width = 280 };
            var btnOK = new Button { Text = "OK", Location = new Point(130, 68), DialogResult = DialogResult.OK };
            var btnCancel = new Button { Text = "Cancel", Location = new Point(215, 68), DialogResult = DialogResult.Cancel };
            btnOK.Click += (sender, e) => SetKey();
            Controls.AddRange(new Control[] { lblAction, HotKeyUc1, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        /// <summary>Loads a stored combination into HotKeyUc1 without showing the form.</summary>
        public void InitHotKeyNoUI(int p_mode, Keys p_combinKey)
        {
            HotKeyUc1.SetCombination(p_combinKey);
        }

        public void ShowForMode(WorkKeyModeEnum p_mode, string p_actionName, IWin32Window p_owner)
        {
            m_mode = p_mode;
            lblAction.Text = "Press the shortcut for: " + p_actionName;
            HotKeyUc1.SetCombination(Keys.None);
            ActiveControl = HotKeyUc1;
            ShowDialog(p_owner);
        }

        private void SetKey()
        {
            if (HotKeyUc1.CharCode == 0)
            {
                return;
            }
            int combinKey = HotKeyUc1.CombinKey;
            var item = new HotKeyItem();
            HotKeyHelper.Instance.FillHotKeyItem(item, combinKey);
            HotKeyHelper.Instance.SetKey(item.Modifiers, (Keys)item.Key.KeyChar, combinKey, m_mode);
        }
    }
}
