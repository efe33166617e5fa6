using System.Collections.Generic;
using System.Xml.Serialization;

namespace calrivex.PADStruct
{
    /// <summary>
    /// PADファイルの規格と合わせたオブジェクト
    /// </summary>
    [XmlRoot("pad")]
    public class Pad
    {
        [XmlElement("page")]
        public Page[] page = new Page[0];
    }

    /// <summary>
    /// ページ（アドレスと領域）
    /// </summary>
    public class Page
    {
        [XmlAttribute("address")]
        public string address = "";
        [XmlAttribute("name")]
        public string name = "";
        [XmlElement("drawing_area")]
        public List<User_area> drawing_area = new List<User_area>();
        [XmlElement("user_area")]
        public List<User_area> user_area = new List<User_area>();
    }

    /// <summary>
    /// 描画エリア・ユーザーエリアの矩形（PAD単位）
    /// </summary>
    public class User_area
    {
        [XmlAttribute("name")]
        public string name = "";
        [XmlAttribute("top")]
        public float top;
        [XmlAttribute("left")]
        public float left;
        [XmlAttribute("width")]
        public float width;
        [XmlAttribute("height")]
        public float height;
    }
}
