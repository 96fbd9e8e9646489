/*
 * Keeps settings in an XML document whose root holds one element per section and, under it, one
 * element per key with the value as text. Load must run before anything else: it reads Profile.xml
 * from the given folder or the working directory, remembers that folder for Save, and starts an
 * empty root when the file is absent. The typed Write and Read helpers all go through WriteString
 * and ReadString, converting numbers, dates, bools and comma-joined arrays to and from text.
 * Failures show a message box instead of throwing.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows;
using System.Globalization;

namespace 電磁的記録管理
{
	public class ProfileClass
	{
		private XmlDocument? document;
		/// <summary>
		/// Folder remembered by Load; a Save with no argument writes here, or to the bare file name
		/// while this is empty.
		/// </summary>
		string currentFolder;

		public ProfileClass()
		{
			currentFolder = "";
			document = new XmlDocument();
		}

		// 初期化とファイルの読み込み
		public bool Load(string folder = "")
		{
			XmlElement element;
			string fileFullName = "Profile.xml";
			if (folder != "")
			{
				fileFullName = Path.Combine(folder, "Profile.xml");
				currentFolder = folder;
			}

			try
			{
				document.Load(fileFullName);
			}
			catch (Exception e) when (e is FileNotFoundException || e is DirectoryNotFoundException)
			{
				// 新規作成（つくりながら、ドキュメントを作成していく）
				document.CreateComment("--");
				// Without this root, DocumentElement would be null and WriteString could not add
				// sections.
				element = document.CreateElement("root");
				document.AppendChild(element);
			}
			catch (System.Exception error)
			{
				String message1 = error.ToString();
				// The exception text is cut to 1024 characters; the caption Profile1 to Profile4
				// shows which method reported it.
				if (message1.Length > 1024) { message1 = message1.Substring(0, 1024); }
				System.Windows.MessageBox.Show(message1, "Profile1");
			}

			// True on every path, including after a reported error.
			return (true);
		}

		// 指定したファイルに保存する
		public bool Save(string folder = "")
		{
			string fileFullName = "Profile.xml";
			if (folder != "")
			{
				fileFullName = Path.Combine(folder, "Profile.xml");
			}
			else
			{
				fileFullName = Path.Combine(currentFolder, "Profile.xml");
			}

			try
			{
				document.Save(fileFullName);
			}
			catch (System.Exception error)
			{
				String message1 = error.ToString();
				if (message1.Length > 1024) { message1 = message1.Substring(0, 1024); }
				System.Windows.MessageBox.Show(message1, "Profile2");
			}

			return (true);
		}

		// 保存
		public void WriteString(string section, string key, string data)
		{
			try
			{
				XmlNode? sectionNode = document.SelectSingleNode("/root/" + section);
				if (sectionNode is null)
				{
					XmlElement newSection = document.CreateElement(section);
					document.DocumentElement.AppendChild(newSection);
					sectionNode = document.SelectSingleNode("/root/" + section);    // もう1回サーチ
				}

				// The indexer gives the first child element of that name, so with duplicates only
				// the first is read or overwritten.
				XmlElement nodeElement = sectionNode[key];
				if (nodeElement == null)
				{
					// 存在しないなら新規作成
					nodeElement = document.CreateElement(key);
					XmlNode writeKeyNode = sectionNode.AppendChild(nodeElement);

					XmlText writeData = document.CreateTextNode(data);
					writeKeyNode.AppendChild(writeData);
				}
				else
				{
					nodeElement.InnerText = data;
				}
			}
			catch (System.Exception error)
			{
				String message1 = error.ToString();
				if (message1.Length > 1024) { message1 = message1.Substring(0, 1024); }
				System.Windows.MessageBox.Show(message1, "Profile3");
			}
		}

		/// <summary>
		/// Joins with bare commas, e.g. {"a","b"} becomes "a,b"; an item that itself contains a
		/// comma reads back as two items.
		/// </summary>
		public void WriteStringArray(string section, string key, string[] data)
		{
			string data1;
			try
			{
				data1 = "";
				for (int i = 0; i < data.Length; i++)
				{
					data1 += data[i];
					if (i >= data.Length - 1) { break; }
					data1 += ",";
				}
			}
			catch
			{
				data1 = "";
			}
			WriteString(section, key, data1);
		}

		public void WriteInt(string section, string key, int data)
		{
			string data1;
			try
			{
				data1 = data.ToString();
			}
			catch
			{
				data1 = "";
			}
			WriteString(section, key, data1);
		}
		public void WriteIntArray(string section, string key, int[] data)
		{
			string data1;
			try
			{
				data1 = "";
				for (int i = 0; i < data.Length; i++)
				{
					data1 += data[i].ToString();
					if (i >= data.Length - 1) { break; }
					data1 += ",";
				}
			}
			catch
			{
				data1 = "";
			}
			WriteString(section, key, data1);
		}

		/// <summary>
		/// Keeps one rounded decimal, e.g. 12.34 is stored as 12.3 and 0.06 as 0.1.
		/// </summary>
		public void WriteDouble1(string section, string key, double data)
		{
			string data1;
			try
			{
				data1 = data.ToString("####0.0");
			}
			catch
			{
				data1 = "";
			}
			WriteString(section, key, data1);
		}

		public void WriteDate(string section, string key, DateTime day)
		{
			string data1;
			try
			{
				data1 = day.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
			}
			catch
			{
				data1 = "";
			}
			WriteString(section, key, data1);
		}

		public void WriteBool(string section, string key, bool? data)
		{
			string data1 = "0";
			if (data == true)
			{
				data1 = "1";
			}
			WriteString(section, key, data1);
		}

		// 読み込み
		public string ReadString(string section, string key, string defaultData = "")
		{
			try
			{
				XmlNode? sectionNode = document.SelectSingleNode("/root/" + section);
				if (sectionNode is null)
				{
					// キーが無い
					return (defaultData);
				}

				// A missing section or key returns the default; a key that exists but is empty
				// returns an empty string.
				XmlNode? keyNode = sectionNode[key];
				if (keyNode is null)
				{
					// データが空
					return (defaultData);
				}

				return (keyNode.InnerText);
			}
			catch (System.Exception error)
			{
				String message1 = error.ToString();
				if (message1.Length > 1024) { message1 = message1.Substring(0, 1024); }
				System.Windows.MessageBox.Show(message1, "Profile4");
			}
			return (defaultData);
		}

		public string[] ReadStringArray(string section, string key, string defaultData = "")
		{
			string data1 = ReadString(section, key, defaultData);
			string[] stemp = data1.Split(',');
			return (stemp);
		}
		/// <summary>
		/// A missing key with the empty default, or non-numeric text, makes TryParse fail and gives
		/// 0.
		/// </summary>
		public int ReadInt(string section, string key, string defaultData = "")
		{
			int data;
			int.TryParse(ReadString(section, key, defaultData), out data);
			return (data);
		}

		/// <summary>
		/// Each piece parses separately and a bad one becomes 0, e.g. "10,,x" gives {10,0,0}; an
		/// empty value gives {0} because Split returns one empty string.
		/// </summary>
		public int[] ReadIntArray(string section, string key, string defaultData = "")
		{
			int[] data = null;
			int ii;
			string data1 = ReadString(section, key, defaultData);
			string[] stemp = data1.Split(',');
			data = new int[stemp.Length];
			for (int i = 0; i < stemp.Length; i++)
			{
				int.TryParse(stemp[i], out ii);
				data[i] = ii;
			}
			return (data);
		}


		public double ReadDouble1(string section, string key, string defaultData = "0.0")
		{
			double data;
			if (!double.TryParse(ReadString(section, key, defaultData), out data))
			{
				return (0);
			}
			return (data);
		}

		public DateTime ReadDate(string section, string key, string defaultData = "")
		{
			DateTime data;
			string temp1 = ReadString(section, key, defaultData);

			try
			{
				CultureInfo culture = new CultureInfo("en-US");
				// Needs the exact yyyy/MM/dd form that WriteDate writes; a missing key with the
				// empty default, or any other text, falls back to today.
				data = DateTime.ParseExact(temp1, "yyyy/MM/dd", culture);
			}
			catch
			{
				data = DateTime.Today;
			}
			return (data);
		}

		/// <summary>
		/// The default becomes "1" or "0" for ReadString, so a missing key returns it, while any
		/// stored text other than "1" reads as false.
		/// </summary>
		public bool ReadBool(string section, string key, bool? defaultData = true)
		{
			string data1 = "0";
			if (defaultData == true)
			{
				data1 = "1";
			}

			string data = ReadString(section, key, data1);
			if (data == "1")
			{
				return (true);
			}
			else
			{
				return (false);
			}
		}





	}
}
