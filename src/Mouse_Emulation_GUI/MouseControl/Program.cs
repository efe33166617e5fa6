using System;
using System.IO;
using System.Windows.Forms;
using calrivex.Pen;

namespace calrivex.MouseControl
{
    static class Program
    {
        /// <summary>
        /// 右クリックと判定するペンの押下時間（ミリ秒）
        /// </summary>
        private const int RIGHT_CLICK_INTERVAL = 800;
        /// <summary>
        /// 右クリックと判定する移動量の上限（画面の画素）
        /// </summary>
        private const double RIGHT_CLICK_ACCEPTABLE_LENGTH = 5.0;

        /// <summary>
        /// アプリケーションのメイン エントリ ポイント
        /// </summary>
        /// <param name="args">設定フォルダ（省略時はexeと同じ場所のsettings）</param>
        [STAThread]
        static int Main(string[] args)
        {
            // With no argument, settings are read from a "settings" folder beside the executable,
            // not from the working directory.
            string folder = (args.Length > 0) ? args[0]
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings");

            string defaultFile = Path.Combine(folder, "default.xml");
            // The tests show this load fails when there is no default.pad beside default.xml.
            if (!AppConfig.DefaultOperateSettingFileLoad(defaultFile, null))
            {
                Console.Error.WriteLine("cannot load the default settings: " + defaultFile);
                return 1;
            }
            string presetFolder = Path.Combine(folder, "presets");
            // A missing presets folder becomes an empty list, since Directory.GetFiles would throw
            // DirectoryNotFoundException.
            string[] presets = Directory.Exists(presetFolder) ? Directory.GetFiles(presetFolder) : new string[0];
            // GetFiles returns every file in the folder. The tests show that a non-settings file
            // such as note.txt gives -1, so one stray file in presets stops startup.
            if (AppConfig.OperateSettingFileLoad(presets, Path.Combine(folder, "mouse.pad")) != 0)
            {
                Console.Error.WriteLine("cannot load the presets or their PAD: " + presetFolder);
                return 1;
            }

            Screens screens = new Screens();
            screens.ScreenBounds = Screen.PrimaryScreen.Bounds;
            screens.UserAreaInfo = PADFileInfo.UserAreaInfo;
            screens.RightClickInterVal = RIGHT_CLICK_INTERVAL;
            screens.RightClickAcceptableLength = RIGHT_CLICK_ACCEPTABLE_LENGTH;

            Actions actions = new Actions();
            actions.ScreenBounds = Screen.PrimaryScreen.Bounds;
            actions.UserAreaInfo = PADFileInfo.UserAreaInfo;
            actions.DefaultUserAreaInfo = PADFileInfo.DefaultUserAreaInfo;
            actions.DefaultTarget = AppConfig.DefaultTargetApplication;
            // These mode switches decide how Screens turns later strokes into mouse buttons. In
            // LeftDown mode a stroke becomes a left-button drag.
            actions.ModeChangeLButtonDownEventHandler += delegate { screens.ButtonMode = MouseModes.LeftDown; };
            actions.ModeChangeLButtonUpEventHandler += delegate { screens.ButtonMode = MouseModes.LeftUp; };
            actions.ModeChangeRButtonDownEventHandler += delegate { screens.ButtonMode = MouseModes.RightDown; };
            actions.ModeChangeRButtonUpEventHandler += delegate { screens.ButtonMode = MouseModes.RightUp; };

            PenDevice pen = new PenDevice(Console.In);
            pen.PenDown += delegate(string address, int x, int y)
            {
                // BEFORE-timing actions run only on pen down, ahead of the pointing for the same
                // sample. AFTER actions wait for pen up.
                actions.CheckEventUserAreaBefore(AppConfig.ActiveOperateSettingFile, address, x, y);
                screens.DoScreenArea(AppConfig.ActiveOperateSettingFile, address, x, y, false);
            };
            pen.PenMove += delegate(string address, int x, int y)
            {
                screens.DoScreenArea(AppConfig.ActiveOperateSettingFile, address, x, y, false);
            };
            pen.PenUp += delegate(string address, int x, int y)
            {
                // A LeftDown stroke holds the left button, so it is released here before the AFTER
                // actions run.
                if (screens.ButtonMode == MouseModes.LeftDown)
                {
                    screens.MouseUp();
                }
                actions.CheckEventUserAreaAfter(AppConfig.ActiveOperateSettingFile, address, x, y);
            };
            pen.Start();
            // Without a form, Application.Run keeps the message loop going until
            // Application.ExitThread or Exit is called.
            Application.Run();
            return 0;
        }
    }
}
