/*
 * Lets the user pick a folder that holds another index database for browsing. Once its sys
 * database file is confirmed to exist, the folder is saved to the remembered list and handed to
 * the main window, and browse mode is switched on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using 電磁的記録管理;

namespace 電磁的記録管理
{
    /// <summary>
    /// Window40.xaml の相互作用ロジック
    /// </summary>
    public partial class Window40 : Window
    {
        /// <summary>
        /// Name of the remembered-folder text file under App.sysFolder, which is read at load and
        /// updated by Button4.
        /// </summary>
        static string filename = "閲覧先フォルダ.txt";
        private string filefullname = Path.Combine(App.sysFolder, filename);

        private List<string> _comboBoxList = new List<string>();
        // 親データ
        public MainWindow mainWindow;

        // コンストラクタ
        public Window40()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _comboBoxList = Window20_Backup.FolderListRead(filefullname);
            comboBox.ItemsSource = _comboBoxList;
            // The first remembered folder is preselected, if any exist.
            if (_comboBoxList.Count > 0)
            {
                comboBox.SelectedIndex = 0;
            }
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
        }

        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            //---- setting firstDialog ------
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            // The dialog opens at the first remembered folder, or at c:\ when there is none.
            dialog.SelectedPath = @"c:\";
            if (_comboBoxList.Count > 0)
            {
                dialog.SelectedPath = _comboBoxList[0];
            }
            dialog.Description = "フォルダを選択してください";

            //---- FolderBrowserDialog ------
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            comboBox.Text = dialog.SelectedPath;
        }

        private void Button3_Click(object sender, RoutedEventArgs e)
        {
            string url = comboBox.Text;
            if (url == "")
            {
                MessageBox.Show("フォルダを選択してください。", "閲覧", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            System.Diagnostics.Process.Start("EXPLORER.EXE", "\"" + url + "\"");
        }

        private void Button4_Click(object sender, RoutedEventArgs e)
        {
            string folder = comboBox.Text;
            if (folder == "")
            {
                MessageBox.Show("フォルダを選択してください。", "閲覧", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // A folder is accepted only if its sys subfolder holds a file named App.DatabaseName.
            if(!System.IO.File.Exists(Path.Combine(folder, "sys\\"+App.DatabaseName)))
            {
                MessageBox.Show("索引簿が見つかりません\n正しいフォルダを選択してください。",
                    "閲覧", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            Window20_Backup.FolderListSave(folder, filefullname, _comboBoxList);
            mainWindow.folderBrow = folder;
            // App.f閲覧中 is set to 1 together with folderBrow, so the main window receives both the
            // folder and the browse flag.
            App.f閲覧中 = 1;
            DialogResult = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closes with a true result without setting a folder or the browse flag.
            DialogResult = true;
        }
    }
}
