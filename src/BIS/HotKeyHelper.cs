/*
 * Keeps one shared helper that turns a packed key-combination value into global Windows hotkeys
 * for the main form, and turns them off again. Init must store the main form first, because SetKey
 * and RemoveKey read its window handle, its per-feature hotkey items and its registration ids.
 * SetKey unregisters a feature's id, decodes the packed value into that feature's item through
 * FillHotKeyItem, saves the value and an enabled flag to settings, then registers the key with
 * user32. RemoveKey unregisters the id and saves the disabled flag. Both methods catch and log any
 * exception instead of passing it up.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValriVik.SDKCommon.Common;
using ValriVik.UI;

namespace ValriVik.BIS
{
    internal class HotKeyHelper
    {
        /// <summary>
        /// Created once by the static constructor and returned by Instance, so every caller shares
        /// the same main-form reference.
        /// </summary>
        private static HotKeyHelper m_instance;
        /// <summary>
        /// Stays null until Init runs; before that, any call to SetKey or RemoveKey throws
        /// NullReferenceException, which the method's own catch logs.
        /// </summary>
        private FrmMain m_frmMain = null;

        /// <summary>
        /// Flag values OR together into the fsModifiers argument of RegisterHotKey, for example
        /// Ctrl | Shift = 0x0006.
        /// </summary>
        [Flags]
        public enum KeyModifiers
        {
            None = 0,
            Alt = 0x0001,
            Ctrl = 0x0002,
            Shift = 0x0004,
            WindowsKey = 0x0008,
            MOD_KEYUP = 0x1000
        }

        /// <summary>
        /// A successful registration makes Windows send WM_HOTKEY to hWnd with this id. It returns
        /// false when the combination cannot be registered, for example when another registration
        /// already holds it. SetLastError = true lets Marshal.GetLastWin32Error read the reason.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(
            IntPtr hWnd, 
            int id, 
            KeyModifiers fsModifiers,
            Keys vk);

        /// <summary>
        /// Frees the registration made under this id and window. The methods here call it before
        /// re-registering, so one id never holds two combinations.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(
            IntPtr hWnd,
            int id);


        static HotKeyHelper()
        {
            m_instance = new HotKeyHelper();
        }

        public static HotKeyHelper Instance
        {
            get
            {
                return m_instance;
            }
        }

        /// <summary>
        /// Casts p_combinKey to Keys, where modifier flags sit above the key code: Control | Shift
        /// | A is 0x20000 | 0x10000 | 0x41 = 0x30041. The splitting is left to the shared
        /// FrmSelectHotKey instance and its HotKeyUc1 control, so the item reflects whatever that
        /// control holds after InitHotKeyNoUI.
        /// </summary>
        public void FillHotKeyItem(HotKeyItem p_HotKeyItem, int p_combinKey)
        {
            // Must run before the reads below, because they take the decoded key and modifier
            // states from HotKeyUc1.
            FrmSelectHotKey.m_instance.InitHotKeyNoUI(0, (Keys)p_combinKey);

            p_HotKeyItem.CombinKey = (Keys)p_combinKey;
            // A new KeyItem is built from the decoded character code. SetKey later casts that
            // item's KeyChar to Keys as the virtual key to register.
            p_HotKeyItem.Key = new KeyItem(FrmSelectHotKey.m_instance.HotKeyUc1.CharCode);
            p_HotKeyItem.Control = FrmSelectHotKey.m_instance.HotKeyUc1.Control;
            p_HotKeyItem.Alt = FrmSelectHotKey.m_instance.HotKeyUc1.Alt;
            p_HotKeyItem.Shift = FrmSelectHotKey.m_instance.HotKeyUc1.Shift;
            p_HotKeyItem.WinKey = FrmSelectHotKey.m_instance.HotKeyUc1.WinKey;
        }

        /// <summary>
        /// Must be called before SetKey or RemoveKey, since both use this form's Handle, hotkey
        /// items and Reg...Const ids.
        /// </summary>
        public void Init(FrmMain p_frmMain)
        {
            m_frmMain = p_frmMain;
        }

        /// <summary>
        /// For the given feature, frees the registration, marks the in-memory item disabled and
        /// persists only the disabled flag. The saved combination value is left as it was. A mode
        /// that matches no case does nothing.
        /// </summary>
        public void RemoveKey(WorkKeyModeEnum p_mode)
        {
            try
            {
                // Each case follows the same four steps with that feature's own id, item and
                // setting names, so a new mode needs all four.
                switch (p_mode)
                {
                    case WorkKeyModeEnum.virtuallang:
                        UnregisterHotKey(m_frmMain.Handle, m_frmMain.RegVirtualLangKeyConst);
                        m_frmMain.VirtualHotKeyItem.IsEnabled = false;
                        ValriVikSettings.Default.VirtualHotKeyIsEnabled = false;
                        // Save is called inside every case, so the flag is written to storage at
                        // once rather than when the application closes.
                        ValriVikSettings.Default.Save();
                        break;
                    case WorkKeyModeEnum.talklang:
                        UnregisterHotKey(m_frmMain.Handle, m_frmMain.RegTalkLangKeyConst);
                        m_frmMain.TalkHotKeyItem.IsEnabled = false;
                        ValriVikSettings.Default.TalkHotKeyIsEnabled = false;
                        ValriVikSettings.Default.Save();
                        break;
                    case WorkKeyModeEnum.upperlowerlang:
                        UnregisterHotKey(m_frmMain.Handle, m_frmMain.RegUpperLowerLangKeyConst);
                        m_frmMain.UpperHotKeyItem.IsEnabled = false;
                        ValriVikSettings.Default.UpperHotKeyIsEnabled = false;
                        ValriVikSettings.Default.Save();
                        break;
                    case WorkKeyModeEnum.reverselang:
                        UnregisterHotKey(m_frmMain.Handle, m_frmMain.RegReverseLangKeyConst);
                        m_frmMain.ReverseHotKeyItem.IsEnabled = false;
                        ValriVikSettings.Default.ReverseHotKeyIsEnabled = false;
                        ValriVikSettings.Default.Save();
                        break;
                    case WorkKeyModeEnum.websearchlang:
                        UnregisterHotKey(m_frmMain.Handle, m_frmMain.RegWebSearchLangKeyConst);
                        m_frmMain.WebSearchHotKeyItem.IsEnabled = false;
                        ValriVikSettings.Default.WebSearchHotKeyIsEnabled = false;
                        ValriVikSettings.Default.Save();
                        break;
                    case WorkKeyModeEnum.webtranslatelang:
                        UnregisterHotKey(m_frmMain.Handle, m_frmMain.RegWebTranslateLangKeyConst);
                        m_frmMain.WebTranslateHotKeyItem.IsEnabled = false;
                        ValriVikSettings.Default.WebTranslateHotKeyIsEnabled = false;
                        ValriVikSettings.Default.Save();
                        break;
                    case WorkKeyModeEnum.qrcodelang:
                        UnregisterHotKey(m_frmMain.Handle, m_frmMain.RegQRCodeKeyConst);
                        m_frmMain.QRCODEKeyItem.IsEnabled = false;
                        ValriVikSettings.Default.QRCodeHotKeyIsEnabled = false;
                        ValriVikSettings.Default.Save();
                        break;
                    case WorkKeyModeEnum.snippetSavelang:
                        UnregisterHotKey(m_frmMain.Handle, m_frmMain.RegSnippetSaveKeyConst);
                        m_frmMain.SnippetSaveKeyItem.IsEnabled = false;
                        ValriVikSettings.Default.SnippetSaveHotKeyIsEnabled = false;
                        ValriVikSettings.Default.Save();
                        break;
                    case WorkKeyModeEnum.snippetLoadlang:
                        UnregisterHotKey(m_frmMain.Handle, m_frmMain.RegSnippetLoadKeyConst);
                        m_frmMain.SnippetLoadKeyItem.IsEnabled = false;
                        ValriVikSettings.Default.SnippetLoadHotKeyIsEnabled = false;
                        ValriVikSettings.Default.Save();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including one from a missing Init, are logged and swallowed, so the
                // caller sees no failure.
                Logger.Instance.Log(ex, "SetKey");
            }
        }

        /// <summary>
        /// p_KeyModifiers and p_key arrive separately from p_HotKeyCombinationValue. The modifiers
        /// go straight to RegisterHotKey. The key actually registered is the one decoded from the
        /// packed value by FillHotKeyItem, and p_key itself is never read.
        /// </summary>
        public void SetKey(KeyModifiers p_KeyModifiers, Keys p_key, int p_HotKeyCombinationValue, WorkKeyModeEnum p_mode)
        {
            try
            {
                bool res;
                // Unmatched modes fall through the switch without registering or saving anything.
                switch (p_mode)
                {
                    case WorkKeyModeEnum.virtuallang:
                        // Frees any earlier registration under this id first, so calling SetKey
                        // again with a new combination replaces the old one instead of failing on
                        // an id already in use.
                        UnregisterHotKey(m_frmMain.Handle, m_frmMain.RegVirtualLangKeyConst);
                        // Goes through Instance, which is the same object as this, because the
                        // singleton is the only instance created here.
                        Instance.FillHotKeyItem(m_frmMain.VirtualHotKeyItem, p_HotKeyCombinationValue);
                        m_frmMain.VirtualHotKeyItem.IsEnabled = true;
                        ValriVikSettings.Default.VirtualHotKeyIsEnabled = true;
                        ValriVikSettings.Default.VirtualHotKey = p_HotKeyCombinationValue;
                        // Settings are saved before registration, so the enabled flag and
                        // combination are stored even if RegisterHotKey then fails.
                        ValriVikSettings.Default.Save();

                        // The registered key comes from the decoded item's KeyChar cast to Keys,
                        // and its modifiers come from p_KeyModifiers. Together they must describe
                        // the combination the user chose.
                        res = RegisterHotKey(m_frmMain.Handle, m_frmMain.RegVirtualLangKeyConst, p_KeyModifiers, (Keys)m_frmMain.VirtualHotKeyItem.Key.KeyChar);
                        // A false return here is logged as an error. The other cases make the same
                        // call without inspecting its result.
                        if (!res)
                        {
                            Logger.Instance.Log(Severity.ERROR, "duplicated hotkey!");
                        }
                        break;
                    case WorkKeyModeEnum.talklang:
                        UnregisterHotKey(m_frmMain.Handle, m_frmMain.RegTalkLangKeyConst);
                        Instance.FillHotKeyItem(m_frmMain.TalkHotKeyItem, p_HotKeyCombinationValue);
                        m_frmMain.TalkHotKeyItem.IsEnabled = true;
                        ValriVikSettings.Default.TalkHotKeyIsEnabled = true;
                        ValriVikSettings.Default.TalkHotKey = p_HotKeyCombinationValue;
                        ValriVikSettings.Default.Save();

                        // Same sequence as the virtuallang case, using the talk item, its settings
                        // and RegTalkLangKeyConst.
                        RegisterHotKey(m_frmMain.Handle, m_frmMain.RegTalkLangKeyConst, p_KeyModifiers, (Keys)m_frmMain.TalkHotKeyItem.Key.KeyChar);
                        break;
                    case WorkKeyModeEnum.upperlowerlang:
                        UnregisterHotKey(m_frmMain.Handle, m_frmMain.RegUpperLowerLangKeyConst);
                        Instance.FillHotKeyItem(m_frmMain.UpperHotKeyItem, p_HotKeyCombinationValue);
                        m_frmMain.UpperHotKeyItem.IsEnabled = true;
                        ValriVikSettings.Default.UpperHotKeyIsEnabled = true;
                        ValriVikSettings.Default.UpperHotKey = p_HotKeyCombinationValue;
                        ValriVikSettings.Default.Save();

                        // Uses RegUpperLowerLangKeyConst with UpperHotKeyItem, whose setting names
                        // start with Upper rather than UpperLower.
                        RegisterHotKey(m_frmMain.Handle, m_frmMain.RegUpperLowerLangKeyConst, p_KeyModifiers, (Keys)m_frmMain.UpperHotKeyItem.Key.KeyChar);
                        break;
                    case WorkKeyModeEnum.reverselang:
                        UnregisterHotKey(m_frmMain.Handle, m_frmMain.RegReverseLangKeyConst);
                        Instance.FillHotKeyItem(m_frmMain.ReverseHotKeyItem, p_HotKeyCombinationValue);
                        m_frmMain.ReverseHotKeyItem.IsEnabled = true;
                        ValriVikSettings.Default.ReverseHotKeyIsEnabled = true;
                        ValriVikSettings.Default.ReverseHotKey = p_HotKeyCombinationValue;
                        ValriVikSettings.Default.Save();

                        // Same sequence for the reverse feature and its id.
                        RegisterHotKey(m_frmMain.Handle, m_frmMain.RegReverseLangKeyConst, p_KeyModifiers, (Keys)m_frmMain.ReverseHotKeyItem.Key.KeyChar);
                        break;
                    case WorkKeyModeEnum.websearchlang:
                        UnregisterHotKey(m_frmMain.Handle, m_frmMain.RegWebSearchLangKeyConst);
                        Instance.FillHotKeyItem(m_frmMain.WebSearchHotKeyItem, p_HotKeyCombinationValue);
                        m_frmMain.WebSearchHotKeyItem.IsEnabled = true;
                        ValriVikSettings.Default.WebSearchHotKeyIsEnabled = true;
                        ValriVikSettings.Default.WebSearchHotKey = p_HotKeyCombinationValue;
                        ValriVikSettings.Default.Save();

                        // Same sequence for the web-search feature and its id.
                        RegisterHotKey(m_frmMain.Handle, m_frmMain.RegWebSearchLangKeyConst, p_KeyModifiers, (Keys)m_frmMain.WebSearchHotKeyItem.Key.KeyChar);
                        break;
                    case WorkKeyModeEnum.webtranslatelang:
                        UnregisterHotKey(m_frmMain.Handle, m_frmMain.RegWebTranslateLangKeyConst);
                        Instance.FillHotKeyItem(m_frmMain.WebTranslateHotKeyItem, p_HotKeyCombinationValue);
                        m_frmMain.WebTranslateHotKeyItem.IsEnabled = true;
                        ValriVikSettings.Default.WebTranslateHotKeyIsEnabled = true;
                        ValriVikSettings.Default.WebTranslateHotKey = p_HotKeyCombinationValue;
                        ValriVikSettings.Default.Save();

                        // Same sequence for the web-translate feature and its id.
                        RegisterHotKey(m_frmMain.Handle, m_frmMain.RegWebTranslateLangKeyConst, p_KeyModifiers, (Keys)m_frmMain.WebTranslateHotKeyItem.Key.KeyChar);
                        break;
                    case WorkKeyModeEnum.qrcodelang:
                        UnregisterHotKey(m_frmMain.Handle, m_frmMain.RegQRCodeKeyConst);
                        Instance.FillHotKeyItem(m_frmMain.QRCODEKeyItem, p_HotKeyCombinationValue);
                        m_frmMain.QRCODEKeyItem.IsEnabled = true;
                        ValriVikSettings.Default.QRCodeHotKeyIsEnabled = true;
                        ValriVikSettings.Default.QRCodeHotKey = p_HotKeyCombinationValue;
                        ValriVikSettings.Default.Save();

                        // The item is QRCODEKeyItem while the settings use QRCodeHotKey names, so
                        // a rename must touch both spellings.
                        RegisterHotKey(m_frmMain.Handle, m_frmMain.RegQRCodeKeyConst, p_KeyModifiers, (Keys)m_frmMain.QRCODEKeyItem.Key.KeyChar);
                        break;
                    case WorkKeyModeEnum.snippetSavelang:
                        UnregisterHotKey(m_frmMain.Handle, m_frmMain.RegSnippetSaveKeyConst);
                        Instance.FillHotKeyItem(m_frmMain.SnippetSaveKeyItem, p_HotKeyCombinationValue);
                        m_frmMain.SnippetSaveKeyItem.IsEnabled = true;
                        ValriVikSettings.Default.SnippetSaveHotKeyIsEnabled = true;
                        ValriVikSettings.Default.SnippetSaveHotKey = p_HotKeyCombinationValue;
                        ValriVikSettings.Default.Save();

                        // Same sequence for the snippet-save feature and its id.
                        RegisterHotKey(m_frmMain.Handle, m_frmMain.RegSnippetSaveKeyConst, p_KeyModifiers, (Keys)m_frmMain.SnippetSaveKeyItem.Key.KeyChar);
                        break;
                    case WorkKeyModeEnum.snippetLoadlang:
                        UnregisterHotKey(m_frmMain.Handle, m_frmMain.RegSnippetLoadKeyConst);
                        Instance.FillHotKeyItem(m_frmMain.SnippetLoadKeyItem, p_HotKeyCombinationValue);
                        m_frmMain.SnippetLoadKeyItem.IsEnabled = true;
                        ValriVikSettings.Default.SnippetLoadHotKeyIsEnabled = true;
                        ValriVikSettings.Default.SnippetLoadHotKey = p_HotKeyCombinationValue;
                        ValriVikSettings.Default.Save();

                        // Same sequence for the snippet-load feature and its id.
                        RegisterHotKey(m_frmMain.Handle, m_frmMain.RegSnippetLoadKeyConst, p_KeyModifiers, (Keys)m_frmMain.SnippetLoadKeyItem.Key.KeyChar);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure in decoding, saving or registering is logged here and not rethrown.
                // Earlier steps in the case are not rolled back, so settings may already hold the
                // new value.
                Logger.Instance.Log(ex, "SetKey");
            }

        }
    }
}
