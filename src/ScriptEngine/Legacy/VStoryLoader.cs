/*
 * Reads and writes a container of one leading byte, a 4-byte big-endian length, and the binary XML
 * block. Resource records follow until the data ends, each a 4-byte big-endian size, a 10-byte
 * name field and the data. A version setter must run first so that Xml exists with the right tag
 * table. Load decodes the XML into Xml, collects resources into the shared dictionary and maps the
 * XML onto a VStory with XPath. Load(VStory) goes the other way, filling Xml and Resources so that
 * Save can pack both. Charset is used for XML text and resource names alike.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;

namespace ScriptEngine.Legacy
{
	/// <summary>
	/// vapl データを読み込んで再生可能なものにする
	/// </summary>
	public class VStoryLoader
	{
		/// <remarks>
		/// Vaplが対応している文字コード
		/// </remarks>
		public const string UTF8 = "utf-8";
		public const string UTF16 = "utf-16";
		public const string SJIS = "shift_jis";

		/// <summary>
		/// Stays UTF-8 until SetCharset succeeds.
		/// </summary>
		Encoding Charset = Encoding.UTF8;

		Log _Log = Log.Singleton();
		TinyBinaryXml Xml;

		Dictionary<string, VStory.Resource> Resources = new Dictionary<string, VStory.Resource>();

		public TinyBinaryXml GetXml()
		{
			return Xml;
		}

		public void SetCharset(string charset)
		{
			try
			{
				// An unknown encoding name makes GetEncoding throw; the error is logged and the
				// previous Charset is kept.
				this.Charset = Encoding.GetEncoding(charset);
			}
			catch (Exception ex)
			{
				_Log.Error = "VStoryLoader.SetCharset(): " + ex.Message;
			}
		}

		public void SetVersion23()
		{
			if (Xml == null)
			{
				Xml = new TinyBinaryXml(TinyBinaryXml.VaplVer.VER_23);
				// Only the VER_23 path creates a "game" root here. It is left open on the stack,
				// so elements read later are appended under it.
				Xml.CreateRootNode();

			}
			else
			{
				// An existing document is kept and only its tag table is rebuilt.
				Xml.BuildTokens(TinyBinaryXml.VaplVer.VER_23);
			}
		}

		public void SetVersion30()
		{
			if (Xml == null)
			{
				Xml = new TinyBinaryXml(TinyBinaryXml.VaplVer.VER_30);
			}
			else
			{
				Xml.BuildTokens(TinyBinaryXml.VaplVer.VER_30);
			}
		}

		public void Clear()
		{
			if (Xml != null)
			{
				Xml.ClearNodes();
				// Xml is null afterwards, so a version setter must be called again before Load, or
				// RetrieveBinaryXml throws.
				Xml = null;
			}
		}


		public VStory Load(byte[] bytes)
		{
			var reader = new ByteReader(bytes);
			VStory result = null;
			// Each load starts a fresh resource map.
			Resources = new Dictionary<string, VStory.Resource>();
			try
			{
				// The leading byte is skipped unread; Save writes 1 there.
				reader.ReadByte();
				this.RetrieveBinaryXml(reader);
				while (this.RetrieveResource(reader)) ;
				result = this.ToVaplData();
			}
			catch (Exception ex)
			{
				// Any failure, such as a short buffer, an unset version or duplicate sheet or text
				// numbers, is logged, and the method returns null.
				_Log.Error = "Load(): " + ex.Message + ex.StackTrace;
			}
			return result;
		}

		public VStory Load(string path)
		{
			if (!File.Exists(path))
			{
				// A missing file gives null without logging.
				return null;
			}

			var fs = new FileStream(path, FileMode.Open);
			var buff = new byte[fs.Length];
			fs.Read(buff, 0, (int)fs.Length);
			fs.Close();

			return this.Load(buff);
		}

		/// <summary>
		/// ストーリーデータをlegacyのものに変換する
		/// </summary>
		public bool Load(VStory story)
		{
			// Copies the dictionary so that later changes to story.Resources do not change what
			// Save writes; the Resource objects themselves are shared.
			Resources = story.Resources != null
				? new Dictionary<string, VStory.Resource>(story.Resources)
				: new Dictionary<string, VStory.Resource>();
			// Requires Xml to exist; reuses its root element or creates "game".
			var game = Xml.DocumentElement ?? this.AppendChildElement(Xml, "game", null);

			this.AppendChildElement(game, "game_id", story.GameId.ToString());
			this.AppendChildElement(game, "app_name", story.AppName.ToString());
			this.AppendChildElement(game, "today_play_max", story.PlayMax.ToString());

			foreach (var view in story.ViewNames)
			{
				this.AppendChildElement(game, "view_name", view);
			}

			this.AppendChildElement(game, "textImage", story.TextImage);

			// Slot letters; choices past the eighth are not written.
			var neme = "a b c d e f g h".Split(' ');
			var scenarios = this.AppendChildElement(game, "scenarios", null);
			foreach (var sheet in story.Sheets.Values)
			{
				var scenario = this.AppendChildElement(scenarios, "scenario", null);
				this.AppendChildElement(scenario, "scenario_no", sheet.No.ToString());
				this.AppendChildElement(scenario, "next_no", sheet.NextNo.ToString());

				if (sheet.Selector != null)
				{
					this.AppendChildElement(scenario, "select_begin_id", sheet.Selector.BeginNo.ToString());
					for (var index = 0; index < sheet.Selector.Choices.Count && index < neme.Length; index++)
					{
						var c = sheet.Selector.Choices[index];
						var n = neme[index];
						this.AppendChildElement(scenario, "select_" + n, c.Text);
						this.AppendChildElement(scenario, "select_" + n + "_point", c.Point.ToString());
						this.AppendChildElement(scenario, "select_" + n + "_id", c.NextTextNo.ToString());
					}
				}


				var texts = this.AppendChildElement(scenario, "texts", null);
				foreach (var text in sheet.Texts.Values)
				{
					var text_node = this.AppendChildElement(texts, "text", null);
					this.AppendChildElement(text_node, "text_no", text.No.ToString());
					// A null value gives an empty element, which WriteBytes omits when packing.
					// The accessory tags exist only in LOCAL_TOKENS_30, so under VER_23 they are
					// dropped as well.
					this.AppendChildElement(text_node, "text_backImg", text.BackImg);

					this.AppendChildElement(text_node, "text_charImgL", text.CharImgLeft);
					this.AppendChildElement(text_node, "text_charImgR", text.CharImgRight);

					this.AppendChildElement(text_node, "text_accessory_1", text.AccessoryImg1);
					this.AppendChildElement(text_node, "text_accessory_2", text.AccessoryImg2);

					this.AppendChildElement(text_node, "text_voice", text.Voice);
					if (text.IsEnd)
					{
						this.AppendChildElement(text_node, "text_end", "YES");
					}
					if (text.Mode != VStory.Text.ModeType.None)
					{
						this.AppendChildElement(text_node, "text_mode", text.ToModeString());
					}

					if (text.Blind != VStory.Text.EffectType.None)
					{
						this.AppendChildElement(text_node, "text_blind", text.ToBlindString());
					}
					if (text.IsDeviceVibrating)
					{
						this.AppendChildElement(text_node, "text_device_vive", "YES");
					}
					if (text.IsCharacterVibrating)
					{
						this.AppendChildElement(text_node, "text_char_vive", "YES"); // 文字１つづつ左右に振動エフェクト
					}
					if (text.IsTextVibrating)
					{
						this.AppendChildElement(text_node, "text_str_vive", "YES"); // 文字列全体を左右に振動エフェクト
					}

					if (text.Scroll != VStory.Text.ScrollType.None)
					{
						this.AppendChildElement(text_node, "text_scroll", text.ToScrollString());
					}
					if (text.IsFlash)
					{
						this.AppendChildElement(text_node, "text_flash", "YES"); // 点滅エフェクト
					}

					if (text.FontSize != VStory.Text.Size.None)
					{
						this.AppendChildElement(text_node, "text_size", text.ToFontSizeString());
					}

					// Example: Lines ["A", "B"] become "A[NEXT]B[NEXT]", which ToVaplData splits
					// back into ["A", "B"].
					this.AppendChildElement(text_node, "text_text", string.Join("[NEXT]", text.Lines) + "[NEXT]");
				}
			}

			return false;
		}

		private XmlNode AppendChildElement(XmlNode parent, string name, string value)
		{
			XmlNode node = Xml.CreateElement(name);
			parent.AppendChild(node);

			// Null leaves the element without a text child.
			if (value != null)
			{
				node.InnerText = value;
			}
			return node;
		}

		public bool Save(string path)
		{
			try
			{
				var dir = Path.GetDirectoryName(path);
				// Creates the parent folder when the path has one; a bare file name is written to
				// the current directory.
				if (!string.IsNullOrEmpty(dir))
				{
					Directory.CreateDirectory(dir);
				}

				var writer = new ByteWriter(
					Charset,
					new BinaryWriter(File.Open(path, FileMode.Create)));

				// Leading byte that Load skips.
				writer.WriteByte(1);

				this.PackBinaryXml(writer);
				this.PackResources(writer);

				writer.Close();
			}
			catch (Exception ex)
			{
				// Any I/O or packing failure is logged and reported as false.
				_Log.Error = "Save(): " + ex.Message + "\n" + ex.StackTrace;
				return false;
			}
			return true;
		}

		public void SaveXml(string path)
		{
			if (Xml == null)
			{
				return;
			}
			// Writes the textual XML, not the binary format.
			Xml.Save(path);
		}


		private XmlDocument RetrieveBinaryXml(ByteReader reader)
		{
			if (Xml == null)
			{
				// Thrown before any bytes are read; Load catches it and returns null.
				throw new Exception("Not SET Vapl XML Version");
			}

			// The size is big-endian, and the XML block is exactly this many bytes.
			var size = reader.ReadInt();
			var source = reader.Read(size);

			Xml.LoadBinaryXml(Charset, source);

			return Xml;
		}

		private bool RetrieveResource(ByteReader reader)
		{
			if (reader.IsEnd())
			{
				return false;
			}

			var size = reader.ReadInt();
			var name = reader.Read(10);
			var data = reader.Read(size);

			var res = new VStory.Resource();
			// The name field is fixed at 10 bytes; trimming removes the NUL padding that
			// WriteString adds.
			res.Name = Charset.GetString(name).TrimEnd('\0');
			res.Data = data;
			// Example: "bg01.png" gives Ext "png"; a name without an extension gives "".
			res.Ext = Path.GetExtension(res.Name).TrimStart('.');

			// For duplicate names the first record wins.
			if (!Resources.ContainsKey(res.Name))
			{
				Resources.Add(res.Name, res);
			}
			return true;
		}

		private VStory ToVaplData()
		{
			var story = new VStory();
			story.Resources = Resources;
			// These absolute paths match only when game is the document's root element.
			story.GameId = this.ParseInt(Xml, "/game/game_id");
			story.GameName = this.ParseString(Xml, "/game/game_name");
			story.AppName = this.ParseInt(Xml, "/game/app_name");
			story.PlayMax = this.ParseInt(Xml, "/game/today_play_max");

			story.ViewNames = this.ParseStrings(Xml, "/game/view_name");

			// "//scenario" finds scenario elements at any depth.
			var item = Xml.SelectNodes("//scenario");
			foreach (XmlNode i in item)
			{
				var sheet = new VStory.Sheet();
				sheet.No = this.ParseInt(i, "scenario_no");
				sheet.NextNo = this.ParseInt(i, "next_no");

				var textItems = i.SelectNodes("texts/text");
				foreach (XmlNode text_i in textItems)
				{
					var text = new VStory.Text();

					text.No = this.ParseInt(text_i, "text_no");
					text.BackImg = this.ParseString(text_i, "text_backImg");

					text.CharImgLeft = this.ParseString(text_i, "text_charImgL");
					text.CharImgRight = this.ParseString(text_i, "text_charImgR");

					text.AccessoryImg1 = this.ParseString(text_i, "text_accessory_1");
					text.AccessoryImg2 = this.ParseString(text_i, "text_accessory_2");

					text.Voice = this.ParseString(text_i, "text_voice");
					var lines = this.ParseString(text_i, "text_text");
					// Line breaks inside text_text are removed before splitting, and
					// RemoveEmptyEntries drops empty pages such as the one after the trailing
					// "[NEXT]". A text without text_text makes ParseString return null, so Replace
					// throws and Load returns null.
					lines = lines.Replace("\n", "");
					text.Lines = lines.Split(new string[] { "[NEXT]" }, StringSplitOptions.RemoveEmptyEntries);

					text.IsEnd = "YES" == this.ParseString(text_i, "text_end"); // このシナリオの終了を意味する。
					text.ParseMode(this.ParseString(text_i, "text_mode")); // FullScreen のみ

					text.ParseBlind(this.ParseString(text_i, "text_blind")); // IN / OUT フェードイン、フェードアウトエフェクト
					text.IsDeviceVibrating = "YES" == this.ParseString(text_i, "text_device_vive"); // デバイス振動エフェクト
					text.IsCharacterVibrating = "YES" == this.ParseString(text_i, "text_char_vive"); // 文字１つづつ左右に振動エフェクト
					text.IsTextVibrating = "YES" == this.ParseString(text_i, "text_str_vive"); // 文字列全体を左右に振動エフェクト
					text.ParseScroll(this.ParseString(text_i, "text_scroll")); // B-T / T-B / L-R / R-L 文字列のアニメーション方向
					text.IsFlash = "YES" == this.ParseString(text_i, "text_flash"); // 点滅エフェクト

					text.ParseFontSize(this.ParseString(text_i, "text_size")); // BIG
					// A duplicate text_no within a sheet makes Add throw, which fails the whole
					// Load.
					sheet.Texts.Add(text.No, text);
				}

				var selector = new VStory.Selector();
				foreach (var key in "a b c d e f g h".Split(' '))
				{
					var choice = new VStory.Choice();

					choice.NextTextNo = this.ParseInt(i, "select_" + key + "_id");
					// A select_X_id that is missing, 0 or non-numeric marks the slot as empty.
					if (choice.NextTextNo == 0)
					{
						// nothing.
					}
					else
					{
						choice.NextSheetNo = this.ParseInt(i, "select_" + key + "_next_no");
						if (choice.NextSheetNo == 0)
						{
							// Example: select_b_id 5 with no select_b_next_no, on a sheet whose
							// next_no is 3, gives NextSheetNo 3.
							choice.NextSheetNo = sheet.NextNo;
						}
						choice.Text = this.ParseString(i, "select_" + key);
						choice.Point = this.ParseInt(i, "select_" + key + "_point");
						selector.Choices.Add(choice);
					}
				}
				selector.BeginNo = this.ParseInt(i, "select_begin_id");
				// A sheet without any choice keeps Selector null.
				if (selector.Choices.Count > 0)
				{
					sheet.Selector = selector;
				}
				story.Sheets.Add(sheet.No, sheet);
			}
			return story;
		}

		private int ParseInt(XmlNode node, string xpath)
		{
			try
			{
				var item = node.SelectNodes(xpath);
				if (item.Count == 0)
				{
					// Missing nodes and parse errors both give 0, so callers cannot tell 0 from
					// absent.
					return 0;
				}
				return int.Parse(item[0].InnerText);
			}
			catch
			{
				return 0;
			}
		}
		private string ParseString(XmlNode node, string xpath)
		{
			try
			{
				var item = node.SelectNodes(xpath);
				if (item.Count == 0)
				{
					// A missing node gives null; only the first match's text is used.
					return null;
				}
				return item[0].InnerText;
			}
			catch
			{
				return null;
			}
		}
		private List<string> ParseStrings(XmlNode node, string xpath)
		{
			var result = new List<string>();
			try
			{
				var item = node.SelectNodes(xpath);
				foreach (XmlNode i in item)
				{
					// Collects every match in document order; an XPath error returns what was
					// gathered so far.
					result.Add(i.InnerText);
				}
				return result;
			}
			catch
			{
				return result;
			}
		}


		/// <summary>
		/// XMLをダイレクトにバイナリ化する
		/// vaplのときもシナリオデータのときも
		/// </summary>
		private bool PackBinaryXml(ByteWriter writer)
		{
			if (Xml == null)
			{
				return false;
			}

			// Uses the current Charset and tag table; elements unknown to the table are left out.
			var bytes = this.Xml.WriteBinaryXml(this.Charset).ToArray();
			// The length prefix matches what RetrieveBinaryXml reads back.
			writer.WriteInt(bytes.Length);
			writer.WriteBytes(bytes);
			return true;
		}

		private bool PackResources(ByteWriter writer)
		{
			foreach (var item in Resources.Values)
			{
				writer.WriteInt(item.Data.Length);
				// Names are cut or zero-padded to 10 encoded bytes; "background.png" (14 bytes in
				// UTF-8) is stored as "background".
				writer.WriteString(item.Name, 10);
				writer.WriteBytes(item.Data);
			}
			return true;
		}

		class ByteReader
		{
			public byte[] Bytes;
			/// <summary>
			/// Position of the next unread byte; every read advances it.
			/// </summary>
			public long Offset;
			public long Length
			{
				get
				{
					if (Bytes == null)
					{
						return 0;
					}
					return Bytes.Length;
				}
			}
			public ByteReader(byte[] bytes)
			{
				this.Bytes = bytes;
			}
			public bool IsEnd()
			{
				return this.Offset >= this.Length;
			}
			public byte ReadByte()
			{
				return Bytes[Offset++];
			}
			public int ReadInt()
			{
				var buff = new byte[4];
				// Array.Copy throws when fewer than four bytes remain.
				Array.Copy(Bytes, Offset, buff, 0, 4);
				Offset += 4;
				// Reversing makes the value big-endian on a little-endian host: bytes 00 00 01 00
				// read as 256.
				Array.Reverse(buff);
				return BitConverter.ToInt32(buff, 0);
			}
			public byte[] Read(int size)
			{
				var buff = new byte[size];
				Array.Copy(Bytes, Offset, buff, 0, size);
				Offset += size;
				return buff;
			}
		}

		/// <summary>
		/// VaplFile書き出しのときぐらいしか使わないので、Writerで何とかする
		/// </summary>
		public class ByteWriter
		{
			private BinaryWriter _Writer;
			private Encoding _Charset;
			public ByteWriter(Encoding charset, BinaryWriter writer)
			{
				this._Charset = charset;
				this._Writer = writer;
			}
			public void Close()
			{
				if (_Writer != null)
				{
					_Writer.Close();
				}
				// Nulling the writer makes a second Close a no-op.
				_Writer = null;
			}
			public void WriteByte(byte b)
			{
				_Writer.Write(b);
			}
			public void WriteInt(int value)
			{
				var buff = BitConverter.GetBytes(value);
				// Mirror of ReadInt: 256 is written as 00 00 01 00 on a little-endian host.
				Array.Reverse(buff);
				_Writer.Write(buff);
			}
			public void WriteString(string value, int size)
			{
				var buff = new byte[size];
				var str_buff = _Charset.GetBytes(value);
				// Copies at most size bytes, and the remaining bytes stay 0.
				Array.Copy(str_buff, buff, (buff.Length > str_buff.Length) ? str_buff.Length : buff.Length);
				_Writer.Write(buff);
			}
			public void WriteBytes(byte[] bytes)
			{
				_Writer.Write(bytes);
			}
		}
	}
}
