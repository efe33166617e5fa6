/*
 * Moves the system mouse pointer to the screen position matching a pointed position on a page.
 * DoScreenArea asks the area manager which user areas hold the point and uses the first whose name
 * matches a screen area of the target configuration; MoveMouseCursor converts the area coordinate
 * to screen pixels with a matrix built from the area's size and drawing offset, optional Rotate
 * and Margin options, and ScreenBounds. While ButtonMode is LeftDown, the first move creates a
 * PenMode and later moves feed it, its right-button events being forwarded until MouseUp. One
 * overload first brings a child window of a named process to the foreground.
 */
using System;
using System.Text;

using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using calrivex.PADAreaManage;

namespace calrivex.MouseControl
{
    /// <summary>
    /// Only LeftDown changes behaviour in MoveMouseCursor; the other values leave press tracking
    /// off.
    /// </summary>
    public enum MouseModes
    {
        LeftDown = 0,
        LeftUp = 1,
        RightDown = 2,
        RightUp = 3,
    }

    public class Screens
    {
        /// <summary>
        /// Signature for EnumChildWindows callbacks, with the window handle and lParam typed as
        /// int.
        /// </summary>
        private delegate bool EnumChildCallback(int hwnd, ref int lParam);
        [DllImport("User32.dll")]
        private static extern int GetClassName(int hWnd, StringBuilder lpClassName, int nMaxCount);
        [DllImport("user32.dll")]
        private static extern int GetWindowThreadProcessId(IntPtr hWnd, ref int procId); 
        [DllImport("User32.dll")]
        private static extern bool EnumChildWindows(IntPtr hWndParent, EnumChildCallback lpEnumFunc, ref int lParam);
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(int hWnd);

        /// <summary>
        /// Forwarding targets for the right-button events of the current PenMode; a null field
        /// means nobody is notified.
        /// </summary>
        public EventHandler RButtonDown = null;
        public EventHandler RButtonMove = null;
        public EventHandler RButtonUp = null;


        private Rectangle m_ScreenBounds = new Rectangle();
        private UserAreaManager m_UserAreaManager = null;
        /// <summary>
        /// Starts as LeftUp, so no PenMode is created until a caller sets LeftDown.
        /// </summary>
        private MouseModes m_ButtonMode = MouseModes.LeftUp;
        /// <summary>
        /// Last non-hover position the pointer was moved to; MouseUp reports the release there.
        /// </summary>
        private Point m_LastMousePosition = new Point(0, 0);
        /// <summary>
        /// True from the first LeftDown move, which creates _penMode, until MouseUp.
        /// </summary>
        private bool m_MouseButtonState = false;
        private PenMode _penMode;
        /// <summary>
        /// Keeps the callback delegate referenced by this object so it is not collected while
        /// native enumeration calls it.
        /// </summary>
        EnumChildCallback cb; 
        /// <summary>
        /// Both values are read only when a new PenMode is constructed, so changes take effect at
        /// the next press.
        /// </summary>
        private int _rightClickInterVal;
        private double _rightClickAcceptableLength;

        public Screens()
        {
            cb = new EnumChildCallback(EnumChildProc);
        }

        public int RightClickInterVal
        {
            set
            {
                _rightClickInterVal = value;
            }
        }

        public double RightClickAcceptableLength
        {
            set
            {
                _rightClickAcceptableLength = value;
            }
        }

        public Rectangle ScreenBounds
        {
            set
            {
                m_ScreenBounds = value;
            }
        }

        public MouseModes ButtonMode
        {
            get
            {
                return m_ButtonMode;
            }
            set
            {
                m_ButtonMode = value;
            }
        }

        public UserAreaManager UserAreaInfo
        {
            set
            {
                m_UserAreaManager = value;
            }
        }

        /// <summary>
        /// 例外的に表示方向を変更する
        /// </summary>
        private bool CheckRotate(AppConfig.Option opt, out int rotate)
        {
            // Returns true for any option named Rotate regardless of case, which stops the caller
            // from also testing it as a margin. Only 0, 90, 180 and 270 are taken; other or
            // unparsable values leave 0.
            rotate = 0;
            if (opt.optionName.Equals("Rotate", StringComparison.OrdinalIgnoreCase))
            {
                int deg = 0;
                if (Int32.TryParse(opt.optionValue, out deg))
                {
                    switch (deg)
                    {
                        case 0:
                        case 90:
                        case 180:
                        case 270:
                            rotate = deg;
                            break;
                    }
                }
                return true;
            }
            return false;
        }

        private float ParseFloat(string src)
        {
            // Empty input counts as 0; other text is parsed with the invariant culture so "1.5"
            // reads the same in every locale, and non-numeric text throws to CheckMargin.
            if (String.IsNullOrEmpty(src))
            {
                return 0.0f;
            }
            return float.Parse(src, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 例外的にマージンを設定する
        /// </summary>
        private bool CheckMargin(AppConfig.Option opt, 
            out float margin_top, out float margin_bottom, out float margin_left, out float margin_right)
        {
            // The value is read as "top,left,right,bottom", an order that differs from the out
            // parameters. Fewer than four values leave all margins 0, extra values are ignored and
            // any parse failure resets all four to 0. Returns true for any option named Margin.
            margin_top = 0;
            margin_left = 0;
            margin_right = 0;
            margin_bottom = 0;
            if (opt.optionName.Equals("Margin", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    string[] vals = opt.optionValue.Split(',');
                    if (4 <= vals.Length)
                    {
                        margin_top = ParseFloat(vals[0].Trim());
                        margin_left = ParseFloat(vals[1].Trim());
                        margin_right = ParseFloat(vals[2].Trim());
                        margin_bottom = ParseFloat(vals[3].Trim());
                    }
                }
                catch
                {
                    margin_top = 0;
                    margin_left = 0;
                    margin_right = 0;
                    margin_bottom = 0;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// user area上の選択座標カーソルを移動する
        /// </summary>
        /// <param name="area">user areaの座標値</param>
        /// <param name="x">user area上の指示座標x</param>
        /// <param name="y">user area上の指示座標y</param>
        private void MoveMouseCursor(UserArea area, AppConfig.Option[] opts, int x, int y, bool isHover)
        {
            // The area's size is converted to pen units for CollectPosition. Options apply in
            // array order, so a later Rotate or Margin overrides an earlier one. Any error is
            // traced, and the pointer may then stay where it was.
            try
            {
                // 印刷エリアのサイズを取得
                RectangleF paperRect = new RectangleF(
                    area.correct_left * AreaManager.PEN_UNIT, 
                    area.correct_top * AreaManager.PEN_UNIT, 
                    area.width * AreaManager.PEN_UNIT, 
                    area.height * AreaManager.PEN_UNIT);

                // ユーザーの描画エリアのオフセットを取得
                float areaOffsetX = area.offsetDrawingAreaX * -AreaManager.PEN_UNIT;
                // Offsets are negated so translating by them moves the drawing area's origin to
                // zero.
                float areaOffsetY = area.offsetDrawingAreaY * -AreaManager.PEN_UNIT;

                // 描画回転
                int rotate = 0;
                // ディスプレイに対するマージン（拡大の場合に描画の画面に対する余白）
                float margin_top = 0, margin_left = 0, margin_right = 0, margin_bottom = 0;

                if (opts != null)
                {
                    foreach (AppConfig.Option opt in opts)
                    {
                        int optRotate;
                        float optTop, optLeft, optRight, optBottom;
                        if (CheckRotate(opt, out optRotate))
                        {
                            rotate = optRotate;
                        }
                        else if (CheckMargin(opt, out optTop, out optBottom, out optLeft, out optRight))
                        {
                            margin_top = optTop;
                            margin_bottom = optBottom;
                            margin_left = optLeft;
                            margin_right = optRight;
                        }
                    }
                }
                // マウスポインタの座標変換（user areaからディスプレイの座標へ）
                Point aiming_point = CollectPosition(paperRect, areaOffsetX, areaOffsetY, rotate,
                    margin_top, margin_left, margin_bottom, margin_right, x, y);

                // マウスポインタを移動
                EmulationCtrl.MouseMove(aiming_point.X, aiming_point.Y);

                // Hover only moves the pointer: no press tracking, and m_LastMousePosition keeps
                // the last non-hover position.
                if (isHover)
                    return;
                // マウスポインタのドラッグ操作
                if (this.m_ButtonMode == MouseModes.LeftDown)
                {
                    // The first move while LeftDown starts a PenMode at this point and subscribes
                    // this class's forwarders; later moves only pass the position to it until
                    // MouseUp clears the flag.
                    if (m_MouseButtonState == false)
                    {
                        _penMode = new PenMode(PenMode.MODE.MouseLeft, aiming_point, _rightClickInterVal, _rightClickAcceptableLength);
                        if (_penMode.RButtonDown == null)
                            _penMode.RButtonDown += new EventHandler(RButton_ButtonDown);
                        if (_penMode.RButtonMove == null)
                            _penMode.RButtonMove += new EventHandler(RButton_ButtonMove);
                        if (_penMode.RButtonUp == null)
                            _penMode.RButtonUp += new EventHandler(RButton_ButtonUp);
                        m_MouseButtonState = true; 
                    }
                    else
                    {
                        _penMode.CheckRightDown(aiming_point.X, aiming_point.Y);
                    }
                }
                m_LastMousePosition.X = aiming_point.X;
                m_LastMousePosition.Y = aiming_point.Y;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("マウスカーソル移動処理中にエラーが発生しました。" + ex.Message);
            }
        }

        // マウスポインタの座標変換（user areaからディスプレイの座標へ）
        private Point CollectPosition(RectangleF paperRect, float areaOffsetX, float areaOffsetY, int rotate,
            float margin_top, float margin_left, float margin_bottom, float margin_right,
            int x, int y)
        {
            // 座標を１点配列にセットし、a*b行列の変換アルゴリズムを使って計算
            Point[] aiming_point = new Point[1];
            // The point goes in a one-element array because Matrix.TransformPoints transforms
            // arrays in place.
            aiming_point[0].X = x;
            aiming_point[0].Y = y;

            // Every step is appended, so they apply in order: remove the drawing offset, rotate,
            // shift back into positive coordinates, scale to the screen less its margins, then
            // move by the left and top margins.
            Matrix trans_matrix = new Matrix();
            trans_matrix.Reset();

            switch (rotate)
            {
                // 0°回転
                case 0:
                    // Example: area 2000 by 1000 units, screen 1920 by 1080, no margins: scaleX
                    // 0.96 and scaleY 1.08, so (500, 500) maps to (480, 540).
                    trans_matrix.Translate(areaOffsetX, areaOffsetY, MatrixOrder.Append);
                    float scaleX = (m_ScreenBounds.Width - margin_left - margin_right) / paperRect.Width;
                    float scaleY = (m_ScreenBounds.Height - margin_top - margin_bottom) / paperRect.Height;
                    trans_matrix.Scale(scaleX, scaleY, MatrixOrder.Append);
                    trans_matrix.Translate(margin_left, margin_top, MatrixOrder.Append);
                    break;
                // 90°回転
                case 90:
                    // Rotating 90 degrees turns (x, y) into (-y, x); adding the paper height
                    // brings x back to 0..height. The rotated area is height wide and width tall,
                    // so the scale denominators swap. Example: (0, 0) becomes (height, 0), then
                    // the screen's right edge at the top.
                    trans_matrix.Translate(areaOffsetX, areaOffsetY, MatrixOrder.Append);
                    trans_matrix.Rotate(90.0f, MatrixOrder.Append);
                    trans_matrix.Translate(paperRect.Height, 0, MatrixOrder.Append);
                    scaleY = (m_ScreenBounds.Height - margin_top - margin_bottom) / paperRect.Width;
                    scaleX = (m_ScreenBounds.Width - margin_left - margin_right) / paperRect.Height;
                    trans_matrix.Scale(scaleX, scaleY, MatrixOrder.Append);
                    trans_matrix.Translate(margin_left, margin_top, MatrixOrder.Append);
                    break;
                // 180°回転
                case 180:
                    // 180 degrees turns (x, y) into (-x, -y); adding width and height restores
                    // positive coordinates, so (0, 0) lands at the bottom right.
                    trans_matrix.Translate(areaOffsetX, areaOffsetY, MatrixOrder.Append);
                    trans_matrix.Rotate(180.0f, MatrixOrder.Append);
                    trans_matrix.Translate(paperRect.Width, paperRect.Height, MatrixOrder.Append);
                    scaleX = (m_ScreenBounds.Width - margin_left - margin_right) / paperRect.Width;
                    scaleY = (m_ScreenBounds.Height - margin_top - margin_bottom) / paperRect.Height;
                    trans_matrix.Scale(scaleX, scaleY, MatrixOrder.Append);
                    trans_matrix.Translate(margin_left, margin_top, MatrixOrder.Append);
                    break;
                // 270°回転
                case 270:
                    // 270 degrees turns (x, y) into (y, -x); adding the paper width to y restores
                    // positive coordinates, so (0, 0) lands at the bottom left.
                    trans_matrix.Translate(areaOffsetX, areaOffsetY, MatrixOrder.Append);
                    trans_matrix.Rotate(270.0f, MatrixOrder.Append);
                    trans_matrix.Translate(0, paperRect.Width, MatrixOrder.Append);
                    scaleY = (m_ScreenBounds.Height - margin_top - margin_bottom) / paperRect.Width;
                    scaleX = (m_ScreenBounds.Width - margin_left - margin_right) / paperRect.Height;
                    trans_matrix.Scale(scaleX, scaleY, MatrixOrder.Append);
                    trans_matrix.Translate(margin_left, margin_top, MatrixOrder.Append);
                    break;
            }
            // The transformed coordinates are written back into the Point as integers.
            trans_matrix.TransformPoints(aiming_point);
            return aiming_point[0];
        }

        /// <summary>
        /// Reports the release at the last moved position and clears the press flag so the next
        /// LeftDown move starts a new PenMode. Called before any press was tracked, the resulting
        /// error is traced and nothing else changes.
        /// </summary>
        public void MouseUp()
        {
            try
            {
                _penMode.CheckRightUp(m_LastMousePosition.X, m_LastMousePosition.Y);
                m_MouseButtonState = false;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("マウスアップ処理中にエラーが発生しました。" + ex.Message);
            }
        }

        /// <summary>
        /// Returns false without a manager, with no areas, or when no area name matches a screen
        /// area; otherwise moves the pointer for the first match, in manager order and then
        /// configuration order, and returns true. An exception is traced and true is returned.
        /// </summary>
        public bool DoScreenArea(AppConfig.TargetApplication setting, string address, int x, int y, bool isHover)
        {
            try
            {
                if (m_UserAreaManager == null)
                {
                    return false;
                }
                // 指示座標がどのUser Areaに属しているかを確認
                UserArea[] user_areas = m_UserAreaManager.CheckUserAreas(address, x, y);
                if (user_areas == null)
                {
                  return false;
                }

                foreach (UserArea area in user_areas)
                {
                    foreach (AppConfig.ScreenArea screen in setting.m_ScreenAreas)
                    {
                        if (area.name == screen.screenName)
                        {
                            // 結果として該当するUser Areaが1つだけの場合はその座標へカーソル移動
                            MoveMouseCursor(area, screen.m_Options, x, y, isHover);
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("ScreenAreaの処理中にエラーが発生しました。" + ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Same lookup as the other overload, but the foreground activation runs first, even when
        /// no area ends up matching.
        /// </summary>
        public bool DoScreenArea(AppConfig.TargetApplication setting, string address, int x, int y, bool isHover,string processName)
        {
            try
            {
                if (m_UserAreaManager == null)
                {
                    return false;
                }
                //マウスカーソル移動前にアクティブ化する
                ActivePowerPoint(processName);
                // 指示座標がどのUser Areaに属しているかを確認
                UserArea[] user_areas = m_UserAreaManager.CheckUserAreas(address, x, y);
                if (user_areas == null)
                {
                    return false;
                }

                foreach (UserArea area in user_areas)
                {
                    foreach (AppConfig.ScreenArea screen in setting.m_ScreenAreas)
                    {
                        if (area.name == screen.screenName)
                        {
                            // 結果として該当するUser Areaが1つだけの場合はその座標へカーソル移動
                            MoveMouseCursor(area, screen.m_Options, x, y, isHover);
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("ScreenAreaの処理中にエラーが発生しました。" + ex.Message);
            }
            return true;
        }


        /// <summary>
        /// RバターンクリックのDown
        /// </summary>
        private void RButton_ButtonDown(object sender, EventArgs e)
        {
            // Forwards with PenMode's sender and arguments unchanged.
            if (RButtonDown != null)
                RButtonDown(sender, e);
        }

        /// <summary>
        /// Rバターンクリックのlong down
        /// </summary>
        private void RButton_ButtonMove(object sender, EventArgs e)
        {
            if (RButtonMove != null)
                RButtonMove(sender, e);
        }

        /// <summary>
        /// Rバターンクリックのup
        /// </summary>
        private void RButton_ButtonUp(object sender, EventArgs e)
        {
            if (RButtonUp != null)
                RButtonUp(sender, e);
        }


        /// <summary>
        /// Processes are checked in the order returned; as soon as one is the active process the
        /// method returns, leaving later ones untouched. Otherwise the children of each process's
        /// main window are enumerated for EnumChildProc.
        /// </summary>
        private void ActivePowerPoint(string processName)
        {
            Process[] ps = Process.GetProcessesByName(processName);
            int dwProcessID = 0;
            foreach (Process p in ps)
            {
                if (p.Id == EmulationCtrl.getCurrentActiveProcess())
                {
                    return;
                }

                dwProcessID = 0;
                EnumChildWindows(p.MainWindowHandle, cb, ref dwProcessID);
            }
        }

        private bool EnumChildProc(int hwndChild, ref int lParam)
        {
            // Class names longer than the 128-character buffer are cut off before comparison.
            StringBuilder buf = new StringBuilder(128);
            GetClassName(hwndChild, buf, 128);
            // On a match the handle goes to lParam, the window is brought to the foreground, and
            // returning false stops the enumeration; true moves on to the next child.
            if (buf.ToString() == "paneClassDC")
            {
                lParam = hwndChild;
                SetForegroundWindow(hwndChild);
                return false;
            }
            return true;
        }
    }
}
