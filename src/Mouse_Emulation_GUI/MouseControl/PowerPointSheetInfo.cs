using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

namespace calrivex.MouseControl
{
    /// <summary>
    /// Loads PPInfo.xml, which lists PowerPoint entries by version and sheet geometry, and indexes
    /// sheets by name, direction and type.
    /// </summary>
    public class PowerPointInfo
    {
        private const string FILE_NAME = "PPInfo.xml";
        private const string XML_ELE_POWERPOINT = "powerpoint";
        private const string XML_ELE_SHEET = "sheet";

        //ToolManager.exeのバージョン情報
        private const string XML_ELE_ATR_VERSION = "version";

        //PowerPointファイル名
        private const string XML_ELE_ATR_FILENAME = "filename";

        //\(シート名)
        private const string XML_ELE_ATR_SHEETNAME = "name";
        //プロジェクター投影範囲(A4→648,486)
        private const string XML_ELE_ATR_WIDTH = "width";
        private const string XML_ELE_ATR_HEIGHT = "height";
        //パワーポイントの操作範囲(プロジェクター投影範囲-シート上位等のマージン)
        private const string XML_ELE_ATR_PPWIDTH = "ppwidth";
        private const string XML_ELE_ATR_PPHEIGHT = "ppheight";

        //投影方向(長手方向←→短手方向)
        private const string XML_ELE_ATR_DIRECTION = "direction";
        //\の種類(しろいしんかん)
        private const string XML_ELE_ATR_TYPE = "type";

        //背景画像をPowerPointで投影する際のpictureboxの中心座標と大きさ
        private const string XML_ELE_ATR_SLIDE_X = "slidecenterx";
        private const string XML_ELE_ATR_SLIDE_Y = "slidecentery";
        private const string XML_ELE_ATR_SLIDE_HEIGHT = "slideheight";

        public const string DEFAULT_SHEETNAME = "A4";
		public const int DEFAULT_SHEETDIRECTION = 1;        // 縦：1(縦) 横：0
		public const int DEFAULT_SHEETTYPE = 0;     // 初月箋：0 他：1(複数ページ)    

        private static string _filePath;
        private static PPInfomations _formInfos;

        public static string FilePath
        {
            get { return _filePath; }
        }
        public static PPInfomations FormInfos
        {
            get { return _formInfos; }
        }

        //紙シートの各表示方向にたいしてシートをマッピングするテーブル("A4_0_0.pad"など;格納シート名+投影方向+タイプを文字列化)
        private static Dictionary<string, Sheet> _sheetDic;
        public static Dictionary<string, Sheet> SheetDic
        {
            get { return _sheetDic; }
            set { _sheetDic = value; }
        }

        static PowerPointInfo()
        {
            _filePath = null;
            _sheetDic = new Dictionary<string, Sheet>();
        }
        
        //PPInfoファイルの読み込み
        public static bool PPInfoFileLoad(String strDir)
        {
            try
            {
                // FilePath is set even when the file is missing, so it reports the expected path.
                _filePath = System.IO.Path.Combine(strDir, FILE_NAME);
                if (!File.Exists(_filePath))
                {
                    return false;
                }
                
                XmlSerializer s = new XmlSerializer(typeof(PPInfomations));
                using (FileStream fs = new FileStream(_filePath, FileMode.Open))
                {
                    // _formInfos keeps the parsed content even when the checks below reject it.
                    _formInfos = (PPInfomations)s.Deserialize(fs);
                }
                
                // At least one powerpoint element and one sheet element are required.
                if (_formInfos == null || _formInfos.ppList == null ||
                    _formInfos.ppList.Count == 0 ||
                    _formInfos.sheetList == null || _formInfos.sheetList.Count == 0)
                {
                    return false;
                }

                //ローダーから読んだpadファイル-->_sheetListに登録されている情報※紙シートむけの情報
                //"紙シート名+投影方向+タイプ"を文字列化してkeyとして使用（パフォーマンス向上）
                foreach (Sheet sheet in _formInfos.sheetList)
                {
                    // Unnamed sheets stay in sheetList but are left out of SheetDic. Name "A4",
                    // direction 1, type 0 gives "A4_1_0.pad", the default sheet. _sheetDic is
                    // never cleared and Add rejects an existing key, so a repeated key makes the
                    // load return false. This applies within one file or on a second load.
                    if (!String.IsNullOrEmpty(sheet.sheetname))
                    {
                        //ex. "A4_0_0.pad" <=> "A4_方向_タイプ.pad" 
                        _sheetDic.Add(sheet.sheetname + "_" + sheet.sheetdirection + "_" + sheet.sheettype + ".pad", sheet);
                    }
                }
                
                // Fails when every sheet lacked a name.
                if (_sheetDic.Count == 0)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
                return false;
            }
            
        }

        //andromedaから得られたPowerPointのversion情報を引数にもつ、
        //setting.xmlで定義されているPowerPointを選択し返す
        public static PowerPoint getTargetPowerPoint(int ppVersion)
        {
            if (_formInfos == null ||
                _formInfos.ppList == null ||
                _formInfos.ppList.Count == 0)
            {
                return null;
            }
            
            foreach (PowerPoint ppNode in _formInfos.ppList)
            {
                // The first entry with a matching version and a file name wins. Entries without a
                // file name are ignored.
                if (!String.IsNullOrEmpty(ppNode.fileName) && ppNode.version == ppVersion)
                {
                    return ppNode;
                }
            }
            
            return null;
        }

        //アクティブシートに対応する<sheet>を返す
        public static Sheet getTargetSheet()
        {
            if (_formInfos == null ||
                _formInfos.sheetList == null ||
                _formInfos.sheetList.Count == 0)
            {
                return null;
            }
            foreach (Sheet sheetNode in _formInfos.sheetList)
            {
                // Matches the sheet PADFileInfo reports as active by name (case-sensitive),
                // direction and type. The first match wins.
                if (!String.IsNullOrEmpty(sheetNode.sheetname) &&
                        sheetNode.sheetname.Equals(PADFileInfo.ActiveSheetName)
                     && sheetNode.sheetdirection == PADFileInfo.ActiveSheetDirection
                     && sheetNode.sheettype == PADFileInfo.ActiveSheetType)
                {
                    return sheetNode;
                }
            }

            return null;
        }


        //xmlシリアライザのためのフォーマット定義
        public class PPInfomations
        {
            /// <summary>
            /// There is no wrapper element: powerpoint and sheet elements sit directly under the
            /// root, in any number.
            /// </summary>
            [XmlElement("powerpoint")]
            public List<PowerPoint> ppList = new List<PowerPoint>();
            [XmlElement("sheet")]
            public List<Sheet> sheetList = new List<Sheet>();
        }


        /// <summary>
        /// version stays -1 when the attribute is absent, so such an entry matches only a request
        /// for -1.
        /// </summary>
        public class PowerPoint
        {
            //ファイル名
            [XmlAttribute("filename")]
            public String fileName = "";

            //バージョン番号
            [XmlAttribute("version")]
            public int version = -1;
        }

        public class Sheet
        {
            //シート名
            [XmlAttribute("name")]
            public String sheetname = "";

            //シート幅
            [XmlAttribute("width")]
            public float sheetwidth;

            //シート高さ
            [XmlAttribute("height")]
            public float sheetheight;

            //シート挿入時の方向(0:横, 1:縦)
            [XmlAttribute("direction")]
            public int sheetdirection;

            //シート種類(0:初月箋, 1:複数ページ)
            [XmlAttribute("type")]
            public int sheettype;
            
            //スライド中心のx座標
            [XmlAttribute("slidecenterx")]
            public float slidecenterx;
            
            //スライド中心のy座標
            [XmlAttribute("slidecentery")]
            public float slidecentery;

            //スライドの高さ
            [XmlAttribute("slideheight")]
            public float slideheight;
        }
    }
}
