using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Forms;
using System.Globalization;

namespace calrivex.MouseControl
{
	/// <summary>
	///  アプリケーションの設定を格納するクラス
	/// </summary>
	public class AppConfig
	{
		/// <summary>
		/// ウィンドウの最小サイズ(横)
		/// </summary>
		public const int WINDOW_MIN_WIDTH = 320;
		/// <summary>
		/// ウィンドウの最小サイズ(縦)
		/// </summary>
		public const int WINDOW_MIN_HEIGHT = 240;

		/// <summary>
		///  XMLファイルから読み込んだオブジェクトを保持するコンテナ
		/// </summary>
		private static List<OperateSettingFileInfo> OperateSettingFile = new List<OperateSettingFileInfo>();
		/// <summary>
		/// プリセット名をキーにXMLファイルパスを保持するDictionary
		/// </summary>
		private static Dictionary<string,string> OperateSettingFileName = new Dictionary<string, string>();

		/// <summary>
		/// Loaded presets in load order. Index 0 becomes the fallback preset when ActivePreset
		/// names none of them.
		/// </summary>
		public static List<OperateSettingFileInfo> OSettingFile
		{
			get
			{
				return OperateSettingFile;
			}
		}

		/// <summary>
		///  DefaultOperateSettingFileLoadで設定されるデフォルト
		/// </summary>
		
		public static TargetApplication DefaultTargetApplication
		{
			get
			{
				// Null until DefaultOperateSettingFileLoad succeeds. It is set only after the
				// default PAD file has also loaded.
				if (m_DefaultOpeSettingFile != null)
					return m_DefaultOpeSettingFile.m_TargetApps;
				else
					return null;
			}
		}

		/// <summary>
		/// 各プリセット名に対応したXMLファイルパスを取得できるテーブル
		/// オープン処理時に作られるテーブル
		/// </summary>
		public static Dictionary<string, string> OSettingFileName
		{
			get
			{
				return OperateSettingFileName;
			}
		}

		/// <summary>
		///	現在アクティブなプリセット名
		/// </summary>
		private static string preSet = "";
		public static string ActivePreset
		{
			get
			{
				return preSet;
			}
			set
			{
				preSet = value;
			}
		}

		/// <summary>
		///	現在アクティブなプリセットの設定ファイル
		///	ActivePresetが変わる場くらいしか変わらない。
		///	つまりセットされる切り替わる機会はActivePresetに等し
		/// </summary>
		private static OperateSettingFileInfo m_OperateSetting = new OperateSettingFileInfo();
		/// <summary>
		/// Never null. Before ChangeOperateSettingFile first succeeds, it returns a placeholder
		/// TargetApplication with one empty option, one screen area and one action area.
		/// </summary>
		public static TargetApplication ActiveOperateSettingFile
		{
			get
			{
				return m_OperateSetting.m_TargetApps;
			}
		}

		/// <summary>
		/// デフォルトコントロールのソースになるアプリケーションレベルの設定ファイル
		/// DefaultOperateSettingFileLoad時に設定される
		/// </summary>
		private static AppConfig.OperateSettingFileInfo m_DefaultOpeSettingFile = null;

		/// <summary>
		/// アクティブになるプリセットを切り替える
		/// </summary>
		/// <param name="newPreset">判定は名前で行われる</param>
        public static void ChangePreset(string newPreset)
        {
            // Only the name changes. ActiveOperateSettingFile keeps the old preset until
            // ChangeOperateSettingFile is called with this name.
            preSet = newPreset;
        }
		/// <summary>
		/// XMLファイルの読み込み
		/// </summary>
		/// <param name="XMLFiles">
		/// 読み込むXMLファイルのパス
		/// </param>
		/// <param name="basePadFile">PADファイルのパス</param>
		public static int OperateSettingFileLoad(string[] XMLFiles, string basePadFile)
		{
			// Returns 0 when presets loaded and the PAD file initialized, -2 when presets loaded
			// but InitializePAD failed, and -1 when no preset loaded or any step threw. Presets
			// added before an exception stay in the lists.
			try
			{
				foreach (string file in XMLFiles)
				{
					// Paths not ending in .xml, in any letter case, are skipped without error.
					if (Regex.IsMatch(file, @"(\.xml)$", RegexOptions.IgnoreCase))
					{
						XmlSerializer deserializer =
							new XmlSerializer(typeof(OperateSettingFileInfo));
						
						// ファイルストリームを開く
						using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
						// ストリームリーダを開く
						using (StreamReader sr = new StreamReader(fs, Encoding.GetEncoding("UTF-8")))
						{
							OperateSettingFileInfo osFile =
								(OperateSettingFileInfo)deserializer.Deserialize(sr);
							// A preset without a name cannot be selected, because presets are
							// switched by name, so the file is ignored.
							if (osFile.m_TargetApps.name == null
								|| osFile.m_TargetApps.name.Length == 0)
							{
								continue;
							}

							// プリセット名が重複していたら保存しない。（名前で切り換えているため）
							if (OperateSettingFileName.ContainsKey(osFile.m_TargetApps.name))
							{
								continue;
							}

							// プリセット名とファイル名の関係を保持するDictionaryに
							// 登録する
							OperateSettingFileName.Add(osFile.m_TargetApps.name, file);
							// The dictionary and the list grow together, so every name key has one
							// matching entry here. Nothing clears them in this method, so presets
							// from an earlier call also count as duplicates.
							OperateSettingFile.Add(osFile);
						}
					}
				}
				if (OperateSettingFile.Count == 0)
				{
					return -1;
				}

				// The current preset is kept if it is among the loaded ones. Otherwise the first
				// loaded preset is used, which exists because Count was checked above.
				if (!OSettingFileName.ContainsKey(preSet))
				{
					preSet = OSettingFile[0].m_TargetApps.name;
				}
				
				int rtnValue = 0;

				// A PAD failure does not stop activation. The preset is still applied, and the
				// caller sees -2.
				if (!PADFileInfo.InitializePAD(basePadFile))
				{
					rtnValue = -2;
				}

				// Activation always uses the default sheet (A4, direction 1, type 0), whatever
				// sheet was active before.
				ChangeOperateSettingFile(preSet, PowerPointInfo.DEFAULT_SHEETNAME,
					PowerPointInfo.DEFAULT_SHEETDIRECTION, PowerPointInfo.DEFAULT_SHEETTYPE);

				return rtnValue;
				
			}
			catch (Exception)
			{
				return -1;
			}
		}

		/// <summary>
		/// デフォルトの設定ファイルと対応するPADファイルの読み込み
		/// </summary>
		/// <param name="XMLFile"></param>
		/// <returns></returns>
		public static bool DefaultOperateSettingFileLoad(string XMLFile,
			List<string> docCameraSheet)
		{
			try
			{
				if (!Regex.IsMatch(XMLFile, @"(\.xml)$", RegexOptions.IgnoreCase))
				{
					return false;
				}
				// The default PAD file must sit beside the XML with the same name, e.g.
				// conf/default.xml pairs with conf/default.pad.
				string padFile = Path.ChangeExtension(XMLFile, ".pad");
				if (!File.Exists(padFile))
				{
					return false;
				}

				XmlSerializer deserializer =
						new XmlSerializer(typeof(OperateSettingFileInfo));
				
				// ファイルストリームを開く
				using (FileStream fs = new FileStream(XMLFile, FileMode.Open, FileAccess.Read))
				// ストリームリーダを開く
				using (StreamReader sr = new StreamReader(fs, Encoding.GetEncoding("UTF-8")))
				{
					OperateSettingFileInfo osFile =
						(OperateSettingFileInfo)deserializer.Deserialize(sr);
					if (osFile.m_TargetApps.name == null
						|| osFile.m_TargetApps.name.Length == 0)
					{
						return false;
					}

					
					// パッドファイルの読み込み
					if (!PADFileInfo.InitializeDefaultPAD(padFile))
					{
						return false;
					}

					// Assigned only after both the XML and its PAD file loaded, so a failure
					// leaves any earlier default in place.
					m_DefaultOpeSettingFile = osFile;
				}

				//各々の投影シート毎にドキュメントカメラエリアのズームを描画エリアのズームと同じに設定する
				//注）pp投影しか行わない
				//最終的にpp投影時のエリアズームの形式にしてそれをドキュメントカメラエリアのパッドファイルにセットする
				if (docCameraSheet != null && docCameraSheet.Count >0)
				{   //reserve loopしている理由はpadにドキュメントカメラエリアを追加するとコレクションが削除されたと認識されエラーになるため
					// docCameraSheet is edited in place. On return it holds only the sheets whose
					// document camera zoom was set.
					string[] sheetNameArray = new string[docCameraSheet.Count];
					docCameraSheet.CopyTo(sheetNameArray);

					foreach (string dc_sheetName in sheetNameArray)
					{
						if (!PADFileInfo.SetDocCameraAreaZoom(dc_sheetName, "drawingarea_0", "doccameraarea"))
						{
							//ドキュメントカメラエリアの登録に失敗した場合はそのシートにたいするドキュメントカメラは出来ない
							docCameraSheet.Remove(dc_sheetName);
						}
					}
				}

				return true;
			}
			catch (Exception ex)
			{
                // Any failure, including a parse error, is traced and reported as false.
                System.Diagnostics.Trace.WriteLine(ex.Message);
				return false;
			}
		}

		/// <summary>
		/// XMLファイルの変更
		/// </summary>
		/// <param name="ActiveName">アクティブにするプリセット名</param>
		/// <returns>プリセット名が見つからない場合はそのプリセット名、それ以外はnullが返る</returns>
		public static string ChangeOperateSettingFile
			(string ActiveName, string sheetName, int sheetDirection, int sheetType)
		{
			
			// The unknown name is returned so the caller can report it. On success the method
			// returns null.
			if (!OSettingFileName.ContainsKey(ActiveName))
			{
				return ActiveName;
			}
			
			for (int i = 0; i < OSettingFile.Count; i++)
			{
				if (ActiveName == OSettingFile[i].m_TargetApps.name)
				{
					//シートの設定
					PADFileInfo.setActiveSheet(sheetName, sheetDirection, sheetType);

					// The sheet is set before the preset switches. Both happen only when the name
					// is found.
					preSet = OSettingFile[i].m_TargetApps.name;
					m_OperateSetting = OSettingFile[i];
					break;
				}
			}

			return null;
		}

		/// <summary>
		/// アクティブなプリセットのマージン調整値を取得
		/// </summary>
		/// <returns>
		/// アクティブなプリセットにスクリーンエリアが定義されていなかったりすると
		/// nullが返る
		/// </returns>
		public static float[] getScreenAreaMargin()
		{
			
			// Returns the first Margin option that parses to four invariant-culture floats and
			// fits the primary screen. Malformed or oversized values are skipped rather than
			// reported.
			foreach (ScreenArea sArea in ActiveOperateSettingFile.m_ScreenAreas)
			{
				if (sArea.m_Options != null)
				{
					foreach (Option option in sArea.m_Options)
					{
						if (option.optionName.Equals("Margin", StringComparison.OrdinalIgnoreCase)
							&& !string.IsNullOrEmpty(option.optionValue))
						{
							string[] vals = option.optionValue.Split(new Char[] { ',' });
							if (vals.Length == 4)
							{
								float[] values = new float[4];

								// The order is top,left,right,bottom, as written by
								// setScreenAreaMargin. Each pair must be strictly smaller than the
								// screen: on a 1080-pixel-high screen, top 500 plus bottom 580
								// equals 1080 and is rejected.
								if (TryParseFloat(vals[0], out values[0])
									&& TryParseFloat(vals[1], out values[1])
									&& TryParseFloat(vals[2], out values[2])
									&& TryParseFloat(vals[3], out values[3])
									)
								{
									//パワーポイントの操作範囲が投影範囲を超過しないかチェック
									if (values[0] + values[3] < Screen.PrimaryScreen.Bounds.Height)
									{
										if (values[1] + values[2] < Screen.PrimaryScreen.Bounds.Width)
										{
											return values;
										}
									}

									
								}
							}
						}
					}
				}
			}
			return null;
		}

	    /// <summary>
        /// 数値の文字列をパーズします（CultureInfo.InvariantCultureの小数点が使われます)
        /// </summary>
        /// <param name="src"></param>
        /// <param name="dest"></param>
        /// <returns></returns>
        private static bool TryParseFloat(string src, out float dest)
        {
            // The invariant culture keeps "1.5" parsing the same on systems whose decimal
            // separator is a comma.
            return float.TryParse(src, NumberStyles.Float, CultureInfo.InvariantCulture, out dest);
        }

		/// <summary>
		/// 全てのポインタースクリーンエリアのマージンを設定する
		/// </summary>
		/// <param name="top"></param>
		/// <param name="left"></param>
		/// <param name="bottom"></param>
		/// <param name="right"></param>
		public static void setScreenAreaMargin(float top, float left, float bottom, float right)
		{
			// Written as top,left,right,bottom, not in parameter order, because
			// getScreenAreaMargin reads that order. The invariant culture keeps the commas
			// unambiguous: 10.5 is never written as 10,5.
			string margin = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", top, left, right, bottom);
			foreach (ScreenArea sArea in ActiveOperateSettingFile.m_ScreenAreas)
			{
				bool hasMargin = false;
				List<Option> optlist = new List<Option>();
				if (sArea.m_Options != null)
				{
					foreach (Option option in sArea.m_Options)
					{
						optlist.Add(option);
						// Every Margin option is updated in place, so an existing array keeps its
						// other options.
						if (option.optionName.Equals("Margin", StringComparison.OrdinalIgnoreCase))
						{
							option.optionValue = margin;
							hasMargin = true;
						}
					}
				}
				// The array is replaced only when no Margin existed. With null options, the new
				// array holds just Margin.
				if (!hasMargin)
				{
					Option optionNew = new Option();
					optionNew.optionName = "Margin";
					optionNew.optionValue = margin;
					optlist.Add(optionNew);
					sArea.m_Options = optlist.ToArray();
				}
			}
		}

		/// <summary>
		/// xmlファイルの規格と合わせたオブジェクト
		/// </summary>
		[XmlRoot("mouse_emulation")]
		public class OperateSettingFileInfo
		{
			[XmlAttribute("version")]
			public string m_Version = "1.0";
			[XmlElement("settings")]
			public TargetApplication m_TargetApps = new TargetApplication();
		}
		/// <summary>
		/// xmlファイルの規格と合わせたオブジェクト
		/// </summary>
		public class TargetApplication
		{
			[XmlAttribute("name")]
			public string name = "";
			[XmlAttribute("apppath")]
			public string apppath = "";
			[XmlElement("option")]
			public Option[] m_Options = new Option[] {
				new Option()
			};
			[XmlElement("screen_area")]
			public ScreenArea[] m_ScreenAreas = new ScreenArea[] {
				new ScreenArea()
			};
			[XmlElement("action_area")]
			public ActionArea[] m_ActionAreas = new ActionArea[] {
				new ActionArea()
			};
		}
		/// <summary>
		/// xmlファイルの規格と合わせたオブジェクト
		/// </summary>
		public class ScreenArea
		{
			[XmlAttribute("name")]
			public string screenName
			{
				get { return m_name; }
				set { m_name = value; }
			}
			[XmlElement("option")]
			public Option[] m_Options = new Option[] {
				new Option()
			};

			//---------------------インナー----------------------------
			private string m_name = "";
		}
		/// <summary>
		/// xmlファイルの規格と合わせたオブジェクト
		/// </summary>
		public class ActionArea
		{
			[XmlAttribute("name")]
			public string actionName
			{
				get { return m_name; }
				set { m_name = value; }
			}

			/// <summary>
			/// アクションエリアの描画とイベント実行のタイミング指定
			/// BEFORE = IsRendering確定後
			/// AFTER = Paint処理後
			/// </summary>
			[XmlAttribute("timing")]
			public string actionTiming
			{
				get
				{
					// An unset or empty timing reads as AFTER, so serializing writes AFTER even
					// when the file omitted it.
					if (m_timing == null || m_timing.Length == 0)
					{
						return "AFTER";
					}
					else
					{
						return m_timing;
					}
				}
				set
				{
					m_timing = value;
				}
			}
			[XmlElement("event")]
			public Event[] m_Events = new Event[] {
				new Event(),
				new Event()
			};


			//--------------------インナー-------------------------------
			private string m_name = "";
			private string m_timing = "";
		}
		/// <summary>
		/// xmlファイルの規格と合わせたオブジェクト
		/// </summary>
		public class Event
		{
			[XmlAttribute("index")]
			public int eventIndex
			{
				get { return m_index; }
				set { m_index = value; }
			}
			[XmlAttribute("condition")]
			public string eventCondition
			{
				get { return m_condition; }
				set { m_condition = value; }
			}
			[XmlAttribute("name")]
			public string eventName
			{
				get { return m_name; }
				set { m_name = value; }
			}
			[XmlAttribute("value")]
			public string eventValue
			{
				get { return m_value; }
				set { m_value = value; }
			}
			//-----------------インナー-------------------------
			private int m_index;
			private string m_condition = "";
			private string m_name = "";
			private string m_value = "";
		}
		/// <summary>
		/// xmlファイルの規格と合わせたオブジェクト
		/// </summary>
		public class Option
		{
			/// <summary>
			/// 名前
			/// </summary>
			[XmlAttribute("name")]
			public string optionName
			{
				get { return m_name; }
				set { m_name = value; }
			}
			[XmlAttribute("value")]
			public string optionValue
			{
				get { return m_value; }
				set { m_value = value; }
			}
			private string m_name = "";
			private string m_value = "";
		}
    }
}
