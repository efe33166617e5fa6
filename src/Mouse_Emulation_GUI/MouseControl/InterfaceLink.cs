using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using calrivex.PADAreaManage;
using calrivex.PADStruct;

namespace calrivex.MouseControl
{
    /// <summary>
    /// 投影領域情報を管理するクラス
    /// </summary>
	public class UserAreaManager
	{
        /// <summary>
        /// シートデータを管理するクラス
        /// </summary>
        private AreaManager m_PadManager = new AreaManager();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UserAreaManager()
        {
        }

        /// <summary>
        /// PADファイル情報を格納
        /// </summary>
        /// <param name="PADFilePath"></param>
        /// <returns></returns>
        public bool InitializePAD(string PADFilePath)
        {
            // The file is loaded into a fresh manager, which is swapped in only on success. A
            // failed or throwing load therefore keeps the previously loaded PAD data.
            AreaManager padManager = new AreaManager();
            try
            {
                if (padManager.Initialize(PADFilePath))
                {
                    m_PadManager = padManager;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 指定したポイントの領域を探す
        /// </summary>
        /// <param name="address">検索位置</param>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <returns></returns>
        public UserArea[] CheckUserAreas(string address, int x, int y)
        {
            // m_PadManager is assigned only non-null values in this class. Before InitializePAD
            // succeeds, queries go to the default manager created with the field.
            if (m_PadManager != null)
            {
                return m_PadManager.CheckUserAreas(address, x, y);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 指定した領域のPADファイルに記載されている座標情報を取得します
        /// </summary>
        /// <param name="address">改ページアドレス</param>
        /// <returns>指定した領域情報のUserArea(取得できなかった場合はnullを返す)</returns>
        public UserArea[] GetUserAreas(string address)
        {
            if (m_PadManager != null)
            {
                return m_PadManager.GetUserAreas(address);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// PADファイルに格納されたページ情報の配列を取得し返す
        /// </summary>
        /// <returns>PADファイルに格納されたページデータ配列</returns>
        public Page[] GetPages()
        {
            // Unlike the lookups above, these methods forward without a null check and rely on the
            // manager always being set.
            return m_PadManager.GetPages();
        }

        /// <summary>
        /// 指定された領域を含む、矩形領域を返す
        /// </summary>
        /// <param name="pageAddress">指定領域が存在するページ（0ベース）</param>
        /// <param name="userArea">指定領域名</param>
        /// <returns>指定領域の含む矩形領域</returns>
        public RectangleF GetUserAreaBounds(string pageAddress, string userArea)
        {
            return m_PadManager.GetUserAreaBounds(pageAddress, userArea);
        }

        /// <summary>
        /// 全体ズームを取得する
        /// </summary>
        /// <returns></returns>
        public float GetComZoom()
        {
            return m_PadManager.GetComZoom();
        }

        /// <summary>
        /// 全体ズームを設定する
        /// </summary>
        /// <param name="comzoom">全体ズームの値</param>
        public void SetComZoom(float comzoom)
        {
            m_PadManager.SetComZoom(comzoom); 
        }

        /// <summary>
        /// 指定ページ内にある全ての領域の矩形座標を指定された値に設定する
        /// </summary>
        /// <param name="pg">指定ページ</param>
        /// <param name="userArea">ユーザーエリア名</param>
        /// <returns>設定可否</returns>
        public bool SetAreaBoundsOfUserArea(Page pg, string userArea, float top, float left, float width, float height)
        {
            return m_PadManager.SetAreaBoundsOfUserArea(pg, userArea, top, left, width, height);
        }

        /// <summary>
        /// 指定ページにuserAreaを追加する
        /// </summary>
        /// <param name="pageAddress">指定ページ</param>
        /// <param name="userAreas">ユーザーエリアコレクション</param>
        /// <returns>処理結果</returns>
        public bool AddUserAreas(string pageAddress, List<User_area> userAreas)
        {
            return m_PadManager.AddUserAreas(pageAddress, userAreas);
        }

        /// <summary>
        /// データをPADファイルに上書き保存する
        /// </summary>
        /// <param name="padPath"></param>
        /// <returns></returns>
        public bool SavePadFile(string padPath)
        {
            return m_PadManager.SavePadFile(padPath);
        }
	}
}
