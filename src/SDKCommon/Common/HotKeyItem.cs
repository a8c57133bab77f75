using System.Windows.Forms;
using ValriVik.BIS;

namespace ValriVik.SDKCommon.Common
{
    /// <summary>
    /// One action's shortcut: the stored combination and its key and modifiers apart.
    /// </summary>
    public class HotKeyItem
    {
        public Keys CombinKey;
        public KeyItem Key;
        public bool Control;
        public bool Alt;
        public bool Shift;
        public bool WinKey;
        public bool IsEnabled;

        internal HotKeyHelper.KeyModifiers Modifiers
        {
            get
            {
                HotKeyHelper.KeyModifiers modifiers = HotKeyHelper.KeyModifiers.None;
                if (Control) modifiers |= HotKeyHelper.KeyModifiers.Ctrl;
                if (Alt) modifiers |= HotKeyHelper.KeyModifiers.Alt;
                if (Shift) modifiers |= HotKeyHelper.KeyModifiers.Shift;
                if (WinKey) modifiers |= HotKeyHelper.KeyModifiers.WindowsKey;
                return modifiers;
            }
        }
    }
}
