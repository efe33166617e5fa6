namespace calrivex.PADAreaManage
{
    /// <summary>
    /// ページ上の領域情報（PAD単位）
    /// </summary>
    public class UserArea
    {
        public string name;
        public float top;
        public float left;
        public float width;
        public float height;
        /// <summary>
        /// ページの先頭描画エリアからの位置
        /// </summary>
        public float correct_left;
        public float correct_top;
        /// <summary>
        /// ペン座標をずらす原点
        /// </summary>
        public float offsetDrawingAreaX;
        public float offsetDrawingAreaY;
    }
}
