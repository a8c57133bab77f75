using System.Collections.Generic;
using System.Windows.Forms;

namespace ValriVik.UI
{
    /// <summary>
    /// Takes a pressed key combination and shows it, for example "Ctrl + Shift + A".
    /// </summary>
    public class HotKeyUc : TextBox
    {
        /// <summary>The bit of a stored combination that stands for the Windows key; Keys leaves it free.</summary>
        public const int WinKeyFlag = 0x80000;

        public int CharCode;
        public bool Control;
        public bool Alt;
        public bool Shift;
        public bool WinKey;
        private bool m_winKeyDown;

        public HotKeyUc()
        {
            ReadOnly = true;
            ShortcutsEnabled = false;
        }

        /// <summary>The stored form of the combination: key code | Control | Alt | Shift | WinKeyFlag.</summary>
        public int CombinKey
        {
            get
            {
                Keys keys = (Keys)CharCode;
                if (Control) keys |= Keys.Control;
                if (Alt) keys |= Keys.Alt;
                if (Shift) keys |= Keys.Shift;
                return (int)keys | (WinKey ? WinKeyFlag : 0);
            }
        }

        public void SetCombination(Keys p_combinKey)
        {
            CharCode = (int)(p_combinKey & Keys.KeyCode);
            Control = (p_combinKey & Keys.Control) != 0;
            Alt = (p_combinKey & Keys.Alt) != 0;
            Shift = (p_combinKey & Keys.Shift) != 0;
            WinKey = ((int)p_combinKey & WinKeyFlag) != 0;
            Text = ToText(Control, Alt, Shift, WinKey, CharCode);
        }

        public static string ToText(bool p_control, bool p_alt, bool p_shift, bool p_winKey, int p_charCode)
        {
            if (p_charCode == 0)
            {
                return string.Empty;
            }
            var parts = new List<string>();
            if (p_control) parts.Add("Ctrl");
            if (p_alt) parts.Add("Alt");
            if (p_shift) parts.Add("Shift");
            if (p_winKey) parts.Add("Win");
            parts.Add(((Keys)p_charCode).ToString());
            return string.Join(" + ", parts);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            e.SuppressKeyPress = true;
            Keys key = e.KeyCode;
            if (key == Keys.LWin || key == Keys.RWin)
            {
                m_winKeyDown = true;
            }
            else if (key != Keys.ControlKey && key != Keys.Menu && key != Keys.ShiftKey)
            {
                SetCombination(e.KeyData | (Keys)(m_winKeyDown ? WinKeyFlag : 0));
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.LWin || e.KeyCode == Keys.RWin)
            {
                m_winKeyDown = false;
            }
        }
    }
}
