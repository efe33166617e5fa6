// デジタルペンの代役（スタンドイン）：実機のペンの代わりに標準入力からサンプルを読む。
// 1行1サンプル：ペンが紙に触れている間は「ADDRESS X Y」（ページアドレス、ペン座標＝PAD単位の8倍）、
// ペンが離れたら「up」。ペンダウン・ムーブ・アップをUIスレッドで通知し、入力の終わりでプログラムを終える。
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace calrivex.Pen
{
    public delegate void PenEventHandler(string address, int x, int y);

    public class PenDevice
    {
        public event PenEventHandler PenDown;
        public event PenEventHandler PenMove;
        public event PenEventHandler PenUp;

        private TextReader m_Reader;
        private Control m_UIControl = new Control();

        public PenDevice(TextReader reader)
        {
            m_Reader = reader;
            // UIスレッドで通知するためのハンドルを作る
            IntPtr handle = m_UIControl.Handle;
        }

        /// <summary>
        /// 読み込みスレッドを開始する
        /// </summary>
        public void Start()
        {
            Thread thread = new Thread(ReadSamples);
            thread.IsBackground = true;
            thread.Start();
        }

        private void ReadSamples()
        {
            string line;
            string address = null;
            int x = 0, y = 0;
            while ((line = m_Reader.ReadLine()) != null)
            {
                string[] vals = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (vals.Length == 1 && vals[0] == "up")
                {
                    if (address != null)
                    {
                        Raise(PenUp, address, x, y);
                    }
                    address = null;
                    continue;
                }
                int newX, newY;
                if (vals.Length != 3 || !int.TryParse(vals[1], out newX) || !int.TryParse(vals[2], out newY))
                {
                    Console.Error.WriteLine("pen: malformed sample: " + line);
                    continue;
                }
                PenEventHandler handler = (address == null) ? PenDown : PenMove;
                address = vals[0];
                x = newX;
                y = newY;
                Raise(handler, address, x, y);
            }
            m_UIControl.BeginInvoke(new MethodInvoker(Application.ExitThread));
        }

        private void Raise(PenEventHandler handler, string address, int x, int y)
        {
            if (handler != null)
            {
                m_UIControl.BeginInvoke(handler, address, x, y);
            }
        }
    }
}
