/*
 * Keeps process-wide static layout state: two UserAreaManager instances loaded from PAD files, the
 * active sheet settings, and a document camera area with its offset. automaticPAD fits the areas
 * on OpenSTAGE pages to a PowerPoint sheet and a screen rectangle. It first reads an optional
 * panel image and paperinfo.xml next to the PAD. From these it gets the panel height, the EventPen
 * rectangles and a zoom factor, which it stores in the working manager. It then computes a plain
 * and a zoomed screen rectangle for a slide or note sheet and applies them area by area. Pages
 * whose address isComPaper accepts get the zoomed or panel-reduced variants.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using calrivex.PADAreaManage;
using calrivex.PADStruct;
using calrivex.PaperInfo;

namespace calrivex.MouseControl {
    public class PADFileInfo {

        /// <summary>
        /// Matched as a prefix in automaticPAD (IndexOf == 0), so names such as "Action1" also
        /// count.
        /// </summary>
        public const string AREANAME_ACTION = "Action";
        /// <summary>
        /// Prefix for the paperinfo.xml tool names that getComAreaOfPP turns into area rectangles.
        /// </summary>
        public const string AREANAME_EVENTPEN = "EventPen";
        /// <summary>
        /// Matched by exact equality, both in automaticPAD and in setScreenArea.
        /// </summary>
        public const string AREANAME_SCREEN = "%SCREEN";

        /// <summary>
        /// automaticPAD changes only pages whose name equals this exactly; other pages keep their
        /// PAD layout.
        /// </summary>
        public const string PAGENAME_OPENSTAGE = "OpenSTAGE";

        public const string FILE_NAME_SEP = "_";

        /// <summary>
        /// Working manager: InitializePAD loads it, automaticPAD and setScreenArea resize its
        /// areas, and it holds the zoom stored by getComAreaOfPP.
        /// </summary>
        private static UserAreaManager m_UserAreaManager = new UserAreaManager();

        /// <summary>
        /// Panel height in sheet units, written by getComAreaOfPP and read later in the same
        /// automaticPAD call. It is reset to 0 first, so without the panel files Action areas keep
        /// the full sheet height.
        /// </summary>
        private static float _comHeight = 0;

        /// <summary>
        /// Loaded by InitializeDefaultPAD and only read here, by SetDocCameraAreaZoom.
        /// </summary>
        private static UserAreaManager m_DefaultUserAreaManager = new UserAreaManager();

        /// <summary>
        /// Null until SetDocCameraAreaZoom succeeds.
        /// </summary>
        private static UserArea docCameraArea = null;
        /// <summary>
        /// Offset from the drawing area's top-left, not an absolute position.
        /// </summary>
        private static Point docCameraAreaTL = new Point(0, 0);

        // 操作シート情報
        private static String _activeSheetName = null;
        private static int _activeSheetDirection = PowerPointInfo.DEFAULT_SHEETDIRECTION;   // 操作シートの向き
        private static int _activeSheetType     = PowerPointInfo.DEFAULT_SHEETTYPE;   // 操作シートタイプ

        /// <summary>
        /// Repeats the field-initializer defaults. Any exception is swallowed, so the initializer
        /// values remain.
        /// </summary>
        static PADFileInfo() {
            try {
                _activeSheetName = PowerPointInfo.DEFAULT_SHEETNAME;
                _activeSheetDirection = PowerPointInfo.DEFAULT_SHEETDIRECTION;
                _activeSheetType = PowerPointInfo.DEFAULT_SHEETTYPE;
            }
            catch (Exception) {
            }
        }

        //操作シート名
        public static String ActiveSheetName {
            get { return _activeSheetName; }
        }
        //操作シート向き
        public static int ActiveSheetDirection {
            get { return _activeSheetDirection; }
        }
        //操作シートタイプ
        public static int ActiveSheetType
        {
            get { return _activeSheetType; }
        }

        // UserAreaManager プロパティ
        public static UserAreaManager UserAreaInfo {
            get { return m_UserAreaManager; }
        }

        public static UserAreaManager DefaultUserAreaInfo {
            get { return m_DefaultUserAreaManager; }
        }

        // DocCameraArea プロパティ
        public static UserArea DocCameraArea {
            get { return docCameraArea; }
        }

        // DocCameraAreaLeft プロパティ
        public static int DocCameraAreaLeft {
            get { return docCameraAreaTL.X; }
        }

        // DocCameraAreaTop プロパティ
        public static int DocCameraAreaTop {
            get { return docCameraAreaTL.Y; }
        }


        /// <summary>
        /// Also returns true when there is nothing to do (null sheet, or zero width and zero
        /// height). Bounds with only one zero side are still processed.
        /// </summary>
        public static bool automaticPAD(string baseFilePath, PowerPointInfo.Sheet s, RectangleF screenBounds, bool useAppSettingInfo) {
            try {

                if (s == null) {
                    return true;
                }

                if (screenBounds.Width == 0 && screenBounds.Height == 0) {
                    return true;
                }

                // Must run before the screen-area helpers, because it stores the zoom they read
                // through GetComZoom. It also sets _comHeight, which the Action branch below uses.
                Dictionary<String, User_area> comAreaInfo = getComAreaOfPP(baseFilePath, s.sheetwidth, s.sheetheight);

                float screen_top = 0;
                float screen_left = 0;
                float screen_width = 0;
                float screen_height = 0;
                float screen_com_top = 0;
                float screen_com_left = 0;
                float screen_com_width = 0;
                float screen_com_height = 0;

                // Sheet type 0 takes the slide geometry; every other value takes the note
                // geometry.
                if (s.sheettype == 0) { //PowerPoint slide
                    getScreenArea_slide(s, ref screen_top, ref screen_left, ref screen_width, ref screen_height, ref screen_com_top, ref screen_com_left, ref screen_com_width, ref screen_com_height, screenBounds, useAppSettingInfo);
                } else { // PowerPoint note
                    getScreenArea_note(s, ref screen_top, ref screen_left, ref screen_width, ref screen_height, ref screen_com_top, ref screen_com_left, ref screen_com_width, ref screen_com_height, screenBounds, useAppSettingInfo);
                }

                // PAPFileの各ページの実行環境上のレイアウトのみ変更する
                var pages = m_UserAreaManager.GetPages();
                foreach (var page in pages) {
                    // OpenStageページのみ
                    if (PAGENAME_OPENSTAGE.Equals(page.name)) {

                        //editing area
                        if (!m_UserAreaManager.SetAreaBoundsOfUserArea(page, page.drawing_area[0].name, page.drawing_area[0].top, page.drawing_area[0].left, s.sheetwidth, s.sheetheight)) {
                            Trace.WriteLine("SetAreaBoundsOfUserArea drawing_area false");
                        }

                        var userAreas = m_UserAreaManager.GetUserAreas(page.address);
                        if (userAreas != null) {
                            foreach (var userArea in userAreas) {

                                // On panel pages the height shrinks by the panel. For example, a
                                // 720-high sheet with a 200-high panel gives 520, so the area ends
                                // above the panel.
                                if (userArea.name.IndexOf(AREANAME_ACTION) == 0) { // Actionで処理
                                    if (isComPaper(page.address)) {
                                        if (!m_UserAreaManager.SetAreaBoundsOfUserArea(page, userArea.name, userArea.top, userArea.left, s.sheetwidth, s.sheetheight - _comHeight)) {
                                            Trace.WriteLine("SetAreaBoundsOfUserArea Action:コンパネあり false");
                                        }
                                    } else {
                                        if (!m_UserAreaManager.SetAreaBoundsOfUserArea(page, userArea.name, userArea.top, userArea.left, s.sheetwidth, s.sheetheight)) {
                                            Trace.WriteLine("SetAreaBoundsOfUserArea Action false");
                                        }
                                    }
                                } else if (AREANAME_SCREEN.Equals(userArea.name)) { //%SCREENで処理
                                    // Panel pages get the zoomed rectangle from the helper; other
                                    // pages get the plain one.
                                    if (isComPaper(page.address)) {
                                        if (!m_UserAreaManager.SetAreaBoundsOfUserArea(page, userArea.name, screen_com_top, screen_com_left, screen_com_width, screen_com_height)) {
                                            Trace.WriteLine("SetAreaBoundsOfUserArea %SCREEN:コンパネあり false");
                                        }
                                    } else {
                                        if (!m_UserAreaManager.SetAreaBoundsOfUserArea(page, userArea.name, screen_top, screen_left, screen_width, screen_height)) {
                                            Trace.WriteLine("SetAreaBoundsOfUserArea %SCREEN false");
                                        }
                                    }
                                } else if (comAreaInfo.ContainsKey(userArea.name)) {
                                    // Only names matching an EventPen tool read from paperinfo.xml
                                    // reach here. Any other area is left unchanged.
                                    if (!m_UserAreaManager.SetAreaBoundsOfUserArea(page, userArea.name, comAreaInfo[userArea.name].top, comAreaInfo[userArea.name].left, comAreaInfo[userArea.name].width, comAreaInfo[userArea.name].height)) {
                                        Trace.WriteLine("SetAreaBoundsOfUserArea EventPen false");
                                    }
                                }
                            } // forend
                        } // ifend
                    } // ifend
                } // forend
                // Failed SetAreaBoundsOfUserArea calls are only traced, so true does not mean
                // every area was updated.
                return true;
            } catch (Exception e) {
                Trace.WriteLine("automaticPAD : " + e.Message);
                // False only when an exception occurs. For example, duplicate EventPen tool names
                // make Dictionary.Add throw inside getComAreaOfPP.
                return false;
            }
        }

        /// <summary>
        /// Only stores the values; within this class they are read back solely through the
        /// ActiveSheet properties.
        /// </summary>
        public static void setActiveSheet(String sheetName, Int32 sheetDirection, Int32 sheetType) {
            _activeSheetName = sheetName;
            _activeSheetDirection = sheetDirection;
            _activeSheetType = sheetType;
        }

        /// <summary>
        /// PAD-file を与えて UserAreaManager の初期化を行う。
        /// </summary>
        /// <param name="PADFilePath">PADFilePath</param>
        /// <returns>成功した  true</returns>
        public static bool InitializePAD(string PADFilePath) {
            if (PADFilePath == null)
                return false;

            // Reloads only the working manager; the default manager and the document camera area
            // are untouched.
            return m_UserAreaManager.InitializePAD(PADFilePath);
        }

        public static bool InitializeDefaultPAD(string PADFilePath) {
            if (PADFilePath == null)
                return false;

            return m_DefaultUserAreaManager.InitializePAD(PADFilePath);
        }

        /// <summary>
        /// PowerPointの書画カメラ用コンパネのイベントペンの埋め込み座標を返す
        /// </summary>
        /// <param name="baseFilePath">PADのパス</param>
        /// <param name="paperWidth">用紙の幅</param>
        /// <param name="paperHeight">用紙の高さ</param>
        /// <returns></returns>
        private static Dictionary<String, User_area> getComAreaOfPP(String baseFilePath, float paperWidth, float paperHeight) {
            // Both files are looked up in a paperinfo folder beside the PAD file; the XML sits
            // next to the image.
            String imagePath = Path.Combine(Path.GetDirectoryName(baseFilePath), "paperinfo", "paperinfo_powerpoint.png");
            String paperInfoFileName = Path.Combine(Path.GetDirectoryName(imagePath), "paperinfo.xml");

            Dictionary<String, User_area> paperInfoAreaInfo = new Dictionary<String, User_area>();
            _comHeight = 0;

            //コンパネ用の画像と座標ファイルが存在しない場合コンパネのイベントペン座標はない

            if (!File.Exists(imagePath) || !File.Exists(paperInfoFileName)) {
                // The empty dictionary means no EventPen areas. SetComZoom is skipped, so the
                // manager keeps whatever zoom it held before.
                return paperInfoAreaInfo;
            }
            float zoom;
            float comZoom;
            float imageScale;
            float comTop;
            using (Bitmap img = new Bitmap(imagePath)) {
                // Example: paper width 960 and an image 480 wide by 100 high give scale 2, panel
                // height 200, and with paper height 720, comTop 520 and comZoom 520/720 ≈ 0.72.
                imageScale = paperWidth / img.Width;

                // Factor that maps tool coordinates from the image into sheet units; it also
                // depends on the image's horizontal resolution.
                zoom = paperWidth / (img.Width * (84.8f / img.HorizontalResolution));
                // Truncated to a whole number before being stored in the float.
                _comHeight = (int)(imageScale * img.Height);
                comTop = paperHeight - _comHeight;
                // Fraction of the sheet height that lies above the panel; the screen-area helpers
                // later use it as the zoom.
                comZoom = comTop / paperHeight;

            }


            User_area areaInfo;

            paperInfo paperInfo = paperInfoControl.readPaperInfo(paperInfoFileName);
            // Returns before SetComZoom, although _comHeight is already set, so Action areas still
            // shrink on panel pages.
            if (paperInfo == null) {
                return paperInfoAreaInfo;
            }
            //↓イベントペンと言う文字列が付いているパネを探している
            //　座標情報を入れている
            foreach (Tool tool in paperInfo.m_toolbar.m_tools) {
                if (tool.m_name.IndexOf(PADFileInfo.AREANAME_EVENTPEN) == 0) {
                    areaInfo = new User_area();
                    areaInfo.name = tool.m_name;
                    // The 32 offset is removed before scaling and added back after, so only the
                    // inner position scales. Example: m_y 132 with zoom 0.5 gives comTop + 50 +
                    // 32.
                    areaInfo.top = comTop + (int)((tool.m_y - 32) * zoom) + 32f; //上下部のフチ分
                    // Example: m_x 72 with zoom 0.5 gives (40 × 0.5) + 32 = 52.
                    areaInfo.left = (int)((tool.m_x - 32) * zoom) + 32; //左右部のフチ分
                    areaInfo.width = (int)(tool.m_width * zoom);
                    areaInfo.height = (int)(tool.m_height * zoom);
                    paperInfoAreaInfo.Add(tool.m_name, areaInfo);
                }
            }
            // Reached only when both files exist and the XML was read.
            m_UserAreaManager.SetComZoom(comZoom);
            return paperInfoAreaInfo;
        }

        public static RectangleF GetUserAreaBounds(String pageAddress, String userArea) {
            return m_UserAreaManager.GetUserAreaBounds(pageAddress, userArea);
        }

        public static float GetComZoom() {
            return m_UserAreaManager.GetComZoom();
        }

        /// <summary>
        /// Returns an empty list rather than null when the manager has no pages.
        /// </summary>
        public static List<String> GetPages() {
            Page[] allPage = m_UserAreaManager.GetPages();
            List<String> pages = new List<string>();
            if (allPage != null) {
                foreach (Page page  in allPage) {
                    pages.Add(page.address);
                }
            }
            return pages;
        }
        private static void getScreenArea_slide(PowerPointInfo.Sheet s, ref float sa_top, ref float sa_left, ref float sa_width, ref float sa_height, ref float sa_com_top, ref float sa_com_left, ref float sa_com_width, ref float sa_com_height, RectangleF screenAreaBounds, bool useAppSettingInfo) {
            // Sheet size plus 32 on each side; the non-app-setting branch centres the screen in
            // it.
            float defSheetWidth = s.sheetwidth + 64;
            float defSheetHeight = s.sheetheight + 64;

            float slideWidth = s.sheetwidth;

            float app_sa_top = 0;
            float app_sa_left = 0;
            float app_sa_width = 0;
            float app_sa_height = 0;
            float app_sa_com_top = 0;
            float app_sa_com_left = 0;

            float zoom = GetComZoom();

            app_sa_width = screenAreaBounds.Width;
            app_sa_height = screenAreaBounds.Height;

            // With app settings, the plain rectangle is the given bounds shifted by 32. The zoomed
            // one is placed around the scaled centre of those bounds.
            if (useAppSettingInfo) {
                app_sa_top = screenAreaBounds.Top + 32;
                app_sa_left = screenAreaBounds.Left + 32;

                var slide_width = slideWidth * zoom;

                //slide中央位置
                float slide_center_x = (screenAreaBounds.Left + (screenAreaBounds.Width / 2)) * zoom;
                float slide_center_y = (screenAreaBounds.Top - 1 + (screenAreaBounds.Height / 2)) * zoom;

                //slide余白分
                app_sa_com_left = slide_center_x - app_sa_width * zoom / 2 + (slideWidth - slide_width) / 2 + 32;
                app_sa_com_top = slide_center_y - app_sa_height * zoom / 2 + 32;

            } else {
                // Example: sheet 960×540 with screen 800×450 gives top (604−450)/2 = 77 → 78 and
                // left (1024−800)/2 = 112 → 112.5 after the adjustments below.
                app_sa_top = (defSheetHeight - app_sa_height) / 2;
                app_sa_left = (defSheetWidth - app_sa_width) / 2;

                //padfile埋め込み座標取得初期値
                app_sa_com_left = (defSheetWidth - app_sa_width * zoom) / 2;
                // Continuing the example with zoom 0.75: left is (1024−600)/2 = 212, and top is
                // (405−337.5)/2 + 32 = 65.75.
                app_sa_com_top = (zoom * s.sheetheight - app_sa_height * zoom) / 2 + 32;

                app_sa_top += 1;
                app_sa_left += 0.5f;
            }

            sa_top = app_sa_top;
            sa_left = app_sa_left;
            sa_width = app_sa_width;
            sa_height = app_sa_height;
            sa_com_top = app_sa_com_top;
            sa_com_left = app_sa_com_left;
            // The zoomed size is always the plain size times the zoom; only its position differs
            // between branches.
            sa_com_width = app_sa_width * zoom;
            sa_com_height = app_sa_height * zoom;
        }


        private static void getScreenArea_note(PowerPointInfo.Sheet s, ref float sa_top, ref float sa_left, ref float sa_width, ref float sa_height, ref float sa_com_top, ref float sa_com_left, ref float sa_com_width, ref float sa_com_height, RectangleF screenAreaBounds, bool useAppSettingInfo) {
            float defSheetWidth = s.sheetwidth + 64;

            float slideWidth = s.sheetwidth;

            // Width-to-height ratio of the screen bounds; only the branch without app settings
            // uses it.
            float screenWDivH = screenAreaBounds.Width / screenAreaBounds.Height;

            float zoom = GetComZoom();

            float app_sa_com_top = 0;
            float app_sa_com_left = 0;

            // スクリーンエリア
            float top = 0;
            float left = 0;
            //ノート座標
            float width = 0;
            // The height is the slide height in both branches; with app settings the bounds'
            // height is ignored.
            float height = s.slideheight;

            float com_width = 0;
            float com_height = 0;

            if (useAppSettingInfo) {
                width = screenAreaBounds.Width;
                top = screenAreaBounds.Top + 32;
                left = screenAreaBounds.Left + 32;

                float slide_center_x = (screenAreaBounds.Left + screenAreaBounds.Width / 2) * zoom;

                float slide_width_wide = slideWidth * zoom;

                com_width = width * zoom;
                com_height = s.slideheight * zoom;

                app_sa_com_left = slide_center_x - screenAreaBounds.Width * zoom / 2 + (slideWidth - slide_width_wide) / 2 + 32;
                app_sa_com_top = screenAreaBounds.Top * zoom + 32;
            } else {
                //スクリーン初期値はホワイトボーディングのサイズと同じにする。
                width = s.slideheight * screenWDivH;
                height = s.slideheight;
                top = s.slidecentery - (s.slideheight / 2) - 1;
                left = s.slidecenterx - (width / 2) - 0.8f;

                com_width = width * zoom;
                com_height = s.slideheight * zoom;

                app_sa_com_left = (defSheetWidth - width * zoom) / 2;
                // Removes the 32 offset before scaling and adds it back, as getComAreaOfPP does
                // for tools.
                app_sa_com_top = ((top - 32) * zoom + 32);
            }
            sa_top = top;
            sa_left = left;
            sa_width = width;
            sa_height = height;
            sa_com_top = app_sa_com_top;
            sa_com_left = app_sa_com_left;
            sa_com_width = com_width;
            sa_com_height = com_height;
        }

        /// <summary>
        /// Applies to every page, not only OpenSTAGE, and ignores whether each update succeeded.
        /// </summary>
        public static void setScreenArea(float top, float left, float width, float height,
            float comTop, float comLeft, float comWidth, float comHeight) {

            var pages = m_UserAreaManager.GetPages();
            foreach (var page in pages) {
                if (isComPaper(page.address)) {
                    m_UserAreaManager.SetAreaBoundsOfUserArea(page, AREANAME_SCREEN, comTop, comLeft, comWidth, comHeight);
                } else {
                    m_UserAreaManager.SetAreaBoundsOfUserArea(page, AREANAME_SCREEN, top, left, width, height);
                }
            }
        }

        public static bool isComPaper(string pageAddr) {
            string[] addrs = pageAddr.Split(new char[] { '.' });
            if (!addrs[0].Equals("264") || !addrs[1].Equals("0") || 
                int.Parse(addrs[2]) < 8 || int.Parse(addrs[2]) > 14 || pageAddr.Equals("264.0.8.0") || (addrs[2].Equals("14") && int.Parse(addrs[3]) > 8)) {
                if (!addrs[0].Equals("264") || !addrs[1].Equals("0") ||
                    int.Parse(addrs[2]) < 19 || int.Parse(addrs[2]) > 25 || pageAddr.Equals("264.0.19.0") || (addrs[2].Equals("25") && int.Parse(addrs[3]) > 8)) {
                    return false;
                } else {
                    return true;
                }
            } else {
                return true;
            }
        }

        public static bool SetDocCameraAreaZoom(string pageAddress, string drawingAreaName, string DocCameraAreaName) {
            // Reads the default manager, not the working one that automaticPAD resizes.
            var userAreas = m_DefaultUserAreaManager.GetUserAreas(pageAddress);
            if (userAreas == null || userAreas.Length == 0) {
                return false;
            }
            UserArea drawingArea = null;
            UserArea pageDocCameraArea = null;
            foreach (UserArea userArea in userAreas) {
                // Because of else-if, when both names are the same the area is taken only as the
                // drawing area, and the method returns false.
                if (userArea.name.Equals(drawingAreaName)) {
                    drawingArea = userArea;
                } else if (userArea.name.Equals(DocCameraAreaName)) {
                    pageDocCameraArea = userArea;
                }
            }

            // On false, the stored document camera area and offset keep their previous values.
            if (drawingArea == null || pageDocCameraArea == null) {
                return false;
            }
            docCameraArea = pageDocCameraArea;

            // Example: camera area left 150.7 and drawing left 50 give X = 100, truncated by the
            // int cast.
            docCameraAreaTL = new Point((int)(docCameraArea.left - drawingArea.left), (int)(docCameraArea.top - drawingArea.top));
            return true;
        }
    }
}
