using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Xunit;

namespace calrivex.MouseControl.Tests
{
    public class AppConfigTests
    {
        /// <summary>
        /// Minimal screen area with rotation 0. Presets with an empty body load too.
        /// </summary>
        private const string SCREEN = "<screen_area name=\"%SCREEN\"><option name=\"Rotate\" value=\"0\"/></screen_area>";

        [Fact]
        public void PresetsLoadSkipAndChange()
        {
            string dir = Data.NewDir();
            string pad = Data.Write(dir, "base.pad", Data.Pad(Data.Page("264.0.1.1", Data.Area("%SCREEN", 60, 60, 400, 300))));
            string nameless = Data.Write(dir, "nameless.xml", Data.Settings("", SCREEN));
            string a = Data.Write(dir, "a.xml", Data.Settings("A", SCREEN));
            string a2 = Data.Write(dir, "a2.xml", Data.Settings("A", ""));
            string b = Data.Write(dir, "b.xml", Data.Settings("B", ""));

            // nameless.xml also appears in the successful load below, so this -1 comes from
            // note.txt.
            Assert.Equal(-1, Data.LoadPresets(pad, nameless, Data.Write(dir, "note.txt", "")));
            // A missing PAD gives -2.
            Assert.Equal(-2, Data.LoadPresets(dir + "/missing.pad", a));
            Assert.Equal(0, Data.LoadPresets(pad, nameless, a, a2, b));
            // The nameless file is skipped, and the first file named A is kept over a2.xml. The
            // first loaded preset becomes active.
            Assert.Equal(2, AppConfig.OSettingFile.Count);
            Assert.Equal(a, AppConfig.OSettingFileName["A"]);
            Assert.Equal("A", AppConfig.ActiveOperateSettingFile.name);

            // Null means success. An unknown preset name is returned and the active preset stays
            // unchanged.
            Assert.Null(AppConfig.ChangeOperateSettingFile("B", "B5", 0, 1));
            Assert.Equal("B", AppConfig.ActiveOperateSettingFile.name);
            Assert.Equal("B", AppConfig.ActivePreset);
            Assert.Equal("B5", PADFileInfo.ActiveSheetName);
            Assert.Equal("C", AppConfig.ChangeOperateSettingFile("C", "A4", 1, 0));
            Assert.Equal("B", AppConfig.ActiveOperateSettingFile.name);
        }

        [Fact]
        public void DefaultSettingsNeedPadAndSetDocCamera()
        {
            string dir = Data.NewDir();
            string xml = Data.Write(dir, "default.xml", Data.Settings("Default", ""));
            // Fails because default.pad does not exist yet.
            Assert.False(AppConfig.DefaultOperateSettingFileLoad(xml, null));

            Data.Write(dir, "default.pad", Data.Pad(
                Data.Page("264.0.1.1", Data.Area("doccameraarea", 100, 50, 200, 150)),
                Data.Page("264.0.1.2", "")));
            List<string> sheets = new List<string> { "264.0.1.1", "264.0.1.2" };
            Assert.True(AppConfig.DefaultOperateSettingFileLoad(xml, sheets));
            Assert.Equal("Default", AppConfig.DefaultTargetApplication.name);
            // Doccameraarea left 50 and top 100, minus the drawing area at (32,32), give 18 and
            // 68.
            Assert.Equal(18, PADFileInfo.DocCameraAreaLeft);
            Assert.Equal(68, PADFileInfo.DocCameraAreaTop);
            Assert.Equal(new List<string> { "264.0.1.1" }, sheets);
        }

        [Fact]
        public void ScreenAreaMarginRoundTripAndTooWide()
        {
            string dir = Data.NewDir();
            string pad = Data.Write(dir, "base.pad", Data.Pad(Data.Page("264.0.1.1", "")));
            Data.LoadPresets(pad, Data.Write(dir, "m.xml", Data.Settings("M", SCREEN)));

            AppConfig.setScreenAreaMargin(10, 20, 30, 40);
            // The getter returns the third and fourth values swapped relative to the setter's
            // arguments.
            Assert.Equal(new float[] { 10, 20, 40, 30 }, AppConfig.getScreenAreaMargin());
            // 小数点がカンマの環境でも保存した値を読める
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes 10.5 as "10,5". The value read back under the original culture shows
            // that the stored form is independent of culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            AppConfig.setScreenAreaMargin(10.5f, 20, 30, 40);
            Thread.CurrentThread.CurrentCulture = culture;
            Assert.Equal(new float[] { 10.5f, 20, 40, 30 }, AppConfig.getScreenAreaMargin());
            AppConfig.setScreenAreaMargin(0, 5000, 0, 5000);
            // A total margin of 5000 leaves no room, so the getter gives null.
            Assert.Null(AppConfig.getScreenAreaMargin());
        }
    }
}
