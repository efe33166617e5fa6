using System;
using System.IO;

namespace calrivex.MouseControl.Tests
{
    /// <summary>
    /// テスト用の設定ファイルとPADファイルを一時フォルダに作る
    /// </summary>
    static class Data
    {
        public static string NewDir()
        {
            // A fresh folder per call keeps tests from sharing files.
            string dir = Path.Combine(Path.GetTempPath(), "me_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string Write(string dir, string name, string text)
        {
            string path = Path.Combine(dir, name);
            // Creates subfolders for names like "paperinfo/paperinfo.xml".
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public static string Area(string name, float top, float left, float width, float height)
        {
            return string.Format("<user_area name=\"{0}\" top=\"{1}\" left=\"{2}\" width=\"{3}\" height=\"{4}\"/>",
                name, top, left, width, height);
        }

        /// <summary>
        /// 描画エリア(32,32,648,486)を持つページ
        /// </summary>
        public static string Page(string address, string areas)
        {
            // Every test page has this drawing area, so corrected positions are offset by 32. Area
            // left 60 becomes 28.
            return "<page address=\"" + address + "\" name=\"OpenSTAGE\">"
                + "<drawing_area name=\"drawingarea_0\" top=\"32\" left=\"32\" width=\"648\" height=\"486\"/>"
                + areas + "</page>";
        }

        public static string Pad(params string[] pages)
        {
            return "<pad>" + string.Join("", pages) + "</pad>";
        }

        public static string Settings(string name, string body)
        {
            return "<mouse_emulation version=\"1.0\"><settings name=\"" + name + "\" apppath=\"\">"
                + body + "</settings></mouse_emulation>";
        }

        public static string Action(string name, string timing, string events)
        {
            return "<action_area name=\"" + name + "\" timing=\"" + timing + "\">" + events + "</action_area>";
        }

        public static string Event(int index, string condition, string name, string value)
        {
            return string.Format("<event index=\"{0}\" condition=\"{1}\" name=\"{2}\" value=\"{3}\"/>",
                index, condition, name, value);
        }

        /// <summary>
        /// プリセットを読み込み直して有効にする
        /// </summary>
        public static int LoadPresets(string padPath, params string[] xmlFiles)
        {
            // The preset tables are static and are cleared first, so nothing from an earlier load
            // remains.
            AppConfig.OSettingFile.Clear();
            AppConfig.OSettingFileName.Clear();
            AppConfig.ActivePreset = "";
            return AppConfig.OperateSettingFileLoad(xmlFiles, padPath);
        }
    }
}
