/*
 * Settings dialog that shows and edits application-wide options held in static App fields and in
 * the main window's combo-box list: ID digit count, the number of category-1 entries, the item
 * name, duplication and hash choice. Window_Loaded fills the controls from App and
 * mainWindow.comboBoxList, so mainWindow must be assigned before the window is shown. Radio
 * buttons write their App value at once. Changes to the category count or to the opened text files
 * raise comboUpdate, and window_Closing then reloads the combo-box list and sets its dFlag.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.IO;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Linq;
using System.Windows.Threading;


namespace 電磁的記録管理 {
    public partial class Window10_Setting : System.Windows.Window {
        /// <summary>
        /// Owner whose comboBoxList is read and changed here; it is dereferenced in Window_Loaded
        /// without a null check.
        /// </summary>
        public MainWindow mainWindow;
        public int idLength;
        public int n分類1 = 4;
        public string s項目名 = "";
        /// <summary>
        /// Nonzero once a list text file was opened or the category count changed; window_Closing
        /// then reloads the combo-box list.
        /// </summary>
        public int comboUpdate;
        /// <summary>
        /// Stays 0 until Window_Loaded has set the combo box, so the SelectionChanged raised by
        /// that setup returns early.
        /// </summary>
        private int init;

        public Window10_Setting() {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            try {
                // Closing runs whether the dialog ends through Button_Click or through the window
                // frame.
                GetWindow(this).Closing += new CancelEventHandler(window_Closing);
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // ID桁数
            idLength = App.id桁数;
            radioButton1.IsChecked = idLength == 3;
            radioButton2.IsChecked = idLength == 4;
            radioButton3.IsChecked = idLength == 5;

            // 分類1
            textBlock1.Text = string.Format("件数(1 - {0})", App.n分類1_Max);
            List<String> numList = new List<String>();
            for (int i = 1; i < App.n分類1_Max + 1; i++) {
                numList.Add(i.ToString());
            }
            comboBox1.ItemsSource = numList;
            int n = mainWindow.comboBoxList.n分類1_要素数;
            // Matches the item list by string, because ItemsSource holds the strings "1" to the
            // maximum.
            comboBox1.SelectedItem = n.ToString();
            var buttonlist = new List<ButtonListClass>();
            for (int i = 0; i < mainWindow.comboBoxList.n分類1_要素数; i++) {
                var button = new ButtonListClass();
                button.s分類1 = string.Format("{0:D2} {1}", i + 1, mainWindow.comboBoxList.s分類1[i]);
                button.sボタン名 = string.Format("分類2-{0:D2} 要素", i + 1);
                buttonlist.Add(button);
            }
            // Set after SelectedItem, so the selection change above did not rebuild the list or
            // reload files.
            init = 1;
            listBox.ItemsSource = buttonlist;

            // 項目名
            textBox1.Text = App.s項目名;
            s項目名 = App.s項目名;

            // 二重化
            if (App.f二重化 == 0) {
                button5.Content = "設定";
                textBlock2.Text = "";
                textBlock2.ToolTip = "";
            } else {
                button5.Content = "解除";
                textBlock2.Text = "二重化中";
                textBlock2.ToolTip = App.folder2;
            }

            // ハッシュ
            radioButton5.IsChecked = App.nハッシュ == 0;
            radioButton6.IsChecked = App.nハッシュ == 1;
        }
        private void Window_SourceInitialized(object sender, EventArgs e) {
        }

        private void radioButton1_Click(object sender, RoutedEventArgs e) {
            idLength = 3;
            App.id桁数 = 3;
        }
        private void radioButton2_Click(object sender, RoutedEventArgs e) {
            idLength = 4;
            App.id桁数 = 4;
        }
        private void radioButton3_Click(object sender, RoutedEventArgs e) {
            idLength = 5;
            App.id桁数 = 5;
        }
        private void window_Closing(object sender, CancelEventArgs e) {
            // 分類1の要素数
            int load = mainWindow.comboBoxList.n分類1_要素数;
            int check;
            // Null when nothing is selected, and the count is then left as it is.
            string t = (string)comboBox1.SelectedItem;
            if (t != null) {
                int.TryParse(t, out check);
                // comboBox1_SelectionChanged has usually stored the new count already, so this
                // check matters mainly when that handler did not apply the value; comboUpdate
                // stays set from it.
                if (check > 0 && check <= App.n分類1_Max && check != load) {
                    mainWindow.comboBoxList.n分類1_要素数 = check;
                    comboUpdate = 1;
                }
            }
            if (comboUpdate != 0) {
                mainWindow.comboBoxList.Load();
                mainWindow.comboBoxList.dFlag = 1;
            }
            // 項目名
            var name = textBox1.Text;
            // An empty text box falls back to the default name, so s項目名 is never left empty.
            if (name == "") {
                name = "項目";
            }
            s項目名 = name;
        }
        private void Button05_Click(object sender, RoutedEventArgs e) {
            OpenText("分類1.txt");
        }
        private void Button99_Click(object sender, RoutedEventArgs e) {
            // Content such as "分類2-03 要素", the form that sボタン名 takes, splits into "分類2-03" and
            // "要素", and "分類2-03.txt" is opened; text with no space or with more than one space is
            // ignored.
            string[] FileNames = ((System.Windows.Controls.Button)sender).Content.ToString().Split(' ');

            if (FileNames.Length == 2) {
                OpenText(FileNames[0] + ".txt");
            }
        }
        private void Button25_Click(object sender, RoutedEventArgs e) {
            OpenText("項目.txt");
        }
        private void OpenText(string FileName) {
            // ユーザー用設定フォルダのファイル
            var f = Path.Combine(App.sysFolder, FileName);
            // When the file is missing, it is created by copying comboBoxList.item2Name, whatever
            // FileName was asked for; a failed copy stops before any file is opened.
            if (File.Exists(f) == false) {
                // ユーザー用設定フォルダに存在しなければ、本バージョンデフォルトを複写
                try {
                    File.Copy(mainWindow.comboBoxList.item2Name, f);
                } catch (Exception ex) {
                    MessageBox.Show(ex.Message, "開く", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            // ファイルを開く
            try {
                // The shell opens the file with its associated program. The edit happens outside
                // this dialog, so comboUpdate is set to reload the lists when the dialog closes.
                Process.Start(new ProcessStartInfo { FileName = f, UseShellExecute = true });
                comboUpdate = 1;
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "開く", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void listBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if (listBox.SelectedIndex == -1) {
                return;
            }
            // Clearing the selection raises this handler again with -1, which returns at the check
            // above, so rows never stay selected.
            listBox.SelectedIndex = -1;
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            // Setting DialogResult closes the modal dialog, and window_Closing still runs
            // afterwards.
            DialogResult = true;
        }

        private void button5_Click(object sender, RoutedEventArgs e) {
            if (App.f二重化 == 0) {
                Window10_Setting10 win = new Window10_Setting10();
                win.Owner = this;
                bool? result = win.ShowDialog();
                // Only the labels are updated here; App.f二重化 is not changed in this method when
                // duplication is turned on.
                if (result == true) {
                    button5.Content = "解除";
                    textBlock2.Text = "二重化中";
                    textBlock2.ToolTip = App.folder2;
                }
            } else {
                if (MessageBox.Show("二重化を解除しますか", "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
                    App.f二重化 = 0;
                    button5.Content = "設定";
                    textBlock2.Text = "";
                    textBlock2.ToolTip = "";
                }
            }
        }

        private void radioButton5_Click(object sender, RoutedEventArgs e) {
            App.nハッシュ = 0;
        }
        private void radioButton6_Click(object sender, RoutedEventArgs e) {
            App.nハッシュ = 1;
        }
        private void comboBox1_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if (init == 0) {
                return;
            }
            int check;
            string t = (string)comboBox1.SelectedItem;
            if (t != null) {
                int.TryParse(t, out check);
                // Example: with the count at 4, choosing "6" builds six rows, where rows 05 and 06
                // read "未定義" when s分類1 has only four names. Choosing the current count does
                // nothing.
                if (check > 0 && check <= App.n分類1_Max && check != mainWindow.comboBoxList.n分類1_要素数) {
                    var buttonlist = new List<ButtonListClass>();
                    for (int i = 0; i < check; i++) {
                        var button = new ButtonListClass();
                        if (i < mainWindow.comboBoxList.s分類1.Count) {
                            // Rows use "NN : name", unlike the "NN name" rows built in
                            // Window_Loaded.
                            button.s分類1 = string.Format("{0:D2} : {1}", i + 1, mainWindow.comboBoxList.s分類1[i]);
                        }
                        else {
                            button.s分類1 = string.Format("{0:D2} : 未定義", i + 1);
                        }
                        button.sボタン名 = string.Format("分類2-{0:D2} 要素", i + 1);
                        buttonlist.Add(button);
                    }
                    for (int i = 0; i < check; i++) {
                        var FileName = string.Format("分類2-{0:D2}.txt", i + 1);
                        var f = Path.Combine(App.sysFolder, FileName);
                        // Each 分類2-NN.txt path up to the new count is passed to load1 with the
                        // three document names as defaults.
                        mainWindow.comboBoxList.load1(f, new string[] { "注文書", "請求書", "領収書" });
                    }
                    mainWindow.comboBoxList.n分類1_要素数 = check;

                    listBox.ItemsSource = buttonlist;
                    // Refresh is called after the new ItemsSource is set.
                    listBox.Items.Refresh();
                    comboUpdate = 1;
                }
            }
        }

        /// <summary>
        /// Display一覧
        /// </summary>
        public class ButtonListClass {
            public string s分類1 { get; set; }
            public string sボタン名 { get; set; }
        }
    }
}
