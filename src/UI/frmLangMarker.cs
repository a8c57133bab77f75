using System.Drawing;
using System.Windows.Forms;

namespace ValriVik.UI
{
    /// <summary>
    /// The small marker that LangMarkerMgr places at the caret with the keyboard language's code.
    /// </summary>
    public class frmLangMarker : Form
    {
        public Label lblLang;

        public frmLangMarker()
        {
            FormBorderStyle = FormBorderStyle.None;
            TopMost = true;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            BackColor = Color.LightYellow;
            Size = new Size(26, 18);
            lblLang = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
            Controls.Add(lblLang);
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }
    }
}
