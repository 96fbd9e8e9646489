/*
 * Shows the stored operation history as a list, oldest first, and lets a double-click reopen the
 * file that an entry names. On load it opens App.DatabaseFullName, makes sure the logClass table
 * exists, and binds every row sorted by date to the list. A double-click reads the bound row back,
 * joins its filename to App.delFolder, and hands that path to UserControl_ListView.AppOpen.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace 電磁的記録管理
{
    /// <summary>
    /// ログ
    /// </summary>
    public partial class Window50 : Window
    {
        /// <summary>
		/// ログ
		/// </summary>
        public Window50()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                using (SQLiteConnection _SQLite = new SQLiteConnection(App.DatabaseFullName, true))
                {
                    // Creating the table first means a database with no history gives an empty
                    // list instead of a query error.
                    _SQLite.CreateTable<logClass>();

                    //列の読み込み
                    List<logClass> _list = _SQLite.Query<logClass>("select * from logClass ORDER BY date ASC").ToList();

                    listBox.ItemsSource = _list;
                }

            }
            catch (Exception ex)
            {
                // Any failure while opening or reading the database leaves the list empty and
                // reports the message, but the window stays open.
                MessageBox.Show("履歴 検索に失敗しました。" + ex.Message, "履歴", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 保存ボタン
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        //  項目ダブルクリック
        private void listBox_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            int selectedIndex = listBox.SelectedIndex;
            if (selectedIndex < 0)
                return;

            // ListBoxの Items にある項目を参照し
            // selectedIndex(選択されているListBoxの項目のインデックス)で参照している項目をキャストし
            // ListBoxItemを取得
            logClass listBoxItem = listBox.Items[selectedIndex] as logClass;

            if (listBoxItem == null)
                return;

            if (listBoxItem.filename == null)
                return;
            if (listBoxItem.filename == "")
                return;
            // Entries with a null or empty file name were skipped above. The name is taken as
            // relative to the del folder, so a.pdf opens delFolder\a.pdf.
            string path = System.IO.Path.Combine(App.delFolder, listBoxItem.filename);
            UserControl_ListView.AppOpen(path);
        }
    }

}
