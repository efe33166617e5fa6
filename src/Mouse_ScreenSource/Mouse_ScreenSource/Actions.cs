/*
 * Runs actions when a pointed position on a page lies inside a named user area. Check methods ask
 * an area manager which areas hold the point, match their names against a target configuration's
 * action areas for the timing "BEFORE" or "AFTER", and pass each match to AnalysisEventArea, which
 * runs its events in eventIndex order. Lookups try the default target and default area manager
 * first, then, in the "Prese" variants, per-page diagram settings, then the caller's target.
 * Events emulate clicks and keys, paste, sleep, start processes, or raise this class's events. The
 * last action area run and the last diagram page persist between calls.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Drawing;
using System.Windows.Forms;
using calrivex.PADAreaManage;

namespace calrivex.MouseControl
{
    public class Actions
    {
        /// <summary>
        /// Flag values passed as the second argument of EmulationCtrl KeyDown, KeyUp and KeyClick
        /// to press a modifier; the key-code argument is 0 when only the modifier is meant.
        /// </summary>
        private const long vkCtrl = 1;
        private const long vkShift = 2;
        /// <summary>
        /// doPasteEvent drops any paste text longer than this many characters, without a message.
        /// </summary>
        private const int HARD_STRING_COUNT_LIMIT = 50;

        /// <summary>
        /// Area manager used with the caller-supplied target in the last step of the Before/After
        /// checks; while null those steps return false.
        /// </summary>
        private UserAreaManager m_UserAreaManager = null;
        /// <summary>
        /// Consulted first by every point-based check together with m_DefaultTarget;
        /// isDefaultEventUserArea reads it without a null check, so it has to be set before that
        /// method is called.
        /// </summary>
        private UserAreaManager m_DefaultUserAreaManager = null;
        /// <summary>
        /// Target tried first by all check methods; the area-name CheckEventArea also falls back to
        /// it when given a null target.
        /// </summary>
        private AppConfig.TargetApplication m_DefaultTarget = null;
        /// <summary>
        /// Set by CheckDiagramEventArea whenever the page has diagram settings, even if no action
        /// then matches, and used as the path prefix in doDiagramEvent.
        /// </summary>
        private string m_DiagramPageAddr = "";
        /// <summary>
        /// Screen size used by doClickEvent to scale CLICK coordinates and to shift corner and
        /// center clicks.
        /// </summary>
        public Rectangle ScreenBounds
        {
            set
            {
                m_ScreenBounds = value;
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
        /// Replaces the whole per-page dictionary with the given instance; SetDiagramSettings then
        /// adds to or overwrites entries in that instance.
        /// </summary>
        public Dictionary<string, DiagramSettings> DiagramSettings
        {
            set
            {
                m_DiagramSettings = value;
            }
        }

        /// <summary>
        /// Name of the action area whose events ran last. It is updated only after
        /// AnalysisEventArea returns, so while events run, CheckIFCondition compares their
        /// condition with the previously run area's name.
        /// </summary>
        private string m_BeforeEventAreaName = "";
        /// <summary>
        /// Origin of the target display, added to every click coordinate, and its size, which
        /// drives scaling and corner offsets; a zero width or height turns those adjustments off.
        /// </summary>
        private Rectangle m_TargetDisplaySize = new Rectangle();
        private Rectangle m_ScreenBounds = new Rectangle();

        private Dictionary<string, DiagramSettings> m_DiagramSettings = new Dictionary<string, DiagramSettings>();

        /// <summary>
        /// Keys are compared exactly, so the page address stored here has to match the one later
        /// passed to the check methods character for character.
        /// </summary>
        public void SetDiagramSettings(string pageAddress, DiagramSettings ds) {
            if (m_DiagramSettings.ContainsKey(pageAddress)) {
                m_DiagramSettings[pageAddress] = ds;
            }
            else
            {
                m_DiagramSettings.Add(pageAddress, ds);
            }
        }

        public int getDiagramSettingsCount() {
            return m_DiagramSettings.Count;
        }

        public UserAreaManager DefaultUserAreaInfo
        {
            set
            {
                m_DefaultUserAreaManager = value;
            }
        }

        public AppConfig.TargetApplication DefaultTarget
        {
            set
            {
                m_DefaultTarget = value;
            }
        }

        public Rectangle TargetDisplaySize
        {
            set
            {
                m_TargetDisplaySize = value;
            }
        }


      
        /// <summary>
        /// 図解の近くにDefaultEventArea以上に優先的に動作するイベントエリア検索
        /// </summary>
        private bool CheckDiagramEventArea(string pageaddress, int x, int y, string timing)
        {
            // No settings for the page means the diagram step does nothing. The page address is
            // recorded before the lookup, so a DIAGRAM event run now or later builds its path from
            // this page.
            if (!m_DiagramSettings.ContainsKey(pageaddress))
            {
                return false;
            }
            m_DiagramPageAddr = pageaddress;
            return CheckEventArea(
                m_DiagramSettings[pageaddress].DTarget,
                m_DiagramSettings[pageaddress].DUserAreaManager,
                pageaddress, x, y, timing);
        }

        /// <summary>
        /// イベントエリア検索
        /// </summary>
        private bool CheckEventArea(AppConfig.TargetApplication settings, UserAreaManager areaSetting , string pageaddress, int x, int y, string timing)
        {
            // Every pair of a containing area and an action area with the same name and the
            // requested timing runs, so one call can run several action areas; the result is that
            // of the last match, or false when nothing matched. Errors, including those thrown by
            // events, are traced and end the loops, returning the result reached so far.
            bool result = false;
            try
            {
                if (areaSetting == null)
                {
                    return result;
                }
                if (settings == null)
                {
                    return result;
                }
                UserArea[] user_areas = areaSetting.CheckUserAreas(pageaddress, x, y);

                foreach (UserArea area in user_areas)
                {
                    foreach (AppConfig.ActionArea action in settings.m_ActionAreas)
                    {
                        if (area.name == action.actionName &&
                            action.actionTiming == timing)
                        {
                            result = AnalysisEventArea(action);
                            m_BeforeEventAreaName = action.actionName;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("イベントエリア処理中にエラーが発生しました。" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// イベントエリア検索
        /// </summary>
        private bool CheckEventArea(AppConfig.TargetApplication settings, string areaName, string timing)
        {
            // Variant that matches a given area name instead of a point. A null target falls back
            // to m_DefaultTarget; if that is null too, the resulting exception is traced and false
            // is returned.
            bool result = false;
            try
            {
                if (settings == null)
                {
                    settings = m_DefaultTarget;
                }
                    foreach (AppConfig.ActionArea action in settings.m_ActionAreas)
                    {
                        if (areaName == action.actionName &&
                            action.actionTiming == timing)
                        {
                            result = AnalysisEventArea(action);
                            m_BeforeEventAreaName = action.actionName;
                        }
                    }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("イベントエリア処理中にエラーが発生しました。" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Action area run directly by ExecuteAction, bypassing area and timing matching.
        /// </summary>
        private AppConfig.ActionArea actionArea;
        public AppConfig.ActionArea ActionArea {
            get
            {
                return actionArea;
            }

            set
            {
                actionArea = value;
            }
        }

        /// <summary>
        /// Runs all events of ActionArea without any position or timing check; ActionArea has to be
        /// set first, and exceptions from events are not caught here.
        /// </summary>
        public bool ExecuteAction()
        {
            bool result = AnalysisEventArea(actionArea);
            m_BeforeEventAreaName = actionArea.actionName;
             return result;
        }

        /// <summary>
        /// Tries the default target first. Only when that ran nothing and the given target has an
        /// empty apppath is that target's result returned; in every other case the method returns
        /// true, for example when the default misses and settings carries an apppath, nothing runs
        /// and true is still returned.
        /// </summary>
        public bool CheckComEventUserArea(AppConfig.TargetApplication settings, string areaName, string timing)
        {
            if (CheckEventArea(m_DefaultTarget, areaName, timing))
            { }
            else if (settings != null)
            {
                if (settings.apppath == null || settings.apppath.Length == 0)
                {
                    return CheckEventArea(settings, areaName, timing);
                }
            }
            return true;
        }


        // デフォルトに存在するイベントユーザーエリアかどうか
        public bool isDefaultEventUserArea(AppConfig.TargetApplication settings, string pageaddress, int x, int y)
        {
            // Reports only whether some default area containing the point has an action area of
            // the same name in settings, at any timing; it runs nothing and stops at the first
            // match.
            UserArea[] user_areas = m_DefaultUserAreaManager.CheckUserAreas(pageaddress, x, y);
            if (user_areas == null || user_areas.Length == 0)
            {
                return false;
            }
            foreach (UserArea area in user_areas)
            {
                foreach (AppConfig.ActionArea action in settings.m_ActionAreas)
                {
                    if (area.name == action.actionName)
                    {
                        System.Diagnostics.Trace.WriteLine("isDefaultEventUserArea:" + area.name);
                        return true;

                    }
                }
            }
            return false; // 存在しなかった
        }

        /// <summary>
        /// デフォルトの領域もしくは、優先的に動作させる図解領域から該当範囲を取得する
        /// </summary>
        public bool CheckPreseEventUserAreaBefore(AppConfig.TargetApplication settings, string pageaddress, int x, int y)
        {
            // Order: default target, then diagram settings for the page, then the caller's target,
            // the last only when its apppath is empty. Returns true when an earlier step ran
            // something and also when the caller's target has an apppath; settings must not be
            // null once the first two steps miss.
            if (CheckEventArea(m_DefaultTarget, m_DefaultUserAreaManager, pageaddress, x, y, "BEFORE"))
            {
            }
            else if (CheckDiagramEventArea(pageaddress, x, y, "BEFORE"))
            {
            }
            else if (settings.apppath == null || settings.apppath.Length == 0)
            {
                return CheckEventArea(settings, m_UserAreaManager, pageaddress, x, y, "BEFORE");
            }
            return true;
        }


        public bool CheckEventUserAreaBefore(AppConfig.TargetApplication settings, string pageaddress, int x, int y)
        {
            // Unlike the "Prese" variant there is no diagram step and no apppath test; false only
            // when neither the default nor the caller's target ran an action.
            if (CheckEventArea(m_DefaultTarget, m_DefaultUserAreaManager, pageaddress, x, y, "BEFORE"))
            {
            }
            else if (CheckEventArea(settings, m_UserAreaManager, pageaddress, x, y, "BEFORE"))
            {
            }
            else
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// デフォルトの領域もしくは、優先的に動作させる図解領域から該当範囲を取得する
        /// </summary>
        public bool CheckPreseEventUserAreaAfter(AppConfig.TargetApplication settings, string pageaddress, int x, int y)
        {
            // Same order and return rules as CheckPreseEventUserAreaBefore, with the "AFTER"
            // timing.
            if (CheckEventArea(m_DefaultTarget, m_DefaultUserAreaManager, pageaddress, x, y, "AFTER"))
            {
            }
            else if (CheckDiagramEventArea(pageaddress, x, y, "AFTER"))
            {
            }
            else if (settings.apppath == null || settings.apppath.Length == 0)
            {
                return CheckEventArea(settings, m_UserAreaManager, pageaddress, x, y, "AFTER");
            }
            return true;
        }

        public bool CheckEventUserAreaAfter(AppConfig.TargetApplication settings, string pageaddress, int x, int y)
        {
            // Same as CheckEventUserAreaBefore with the "AFTER" timing.
            if (CheckEventArea(m_DefaultTarget, m_DefaultUserAreaManager, pageaddress, x, y, "AFTER"))
            {
            }
            else if (CheckEventArea(settings, m_UserAreaManager, pageaddress, x, y, "AFTER"))
            {
            }
            else
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Events are grouped by eventIndex 1 to 100; in each group they are tried in array order
        /// and the first whose condition passes runs, ending the group. ExecCount counts groups
        /// that ran and stops the scan once it reaches the array length. Example: events (1, "!A"),
        /// (1, ""), (2, "") after area "A": the first is skipped, the second runs, then the third;
        /// ExecCount 2 is below 3, so indexes 3 to 100 are scanned with nothing left. Other indexes
        /// never run; the result is true whenever events exist.
        /// </summary>
        private bool AnalysisEventArea(AppConfig.ActionArea userarea)
        {
            int ExecCount = 0;
            AppConfig.Event info;
            AppConfig.Event[] eventArray = userarea.m_Events;

            if (eventArray == null)
            {
                return false;
            }

            for (int nIndex = 0; nIndex < 100; nIndex++)
            {
                if (eventArray.Length <= ExecCount)
                {
                    break;
                }

                List<AppConfig.Event> eventList = new List<AppConfig.Event>();
                for (int nIndex2 = 0; nIndex2 < eventArray.Length; nIndex2++)
                {
                    info = eventArray[nIndex2];
                    if (nIndex + 1 == info.eventIndex)
                    {
                        eventList.Add(info);
                    }
                }

                for (int nIndex3 = 0; nIndex3 < eventList.Count; nIndex3++)
                {
                    if (ExecEvent(eventList[nIndex3], m_BeforeEventAreaName))
                    {
                        ExecCount++;
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// An empty or "none" condition always passes. A condition containing '!' passes when the
        /// previous area differs from it with every '!' removed; otherwise it passes only on an
        /// exact match. Example: "!Menu" fails after "Menu" and passes after "Top", while "Menu"
        /// passes only after "Menu".
        /// </summary>
        private bool CheckIFCondition(string beforeExecAreaName, string conditionAreaName)
        {
            if (conditionAreaName.Length == 0)
            {
                return true;
            }
            if ("none" == conditionAreaName)
            {
                return true;
            }
            if (0 <= conditionAreaName.IndexOf("!"))
            {
                if (beforeExecAreaName != conditionAreaName.Replace("!", ""))
                {
                    return true;
                }
            }
            else
            {
                if (beforeExecAreaName == conditionAreaName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// モードチェンジ（左ボタンダウン）コールバックイベント
        /// </summary>
        public event EventHandler ModeChangeLButtonDownEventHandler;
        /// <summary>
        /// モードチェンジ（左ボタンアップ）コールバックイベント
        /// </summary>
        public event EventHandler ModeChangeLButtonUpEventHandler;
        /// <summary>
        /// モードチェンジ（右ボタンダウン）コールバックイベント
        /// </summary>
        public event EventHandler ModeChangeRButtonDownEventHandler;
        /// <summary>
        /// モードチェンジ（右ボタンアップ）コールバックイベント
        /// </summary>
        public event EventHandler ModeChangeRButtonUpEventHandler;
        /// <summary>
        /// UserEvent EventArea ToolBoxEvent
        /// </summary>
        public event EventHandler ActionToolBoxEvent;
        /// <summary>
        /// UserEvent EventArea イベントページ遷移
        /// </summary>
        public event EventHandler ActionDiagramEvent;


        /// <summary>
        /// クリックイベント実行
        /// </summary>
        public void doClickEvent(AppConfig.Event info)
        {
            // eventValue holds "x,y". The target display origin is added first, so for CLICK it is
            // scaled along with the point. Example: origin (0,0), target 1000x500, screen
            // 2000x1000, value "100,50" gives (200,100), truncated to int. Corner and center
            // variants add the size difference instead of scaling. Malformed values are swallowed
            // and no click is sent.
            try
            {
                bool bClick = false;
                int x, y;

                string[] strArray = info.eventValue.Split(',');
                // 座標取得
                x = Convert.ToInt32(strArray[0].Trim());
                y = Convert.ToInt32(strArray[1].Trim());

                x += m_TargetDisplaySize.X;
                y += m_TargetDisplaySize.Y;

                // 対象画面からのイベント（この場合、座標調整が必要）
                if ("CLICK" == info.eventName)
                {
                    // Both target dimensions must be positive; otherwise the offset point is
                    // clicked unscaled.
                    if (0 < m_TargetDisplaySize.Width && 0 < m_TargetDisplaySize.Height)
                    {
                        x = (int)((float)x / m_TargetDisplaySize.Width * m_ScreenBounds.Width);
                        y = (int)((float)y / m_TargetDisplaySize.Height * m_ScreenBounds.Height);
                    }
                    bClick = true;
                }
                // 対象画面からのイベント（指定サイド・サイド側の位置へのクリック操作）左上
                else if ("CLICK_TOPLEFT" == info.eventName)
                {
                    bClick = true;
                }
                // 対象画面からのイベント（指定サイド・サイド側の位置へのクリック操作）右上
                else if ("CLICK_TOPRIGHT" == info.eventName)
                {
                    if (0 < m_TargetDisplaySize.Width && 0 < m_TargetDisplaySize.Height)
                    {
                        x += m_ScreenBounds.Width - m_TargetDisplaySize.Width;
                    }
                    bClick = true;
                }
                // 対象画面からのイベント（指定サイド・サイド側の位置へのクリック操作）左下
                else if ("CLICK_BOTTOMLEFT" == info.eventName)
                {
                    if (0 < m_TargetDisplaySize.Width && 0 < m_TargetDisplaySize.Height)
                    {
                        y += m_ScreenBounds.Height - m_TargetDisplaySize.Height;
                    }
                    bClick = true;
                }
                // 対象画面からのイベント（指定サイド・サイド側の位置へのクリック操作）右下
                else if ("CLICK_BOTTOMRIGHT" == info.eventName)
                {
                    if (0 < m_TargetDisplaySize.Width && 0 < m_TargetDisplaySize.Height)
                    {
                        x += m_ScreenBounds.Width - m_TargetDisplaySize.Width;
                        y += m_ScreenBounds.Height - m_TargetDisplaySize.Height;
                    }
                    bClick = true;
                }
                // 対象画面からのイベント（指定サイド・サイド側の位置へのクリック操作）
                else if ("CLICK_CENTER" == info.eventName)
                {
                    if (0 < m_TargetDisplaySize.Width && 0 < m_TargetDisplaySize.Height)
                    {
                        // Example: screen 1920x1080 and target 1280x720 add 320 and 180. Integer
                        // division drops an odd remainder.
                        x += ( (m_ScreenBounds.Width - m_TargetDisplaySize.Width) / 2);
                        y += ((m_ScreenBounds.Height - m_TargetDisplaySize.Height) / 2);
                    }
                    bClick = true;
                }

                // A name that starts with "CLICK" but matches none of the branches leaves bClick
                // false, so nothing is sent; otherwise down then up at one point forms a single
                // click.
                if (bClick)
                {
                    EmulationCtrl.LButtonDown(x, y);
                    EmulationCtrl.LButtonUp(x, y);
                }
            }
            catch
            {
            }
       }

        /// <summary>
        /// ショートカットイベント実行
        /// </summary>
        public void doShortcutEvent(AppConfig.Event info)
        {
            // Windowsの例外対応
            if ("ESC" == info.eventValue)
            {
                // Only the exact values "ESC" and "ENTER" take these shortcuts; other spellings
                // such as "esc" go through the combination path below.
                EmulationCtrl.ESCKeyClick();
                return;
            }
            else if ("ENTER" == info.eventValue)
            {
                EmulationCtrl.EnterKeyClick();
                return;
            }
            // 通常処理
            string keyStr = info.eventValue.Trim();
            // Spaces are removed and letters upper-cased before splitting on '+', so "ctrl + s"
            // yields the parts "CTRL" and "S"; empty parts from doubled '+' are dropped.
            keyStr = keyStr.Replace(" ", "");
            keyStr = keyStr.ToUpper();

            string[] keyArray = keyStr.Split(new char[] { '+' }, StringSplitOptions.RemoveEmptyEntries);
            int nextCode;
            // Keys are pressed in the order written and released in reverse below. Example
            // "CTRL+S": KeyDown(0, vkCtrl), KeyDown(83, 0), then KeyUp(83, 0), KeyUp(0, vkCtrl).
            for (int nIndex = 0; nIndex < keyArray.Length; nIndex++)
            {
                if(keyArray[nIndex].Equals("CTRL"))
                {
                    EmulationCtrl.KeyDown(0, vkCtrl);
                }
                else if (keyArray[nIndex].Equals("SHIFT"))
                {
                    EmulationCtrl.KeyDown(0, vkShift);
                }
                else if (keyArray[nIndex].Equals("ESC"))
                {
                    EmulationCtrl.ESCKeyClick();
                }
                else
                {
                    // A name missing from GetFunctionKeyCode falls back to the code of its first
                    // character, so "S" sends 83 and a longer unlisted name sends only its first
                    // letter.
                    nextCode = GetFunctionKeyCode(keyArray[nIndex]);
                    if (nextCode == 0)
                    {
                        nextCode = keyArray[nIndex][0];
                    }
                    EmulationCtrl.KeyDown(nextCode, 0);
                }
            }
            for (int nIndex = keyArray.Length - 1; 0 <= nIndex; nIndex--)
            {
                if (keyArray[nIndex].Equals("CTRL"))
                {
                    EmulationCtrl.KeyUp(0, vkCtrl);
                }
                else if (keyArray[nIndex].Equals("SHIFT"))
                {
                    EmulationCtrl.KeyUp(0, vkShift);
                }
                else
                {
                    nextCode = GetFunctionKeyCode(keyArray[nIndex]);
                    if (nextCode == 0)
                    {
                        nextCode = keyArray[nIndex][0];
                    }
                    EmulationCtrl.KeyUp(nextCode, 0);
                }
            }
        }

        /// <summary>
        /// イベントスリープ実行
        /// </summary>
        private void doSleepEvent(AppConfig.Event info)
        {
            int sleep = 0;
            try
            {
                // A value that is not an integer counts as 0.
                sleep = Convert.ToInt32(info.eventValue.Trim());
            }
            catch
            {
                sleep = 0;
            }
            // Only 1 to 60000 milliseconds are honoured; anything else is skipped. The wait blocks
            // the calling thread and delays the remaining events.
            if (0 < sleep && 60000 >= sleep)
            {
                System.Threading.Thread.Sleep(sleep);
            }
        }

        /// <summary>
        /// 文字列貼付実行
        /// </summary>
        private void doPasteEvent(AppConfig.Event info)
        {
            // Text over the limit is dropped; otherwise it goes to the clipboard and a key click
            // with the vkCtrl flag follows.
            if (HARD_STRING_COUNT_LIMIT >= info.eventValue.Length)
            {
                EmulationCtrl.SetClipboard(info.eventValue);
                EmulationCtrl.KeyClick(0x56, vkCtrl);
            }
        }

        /// <summary>
        /// exeファイル起動
        /// </summary>
        private void doExecEvent(AppConfig.Event info)
        {
            // Exceptions from Process.Start are not caught here; during the area checks they reach
            // CheckEventArea's handler, which traces them and skips the remaining events.
            System.Diagnostics.Process.Start(info.eventValue.Trim());
        }

        /// <summary>
        /// マウスボタンイベント実行
        /// </summary>
        private void doMouseButtonEvent(AppConfig.Event info)
        {
            // Values are compared exactly and case-sensitively; an unknown value or a missing
            // subscriber does nothing.
            if ("LBUTTONDOWN" == info.eventValue)
            {
                if (ModeChangeLButtonDownEventHandler != null)
                {
                    ModeChangeLButtonDownEventHandler(this, EventArgs.Empty);
                }
            }
            else if ("LBUTTONUP" == info.eventValue)
            {
                if (ModeChangeLButtonUpEventHandler != null)
                {
                    ModeChangeLButtonUpEventHandler(this, EventArgs.Empty);
                }
            }
            else if ("RBUTTONDOWN" == info.eventValue)
            {
                if (ModeChangeRButtonDownEventHandler != null)
                {
                    ModeChangeRButtonDownEventHandler(this, EventArgs.Empty);
                }
            }
            else if ("RBUTTONUP" == info.eventValue)
            {
                if (ModeChangeRButtonUpEventHandler != null)
                {
                    ModeChangeRButtonUpEventHandler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// ツールボックス実行
        /// </summary>
        private void doToolBoxEvent(AppConfig.Event info)
        {
            // Subscribers receive the event value string as sender rather than this instance.
            if (ActionToolBoxEvent != null)
            {
                // ツールボックスの起動有効にする
                ActionToolBoxEvent(info.eventValue, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 図表移動実行
        /// </summary>
        private void doDiagramEvent(AppConfig.Event info)
        {
            if (ActionDiagramEvent != null)
            {
                // An empty value sends nothing. Otherwise the sender is m_DiagramPageAddr, a
                // backslash and the value: page "docs\p1" with value "p2" gives "docs\p1\p2".
                if (String.IsNullOrEmpty(info.eventValue))
                {
                    return;
                }
                ActionDiagramEvent(m_DiagramPageAddr + "\\" + info.eventValue, EventArgs.Empty);
            }
        }

        private bool ExecEvent(AppConfig.Event info, string execUserArea)
        {
            // A failed condition returns false so AnalysisEventArea tries the next event with the
            // same index.
            if (!CheckIFCondition(execUserArea, info.eventCondition))
            {
                return false;
            }
            // Any name beginning with "CLICK" goes to doClickEvent, which picks the variant. Names
            // matching nothing do nothing yet still return true, so they count as run and end
            // their eventIndex group.
            if (info.eventName.IndexOf("CLICK") == 0)
            {
                doClickEvent(info);
            }
            else if ("MOUSEMODE" == info.eventName)
            {
                doMouseButtonEvent(info);
            }
            else if ("PASTE" == info.eventName)
            {
                doPasteEvent(info);
            }
            else if ("SLEEP" == info.eventName)
            {
                doSleepEvent(info);
            }
            else if ("EXE" == info.eventName)
            {
                doExecEvent(info);
            }
            else if ("SHORTCUT" == info.eventName)
            {
                doShortcutEvent(info);
            }
            else if ("TOOLBOX" == info.eventName)
            {
                doToolBoxEvent(info);
            }
            else if ("DIAGRAM" == info.eventName)
            {
                doDiagramEvent(info);
            }
            return true;
        }

        private int GetFunctionKeyCode(string key)
        {
            // Maps the upper-cased key names produced by doShortcutEvent to the key codes it
            // passes to EmulationCtrl; 0 means the name is not listed and the caller falls back to
            // the first character. Only upper-case spellings match.
            switch (key)
            {
                case "F1":
                    return 0x70;
                case "F2":
                    return 0x71;
                case "F3":
                    return 0x72;
                case "F4":
                    return 0x73;
                case "F5":
                    return 0x74;
                case "F6":
                    return 0x75;
                case "F7":
                    return 0x76;
                case "F8":
                    return 0x77;
                case "F9":
                    return 0x78;
                case "F10":
                    return 0x79;
                case "F11":
                    return 0x7A;
                case "F12":
                    return 0x7B;
                case "LEFT":
                    return 0x25;		// ←
                case "UP":
                    return 0x26;		// ↑
                case "RIGHT":
                    return 0x27;		// →
                case "DOWN":
                    return 0x28;		// ↓

                case ":":
                    return 0xBA;			//	: *
                case ";":
                    return 0xBB;			//	; +
                case ",":
                    return 0xBC;			//	, <
                case "-":
                    return 0xBD;			//	- =
                case ".":
                    return 0xBE;			//	. >
                case "/":
                    return 0xBF;			//	/ ?
                case "@":
                    return 0xC0;			//	@ ~
                case "[":
                    return 0xDB;			//	[ {
                case "\\":
                    return 0xDC;			//	¥ |
                case "]":
                    return 0xDD;			//	] }
                case "^":
                    return 0xDE;
                // Full-width backslash, a different string from the ASCII "\\" case above.
                case "＼":
                    return 0xE2;

                // NumPad
                case "MULTIPLY":
                    return 0x6A;
                case "ADD":
                    return 0x6B;
                case "SUBTRACT":
                    return 0x6D;
                case "DECIMAL":
                    return 0x6E;
                case "DIVIDE":
                    return 0x6F;
                case "LWIN":
                    return 0x5B;
                case "T0":
                    return 0x60;
                case "T1":
                    return 0x61;
                case "T2":
                    return 0x62;
                case "T3":
                    return 0x63;
                case "T4":
                    return 0x64;
                case "T5":
                    return 0x65;
                case "T6":
                    return 0x66;
                case "T7":
                    return 0x67;
                case "T8":
                    return 0x68;
                case "T9":
                    return 0x69;
                default:
                    return 0;
            }
        }
    }
}
