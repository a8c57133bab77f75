using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using QRCoder;
using ValriVik.BIS;
using ValriVik.SDKCommon.App.UI;
using ValriVik.SDKCommon.Common;

namespace ValriVik.UI
{
    /// <summary>
    /// The main window: the on/off switch, one shortcut row per action, the double clap options
    /// and the language marker option. It receives the shortcuts' WM_HOTKEY messages and holds
    /// the global mouse hook that drives the language marker.
    /// </summary>
    public class FrmMain : Form
    {
        private const int WM_HOTKEY = 0x0312;
        private const int WM_INPUTLANGCHANGEREQUEST = 0x50;
        private const int INPUTLANGCHANGE_FORWARD = 2;
        private const int WH_MOUSE_LL = 14;
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;

        /// <summary>The settings' name of each action's shortcut, in WorkKeyModeEnum order.</summary>
        private static readonly string[] m_settingNames = { "Virtual", "Talk", "Upper", "Reverse", "WebSearch", "WebTranslate", "QRCode", "SnippetSave", "SnippetLoad" };
        private static readonly string[] m_actionNames = { "Next keyboard language", "Read aloud", "Swap case", "Reverse text", "Web search", "Web translation", "QR code", "Save snippet", "Paste snippet" };

        public static bool IsClapsEnable;
        public static WorkKeyModeEnum ClapsOperation;

        public bool IsEnabled = true;

        public HotKeyItem VirtualHotKeyItem = new HotKeyItem();
        public HotKeyItem TalkHotKeyItem = new HotKeyItem();
        public HotKeyItem UpperHotKeyItem = new HotKeyItem();
        public HotKeyItem ReverseHotKeyItem = new HotKeyItem();
        public HotKeyItem WebSearchHotKeyItem = new HotKeyItem();
        public HotKeyItem WebTranslateHotKeyItem = new HotKeyItem();
        public HotKeyItem QRCODEKeyItem = new HotKeyItem();
        public HotKeyItem SnippetSaveKeyItem = new HotKeyItem();
        public HotKeyItem SnippetLoadKeyItem = new HotKeyItem();

        public readonly int RegVirtualLangKeyConst = 1;
        public readonly int RegTalkLangKeyConst = 2;
        public readonly int RegUpperLowerLangKeyConst = 3;
        public readonly int RegReverseLangKeyConst = 4;
        public readonly int RegWebSearchLangKeyConst = 5;
        public readonly int RegWebTranslateLangKeyConst = 6;
        public readonly int RegQRCodeKeyConst = 7;
        public readonly int RegSnippetSaveKeyConst = 8;
        public readonly int RegSnippetLoadKeyConst = 9;

        internal CheckBox chkEnabled;
        internal CheckBox chkClaps;
        internal ComboBox cmbClapsOperation;
        internal NumericUpDown numClapsVolumeTreshold;
        internal NumericUpDown numTimeBetweenClaps;
        internal CheckBox chkShowCurrentLanguageMarker;
        private readonly Label[] lblHotKeys = new Label[m_settingNames.Length];

        private delegate IntPtr LowLevelMouseProc(int nCode, IntPtr wParam, IntPtr lParam);
        private LowLevelMouseProc m_mouseProc;
        private IntPtr m_mouseHook = IntPtr.Zero;

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelMouseProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        public FrmMain()
        {
            Text = "ValriVik";
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            ClientSize = new Size(480, 400);

            chkEnabled = new CheckBox { Text = "Enabled", Checked = true, Location = new Point(10, 10), AutoSize = true };
            var btnLog = new Button { Text = "Log...", Location = new Point(390, 8) };
            btnLog.Click += (sender, e) => FrmLogUI.Instance.Show();
            Controls.AddRange(new Control[] { chkEnabled, btnLog });

            for (int i = 0; i < m_settingNames.Length; i++)
            {
                var mode = (WorkKeyModeEnum)i;
                int top = 45 + i * 28;
                lblHotKeys[i] = new Label { Location = new Point(150, top + 4), Size = new Size(160, 20) };
                var btnSet = new Button { Text = "Set...", Location = new Point(315, top), Width = 75 };
                var btnRemove = new Button { Text = "Remove", Location = new Point(395, top), Width = 75 };
                btnSet.Click += (sender, e) =>
                {
                    FrmSelectHotKey.m_instance.ShowForMode(mode, m_actionNames[(int)mode], this);
                    ShowHotKeys();
                };
                btnRemove.Click += (sender, e) =>
                {
                    HotKeyHelper.Instance.RemoveKey(mode);
                    ShowHotKeys();
                };
                Controls.AddRange(new Control[] { new Label { Text = m_actionNames[i], Location = new Point(10, top + 4), AutoSize = true }, lblHotKeys[i], btnSet, btnRemove });
            }

            chkClaps = new CheckBox { Text = "A double clap runs:", Location = new Point(10, 302), AutoSize = true };
            cmbClapsOperation = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(150, 300), Width = 160 };
            cmbClapsOperation.Items.AddRange(m_actionNames);
            numClapsVolumeTreshold = new NumericUpDown { Minimum = 0, Maximum = 100, Location = new Point(150, 330), Width = 60 };
            numTimeBetweenClaps = new NumericUpDown { Minimum = 1, Maximum = 50, Location = new Point(410, 330), Width = 60 };
            chkShowCurrentLanguageMarker = new CheckBox { Text = "Show current language marker", Location = new Point(10, 365), AutoSize = true };
            Controls.AddRange(new Control[] { chkClaps, cmbClapsOperation,
                new Label { Text = "Clap volume (0-100):", Location = new Point(10, 333), AutoSize = true }, numClapsVolumeTreshold,
                new Label { Text = "Tenths of a second between:", Location = new Point(220, 333), AutoSize = true }, numTimeBetweenClaps,
                chkShowCurrentLanguageMarker });

            Load += FrmMain_Load;
            FormClosed += (sender, e) => UnhookWindowsHookEx(m_mouseHook);
        }

        private HotKeyItem[] HotKeyItems
        {
            get { return new[] { VirtualHotKeyItem, TalkHotKeyItem, UpperHotKeyItem, ReverseHotKeyItem, WebSearchHotKeyItem, WebTranslateHotKeyItem, QRCODEKeyItem, SnippetSaveKeyItem, SnippetLoadKeyItem }; }
        }

        private int[] RegKeyConsts
        {
            get { return new[] { RegVirtualLangKeyConst, RegTalkLangKeyConst, RegUpperLowerLangKeyConst, RegReverseLangKeyConst, RegWebSearchLangKeyConst, RegWebTranslateLangKeyConst, RegQRCodeKeyConst, RegSnippetSaveKeyConst, RegSnippetLoadKeyConst }; }
        }

        private void FrmMain_Load(object sender, EventArgs e)
        {
            ValriVikSettings settings = ValriVikSettings.Default;
            ClapRec.Init(this);
            HotKeyHelper.Instance.Init(this);
            MenuItemHelper.Instance.FrmMain = this;
            FrmSelectHotKey.m_instance = new FrmSelectHotKey();
            LangMarkerMgr.Instance.Init();

            // Shortcuts saved as enabled are registered again.
            HotKeyItem[] items = HotKeyItems;
            for (int i = 0; i < items.Length; i++)
            {
                if ((bool)settings[m_settingNames[i] + "HotKeyIsEnabled"])
                {
                    int combinKey = (int)settings[m_settingNames[i] + "HotKey"];
                    HotKeyHelper.Instance.FillHotKeyItem(items[i], combinKey);
                    HotKeyHelper.Instance.SetKey(items[i].Modifiers, (Keys)items[i].Key.KeyChar, combinKey, (WorkKeyModeEnum)i);
                }
            }
            ShowHotKeys();

            IsClapsEnable = settings.IsClapsEnable;
            ClapsOperation = settings.ClapsOperation;
            chkClaps.Checked = IsClapsEnable;
            cmbClapsOperation.SelectedIndex = (int)ClapsOperation;
            numClapsVolumeTreshold.Value = Math.Max(0, Math.Min(100, settings.ClapsVolumeTreshold));
            numTimeBetweenClaps.Value = Math.Max(1, Math.Min(50, settings.TimeBetweenClaps));
            chkShowCurrentLanguageMarker.Checked = settings.chkShowCurrentLanguageMarker;

            chkEnabled.CheckedChanged += (s, a) =>
            {
                IsEnabled = chkEnabled.Checked;
                CreateClapDetector();
            };
            chkClaps.CheckedChanged += (s, a) =>
            {
                IsClapsEnable = settings.IsClapsEnable = chkClaps.Checked;
                settings.Save();
                CreateClapDetector();
            };
            cmbClapsOperation.SelectedIndexChanged += (s, a) =>
            {
                ClapsOperation = settings.ClapsOperation = (WorkKeyModeEnum)cmbClapsOperation.SelectedIndex;
                settings.Save();
            };
            numClapsVolumeTreshold.ValueChanged += (s, a) =>
            {
                settings.ClapsVolumeTreshold = (int)numClapsVolumeTreshold.Value;
                settings.Save();
            };
            numTimeBetweenClaps.ValueChanged += (s, a) =>
            {
                settings.TimeBetweenClaps = (int)numTimeBetweenClaps.Value;
                settings.Save();
            };
            chkShowCurrentLanguageMarker.CheckedChanged += (s, a) =>
            {
                settings.chkShowCurrentLanguageMarker = chkShowCurrentLanguageMarker.Checked;
                settings.Save();
            };

            CreateClapDetector();
            m_mouseProc = MouseHookProc;
            m_mouseHook = SetWindowsHookEx(WH_MOUSE_LL, m_mouseProc, IntPtr.Zero, 0);
        }

        /// <summary>The clap detector listens exactly while the claps option and the switch are on.</summary>
        private void CreateClapDetector()
        {
            ClapRec.CreateSpeechRecognitionEngine(IsClapsEnable && IsEnabled);
        }

        private void ShowHotKeys()
        {
            HotKeyItem[] items = HotKeyItems;
            for (int i = 0; i < items.Length; i++)
            {
                HotKeyItem item = items[i];
                lblHotKeys[i].Text = item.IsEnabled ? HotKeyUc.ToText(item.Control, item.Alt, item.Shift, item.WinKey, item.Key.KeyChar) : string.Empty;
            }
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_HOTKEY && IsEnabled)
            {
                int index = Array.IndexOf(RegKeyConsts, m.WParam.ToInt32());
                if (index >= 0)
                {
                    DoRunOperationByWorkKeyMode((WorkKeyModeEnum)index);
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// The mouse hook drives the language marker: a left press, a move while pressed and the
        /// release.
        /// </summary>
        private IntPtr MouseHookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            try
            {
                LangMarkerMgr marker = LangMarkerMgr.Instance;
                if (nCode >= 0)
                {
                    switch (wParam.ToInt32())
                    {
                        case WM_LBUTTONDOWN:
                            marker.isLeftButtonClicked = true;
                            marker.OnLeftButtonDown();
                            break;
                        case WM_MOUSEMOVE:
                            if (marker.isLeftButtonClicked)
                            {
                                marker.OnLeftButtonDown();
                            }
                            break;
                        case WM_LBUTTONUP:
                            marker.isLeftButtonClicked = false;
                            marker.MouseLeftUp();
                            marker.OnLeftButtonUp();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex, "MouseHookProc");
            }
            return CallNextHookEx(m_mouseHook, nCode, wParam, lParam);
        }

        /// <summary>
        /// Runs one action on the clipboard's text, on this window's thread. A text action with an
        /// empty clipboard does nothing; a failure is logged.
        /// </summary>
        public void DoRunOperationByWorkKeyMode(WorkKeyModeEnum p_mode)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<WorkKeyModeEnum>(DoRunOperationByWorkKeyMode), p_mode);
                return;
            }
            try
            {
                if (p_mode == WorkKeyModeEnum.virtuallang)
                {
                    PostMessage(LangMarkerMgr.GetForegroundWindow(), WM_INPUTLANGCHANGEREQUEST, (IntPtr)INPUTLANGCHANGE_FORWARD, IntPtr.Zero);
                    return;
                }
                if (p_mode == WorkKeyModeEnum.snippetLoadlang)
                {
                    if (!string.IsNullOrEmpty(ValriVikSettings.Default.Snippet))
                    {
                        Clipboard.SetText(ValriVikSettings.Default.Snippet);
                    }
                    return;
                }
                string text = Clipboard.GetText();
                if (string.IsNullOrEmpty(text))
                {
                    return;
                }
                switch (p_mode)
                {
                    case WorkKeyModeEnum.talklang:
                        ClapRec.Stop_SpeakText();
                        ClapRec.SpeakText(text);
                        break;
                    case WorkKeyModeEnum.upperlowerlang:
                        Clipboard.SetText(new string(text.Select(c => char.IsUpper(c) ? char.ToLower(c) : char.ToUpper(c)).ToArray()));
                        break;
                    case WorkKeyModeEnum.reverselang:
                        Clipboard.SetText(new string(text.Reverse().ToArray()));
                        break;
                    case WorkKeyModeEnum.websearchlang:
                        Process.Start("https://www.google.com/search?q=" + Uri.EscapeDataString(text));
                        break;
                    case WorkKeyModeEnum.webtranslatelang:
                        Process.Start("https://translate.google.com/?sl=auto&text=" + Uri.EscapeDataString(text));
                        break;
                    case WorkKeyModeEnum.qrcodelang:
                        ShowQRCode(text);
                        break;
                    case WorkKeyModeEnum.snippetSavelang:
                        ValriVikSettings.Default.Snippet = text;
                        ValriVikSettings.Default.Save();
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex, "DoRunOperationByWorkKeyMode " + p_mode);
            }
        }

        private void ShowQRCode(string p_text)
        {
            QRCodeData data = new QRCodeGenerator().CreateQrCode(p_text, QRCodeGenerator.ECCLevel.Q);
            Bitmap image = new QRCode(data).GetGraphic(5);
            var form = new Form { Text = "QR code", ClientSize = image.Size, FormBorderStyle = FormBorderStyle.FixedToolWindow, StartPosition = FormStartPosition.CenterScreen };
            form.Controls.Add(new PictureBox { Image = image, Dock = DockStyle.Fill });
            form.Show();
        }
    }
}
