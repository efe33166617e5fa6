using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace calrivex.MouseControl
{
    /// <summary>
    /// マウス・キーボード入力をエミュレートするクラス
    /// </summary>
    public class EmulationCtrl
    {
        private const int MOUSEEVENTF_LEFTDOWN = 0x02;
        private const int MOUSEEVENTF_LEFTUP = 0x04;
        private const int MOUSEEVENTF_RIGHTDOWN = 0x08;
        private const int MOUSEEVENTF_RIGHTUP = 0x10;
        private const int KEYEVENTF_KEYUP = 0x02;

        private const byte VK_SHIFT = 0x10;
        private const byte VK_CONTROL = 0x11;
        private const byte VK_ESCAPE = 0x1B;
        private const byte VK_RETURN = 0x0D;

        // 修飾キーのフラグ（Actionsと同じ）
        private const long MOD_CTRL = 1;
        private const long MOD_SHIFT = 2;

        [DllImport("user32.dll")]
        private static extern bool SetCursorPos(int x, int y);
        [DllImport("user32.dll")]
        private static extern void mouse_event(int dwFlags, int dx, int dy, int dwData, IntPtr dwExtraInfo);
        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, int dwFlags, IntPtr dwExtraInfo);
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll")]
        private static extern int GetWindowThreadProcessId(IntPtr hWnd, out int procId);

        public static void MouseMove(int x, int y)
        {
            SetCursorPos(x, y);
        }

        public static void LButtonDown(int x, int y)
        {
            MouseButton(x, y, MOUSEEVENTF_LEFTDOWN);
        }

        public static void LButtonUp(int x, int y)
        {
            MouseButton(x, y, MOUSEEVENTF_LEFTUP);
        }

        public static void RButtonDown(int x, int y)
        {
            MouseButton(x, y, MOUSEEVENTF_RIGHTDOWN);
        }

        public static void RButtonUp(int x, int y)
        {
            MouseButton(x, y, MOUSEEVENTF_RIGHTUP);
        }

        /// <summary>
        /// 修飾キー、キーの順に押す（keyCodeが0なら修飾キーのみ）
        /// </summary>
        public static void KeyDown(int keyCode, long modifiers)
        {
            if ((modifiers & MOD_CTRL) != 0)
            {
                keybd_event(VK_CONTROL, 0, 0, IntPtr.Zero);
            }
            if ((modifiers & MOD_SHIFT) != 0)
            {
                keybd_event(VK_SHIFT, 0, 0, IntPtr.Zero);
            }
            if (keyCode != 0)
            {
                keybd_event((byte)keyCode, 0, 0, IntPtr.Zero);
            }
        }

        /// <summary>
        /// キー、修飾キーの順に離す
        /// </summary>
        public static void KeyUp(int keyCode, long modifiers)
        {
            if (keyCode != 0)
            {
                keybd_event((byte)keyCode, 0, KEYEVENTF_KEYUP, IntPtr.Zero);
            }
            if ((modifiers & MOD_SHIFT) != 0)
            {
                keybd_event(VK_SHIFT, 0, KEYEVENTF_KEYUP, IntPtr.Zero);
            }
            if ((modifiers & MOD_CTRL) != 0)
            {
                keybd_event(VK_CONTROL, 0, KEYEVENTF_KEYUP, IntPtr.Zero);
            }
        }

        public static void KeyClick(int keyCode, long modifiers)
        {
            KeyDown(keyCode, modifiers);
            KeyUp(keyCode, modifiers);
        }

        public static void ESCKeyClick()
        {
            KeyClick(VK_ESCAPE, 0);
        }

        public static void EnterKeyClick()
        {
            KeyClick(VK_RETURN, 0);
        }

        public static void SetClipboard(string text)
        {
            Clipboard.SetText(text);
        }

        /// <summary>
        /// アクティブウィンドウのプロセスIDを返す
        /// </summary>
        public static int getCurrentActiveProcess()
        {
            int procId;
            GetWindowThreadProcessId(GetForegroundWindow(), out procId);
            return procId;
        }

        private static void MouseButton(int x, int y, int flags)
        {
            SetCursorPos(x, y);
            mouse_event(flags, 0, 0, 0, IntPtr.Zero);
        }
    }
}
