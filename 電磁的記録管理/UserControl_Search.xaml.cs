/*
 * Collects search conditions from combo boxes, text boxes and date pickers, checks them, and
 * passes them as nine strings to the main window's SearchButton. The combo lists come from
 * mainWindow.comboBoxList, each with a leading empty entry, and the second combo's list follows
 * the first combo's selection. init must run after mainWindow is set, since it fills the lists
 * from it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using SQLite;

namespace 電磁的記録管理
{
	/// <summary>
	/// UserControl_Search.xaml の相互作用ロジック
	/// </summary>
	public partial class UserControl_Search : UserControl
	{
		public MainWindow mainWindow;
		private List<string> sItem1 = new List<string>();
		/// <summary>
		/// Index 0, which SetComboList leaves empty, backs the blank first-category choice; index
		/// i+1 holds the subcategories of the i-th category, matching combobox1, whose entry 0 is
		/// blank.
		/// </summary>
		private List<string>[] sItem2 = new List<string>[App.n分類1_Max + 2];
		private List<string> sItem3 = new List<string>();

		public UserControl_Search()
		{
			InitializeComponent();
			for (int i = 0; i < sItem2.Count(); i++)
			{
				sItem2[i] = new List<string>();
			}
		}

		public void init()
		{
			SetComboList();

			combobox1.Text = "";
			combobox2.Text = "";
			combobox3.Text = "";
			textBox5.Text = "";
			textBox6.Text = "";
			datePicker1.Text = "";
			datePicker2.Text = "";
			textBox8.Text = "";
			textBox9.Text = "";
			combobox1.SelectedIndex = 0;        // 輪の場所だけ先にセット
		}

		// 検索開始ボタン
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			string item1 = dataClass.checkText(combobox1.Text);
			string item2 = dataClass.checkText(combobox2.Text);
			string item3 = dataClass.checkText(combobox3.Text);

			// A -1 with non-empty text means the amount did not convert. Zero means no bound, so
			// the order check runs only when both bounds are set, and only positive amounts are
			// passed on.
			int iprice1 = dataClass.CheckPrice(textBox5.Text);
			if ((iprice1 == -1) && (textBox5.Text != ""))
			{
				MessageBox.Show("金額1エラー(変換)");
				return;
			}
			int iprice2 = dataClass.CheckPrice(textBox6.Text);
			if ((iprice2 == -1) && (textBox6.Text != ""))
			{
				MessageBox.Show("金額2エラー(変換)");
				return;
			}
			if ((iprice1 != 0) && (iprice2 != 0) && (iprice1 > iprice2))
			{
				MessageBox.Show("金額エラー(順序)");
				return;
			}
			string price1 = "";
			if (iprice1 > 0)
			{
				price1 = iprice1.ToString();
			}
			string price2 = "";
			if (iprice2 > 0)
			{
				price2 = iprice2.ToString();
			}

			long idate1 = 0;
			long idate2 = 0;

			// A year outside 2020 to 2099 stops the search. Any exception here, such as reading a
			// SelectedDate that is null, leaves the bound at 0, meaning unused.
			try
			{
				if (datePicker1.Text != "")
				{
					DateTime date1 = datePicker1.SelectedDate.Value;
					if (date1.Year < 2020)
					{
						MessageBox.Show("取引日エラー(範囲1");
						return;
					}
					if (date1.Year > 2099)
					{
						MessageBox.Show("取引日エラー(範囲1");
						return;
					}
					idate1 = MyDateClass.DateToInt(date1);
				}
			}
			catch
			{
				idate1 = 0;
			}

			try
			{
				if (datePicker2.Text != "")
				{
					DateTime date1 = datePicker2.SelectedDate.Value;
					if (date1.Year < 2020)
					{
						MessageBox.Show("取引日エラー(範囲2)");
						return;
					}
					if (date1.Year > 2099)
					{
						MessageBox.Show("取引日エラー(範囲2)");
						return;
					}
					idate2 = MyDateClass.DateToInt(date1);
				}
			}
			catch
			{
				idate2 = 0;
			}

			if ((idate1 != 0) && (idate2 != 0) && (idate1 > idate2))
			{
				MessageBox.Show("取引日エラー(順序)");
				return;
			}

			string date1_1 = "";
			if (idate1 > 0)
			{
				date1_1 = idate1.ToString();
			}
			string date1_2 = "";
			if (idate2 > 0)
			{
				date1_2 = idate2.ToString();
			}

			string message1 = dataClass.checkText(textBox8.Text);
			string message2 = dataClass.checkText(textBox9.Text);

			mainWindow.SearchButton(item1, item2, item3, price1, price2, date1_1, date1_2, message1, message2);
		}

		// 閉じる
		private void Close_Click(object sender, RoutedEventArgs e)
		{
			mainWindow.SearchPanelClose();
		}

		// 「分類１」べつに「分類２」の内容設定
		private void combobox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			int no = combobox1.SelectedIndex;
			// A negative index, or one beyond n分類1_要素数 + 1, falls back to index 0.
			if (no < 0 || no > mainWindow.comboBoxList.n分類1_要素数 + 1)
			{
				no = 0;
			}
			combobox2.ItemsSource = sItem2[no];
		}

		public void SetComboList()
		{
			sItem1.Clear();
			sItem1.Add("");
			sItem1.AddRange(mainWindow.comboBoxList.s分類1);
			combobox1.ItemsSource = sItem1;
			combobox1.Items.Refresh();

			// Shifted by one so that each subcategory list sits at the same index as its category
			// in combobox1.
			for (int i = 0; i < mainWindow.comboBoxList.n分類1_要素数; i++ )
			{ 
				sItem2[i + 1].Clear();
				sItem2[i + 1].Add("");
				sItem2[i + 1].AddRange(mainWindow.comboBoxList.s分類2[i]); 
			}
			combobox2.ItemsSource = sItem2[0];
			combobox2.Items.Refresh();

			sItem3.Clear();
			sItem3.Add("");
			sItem3.AddRange(mainWindow.comboBoxList.s項目);
			combobox3.ItemsSource = sItem3;
			combobox3.Items.Refresh();
		}

		// コード検索10ボタンがクリックされた
		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
			// Opens the code search window modally, owned by the main window.
			UserControl_Search10 wnd = new UserControl_Search10();
			wnd.Owner = mainWindow;
			wnd.mainWindow = mainWindow;
			wnd.ShowDialog();
		}
	}
}
