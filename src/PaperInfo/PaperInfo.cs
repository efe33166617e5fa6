using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace calrivex.PaperInfo
{
    /// <summary>
    /// コントロールパネルの用紙情報（paperinfo.xml）
    /// </summary>
    [XmlRoot("paperinfo")]
    public class paperInfo
    {
        [XmlElement("toolbar")]
        public ToolBar m_toolbar = new ToolBar();
    }

    /// <summary>
    /// ツールバー（パネのリスト）
    /// </summary>
    public class ToolBar
    {
        [XmlElement("tool")]
        public List<Tool> m_tools = new List<Tool>();
    }

    /// <summary>
    /// パネの名前と座標
    /// </summary>
    public class Tool
    {
        [XmlAttribute("name")]
        public string m_name = "";
        [XmlAttribute("x")]
        public float m_x;
        [XmlAttribute("y")]
        public float m_y;
        [XmlAttribute("width")]
        public float m_width;
        [XmlAttribute("height")]
        public float m_height;
    }

    public class paperInfoControl
    {
        /// <summary>
        /// paperinfo.xmlを読み込む
        /// </summary>
        /// <returns>読めない場合はnull</returns>
        public static paperInfo readPaperInfo(string path)
        {
            try
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(paperInfo));
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    return (paperInfo)deserializer.Deserialize(fs);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
                return null;
            }
        }
    }
}
