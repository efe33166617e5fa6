using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace calrivex.MouseControl.Tests
{
    public class ScreensTests
    {
        /// <summary>
        /// %SCREEN(60,60,256,192): 画面1024x768へ0.5倍で写る
        /// </summary>
        private static Screens NewScreens(string options)
        {
            string dir = Data.NewDir();
            string pad = Data.Write(dir, "s.pad", Data.Pad(Data.Page("264.0.1.1", Data.Area("%SCREEN", 60, 60, 256, 192))));
            Data.LoadPresets(pad, Data.Write(dir, "s.xml", Data.Settings("S",
                "<screen_area name=\"%SCREEN\">" + options + "</screen_area>")));
            Screens screens = new Screens();
            screens.ScreenBounds = Screen.PrimaryScreen.Bounds;
            screens.UserAreaInfo = PADFileInfo.UserAreaInfo;
            screens.RightClickInterVal = 200;
            screens.RightClickAcceptableLength = 5.0;
            return screens;
        }

        [Fact]
        public void PointingMapsPenToScreenWithMarginAndRotate()
        {
            Assert.True(NewScreens("").DoScreenArea(AppConfig.ActiveOperateSettingFile, "264.0.1.1", 880, 780, true));
            // Pen (880,780) is PAD (110,97.5), which is (50,37.5) inside %SCREEN. At 4 pixels per
            // PAD unit that gives (200,150).
            Assert.Equal(new Point(200, 150), Cursor.Position);

            NewScreens("<option name=\"Margin\" value=\"10,24,488,374\"/>")
                .DoScreenArea(AppConfig.ActiveOperateSettingFile, "264.0.1.1", 880, 780, true);
            Assert.Equal(new Point(124, 85), Cursor.Position);

            NewScreens("<option name=\"Rotate\" value=\"90\"/>")
                .DoScreenArea(AppConfig.ActiveOperateSettingFile, "264.0.1.1", 880, 780, true);
            // Rotate 90 moves x to 1024-200=824 while y stays 150.
            Assert.Equal(new Point(824, 150), Cursor.Position);

            // (100,100) is 12.5 PAD units, outside %SCREEN, so nothing is pointed.
            Assert.False(NewScreens("").DoScreenArea(AppConfig.ActiveOperateSettingFile, "264.0.1.1", 100, 100, true));
        }

        [Fact]
        public void ClickModeStrokeDragsAndHeldPenRightClicks()
        {
            using (TestForm form = new TestForm())
            {
                Screens screens = NewScreens("");
                screens.ButtonMode = MouseModes.LeftDown;
                // 680 and 760 map to x 100 and 140 at y 50. In LeftDown mode the stroke presses at
                // the first point and releases at the last.
                screens.DoScreenArea(AppConfig.ActiveOperateSettingFile, "264.0.1.1", 680, 580, false);
                screens.DoScreenArea(AppConfig.ActiveOperateSettingFile, "264.0.1.1", 760, 580, false);
                screens.MouseUp();
                TestForm.Pump(300);
                Assert.Equal(new[] { "Left down 100,50", "Left up 140,50" }, form.Log.ToArray());

                form.Log.Clear();
                string raised = "";
                screens.RButtonDown += delegate { raised += "down "; };
                screens.RButtonMove += delegate { raised += "move "; };
                screens.RButtonUp += delegate { raised += "up"; };
                screens.DoScreenArea(AppConfig.ActiveOperateSettingFile, "264.0.1.1", 680, 580, false);
                // 300 ms exceeds RightClickInterVal 200, and a 2-unit pen move is 1 pixel, within
                // 5. The held pen therefore turns into a right click.
                System.Threading.Thread.Sleep(300);
                screens.DoScreenArea(AppConfig.ActiveOperateSettingFile, "264.0.1.1", 682, 580, false);
                screens.MouseUp();
                TestForm.Pump(300);
                Assert.Equal("down move move up", raised);
                Assert.Equal(new[] { "Right down 100,50", "Right up 101,50" }, form.Log.ToArray());
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct XClassHint
        {
            /// <summary>
            /// Field order must follow Xlib's XClassHint, name then class.
            /// </summary>
            public string res_name;
            public string res_class;
        }
        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11.so.6")]
        private static extern IntPtr XDefaultRootWindow(IntPtr dpy);
        [DllImport("libX11.so.6")]
        private static extern IntPtr XCreateSimpleWindow(IntPtr dpy, IntPtr parent, int x, int y, uint w, uint h, uint border, IntPtr borderColor, IntPtr background);
        [DllImport("libX11.so.6")]
        private static extern int XSetClassHint(IntPtr dpy, IntPtr w, ref XClassHint hint);
        [DllImport("libX11.so.6")]
        private static extern int XMapWindow(IntPtr dpy, IntPtr w);
        [DllImport("libX11.so.6")]
        private static extern int XSync(IntPtr dpy, bool discard);
        [DllImport("libX11.so.6")]
        private static extern int XGetInputFocus(IntPtr dpy, out IntPtr focus, out int revert);
        [DllImport("libX11.so.6")]
        private static extern int XCloseDisplay(IntPtr dpy);

        [Fact]
        public void ScreenAreaWithProcessNameBringsPaneClassDCForward()
        {
            // PowerPointのスライド表示ウィンドウ（クラス paneClassDC）の代わり
            IntPtr dpy = XOpenDisplay(null);
            IntPtr pane = XCreateSimpleWindow(dpy, XDefaultRootWindow(dpy), 0, 0, 50, 50, 0, IntPtr.Zero, IntPtr.Zero);
            XClassHint hint = new XClassHint { res_name = "pane", res_class = "paneClassDC" };
            XSetClassHint(dpy, pane, ref hint);
            XMapWindow(dpy, pane);
            XSync(dpy, false);

            // The extra process name asks Screens to bring the paneClassDC window forward.
            Assert.True(NewScreens("").DoScreenArea(AppConfig.ActiveOperateSettingFile, "264.0.1.1", 880, 780, true,
                Process.GetCurrentProcess().ProcessName));
            IntPtr focus;
            int revert;
            // Focus is read before the display is closed, since the handle is invalid afterwards.
            XGetInputFocus(dpy, out focus, out revert);
            XCloseDisplay(dpy);
            Assert.Equal(pane, focus);
        }
    }
}
