using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace calrivex.MouseControl.Tests
{
    public class StartTests
    {
        /// <summary>
        /// ビルドしたプログラムを起動し、ペンのサンプルを標準入力に渡して終了コードを返す
        /// </summary>
        public static int RunProgram(string samples, params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Mouse_Emulation_GUI.exe");
            bool windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
            // Outside Windows the exe runs under mono, with its quoted path as the first argument.
            // Arguments are joined with plain spaces, so callers must quote any path themselves.
            ProcessStartInfo psi = new ProcessStartInfo(windows ? exe : "mono",
                (windows ? "" : "\"" + exe + "\" ") + string.Join(" ", args));
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            using (Process p = Process.Start(psi))
            {
                p.StandardInput.Write(samples);
                // Closing stdin marks end of input, which is what lets the program exit.
                p.StandardInput.Close();
                // Fails the test instead of hanging if the program has not exited within 60
                // seconds.
                Assert.True(p.WaitForExit(60000));
                return p.ExitCode;
            }
        }

        [Fact]
        public void StartRunsSamplesAndExitsAtEndOfInput()
        {
            // 出荷設定の%SCREEN(60,60,400x300)は画面1024x768へ0.32倍で写る
            Assert.Equal(0, RunProgram("264.0.1.1 4000 3000\nup\nnot a sample\n264.0.1.1 1230 1030\nup\n"));
            Assert.Equal(new System.Drawing.Point(240, 176), System.Windows.Forms.Cursor.Position);
        }

        [Fact]
        public void StartWithoutPresetsExitsOne()
        {
            string dir = Data.NewDir();
            string settings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings");
            // Only these three files are copied into the new directory, and the program is
            // expected to exit with code 1 without the rest.
            foreach (string name in new[] { "default.xml", "default.pad", "mouse.pad" })
            {
                File.Copy(Path.Combine(settings, name), Path.Combine(dir, name));
            }
            Assert.Equal(1, RunProgram("", "\"" + dir + "\""));
        }
    }
}
