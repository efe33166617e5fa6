using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;

namespace calrivex.MouseControl.Tests
{
    public class PowerPointTests
    {
        [Fact]
        public void PPInfoGivesPowerPointAndActiveSheet()
        {
            string dir = Data.NewDir();
            // Version 15 has an empty filename and is expected to give null.
            Data.Write(dir, "PPInfo.xml", "<PPInfomations>"
                + "<powerpoint filename=\"POWERPNT.EXE\" version=\"14\"/><powerpoint filename=\"\" version=\"15\"/>"
                + "<sheet name=\"A4\" width=\"648\" height=\"486\" direction=\"1\" type=\"0\" slideheight=\"300\"/>"
                + "<sheet name=\"A4\" width=\"486\" height=\"648\" direction=\"0\" type=\"0\" slideheight=\"200\"/>"
                + "</PPInfomations>");
            Assert.True(PowerPointInfo.PPInfoFileLoad(dir));
            Assert.Equal("POWERPNT.EXE", PowerPointInfo.getTargetPowerPoint(14).fileName);
            Assert.Null(PowerPointInfo.getTargetPowerPoint(15));

            // With arguments 0,0, the A4 sheet with direction 0 is chosen, the one with
            // slideheight 200.
            PADFileInfo.setActiveSheet("A4", 0, 0);
            Assert.Equal(200, PowerPointInfo.getTargetSheet().slideheight);
            PADFileInfo.setActiveSheet("B5", 0, 0);
            Assert.Null(PowerPointInfo.getTargetSheet());
        }

        private static PowerPointInfo.Sheet Sheet(int type)
        {
            PowerPointInfo.Sheet s = new PowerPointInfo.Sheet();
            s.sheetwidth = 600;
            s.sheetheight = 400;
            s.sheettype = type;
            s.slideheight = 250;
            return s;
        }

        /// <summary>
        /// 通常ページとコンパネページを持つPADを読み込む
        /// </summary>
        private static string LoadPad(string dir)
        {
            string areas = Data.Area("%SCREEN", 60, 60, 400, 300) + Data.Area("Action_1", 40, 40, 10, 10)
                + Data.Area("EventPen_Next", 40, 600, 10, 10);
            string pad = Data.Write(dir, "pp.pad", Data.Pad(Data.Page("264.0.1.1", areas), Data.Page("264.0.8.1", areas)));
            Assert.True(PADFileInfo.InitializePAD(pad));
            return pad;
        }

        [Fact]
        public void AutomaticPADLaysOutSlideAndNoteSheets()
        {
            string pad = LoadPad(Data.NewDir());
            RectangleF bounds = new RectangleF(10, 20, 300, 200);

            // For sheet type 0, %SCREEN takes the given bounds and the drawing area becomes the
            // 600x400 sheet at the origin. The other areas keep their corrected offsets: Action_1
            // at 40-32=8, EventPen_Next at 600-32=568.
            Assert.True(PADFileInfo.automaticPAD(pad, Sheet(0), bounds, true));
            Assert.Equal(bounds, PADFileInfo.GetUserAreaBounds("264.0.1.1", "%SCREEN"));
            Assert.Equal(new RectangleF(8, 8, 600, 400), PADFileInfo.GetUserAreaBounds("264.0.1.1", "Action_1"));
            Assert.Equal(new RectangleF(0, 0, 600, 400), PADFileInfo.GetUserAreaBounds("264.0.1.1", "drawingarea_0"));
            Assert.Equal(new RectangleF(568, 8, 10, 10), PADFileInfo.GetUserAreaBounds("264.0.1.1", "EventPen_Next"));

            Assert.True(PADFileInfo.automaticPAD(pad, Sheet(1), bounds, true));
            // For sheet type 1, %SCREEN takes slideheight 250 instead of the bounds' height of
            // 200.
            Assert.Equal(new RectangleF(10, 20, 300, 250), PADFileInfo.GetUserAreaBounds("264.0.1.1", "%SCREEN"));
            Assert.Equal(new List<string> { "264.0.1.1", "264.0.8.1" }, PADFileInfo.GetPages());
        }

        [Fact]
        public void AutomaticPADPlacesControlPanelEventPens()
        {
            string dir = Data.NewDir();
            string pad = LoadPad(dir);
            Data.Write(dir, "paperinfo/paperinfo.xml",
                "<paperinfo><toolbar><tool name=\"EventPen_Next\" x=\"100\" y=\"40\" width=\"80\" height=\"40\"/></toolbar></paperinfo>");
            using (Bitmap img = new Bitmap(600, 100))
            {
                img.Save(System.IO.Path.Combine(dir, "paperinfo", "paperinfo_powerpoint.png"), ImageFormat.Png);
            }

            Assert.True(PADFileInfo.automaticPAD(pad, Sheet(0), new RectangleF(10, 20, 300, 200), true));
            // With the toolbar image present, ComZoom becomes 0.75, and the panel's %SCREEN is the
            // bounds scaled by it: 300x200 gives 225x150.
            Assert.Equal(0.75f, PADFileInfo.GetComZoom());
            Assert.True(PADFileInfo.isComPaper("264.0.8.1"));
            Assert.False(PADFileInfo.isComPaper("264.0.1.1"));
            RectangleF com = PADFileInfo.GetUserAreaBounds("264.0.8.1", "%SCREEN");
            Assert.Equal(new SizeF(225, 150), com.Size);
            Assert.Equal(300, PADFileInfo.GetUserAreaBounds("264.0.8.1", "Action_1").Height);
            RectangleF pen = PADFileInfo.GetUserAreaBounds("264.0.8.1", "EventPen_Next");
            // Only a loose range is checked for where the tool lands.
            Assert.InRange(pen.Top, 300, 400);
            Assert.InRange(pen.Left, 60, 200);

            PADFileInfo.setScreenArea(42, 52, 100, 80, 62, 72, 50, 40);
            // Arguments come as top then left. Top 42 and left 52, minus 32, give y 10 and x 20.
            // The panel page's 62 and 72 give 30 and 40.
            Assert.Equal(new RectangleF(20, 10, 100, 80), PADFileInfo.GetUserAreaBounds("264.0.1.1", "%SCREEN"));
            Assert.Equal(new RectangleF(40, 30, 50, 40), PADFileInfo.GetUserAreaBounds("264.0.8.1", "%SCREEN"));
        }
    }
}
