using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace calrivex.MouseControl.Tests
{
    /// <summary>
    /// X画面に届いたボタンとキーを記録するフォーム（画面左上、600x400）
    /// </summary>
    class TestForm : Form
    {
        public List<string> Log = new List<string>();
        public TextBox Text1 = new TextBox();

        public TestForm()
        {
            // With no border and the form placed at the screen origin, client coordinates in the
            // log equal screen coordinates.
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Bounds = new Rectangle(0, 0, 600, 400);
            Text1.Bounds = new Rectangle(300, 300, 200, 20);
            Controls.Add(Text1);
            MouseDown += delegate(object s, MouseEventArgs e) { Log.Add(e.Button + " down " + e.X + "," + e.Y); };
            MouseUp += delegate(object s, MouseEventArgs e) { Log.Add(e.Button + " up " + e.X + "," + e.Y); };
            Show();
            // Waits so the window is shown before any input arrives.
            Pump(300);
        }

        /// <summary>
        /// X のイベントを処理しながら待つ
        /// </summary>
        public static void Pump(int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            // DoEvents handles queued events, and Sleep keeps the wait loop from spinning hot.
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}
