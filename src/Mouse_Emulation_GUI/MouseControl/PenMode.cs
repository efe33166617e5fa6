using System;
using System.Collections.Generic;
using System.Drawing;

namespace calrivex.MouseControl
{
    /// <summary>
    /// Decides whether a pen press is a left or a right button press. Points are buffered from the
    /// press until the decision, then replayed so the emulated drag starts at the press point.
    /// </summary>
    public class PenMode
    {
        private enum MouseState
        {
            NoDown,
            RightDown,
            LeftDown
        }

        public EventHandler RButtonDown;
        public EventHandler RButtonMove;
        public EventHandler RButtonUp;

        private bool isAcceptableLength = true;
        private List<Point> tempPointList;
        private int _rightClickInterVal;
        private bool isAcceptInterval;
        private double _rightClickAcceptableLength;

        public enum MODE { None, MouseLeft, OnToolBox, OnCanvas }

        private MouseState mouseState;
        private DateTime downTime;

        public MODE Mode;
        public Point downPoint = new Point();

        /// <summary>
        /// rightClickInterVal is in milliseconds, and 0 disables right-press detection. The press
        /// point is the first buffered point.
        /// </summary>
        public PenMode(MODE penMode, Point penDownPoint, int rightClickInterVal, double rightClickAcceptableLength)
        {
            Mode = penMode;
            downPoint = penDownPoint;
            downTime = DateTime.Now;
            _rightClickInterVal = rightClickInterVal;
            _rightClickAcceptableLength = rightClickAcceptableLength;

            tempPointList = new List<Point>();
            tempPointList.Add(downPoint);
        }

        public void CheckRightDown(int x, int y)
        {
            DateTime currentTime = DateTime.Now;
            Point currentPoint = new Point(x, y);

            // Undecided state. Staying within the acceptable length until the interval passes
            // gives a right press. Leaving it before the interval ends gives a left press. Any
            // other combination keeps buffering.
            if (mouseState == MouseState.NoDown)
            {
                EmulationCtrl.MouseMove(x, y);
                tempPointList.Add(currentPoint);

                // Distance is always measured from the press point, not from the previous point.
                isAcceptableLength = this.isAcceptablePoints(downPoint, currentPoint);
                isAcceptInterval = this.IntervalCheck(downTime, currentTime);

                if (isAcceptableLength == true)
                {
                    if (isAcceptInterval == true)
                    {
                        //右クリックであると判定
                        mouseState = MouseState.RightDown;
                        MoveTempPoints(mouseState);
                    }
                }
                else
                {
                    if (isAcceptInterval == false)
                    {
                        //左クリックであると判定
                        mouseState = MouseState.LeftDown;

                        MoveTempPoints(mouseState);
                    }
                }
            }
            else
            {
                //move
                if (mouseState == MouseState.RightDown)
                {
                    // Handlers receive the Point as the sender argument.
                    if (RButtonMove != null) RButtonMove(new Point(x, y), EventArgs.Empty);
                }
                EmulationCtrl.MouseMove(x, y);
            }

        }

        public void CheckRightUp(int x, int y)
        {
            switch (mouseState)
            {
                // Released before any decision, so the press is treated as a left click and
                // replayed with the buffered moves.
                case MouseState.NoDown:
                    //left click
                    MoveTempPoints(mouseState);
                    EmulationCtrl.LButtonUp(x, y);
                    break;
                case MouseState.LeftDown:
                    EmulationCtrl.LButtonUp(x, y);
                    break;
                case MouseState.RightDown:
                    //right click
                    if (RButtonUp != null) RButtonUp(new Point(x, y), EventArgs.Empty);
                    EmulationCtrl.RButtonUp(x, y);
                    break;
                default:
                    break;
            }
            // The state is reset after every release.
            EmulationCtrl.MouseMove(x, y);
            mouseState = MouseState.NoDown;
        }

        private void MoveTempPoints(MouseState state)
        {
            if (tempPointList == null) return;

            //マウス移動
            switch (state)
            {
                case MouseState.NoDown:
                case MouseState.LeftDown:
                    EmulationCtrl.LButtonDown(tempPointList[0].X, tempPointList[0].Y);
                    break;
                case MouseState.RightDown:
                    EmulationCtrl.MouseMove(tempPointList[0].X, tempPointList[0].Y);
                    if (RButtonDown != null) RButtonDown(new Point(tempPointList[0].X, tempPointList[0].Y), EventArgs.Empty);
                    EmulationCtrl.RButtonDown(tempPointList[0].X, tempPointList[0].Y);
                    break;
                default:
                    break;
            }

            //tempPointList 内の座標を伝える
            for (int i = 0; i < tempPointList.Count; i++)
            {
                EmulationCtrl.MouseMove(tempPointList[i].X, tempPointList[i].Y);
                if (state == MouseState.RightDown)
                {
                    if (RButtonMove != null) RButtonMove(new Point(tempPointList[i].X, tempPointList[i].Y), EventArgs.Empty);
                }

                // A busy loop spaces the replayed moves so they are not sent back to back. Its
                // duration depends on the CPU.
                int wait = 0;
                for (int j = 0; j < 100000; j++)
                {
                    wait++;
                }
            }
            //tempPointList消去
            tempPointList.Clear();
            // Null marks the buffer as replayed. Later calls return at the top, so the replay runs
            // at most once per instance.
            tempPointList = null;
        } 


        private bool isAcceptablePoints(PointF prePoint, PointF currentPoint)
        {
            double dX = currentPoint.X - prePoint.X;
            double dY = currentPoint.Y - prePoint.Y;

            double length = Math.Sqrt(dX * dX + dY * dY);

            // The comparison is strict: with an acceptable length of 5, a move from (100,100) to
            // (103,104) is exactly 5 and counts as outside.
            if (length < _rightClickAcceptableLength)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private bool IntervalCheck(DateTime preTime, DateTime currentTime)
        {
            if (_rightClickInterVal == 0)
            {
                return false;
            }
            else
            {
                // With a 500 ms interval, a check 499.9 ms after the press is still too early.
                if ((currentTime- preTime).TotalMilliseconds >= _rightClickInterVal)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

    }
}
