using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Timers;
using System.Windows.Forms;
using ValriVik.SDKCommon.App.UI;
using ValriVik.SDKCommon.Common;
using ValriVik.UI;
using ValriVik.BIS;
using System.Globalization;
using System.Diagnostics;

namespace ValriVik
{
    /// <summary>
    /// Singleton that positions, fills and hides the language marker window; Init must run before
    /// any mouse handler.
    /// </summary>
    public class LangMarkerMgr
    {
        public bool isLeftButtonClicked = false;
        private static LangMarkerMgr m_instance = new LangMarkerMgr();
        System.Timers.Timer timerHide = new System.Timers.Timer();
        frmLangMarker m_frmLangMarker = null;
        IntPtr m_frmLangMarker_Handle = default(IntPtr);
        Size m_normalSize = default(Size);
        Size m_boldSize = default(Size);
        Point startPosition = default(Point);
        GUITHREADINFO guiInfo;
        Point caretPosition;
        int handle = 0;
        private LangMarkerMgr()
        {
        }

        public static LangMarkerMgr Instance
        {
            get { return m_instance; }
            set { m_instance = value; }
        }

        public void Init()
        {
            m_frmLangMarker = new frmLangMarker();
            // Reading Handle forces window creation here, so later Invoke calls have a handle and
            // the foreground comparison has a value.
            m_frmLangMarker_Handle = m_frmLangMarker.Handle; 
            m_normalSize = new Size(m_frmLangMarker.Size.Width, m_frmLangMarker.Size.Height);
            // Bold text needs three extra pixels of width; the height is unchanged.
            m_boldSize = new Size(m_frmLangMarker.Size.Width + 3, m_frmLangMarker.Size.Height);
            timerHide.Elapsed += new ElapsedEventHandler(timerHide_Tick);
            // System.Timers.Timer fires on a pool thread, so the tick marshals back through
            // Invoke.
            timerHide.Interval = 500;
        }

        void timerHide_Tick(object sender, EventArgs e)
        {
            // One-shot: stopping first means each show gives exactly one hide after 500 ms.
            timerHide.Stop();
            m_frmLangMarker.Invoke(new SetVisibleHandler(SetVisible), false);
        }

        private bool isMouseUP = false;

        public void MouseLeftUp()
        {
            isMouseUP = true;
        }

        public void OnLeftButtonDown()
        {
            System.Console.WriteLine("=======DOIRFROMLEFTDown======");
            if (MenuItemHelper.Instance.FrmMain.IsEnabled
                    && ValriVikSettings.Default.chkShowCurrentLanguageMarker)
            {
            }
            else
            {
                return;
            }

            // Only the first left-down of a press records the window, so later calls during a drag
            // keep tracking the same window.
            if (handle == 0)
            {
                handle = (int)GetForegroundWindow();
                System.Console.WriteLine("handle = (int)GetForegroundWindow();handle = (int)GetForegroundWindow();handle = (int)GetForegroundWindow();");

            }

            CheckTitleDrag(handle);

        }
        public void OnLeftButtonUp()
        {
            System.Console.WriteLine("=======DOIRFROMLEFTUp======");
            if (MenuItemHelper.Instance.FrmMain.IsEnabled
                    && ValriVikSettings.Default.chkShowCurrentLanguageMarker)
            {
            }
            else
            {
                return;
            }
            // A title-bar drag was detected while the button was down, so this release only resets
            // the tracking state and shows nothing.
            if (isDisableActiveByMoveTitle)
            {
                System.Console.WriteLine("isDisableActiveByMoveTitle");
                isDisableActiveByMoveTitle = false;
                prevLeft = -1;
                return;
            }
            isDisableActiveByMoveTitle = false;
            prevLeft = -1;
            // Clearing the handle lets the next left-down pick up the new foreground window.
            handle = 0;
            System.Console.WriteLine("##########isDisableActiveByMoveTitle###########");
            IntPtr foregroundWindow = GetForegroundWindow();
            System.Console.WriteLine("foregroundWindow:" + foregroundWindow);
            // Clicking the marker itself must not reposition or refill it.
            if (foregroundWindow == m_frmLangMarker_Handle)
            {
                System.Console.WriteLine("m_frmLangMarker_Handle");

                return;

            }
            string process = GetActiveProcess();
            // The marker stays hidden in the shell and for windows without a title, where the
            // process name comes back empty.
            if (process.ToLower().Contains("explorer") | process == string.Empty)
            {
                m_frmLangMarker.Invoke(new SetVisibleHandler(SetVisible), false);
                return;
            }
            EvaluateCaretPosition();
            AdjustUI();
            try
            {
                long activeLang = CommonFunc.getActiveLang();
                // The low 16 bits hold the language identifier used to build the culture; for
                // example, 0x0409 gives "EN".
                ushort langid = (ushort)activeLang;
                var culture = new CultureInfo(langid);
                var lang = culture.TwoLetterISOLanguageName.ToUpper();
                m_frmLangMarker.Invoke(new ShowLangHandler(ShowLang), lang);
            }
            catch (Exception Exc)
            {
                FrmLogUI.Instance.SetText("DOIRFROMLEFTUp1");

            }
        }
        /// <summary>
        /// Runs on the form's thread through Invoke.
        /// </summary>
        private void ShowLang(string lang)
        {
            // The Caps Lock state is read at show time, so a bold label means it was on when the
            // button was released.
            bool capslock = Control.IsKeyLocked(Keys.Capital);
            if (capslock)
            {
                m_frmLangMarker.lblLang.Font = new Font(m_frmLangMarker.lblLang.Font, FontStyle.Bold);
                m_frmLangMarker.Size = m_boldSize;
            }
            else
            {
                m_frmLangMarker.lblLang.Font = new Font(m_frmLangMarker.lblLang.Font, FontStyle.Regular);
                m_frmLangMarker.Size = m_normalSize;
            }

            m_frmLangMarker.lblLang.Text = lang;
            m_frmLangMarker.Visible = true;
            Application.DoEvents();
            timerHide.Start();
        }
        public delegate void ShowLangHandler(string lang);

        private void SetVisible(bool visible)
        {
            if (!visible)
            {
                // Restoring the normal size on hide keeps the bold width from carrying over to the
                // next show.
                m_frmLangMarker.Size = m_normalSize;
            }
            m_frmLangMarker.Visible = visible;
        }

        public delegate void SetVisibleHandler(bool visible);

        void SetLocation(int x, int y)
        {
            m_frmLangMarker.Left = x;
            m_frmLangMarker.Top = y;
        }

        public delegate void SetLocationHandler(int x, int y);

        private void AdjustUI()
        {
            Rectangle workingArea = SystemInformation.WorkingArea;
            //Validate Width
            if (!(caretPosition.X + m_frmLangMarker.Width <= workingArea.Width))
            {
                caretPosition.X = caretPosition.X - m_frmLangMarker.Width - 50;
            }

            //Validate Height
            if (!(caretPosition.Y + m_frmLangMarker.Height <= workingArea.Height))
            {
                caretPosition.Y = caretPosition.Y - m_frmLangMarker.Height - 50;
            }

            m_frmLangMarker.Invoke(new SetLocationHandler(SetLocation), caretPosition.X, caretPosition.Y);
        }

        private void EvaluateCaretPosition()
        {

            caretPosition = new Point();
            GetCaretPosition();
            // The bottom of the caret rectangle is used so the marker sits below the text line.
            caretPosition.X = (int)guiInfo.rcCaret.Left;
            caretPosition.Y = (int)guiInfo.rcCaret.Bottom;
            // The client coordinates are converted in place; with no caret window the result
            // depends on the API's handling of a null handle.
            ClientToScreen(guiInfo.hwndCaret, out caretPosition);

        }

        [StructLayout(LayoutKind.Sequential)]
        public struct GUITHREADINFO
        {
            public uint cbSize;
            public uint flags;
            public IntPtr hwndActive;
            public IntPtr hwndFocus;
            public IntPtr hwndCapture;
            public IntPtr hwndMenuOwner;
            public IntPtr hwndMoveSize;
            public IntPtr hwndCaret;
            public RECT rcCaret;
        }
        [StructLayout(LayoutKind.Sequential)]
        public struct Rect
        {
            public int Left;        // x position of upper-left corner
            public int Top;         // y position of upper-left corner
            public int Right;       // x position of lower-right corner
            public int Bottom;      // y position of lower-right corner
        }

        [DllImport("user32.dll", EntryPoint = "GetWindowText")]
        private static extern int GetWindowText(int hWnd, StringBuilder text, int count);

        [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId", SetLastError = true)]
        static extern uint GetWindowThreadProcessId(int hWnd, out uint lpdwProcessId);

        [DllImport("user32.dll", EntryPoint = "GetGUIThreadInfo")]
        public static extern bool GetGUIThreadInfo(UInt32 tId, out GUITHREADINFO threadInfo);

        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        public static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll", EntryPoint = "ClientToScreen")]
        public static extern bool ClientToScreen(IntPtr hWnd, out Point position);

        /// <summary>
        /// Unsigned fields match the native layout size, but a negative coordinate would read as a
        /// large number.
        /// </summary>
        public struct RECT
        {
            public uint Left;
            public uint Top;
            public uint Right;
            public uint Bottom;
        }
        [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
        public static extern bool GetWindowRect(IntPtr hwnd, ref Rect rectangle);

        private int prevLeft = -1;
        private bool isDisableActiveByMoveTitle = false;
        List<int> leftPathString = new List<int>();
        /// <summary>
        /// Detects a title-bar drag by watching the window's left edge change between presses: two
        /// or more different recorded lefts mark a move.
        /// </summary>
        void CheckTitleDrag(int handle)
        {
            if (handle > 0)
            {

                Rect rect = new Rect();
                GetWindowRect(new IntPtr(handle), ref rect);

                if (rect.Left != prevLeft && prevLeft != -1 && leftPathString.Count > 1)
                {
                    isDisableActiveByMoveTitle = true;
                }
                // An unchanged left with a single recorded entry counts as a plain click, so the
                // history is reset.
                if (rect.Left == prevLeft && leftPathString.Count == 1)
                {
                    leftPathString.Clear();
                    isDisableActiveByMoveTitle = false;
                    prevLeft = -1;
                    return;
                }
                if (prevLeft != rect.Left)
                {
                    leftPathString.Add(rect.Left);
                }

                prevLeft = rect.Left;

            }
        }
        private string GetActiveProcess()
        {
            StringBuilder title = new StringBuilder(256);
            int hWnd = (int)GetForegroundWindow();
            // A window with no title text yields an empty name, and the caller treats that as
            // "hide".
            if (GetWindowText(hWnd, title, title.Capacity) > 0)
            {
                uint pid;
                GetWindowThreadProcessId(hWnd, out pid);
                return Process.GetProcessById((Int32)pid).ProcessName;
            }
            else
                return string.Empty;
        }

        public void GetCaretPosition()
        {
            guiInfo = new GUITHREADINFO();
            // cbSize must be set before the call, or GetGUIThreadInfo rejects the structure.
            guiInfo.cbSize = (uint)Marshal.SizeOf(guiInfo);
            // Thread id 0 asks for the foreground thread, so the caret of another process can be
            // read.
            GetGUIThreadInfo(0, out guiInfo);
        }

    }
}
