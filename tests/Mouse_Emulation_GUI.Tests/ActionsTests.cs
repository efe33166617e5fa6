using System.Windows.Forms;
using Xunit;

namespace calrivex.MouseControl.Tests
{
    public class ActionsTests
    {
        private const string PAGE = "264.0.1.1";

        /// <summary>
        /// デフォルト設定とプリセットを読み込み、プログラムと同じようにActionsをつなぐ
        /// 各エリアは上から40ずつ（PAD単位）、ペン座標は(Y+10)*8で当たる
        /// </summary>
        private static Actions NewActions(string defaultActions, string presetActions, params string[] areaNames)
        {
            // AppConfig and PADFileInfo are static, so each test reloads both settings here
            // instead of relying on earlier tests.
            string dir = Data.NewDir();
            string areas = "";
            for (int i = 0; i < areaNames.Length; i++)
            {
                // Area i sits at top 40+40i, left 40, size 30x30 in PAD units.
                areas += Data.Area(areaNames[i], 40 + 40 * i, 40, 30, 30);
            }
            // default.pad must sit beside default.xml or the default load fails.
            Data.Write(dir, "default.pad", Data.Pad(Data.Page(PAGE, areas)));
            Assert.True(AppConfig.DefaultOperateSettingFileLoad(
                Data.Write(dir, "default.xml", Data.Settings("Default", defaultActions)), null));
            Assert.Equal(0, Data.LoadPresets(Data.Write(dir, "p.pad", Data.Pad(Data.Page(PAGE, areas))),
                Data.Write(dir, "p.xml", Data.Settings("P", presetActions))));

            Actions actions = new Actions();
            actions.ScreenBounds = Screen.PrimaryScreen.Bounds;
            actions.UserAreaInfo = PADFileInfo.UserAreaInfo;
            actions.DefaultUserAreaInfo = PADFileInfo.DefaultUserAreaInfo;
            actions.DefaultTarget = AppConfig.DefaultTargetApplication;
            return actions;
        }

        private static int PenY(int areaIndex)
        {
            // This is 10 units below the area's top. Area 0 spans y 320..560, and y is 400. X 400
            // is likewise 10 units inside left 40.
            return (50 + 40 * areaIndex) * 8;
        }

        [Fact]
        public void ActionAreasClickTypeAndFollowConditions()
        {
            Actions actions = NewActions("",
                Data.Action("Action_Click", "AFTER", Data.Event(1, "", "CLICK", "50,60"))
                + Data.Action("Action_Keys", "AFTER", Data.Event(2, "", "PASTE", "world") + Data.Event(1, "", "SHORTCUT", "CTRL+A"))
                + Data.Action("Action_Mode", "BEFORE", Data.Event(1, "!Action_Mode", "MOUSEMODE", "LBUTTONDOWN")
                    + Data.Event(1, "", "MOUSEMODE", "LBUTTONUP")),
                "Action_Click", "Action_Keys", "Action_Mode");
            string modes = "";
            actions.ModeChangeLButtonDownEventHandler += delegate { modes += "down "; };
            actions.ModeChangeLButtonUpEventHandler += delegate { modes += "up"; };

            using (TestForm form = new TestForm())
            {
                Assert.True(actions.CheckEventUserAreaAfter(AppConfig.ActiveOperateSettingFile, PAGE, 400, PenY(0)));
                TestForm.Pump(300);
                Assert.Equal(new[] { "Left down 50,60", "Left up 50,60" }, form.Log.ToArray());

                form.Text1.Text = "hello";
                form.Text1.Focus();
                Cursor.Position = new System.Drawing.Point(350, 310);
                TestForm.Pump(300);
                // Events run by index, not by document order. CTRL+A (index 1) selects "hello"
                // before PASTE (index 2), so the text becomes "world" rather than "helloworld".
                actions.CheckEventUserAreaAfter(AppConfig.ActiveOperateSettingFile, PAGE, 400, PenY(1));
                TestForm.Pump(500);
                Assert.Equal("world", Clipboard.GetText());
                Assert.Equal("world", form.Text1.Text);

                // 空の部分があるショートカットでもCTRLを離す
                AppConfig.Event keys = new AppConfig.Event();
                keys.eventValue = "CTRL+";
                actions.doShortcutEvent(keys);
                keys.eventValue = "B";
                actions.doShortcutEvent(keys);
                TestForm.Pump(300);
                // Had CTRL stayed down after "CTRL+", B would have been sent as CTRL+B and no "b"
                // would be typed.
                Assert.Equal("worldb", form.Text1.Text);
            }

            // BEFOREのエリアはペンダウンでだけ動く
            Assert.False(actions.CheckEventUserAreaAfter(AppConfig.ActiveOperateSettingFile, PAGE, 400, PenY(2)));
            // Two pen downs on Action_Mode are expected to give one "down" and then one "up".
            actions.CheckEventUserAreaBefore(AppConfig.ActiveOperateSettingFile, PAGE, 400, PenY(2));
            actions.CheckEventUserAreaBefore(AppConfig.ActiveOperateSettingFile, PAGE, 400, PenY(2));
            Assert.Equal("down up", modes);
            // Y 100 is 12.5 PAD units, above the drawing area at 32 and every action area, so
            // nothing runs.
            Assert.False(actions.CheckEventUserAreaAfter(AppConfig.ActiveOperateSettingFile, PAGE, 400, 100));
        }

        [Fact]
        public void CallerEventsAndPriorities()
        {
            // Action_Both is in both default and preset. Only the default's RBUTTONDOWN runs, not
            // the preset's TOOLBOX "both".
            Actions actions = NewActions(
                Data.Action("Action_Both", "AFTER", Data.Event(1, "", "MOUSEMODE", "RBUTTONDOWN")),
                Data.Action("Action_Both", "AFTER", Data.Event(1, "", "TOOLBOX", "both"))
                + Data.Action("Action_Tool", "AFTER", Data.Event(1, "", "TOOLBOX", "pen")),
                "Action_Both", "Action_Tool");
            string raised = "";
            actions.ActionToolBoxEvent += delegate(object sender, System.EventArgs e) { raised += "toolbox " + sender + ";"; };
            actions.ActionDiagramEvent += delegate(object sender, System.EventArgs e) { raised += "diagram " + sender + ";"; };
            actions.ModeChangeRButtonDownEventHandler += delegate { raised += "rdown;"; };

            // デフォルトのエリアがプリセットより先
            actions.CheckEventUserAreaAfter(AppConfig.ActiveOperateSettingFile, PAGE, 400, PenY(0));
            Assert.Equal("rdown;", raised);
            Assert.True(actions.isDefaultEventUserArea(AppConfig.DefaultTargetApplication, PAGE, 400, PenY(0)));
            Assert.False(actions.isDefaultEventUserArea(AppConfig.DefaultTargetApplication, PAGE, 400, PenY(1)));

            // ページの図解設定がプリセットより先
            raised = "";
            UserAreaManager diagramAreas = new UserAreaManager();
            // Diagram_1 (top 80, left 40) covers the same rectangle as area 1, Action_Tool. The
            // diagram setting must therefore win over the preset there.
            diagramAreas.InitializePAD(Data.Write(Data.NewDir(), "d.pad", Data.Pad(Data.Page(PAGE, Data.Area("Diagram_1", 80, 40, 30, 30)))));
            AppConfig.TargetApplication diagram = new AppConfig.TargetApplication();
            diagram.m_ActionAreas[0].actionName = "Diagram_1";
            diagram.m_ActionAreas[0].m_Events[0].eventIndex = 1;
            diagram.m_ActionAreas[0].m_Events[0].eventName = "DIAGRAM";
            diagram.m_ActionAreas[0].m_Events[0].eventValue = "next";
            actions.SetDiagramSettings(PAGE, new DiagramSettings(diagramAreas, diagram));
            actions.CheckPreseEventUserAreaAfter(AppConfig.ActiveOperateSettingFile, PAGE, 400, PenY(1));
            // The sender is the page address and the event value joined by a backslash.
            Assert.Equal("diagram " + PAGE + "\\next;", raised);

            raised = "";
            // Runs the named action directly, without pen coordinates.
            Assert.True(actions.CheckComEventUserArea(AppConfig.ActiveOperateSettingFile, "Action_Tool", "AFTER"));
            Assert.Equal("toolbox pen;", raised);
            // Index 1 is expected to be Action_Tool, the second preset action in file order.
            actions.ActionArea = AppConfig.ActiveOperateSettingFile.m_ActionAreas[1];
            Assert.True(actions.ExecuteAction());
            Assert.Equal("toolbox pen;toolbox pen;", raised);
        }
    }
}
