using System.Collections.Generic;
using calrivex.PADAreaManage;
using calrivex.PADStruct;
using Xunit;

namespace calrivex.MouseControl.Tests
{
    public class PadTests
    {
        private static UserAreaManager Load(string dir)
        {
            UserAreaManager manager = new UserAreaManager();
            Assert.True(manager.InitializePAD(Data.Write(dir, "a.pad",
                Data.Pad(Data.Page("264.0.1.1", Data.Area("%SCREEN", 60, 60, 400, 300))))));
            return manager;
        }

        [Fact]
        public void AddedAreaIsSavedAndReadBack()
        {
            string dir = Data.NewDir();
            UserAreaManager manager = Load(dir);
            User_area area = new User_area();
            area.name = "Action_New";
            area.top = 400;
            area.left = 100;
            area.width = 50;
            area.height = 20;
            List<User_area> list = new List<User_area> { area };
            // An unknown page is rejected without adding anything.
            Assert.False(manager.AddUserAreas("264.0.9.9", list));
            Assert.True(manager.AddUserAreas("264.0.1.1", list));
            Assert.True(manager.SavePadFile(dir + "/saved.pad"));

            AreaManager saved = new AreaManager();
            Assert.True(saved.Initialize(dir + "/saved.pad"));
            // Left 100-32=68 and top 400-32=368, with the size unchanged. This shows the added
            // area survived saving.
            Assert.Equal(new System.Drawing.RectangleF(68, 368, 50, 20), saved.GetUserAreaBounds("264.0.1.1", "Action_New"));
            Assert.False(saved.Initialize(Data.Write(dir, "empty.pad", "<pad/>")));
        }

        [Fact]
        public void CheckUserAreasInsideEdgeOutsideUnknown()
        {
            UserAreaManager manager = Load(Data.NewDir());
            UserArea[] inside = manager.CheckUserAreas("264.0.1.1", 800, 800);
            // (800,800) is (100,100) in PAD units, inside both areas. The drawing area is listed
            // first.
            Assert.Equal(new[] { "drawingarea_0", "%SCREEN" }, System.Array.ConvertAll(inside, a => a.name));
            // X 480 is 60*8, exactly %SCREEN's left edge, and counts as inside.
            Assert.Equal(2, manager.CheckUserAreas("264.0.1.1", 480, 800).Length);
            // (80,80) is (10,10) in PAD units, before the drawing area at 32.
            Assert.Empty(manager.CheckUserAreas("264.0.1.1", 80, 80));
            // An unknown page gives null, not an empty array.
            Assert.Null(manager.CheckUserAreas("264.0.9.9", 800, 800));
        }
    }
}
