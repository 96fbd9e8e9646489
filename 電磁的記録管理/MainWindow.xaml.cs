/*
 * Main window of the records register. The constructor prepares the storage folders, or checks the
 * portable folder, then loads the settings profile from the sys folder into App's statics and this
 * window's fields and sets up mirroring. Window_Closing writes those same keys back only when one
 * has changed, to the main sys folder and, with mirroring on, to the mirror as well. Toolbar and
 * menu handlers open modal dialogs for adding, correcting, deleting, viewing, searching, backup,
 * restore and browsing, then refresh the list view and reselect a row by idno or by index.
 * Browsing swaps App's folder paths to another store and restores them when it ends.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.Threading;
using System.Globalization;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Shapes;

namespace 電磁的記録管理
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Loaded from App.sysFolder in the constructor and written back in Window_Closing, using
        /// the same section, key and default for each value.
        /// </summary>
        public ProfileClass SettingFile = new ProfileClass();
        /// <summary>
        /// Passed into the add and correct dialogs, read back from them, and saved under
        /// Add/MoveFlag on closing.
        /// </summary>
        public int moveFlag;
        public ComboBoxListClass comboBoxList = new ComboBoxListClass();
        /// <summary>
        /// Folder of the store to browse; it is read only after Window40 closes with App.f閲覧中 set,
        /// and then replaces App.folder.
        /// </summary>
        public string folderBrow = "";
        /// <summary>
        /// These fields keep the store's own paths while another store is browsed, and are restored
        /// when browsing ends.
        /// </summary>
        string folderBK = "";
        string sysFolderBK = "";
        string delFolderBK = "";
        string DatabaseFullNameBK = "";
        /// <summary>
        /// Path to register, taken from the command line or from addClick; it is handed to the add
        /// dialog and cleared after that dialog closes.
        /// </summary>
        string dropName = "";

        public MainWindow()
        {
            InitializeComponent();
            userControlSearch.mainWindow = this;
            userControlListView.mainWindow = this;

            // Gregorian Calendar に調整
            CultureInfo newCulture;
            // Only a non-Gregorian calendar is replaced. A clone of the current culture keeps all
            // its other format settings but takes a localized Gregorian calendar, so dates use
            // Gregorian years.
            if (!(System.Threading.Thread.CurrentThread.CurrentCulture.Calendar is GregorianCalendar))
            {
                newCulture = (CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone();
                GregorianCalendar gregorian = new GregorianCalendar()
                {
                    CalendarType = GregorianCalendarTypes.Localized,
                };
                newCulture.DateTimeFormat.Calendar = gregorian;
                System.Threading.Thread.CurrentThread.CurrentCulture = newCulture;
            }

            // Set to 1 when the folder exists but the index database is missing; later this forces
            // mirroring off.
            int f_New = 0;
            if (App.portable == 0)
            {
                // First run in normal mode: the user is asked before the sys folder and the hidden
                // del folder are created, and cancelling shuts down and returns before any
                // settings are read.
                if (!Directory.Exists(App.folder))
                {
                    if (MessageBox.Show("ドキュメントに　[" + App.folderName + "]　フォルダを作成します。", "フォルダ作成", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
                    {
                        Application.Current.Shutdown();
                        return;
                    }
                    try
                    {
                        Directory.CreateDirectory(App.sysFolder);
                        Directory.CreateDirectory(App.delFolder);
                        DirectoryInfo di = new DirectoryInfo(App.delFolder);
                        di.Attributes |= FileAttributes.Hidden;
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("ドキュメントにフォルダ2が作成できませんでした。\n" + e.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
                        Application.Current.Shutdown();
                    }
                }
                else
                {
                    // The folder is present but the database is gone: if the user continues,
                    // whichever of sys and del is missing is recreated and the store is marked as
                    // new.
                    if (!File.Exists(App.DatabaseFullName))
                    {
                        if (MessageBox.Show("索引簿が見つかりません\n　ファイルがが破損した可能性があります。\n\nこのまま継続しますか?", "DBファイル", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                        {
                            Application.Current.Shutdown();
                        }
                        if (!Directory.Exists(App.sysFolder))
                        {
                            try
                            {
                                Directory.CreateDirectory(App.sysFolder);
                            }
                            catch (Exception e)
                            {
                                MessageBox.Show("ドキュメントにフォルダ2が作成できませんでした。\n" + e.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
                                Application.Current.Shutdown();
                            }
                        }
                        if (!Directory.Exists(App.delFolder))
                        {
                            try
                            {
                                Directory.CreateDirectory(App.delFolder);
                                DirectoryInfo di = new DirectoryInfo(App.delFolder);
                                di.Attributes |= FileAttributes.Hidden;
                            }
                            catch (Exception e)
                            {
                                MessageBox.Show("ドキュメントにフォルダ2が作成できませんでした。\n" + e.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
                                Application.Current.Shutdown();
                            }
                        }
                        f_New = 1;
                    }
                }
            }
            else
            {
                // Portable mode never creates the store, so it must already exist; the add,
                // correct and delete buttons are hidden.
                if (!Directory.Exists(App.folder))
                {
                    MessageBox.Show("管理フォルダが見つかりません", "", MessageBoxButton.OK, MessageBoxImage.Error);
                    Application.Current.Shutdown();
                    return;
                }
                this.Title = this.Title + " (ポータブル) ";
                button1.Visibility = Visibility.Hidden;
                button2.Visibility = Visibility.Hidden;
                button3.Visibility = Visibility.Hidden;
            }

            // Runs in both modes, so the hidden del folder exists even in a portable copy that
            // lacks one.
            if (!Directory.Exists(App.delFolder))
            {
                try
                {
                    Directory.CreateDirectory(App.delFolder);
                    DirectoryInfo di = new DirectoryInfo(App.delFolder);
                    di.Attributes |= FileAttributes.Hidden;
                }
                catch (Exception e)
                {
                    MessageBox.Show("ドキュメントにフォルダ2が作成できませんでした。\n" + e.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
                    Application.Current.Shutdown();
                }
            }

            // Each read gives a string default that is used when the key is missing. For example,
            // a fresh profile yields sort 0, 4 ID digits, 50 for 分類1_最大件数 and 項目 as the item name.
            SettingFile.Load(App.sysFolder);
            userControlListView.sortType = SettingFile.ReadInt("view", "sort", "0");
            moveFlag = SettingFile.ReadInt("Add", "MoveFlag", "0");
            App.id桁数= SettingFile.ReadInt("view", "idlength", "4");
            App.n分類1_Max= SettingFile.ReadInt("view", "分類1_最大件数", "50");
            App.s項目名 = SettingFile.ReadString("view", "項目名", "項目");
            // The configurable item name becomes both the list column header and the search panel
            // label.
            userControlListView.item3.Header = App.s項目名;
            userControlSearch.item3.Content = App.s項目名;

            comboBoxList = new ComboBoxListClass();
            // n分類1_要素数 is taken from the profile (default 4) before the lists are loaded.
            comboBoxList.n分類1_要素数= SettingFile.ReadInt("分類1", "要素数", "4");
            comboBoxList.Load();

            App.f二重化 = SettingFile.ReadInt("sys", "二重化", "0");
            // A store just marked new has lost its database, so a saved mirroring setting is
            // dropped and the user is asked to set it again; portable copies skip this.
            if (App.f二重化 != 0 && App.portable == 0 && f_New!=0)
            {                
                MessageBox.Show("　二重化を解除します 再度設定してください。", "二重化", MessageBoxButton.OK, MessageBoxImage.Error);
                App.f二重化 = 0;
            }
            // Mirror paths follow the main layout under the saved folder: dir\folderName\sys and
            // \del, with the database in sys. If the mirror database is missing, mirroring is
            // turned off for this session, and Window_Closing then saves 0.
            if (App.f二重化 != 0 && App.portable == 0)
            {
                App.s二重化dir = SettingFile.ReadString("sys", "二重化フォルダ", "");
                App.folder2 = System.IO.Path.Combine(App.s二重化dir, App.folderName);
                App.sysFolder2 = System.IO.Path.Combine(App.folder2, "sys");
                App.delFolder2 = System.IO.Path.Combine(App.folder2, "del");
                App.DatabaseFullName2 = System.IO.Path.Combine(App.sysFolder2, App.DatabaseName);
                if (!File.Exists(App.DatabaseFullName2))
                {
                    MessageBox.Show("<二重化用> の索引簿が見つかりません\n　二重化を解除します 再度設定してください。", "二重化", MessageBoxButton.OK, MessageBoxImage.Error);
                    App.f二重化 = 0;
                }
            }
            App.nハッシュ = SettingFile.ReadInt("sys", "ハッシュ", "0");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs first, so the window opens with the search row collapsed and the list filled.
            SearchPanelClose();

            App.IsLicense = false;
            // A stored license counts only if Window60.CheckLicenseString returns a positive
            // number. Otherwise the unregistered notice is shown, but not in portable or browsing
            // mode.
            string xmlLicense = SettingFile.ReadString("sys", "License", "");
            if (xmlLicense != "")
            {
                int no = Window60.CheckLicenseString(xmlLicense);
                if (no > 0) App.IsLicense = true;
            }
            if (!App.IsLicense)
            {
                if (App.portable == 0)
                {
                    if (App.f閲覧中 == 0)
                    {
                        Window00_StartUP win = new Window00_StartUP();
                        win.Owner = this;
                        win.ShowDialog();
                    }
                }
            }
        }
        /// <summary>
        /// Applies the header widths and window placement strings that Window_Closing saved; a
        /// profile without these keys gives empty strings.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {

            //ヘッダーサイズ
            string hs = SettingFile.ReadString("view", "ヘッダーサイズ", "");
            userControlListView.SetHeaderSize(hs);

            //ウィンドウ位置
            string sd = SettingFile.ReadString("設定", "ウィンドウ位置", "");
            Win32Class.SetWindowPlacement(this, sd);
        }
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Element 0 of the command-line arguments is the program path, so a second element is
            // the item to register. It reaches the add dialog through a simulated button1 click.
            // This is skipped in portable and browsing mode, where button1 is hidden.
            if (App.portable == 0)
            {
                if (App.f閲覧中 == 0)
                {
                    // 引数から　別フォルダ登録
                    string[] cmds = Environment.GetCommandLineArgs();
                    if (cmds.Length > 1)
                    {
                        dropName = cmds[1];
                        PerformClick(button1);
                    }
                }
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Nothing is saved in portable or browsing mode, so a browsed store never changes the
            // own profile.
            if (App.portable!=0)
            {
                return;
            }
            if (App.f閲覧中 != 0)
            {
                return;
            }
            // フォルダ作成を取り消して終了するときは保存しない
            if (!Directory.Exists(App.sysFolder))
            {
                return;
            }
            // flag becomes 1 at the first changed value. The profile is saved only then, and a
            // second copy goes to the mirror sys folder when mirroring is on.
            int flag = 0;
            //ウィンドウ位置

            string sd = Win32Class.SaveWindowPlacement(this);
            if (SettingFile.ReadString("設定", "ウィンドウ位置", "") != sd)
            {
                SettingFile.WriteString("設定", "ウィンドウ位置", sd);
                flag = 1;
            }
            if (SettingFile.ReadInt("view", "sort", "0") != userControlListView.sortType)
            {
                SettingFile.WriteInt("view", "sort", userControlListView.sortType);
                flag = 1;
            }
            if (SettingFile.ReadInt("Add", "MoveFlag", "0") != moveFlag)
            {
                SettingFile.WriteInt("Add", "MoveFlag", moveFlag);
                flag = 1;
            }
            if (SettingFile.ReadInt("view", "idlength", "4") != App.id桁数)
            {
                SettingFile.WriteInt("view", "idlength", App.id桁数);
                flag = 1;
            }
            String hd = userControlListView.GetHeaderSize();
            string hd_old = SettingFile.ReadString("view", "ヘッダーサイズ", "");
            if (hd_old != hd)
            {
                SettingFile.WriteString("view", "ヘッダーサイズ", hd);
                flag = 1;
            }
            if(comboBoxList.n分類1_要素数 != SettingFile.ReadInt("分類1", "要素数", "4"))
            {
                SettingFile.WriteInt("分類1", "要素数", comboBoxList.n分類1_要素数);
                flag = 1;
            }
           if (App.s項目名 != SettingFile.ReadString("view", "項目名", "項目"))
            {
                SettingFile.WriteString("view", "項目名", App.s項目名);
                flag = 1;
            }
            if (App.f二重化 != SettingFile.ReadInt("sys", "二重化", "0"))
            {
                SettingFile.WriteInt("sys", "二重化", App.f二重化);
                flag = 1;
            }
            if (App.s二重化dir != SettingFile.ReadString("sys", "二重化フォルダ", ""))
            {
                SettingFile.WriteString("sys", "二重化フォルダ", App.s二重化dir);
                flag = 1;
            }
            if (App.nハッシュ != SettingFile.ReadInt("sys", "ハッシュ", "0"))
            {
                SettingFile.WriteInt("sys", "ハッシュ", App.nハッシュ);
                flag = 1;
            }

            if (flag == 1)
            {
                SettingFile.Save("");
                if (App.f二重化 != 0)
                {
                    SettingFile.Save(App.sysFolder2);
                }
            }
            // The combo box lists are saved on their own whenever dFlag is set, whatever flag is;
            // the mirror copy follows under the same condition when mirroring is on.
            if (comboBoxList.dFlag!= 0)
            {
                comboBoxList.save("");
            }
            if (App.f二重化 != 0 && comboBoxList.dFlag != 0)
            {
                comboBoxList.save(App.sysFolder2);
            }

        }

        /// <summary>
        /// Does the same as the command-line handling in Window_ContentRendered, but on demand.
        /// </summary>
        private void button0_Click(object sender, RoutedEventArgs e)
        {
            // 引数登録
            string[] cmds = Environment.GetCommandLineArgs();
            if (cmds.Length > 1)
            {
                dropName = cmds[1];
                PerformClick(button1);
            }

        }

        /// <summary>
        /// The add dialog takes the pending dropName and the move flag, and its possibly changed
        /// move flag is kept for the next dialog and for saving. The list is refreshed whatever the
        /// result. If the dialog reports a last record, the row with the same idno is scrolled to
        /// and selected.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // 新規登録
            Window1_Add win = new Window1_Add();
            win.Owner = this;
            win.mainWindow = this;
            win.dropName = dropName;
            win.moveFlag = moveFlag;
            win.ShowDialog();
            userControlListView.ListUpdate();
            moveFlag = win.moveFlag;

            if (win.lastRec != null)
            {
                for (int i = 0; i < userControlListView.listView.Items.Count; i++)
                {
                    if (((dataClass)userControlListView.listView.Items[i]).idno == win.lastRec.idno)
                    {
                        dataClass rec = ((dataClass)userControlListView.listView.Items[i]);
                        userControlListView.listView.ScrollIntoView(rec);
                        userControlListView.listView.SelectedIndex = i;
                        break;
                    }
                }
            }
            // Cleared so that a later manual add does not reuse the dropped path.
            dropName = "";
        }

        /// <summary>
        /// Entry point for drops from other controls: the path goes through the same add dialog as
        /// button1.
        /// </summary>
        public void addClick(string filename)
        {
            dropName = filename;
            PerformClick(button1);
        }

        /// <summary>
        /// Opens the add dialog in mode 1 for the selected record's idno. On OK the list is
        /// refreshed and the same index is selected again, by position, not by idno.
        /// </summary>
        public void button2_Click(object sender, RoutedEventArgs e)
        {
            // 訂正
            int last = userControlListView.listView.SelectedIndex;
            if (last == -1)
            {
                MessageBox.Show("訂正する行を選択してください", "削除", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            else
            {
                dataClass rec = ((dataClass)userControlListView.listView.Items[last]);

                Window1_Add win = new Window1_Add();

                win.mainWindow = this;
                win.Owner = this;
                win.mode = 1;
                win.moveFlag = moveFlag;

                win.idno = rec.idno;
                bool? re = win.ShowDialog();
                if (re == true)
                {
                    userControlListView.ListUpdate();
                    moveFlag = win.moveFlag;

                    userControlListView.listView.SelectedIndex = last;
                }
            }
        }
        /// <summary>
        /// Opens the dialog in mode 2 with the record's idno, and no move flag is passed. On OK the
        /// list is refreshed and the former index is selected again by position.
        /// </summary>
        public void button3_Click(object sender, RoutedEventArgs e)
        {
            // 削除
            int last = userControlListView.listView.SelectedIndex;
            if (last == -1)
            {
                MessageBox.Show("削除する行を選択してください", "削除", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            else
            {
                dataClass rec = ((dataClass)userControlListView.listView.Items[last]);

                Window1_Add win = new Window1_Add();
                win.mainWindow = this;
                win.Owner = this;
                win.mode = 2;
                win.idno = rec.idno;
                bool? re = win.ShowDialog();
                if (re == true)
                {
                    userControlListView.ListUpdate();
                    userControlListView.listView.SelectedIndex = last;
                }
            }

        }
        /// <summary>
        /// Mode 3 only shows the record: the result is ignored and the list is not refreshed.
        /// </summary>
        public void button4_Click(object sender, RoutedEventArgs e)
        {
            // 表示
            int last = userControlListView.listView.SelectedIndex;
            if (last == -1)
            {
                MessageBox.Show("表示する行を選択してください", "削除", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            else
            {
                dataClass rec = ((dataClass)userControlListView.listView.Items[last]);
                Window1_Add win = new Window1_Add();
                win.mainWindow = this;
                win.Owner = this;
                win.mode = 3;
                win.idno = rec.idno;
                win.ShowDialog();
            }
        }

        /// <summary>
        /// On OK, the dialog's rec gives the idno of the row to scroll to and select in the current
        /// list.
        /// </summary>
        private void button6_Click(object sender, RoutedEventArgs e)
        {
            // 検索ボタン
            Window02 win = new Window02();
            win.Owner = this;
            bool? re = win.ShowDialog();
            if (re == true)
            {
                for (int i = 0; i < userControlListView.listView.Items.Count; i++)
                {
                    if (((dataClass)userControlListView.listView.Items[i]).idno == win.rec.idno)
                    {
                        dataClass rec = ((dataClass)userControlListView.listView.Items[i]);
                        userControlListView.listView.ScrollIntoView(rec);
                        userControlListView.listView.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Hides the toolbar row and gives the search panel 200 pixels; SearchPanelClose restores
        /// 40 and 0.
        /// </summary>
        private void button5_Click(object sender, RoutedEventArgs e)
        {
            // 検索
            this.grid1.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Pixel);
            this.grid1.RowDefinitions[2].Height = new GridLength(200, GridUnitType.Pixel);
            userControlSearch.init();
        }

        /// <summary>
        /// Browsing takes precedence over portable mode when the menu is chosen, and the menu opens
        /// at the clicked button.
        /// </summary>
        private void button9_Click(object sender, RoutedEventArgs e)
        {
            ContextMenu cm;
            if (App.f閲覧中 != 0)
            {
                cm = this.FindResource("cMenu2") as ContextMenu;
            }else
            {
                if (App.portable != 0)
                {
                    cm = this.FindResource("cMenu3") as ContextMenu;
                }
                else
                {
                    cm = this.FindResource("cMenu1") as ContextMenu;
                }
            }
            cm.PlacementTarget = sender as Button;
            cm.IsOpen = true;
        }

        /// <summary>
        /// The item name is copied back even when the dialog is cancelled, as long as it differs,
        /// and it relabels the column header and the search label. Only OK refreshes the list.
        /// </summary>
        private void MenuItem1_Click(object sender, RoutedEventArgs e)
        {
            // 環境設定
            Window10_Setting win = new Window10_Setting();
            win.Owner = this;
            win.mainWindow = this;
            bool? re = win.ShowDialog();
            if (re == true)
            {
                userControlListView.ListUpdate();
            }
            if (win.s項目名 != App.s項目名)
            {
                App.s項目名 = win.s項目名;
                userControlListView.item3.Header = App.s項目名;
                userControlSearch.item3.Content = App.s項目名;
            }
        }

        private void MenuItem2_Click(object sender, RoutedEventArgs e)
        {
            // データのバックアップ
            Window20_Backup win = new Window20_Backup();
            win.Owner = this;
            win.ShowDialog();

        }

        /// <summary>
        /// Passes the selected record's idno to the restore dialog, or 0 when no row is selected,
        /// and refreshes the list afterwards.
        /// </summary>
        private void MenuItem3_Click(object sender, RoutedEventArgs e)
        {
            // 復元
            int index=0;
            int select = userControlListView.listView.SelectedIndex;
            if (select >= 0)
            {
                index = ((dataClass)userControlListView.listView.Items[select]).idno;
            }
            Window30 win = new Window30();
            win.Owner = this;
            win.rp = index;
            win.mainWindow = this;
            win.ShowDialog();
            userControlListView.ListUpdate();
        }

        /// <summary>
        /// Toggles browsing of another store; entering takes effect only if App.f閲覧中 is set once
        /// Window40 closes.
        /// </summary>
        private void MenuItem4_Click(object sender, RoutedEventArgs e)
        {
            // 閲覧
            if (App.f閲覧中 != 0)
            {
                if (MessageBox.Show("     閲覧を終了しますか?     ", "閲覧", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    return;
                }
                // Leaving resets the title to its fixed text, shows the edit buttons and the
                // list's context menu again, restores the saved paths, and reloads the limit and
                // the combo lists from the own profile.
                this.Title = "電磁的記録管理";
                button1.Visibility = Visibility.Visible;
                button2.Visibility = Visibility.Visible;
                button3.Visibility = Visibility.Visible;
                userControlListView.contextMenuVisible(1);
                App.folder = folderBK;
                App.sysFolder = sysFolderBK;
                App.delFolder = delFolderBK;
                App.DatabaseFullName = DatabaseFullNameBK;
                App.n分類1_Max = SettingFile.ReadInt("view", "分類1_最大件数", "50");
                comboBoxList = new ComboBoxListClass();
                comboBoxList.n分類1_要素数 = SettingFile.ReadInt("分類1", "要素数", "4");
                comboBoxList.Load();
                userControlListView.ListUpdate();
                App.f閲覧中 = 0;
            }
            else
            {
                Window40 win = new Window40();
                win.Owner = this;
                win.mainWindow = this;
                win.ShowDialog();

                if (App.f閲覧中 != 0)
                {
                    this.Title += " (閲覧中) ";
                    button1.Visibility = Visibility.Hidden;
                    button2.Visibility = Visibility.Hidden;
                    button3.Visibility = Visibility.Hidden;
                    userControlListView.contextMenuVisible(0);
                    // The own paths are kept before App's paths are rebuilt under folderBrow, so
                    // leaving can restore them.
                    folderBK = App.folder;
                    sysFolderBK = App.sysFolder;
                    delFolderBK = App.delFolder;
                    DatabaseFullNameBK = App.DatabaseFullName;
                    App.folder = folderBrow;
                    App.sysFolder = App.folder + "\\sys";
                    App.DatabaseFullName = System.IO.Path.Combine(App.sysFolder, App.DatabaseName);
                    App.delFolder = App.folder + "\\del";
                    // The browsed store's profile is read through a separate instance, so
                    // SettingFile keeps holding the own settings.
                    ProfileClass p1 = new ProfileClass();
                    p1.Load(App.sysFolder);
                    App.n分類1_Max = p1.ReadInt("view", "分類1_最大件数", "50");
                    comboBoxList = new ComboBoxListClass();
                    comboBoxList.n分類1_要素数 = p1.ReadInt("分類1", "要素数", "4");
                    comboBoxList.Load();
                    userControlListView.ListUpdate();
                }
            }
        }

        private void MenuItem5_Click(object sender, RoutedEventArgs e)
        {
            // Excelコピー
            Window50 win = new Window50();
            win.Owner = this;
            bool? re = win.ShowDialog();
            if (re == true)
            {
                userControlListView.ListUpdate();
            }
        }

        /// <summary>
        /// Opens the PDF manual beside the executable through the shell, so the associated viewer
        /// shows it; a missing file or viewer is reported in a message box.
        /// </summary>
        private void MenuItem6_Click(object sender, RoutedEventArgs e)
        {
            // 取扱説明書
            System.IO.FileInfo ExecutableFilePath = new System.IO.FileInfo(Assembly.GetExecutingAssembly().Location);
            string MyPdf = ExecutableFilePath.Directory.FullName + "\\取扱説明書.pdf";
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = MyPdf, UseShellExecute = true });
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message, "開く", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void MenuItem7_Click(object sender, RoutedEventArgs e)
        {
            // ライセンス登録
            Window60 win = new Window60();
            win.Owner = this;
            win.mainWindow = this;
            win.ShowDialog();
        }

        private void MenuItem9_Click(object sender, RoutedEventArgs e)
        {
            Window90 win = new Window90();
            win.Owner = this;
            win.ShowDialog();
        }

        /// <summary>
        /// Row 1 gets 40 pixels, row 2 gets none, and search mode returns to 0. The list refresh
        /// sits outside the try, so it runs even if sizing fails.
        /// </summary>
        public void SearchPanelClose()
        {
            try
            {
                this.grid1.RowDefinitions[1].Height = new GridLength(40, GridUnitType.Pixel);
                this.grid1.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Pixel);
                userControlListView.searchMode = 0;
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
            }
            userControlListView.ListUpdate();
        }

        /// <summary>
        /// Forwards the nine search fields unchanged to the list view.
        /// </summary>
        public void SearchButton(string d1,string d2,string d3, String d4, String d5,string d6 ,string d7,string d8,String d9)
        {
            userControlListView.SetSearch(d1,d2, d3,d4,d5, d6, d7, d8, d9);
        }

        /// <summary>
        /// Raises the button's Click through its UI Automation invoke pattern, as a user click
        /// would; nothing happens when the peer has no invoke pattern.
        /// </summary>
        private void PerformClick(Button btn)
        {
            System.Windows.Automation.Provider.IInvokeProvider invokeProv =
                System.Windows.Automation.Peers.UIElementAutomationPeer.CreatePeerForElement(btn).
                GetPattern(System.Windows.Automation.Peers.PatternInterface.Invoke)
                as System.Windows.Automation.Provider.IInvokeProvider;

            if (invokeProv != null)
            {
                invokeProv.Invoke();
            }
        }

    }

}
