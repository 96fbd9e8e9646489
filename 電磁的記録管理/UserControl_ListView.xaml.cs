/*
 * Lists the records of the dataClass table from the SQLite database in a GridView and lets the
 * user sort, filter, open and add files. Header clicks change sortType, and SetSearch builds a
 * filter in SelectCommand and selectArgs; both then call ListUpdate, which assembles the query and
 * replaces the list's items. Row buttons, double clicks, menu items and drops pass work to the
 * owning MainWindow or to AppOpen. Column widths round-trip as nine comma-separated values through
 * GetHeaderSize and SetHeaderSize.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.IO.Packaging;
using SQLite;

namespace 電磁的記録管理
{
	/// <summary>
	/// UserControl_ListView.xaml の相互作用ロジック
	/// </summary>
	public partial class UserControl_ListView : UserControl
	{
		/// <summary>
		/// Must be set before any click, menu or drop handler runs, as they all call into it.
		/// </summary>
		public MainWindow mainWindow;
		/// <summary>
		/// The tens digit picks the column (0 idno, 1 price, 2 date1, 3 filename), and the units
		/// digit picks the direction (0 descending, 1 ascending).
		/// </summary>
		public int sortType = 0;
		public int searchMode = 0;
		public string SelectCommand = "";
		/// <summary>
		/// Values for the ? placeholders in SelectCommand, in placeholder order.
		/// </summary>
		private List<object> selectArgs = new List<object>();

		public UserControl_ListView()
		{
			InitializeComponent();
		}
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			if (App.portable != 0)
			{
				contextMenu.Items.Remove(menu1);
				contextMenu.Items.Remove(menu2);
			}
		}

		// リストヘッダがクリックされた
		private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e)
		{
			if (e.OriginalSource is GridViewColumnHeader)
			{
				GridViewColumn column = (e.OriginalSource as GridViewColumnHeader).Column;

				// 文字だけじゃなく、キャンバスを配置したときの対策
				if (column != null)
				{
					// 単純
					String txt2 = column.Header.ToString();

					// Headers match by contained text. Clicking the current column flips the
					// direction, and another column starts descending, e.g. 10, then 金額 gives 11,
					// then 取引日 gives 20; an unmatched header reloads with the old order.
					if (txt2.IndexOf("識別番号") >= 0)
					{
						if (sortType == 0)
						{
							sortType = 1;
						}
						else
						{
							sortType = 0;
						}
					}
					else if (txt2.IndexOf("金額") >= 0)
					{
						if (sortType == 10)
						{
							sortType = 11;
						}
						else
						{
							sortType = 10;
						}
					}
					else if (txt2.IndexOf("取引日") >= 0)
					{
						if (sortType == 20)
						{
							sortType = 21;
						}
						else
						{
							sortType = 20;
						}
					}
					else if (txt2.IndexOf("電磁的記録名") >= 0)
					{
						if (sortType == 30)
						{
							sortType = 31;
						}
						else
						{
							sortType = 30;
						}
					}
					ListUpdate();
				}
			}
		}

		// リストダブルクリック
		private void listView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (listView.SelectedIndex == -1)
			{
				return;
			}
			mainWindow.button4_Click(null, null);
		}

		// 実行ボタンがクリックされた
		private void button99_Click(object sender, RoutedEventArgs e)
		{
			// Climbs from the clicked button to its row and selects it, so the row acted on is the
			// one shown as selected.
			ListViewItem? item = FindAncestor<ListViewItem>((DependencyObject)e.OriginalSource);
			dataClass data = item.Content as dataClass;
			listView.SelectedItem = data;

			if (data.filename is null)
			{
				MessageBox.Show(data.filename + " \n　電磁的記録が見つかりませんでした。", "開く", MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}

			// 開く
			AppOpen(System.IO.Path.Combine(App.folder, data.filename));
		}

		/// <summary>
		/// Tests the start element first, then each visual parent, and returns null at the root.
		/// </summary>
		private static T? FindAncestor<T>(DependencyObject current) where T : DependencyObject
		{
			do
			{
				if (current is T)
				{
					return (T)current;
				}
				current = VisualTreeHelper.GetParent(current);
			}
			while (current != null);
			return null;
		}

		/// <summary>
		/// Joins a condition for each non-empty argument with AND. Category, comment and file-name
		/// values go in as placeholders, with % around d8 and d9 for a contains match, while the
		/// price and date bounds are written into the text. Example: d1="A", d4="1000" gives "
		/// Where  item1=? AND  price &gt;= 1000 " with args {"A"}.
		/// </summary>
		public void SetSearch(string d1, string d2, string d3, string d4, string d5, string d6, string d7, string d8, string d9)
		{
			searchMode = 1;
			string temp = "";
			List<object> args = new List<object>();
			if (d1 != "")
			{
				temp = " item1=? ";
				args.Add(d1);
			}
			if (d2 != "")
			{
				if (temp.Length > 0)
				{
					temp += "AND ";
				}
				temp += " item2=? ";
				args.Add(d2);
			}
			if (d3 != "")
			{
				if (temp.Length > 0)
				{
					temp += "AND ";
				}
				temp += " item3=? ";
				args.Add(d3);
			}
			if (d4 != "")
			{
				if (temp.Length > 0)
				{
					temp += "AND ";
				}
				temp += " price >= " + d4 + " ";
			}
			if (d5 != "")
			{
				if (temp.Length > 0)
				{
					temp += "AND ";
				}
				temp += " price <= " + d5 + " ";
			}
			if (d6 != "")
			{
				if (temp.Length > 0)
				{
					temp += "AND ";
				}
				temp += " date1 >= " + d6 + " ";
			}
			if (d7 != "")
			{
				if (temp.Length > 0)
				{
					temp += "AND ";
				}
				temp += " date1 <= " + d7 + " ";
			}
			if (d8 != "")
			{
				if (temp.Length > 0)
				{
					temp += "AND ";
				}
				temp += " comments like ? ";
				args.Add("%" + d8 + "%");
			}
			if (d9 != "")
			{
				if (temp.Length > 0)
				{
					temp += "AND ";
				}
				temp += " filename like ? ";
				args.Add("%" + d9 + "%");
			}

			// With all arguments empty no clause is added, so every row is listed.
			if (temp.Length > 0)
			{
				temp = " Where " + temp;
			}

			SelectCommand = temp;
			selectArgs = args;
			ListUpdate();
		}

		// ListViewのデータをデータベースから取得しなおして更新して、画面に反映する
		public void ListUpdate()
		{
			Cursor cKeep = this.Cursor;
			try
			{
				this.Cursor = Cursors.Wait;
				using (var conn = new SQLiteConnection(App.DatabaseFullName))
				{
					// Creates the table if needed so that the select works on a new database.
					conn.CreateTable<dataClass>();
					string sel = @"select * from dataClass";
					object[] args = new object[0];
					if (searchMode == 1)
					{
						sel += SelectCommand;
						args = selectArgs.ToArray();
					}

					if (sortType == 0)
					{
						sel += " ORDER BY idno DESC";
					}
					else if (sortType == 1)
					{
						sel += " ORDER BY idno ASC";
					}
					else if (sortType == 10)
					{
						sel += " ORDER BY price DESC";
					}
					else if (sortType == 11)
					{
						sel += " ORDER BY price ASC";
					}
					else if (sortType == 20)
					{
						sel += " ORDER BY date1 DESC";
					}
					else if (sortType == 21)
					{
						sel += " ORDER BY date1 ASC";
					}
					else if (sortType == 30)
					{
						sel += " ORDER BY filename DESC";
					}
					else if (sortType == 31)
					{
						sel += " ORDER BY filename ASC";
					}

					var data = conn.Query<dataClass>(sel, args).ToList();
					listView.ItemsSource = data;
				}
			}
			catch (Exception error)
			{
				// On failure the earlier items stay in the list, and the cursor is restored before
				// returning.
				MessageBox.Show("索引簿の検索に失敗しました。\n\n" + error.Message, "リスト", MessageBoxButton.OK, MessageBoxImage.Hand);
				this.Cursor = cKeep;
				return;
			}
			listView.Items.Refresh();
			this.Cursor = cKeep;
		}

		public void SetHeaderSize(string hdr)
		{
			GridView myGridView = this.listView.View as GridView;

			// Applies only a list of exactly nine widths, as GetHeaderSize writes; other counts
			// are ignored, and an unparseable entry sets that column's width to 0.
			if (hdr == "") { return; }

			string[] list = hdr.Split(',');
			int n = list.Length;

			if (n == 9)
			{
				for (int i = 0; i < 9; i++)
				{
					double ii;
					double.TryParse(list[i], out ii);
					myGridView.Columns[i].Width = ii;
				}
			}
		}
		public string GetHeaderSize()
		{
			GridView myGridView = this.listView.View as GridView;
			string temp = "";

			for (int i = 0; i < 9; i++)
			{
				double ii = myGridView.Columns[i].ActualWidth;
				// One decimal per width, e.g. 120 becomes "120.0", comma-separated with none after
				// the ninth.
				temp += string.Format("{0:F1}", ii);

				if (i != 8)
				{
					temp += ",";
				}
			}
			return (temp);
		}


		// メニュー20、「開く」がクリックされた
		private void MenuItem20_Click(object sender, RoutedEventArgs e)
		{
			mainWindow.button2_Click(null, null);
		}

		// メニュー21、「編集」がクリックされた
		private void MenuItem21_Click(object sender, RoutedEventArgs e)
		{
			mainWindow.button3_Click(null, null);
		}

		// メニュー22、「詳細」がクリックされた
		private void MenuItem22_Click(object sender, RoutedEventArgs e)
		{
			mainWindow.button4_Click(null, null);
		}

		public void contextMenuVisible(int mode)
		{
			// Mode 0 disables the first two menu items; any other value enables them.
			if (mode == 0)
			{
				((MenuItem)contextMenu.Items[0]).IsEnabled = false;
				((MenuItem)contextMenu.Items[1]).IsEnabled = false;
			}
			else
			{
				((MenuItem)contextMenu.Items[0]).IsEnabled = true;
				((MenuItem)contextMenu.Items[1]).IsEnabled = true;
			}
		}


		/// <summary>
		/// Beeps, rejects a missing file, and asks for confirmation for a .exe name. Other files
		/// have their first two bytes read, and "MZ", the Windows executable signature, also needs
		/// confirmation. Only then is the file started through the shell with its associated
		/// program.
		/// </summary>
		public static void AppOpen(string fileFullName)
		{
			Win32Class.Beep(700, 150);
			string fileNameOnly = System.IO.Path.GetFileName(fileFullName);

			// 存在しなかったら
			if (File.Exists(fileFullName) == false)
			{
				MessageBox.Show(fileNameOnly + " \n　電磁的記録が見つかりませんでした。", "開く", MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}
			// 拡張子が実行ファイルかのチェック
			string ext = Path.GetExtension(fileNameOnly);
			if (ext.Equals(".exe", StringComparison.OrdinalIgnoreCase))
			{
				if (MessageBox.Show(fileNameOnly + " は実行ファイルです。\n　ウイルスの可能性もありますが実行しますか?", "開く", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
				{
					return;
				}
			}
			else
			{
				// ファイルオープンして頭2バイト（実行ファイルのフラグ）を調べる
				byte[] buf = new byte[2];
				int filesize = 0;
				try
				{
					FileStream f = new FileStream(fileFullName, FileMode.Open, FileAccess.Read);
					// Read can return fewer than two bytes for a tiny file, so the check below
					// also needs filesize 2.
					filesize = f.Read(buf, 0, 2);
					f.Dispose();
				}
				catch (Exception e1)
				{
					MessageBox.Show("ファイル読み込みエラー" + e1.Message, "開く", MessageBoxButton.OK, MessageBoxImage.Hand);
					return;
				}

				if ((filesize == 2) && (buf[0] == 'M') && (buf[1] == 'Z'))
				{
					if (MessageBox.Show(fileNameOnly + " は偽装実行ファイルの可能性があります。\n　実行しますか?", "開く", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
					{
						return;
					}
				}
			}

			try
			{
				ProcessStartInfo? PSI = new ProcessStartInfo()
				{
					FileName = fileFullName,
					UseShellExecute = true
				};
				Process.Start(PSI);
			}
			catch (Exception ee)
			{
				MessageBox.Show(ee.Message, "開く", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		// リストにドロップされた
		private void listView_Drop(object sender, DragEventArgs e)
		{
			string[]? files = e.Data.GetData(DataFormats.FileDrop) as string[];
			if (files != null)
			{
				// Only one existing file is passed to the main window's add routine.
				if (files.Length != 1)
				{
					MessageBox.Show("          電磁的記録を1つだけにしてください          ", "ドロップ", MessageBoxButton.OK, MessageBoxImage.Hand);
					return;
				}
				if (File.Exists(files[0]) == false)
				{
					MessageBox.Show("          電磁的記録が見つかりません          ", "ドロップ", MessageBoxButton.OK, MessageBoxImage.Hand);
					return;
				}
				mainWindow.addClick(files[0]);
			}
		}

		// リストにドロップされている
		private void listView_PreviewDragOver(object sender, DragEventArgs e)
		{
			// ファイルドロップのときだけ
			if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
			{
				// File drops show the copy cursor and anything else is refused; marking the event
				// handled keeps the ListView's own drag handling out.
				e.Effects = DragDropEffects.Copy;
			}
			else
			{
				e.Effects = DragDropEffects.None;
			}

			// ドロップされたこれ以上のアイテムがリストに加えられないようにする
			e.Handled = true;
		}
	}
}
