using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using calrivex.PADStruct;

namespace calrivex.PADAreaManage
{
    /// <summary>
    /// PADファイルのページと領域を管理するクラス
    /// </summary>
    public class AreaManager
    {
        /// <summary>
        /// ペン座標の単位（PAD単位の1/8）
        /// </summary>
        public const float PEN_UNIT = 8.0f;

        /// <summary>
        /// Replaced only by a PAD with at least one page, so a failed Initialize keeps the previous
        /// PAD.
        /// </summary>
        private Pad m_Pad = new Pad();
        /// <summary>
        /// Only stored and returned. Nothing in this class scales by it.
        /// </summary>
        private float m_ComZoom = 1;

        /// <summary>
        /// PADファイルを読み込む
        /// </summary>
        /// <returns>ファイルがない、読めない、ページがない場合はfalse</returns>
        public bool Initialize(string padPath)
        {
            // Any failure, such as a missing file or bad XML, is traced and reported as false.
            try
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(Pad));
                using (FileStream fs = new FileStream(padPath, FileMode.Open, FileAccess.Read))
                {
                    Pad pad = (Pad)deserializer.Deserialize(fs);
                    // A PAD without pages, such as "<pad/>", is rejected.
                    if (pad.page == null || pad.page.Length == 0)
                    {
                        return false;
                    }
                    m_Pad = pad;
                    return true;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The array itself is returned, so callers share it with this manager.
        /// </summary>
        public Page[] GetPages()
        {
            return m_Pad.page;
        }

        /// <summary>
        /// ページの描画エリアとユーザーエリアを返す（ページがなければnull）
        /// </summary>
        public UserArea[] GetUserAreas(string address)
        {
            Page page = FindPage(address);
            if (page == null)
            {
                return null;
            }
            // Corrected positions are relative to the first drawing area's top-left. With drawing
            // area (32,32), an area at left 100, top 400 becomes (68,368). With no drawing area
            // they stay absolute.
            float baseLeft = 0;
            float baseTop = 0;
            if (page.drawing_area.Count > 0)
            {
                baseLeft = page.drawing_area[0].left;
                baseTop = page.drawing_area[0].top;
            }
            List<UserArea> areas = new List<UserArea>();
            // Drawing areas come first, so they are returned and hit-tested like user areas.
            foreach (User_area ua in AllAreas(page))
            {
                UserArea area = new UserArea();
                area.name = ua.name;
                area.top = ua.top;
                area.left = ua.left;
                area.width = ua.width;
                area.height = ua.height;
                area.correct_left = ua.left - baseLeft;
                area.correct_top = ua.top - baseTop;
                // Unlike correct_*, these keep the absolute position.
                area.offsetDrawingAreaX = ua.left;
                area.offsetDrawingAreaY = ua.top;
                areas.Add(area);
            }
            return areas.ToArray();
        }

        /// <summary>
        /// ペン座標（PAD単位の8倍）を含む領域を返す（ページがなければnull）
        /// </summary>
        public UserArea[] CheckUserAreas(string address, int x, int y)
        {
            UserArea[] areas = GetUserAreas(address);
            if (areas == null)
            {
                return null;
            }
            List<UserArea> hits = new List<UserArea>();
            foreach (UserArea area in areas)
            {
                // Pen coordinates are PAD units times 8, and every edge counts as inside. Left 60,
                // width 400 covers x from 480 to 3680.
                if (area.left * PEN_UNIT <= x && x <= (area.left + area.width) * PEN_UNIT
                    && area.top * PEN_UNIT <= y && y <= (area.top + area.height) * PEN_UNIT)
                {
                    hits.Add(area);
                }
            }
            return hits.ToArray();
        }

        /// <summary>
        /// 指定領域の(correct_left, correct_top, width, height)を返す
        /// </summary>
        public RectangleF GetUserAreaBounds(string pageAddress, string userArea)
        {
            UserArea[] areas = GetUserAreas(pageAddress);
            if (areas != null)
            {
                foreach (UserArea area in areas)
                {
                    // The first area with the name wins. An unknown page or name gives
                    // RectangleF.Empty.
                    if (area.name == userArea)
                    {
                        return new RectangleF(area.correct_left, area.correct_top, area.width, area.height);
                    }
                }
            }
            return RectangleF.Empty;
        }

        public float GetComZoom()
        {
            return m_ComZoom;
        }

        public void SetComZoom(float comzoom)
        {
            m_ComZoom = comzoom;
        }

        /// <summary>
        /// ページ内の指定名の描画エリア・ユーザーエリアの矩形を設定する
        /// </summary>
        public bool SetAreaBoundsOfUserArea(Page pg, string userArea, float top, float left, float width, float height)
        {
            bool found = false;
            foreach (User_area ua in AllAreas(pg))
            {
                // Every area with this name is updated, drawing areas included. The result is true
                // if any matched.
                if (ua.name == userArea)
                {
                    ua.top = top;
                    ua.left = left;
                    ua.width = width;
                    ua.height = height;
                    found = true;
                }
            }
            return found;
        }

        public bool AddUserAreas(string pageAddress, List<User_area> userAreas)
        {
            Page page = FindPage(pageAddress);
            if (page == null)
            {
                return false;
            }
            // Appended without checking for duplicate names. An unknown page changes nothing.
            page.user_area.AddRange(userAreas);
            return true;
        }

        /// <summary>
        /// 現在のページ情報をPADファイルに書き出す
        /// </summary>
        public bool SavePadFile(string padPath)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Pad));
                // Overwrites any existing file and writes UTF-8 without a byte order mark.
                using (StreamWriter sw = new StreamWriter(padPath, false, new System.Text.UTF8Encoding(false)))
                {
                    serializer.Serialize(sw, m_Pad);
                }
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
                return false;
            }
        }

        private Page FindPage(string address)
        {
            foreach (Page page in m_Pad.page)
            {
                if (page.address == address)
                {
                    return page;
                }
            }
            return null;
        }

        private static List<User_area> AllAreas(Page page)
        {
            // A new list, but its items are the page's own objects. That is why edits through
            // AllAreas reach the page.
            List<User_area> all = new List<User_area>(page.drawing_area);
            all.AddRange(page.user_area);
            return all;
        }
    }
}
