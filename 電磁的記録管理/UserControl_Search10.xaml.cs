/*
 * Copies the records now shown in the main window's result list into a new time-stamped folder
 * under a destination the user picks. Along with them go an index database, the matching history
 * rows, related files from App.delFolder, a TSV export and settings. Window_Loaded fills the
 * destination combo from a saved folder list, Button1_Click lets the user browse for a folder, and
 * Button2_Click runs the export step by step, stopping with a message at the first failure.
 * Between steps it updates textBlock2 and calls DoEvents so the status is drawn while the work
 * stays on the UI thread. After a complete run the destination is saved back into the folder list.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Threading;


namespace 電磁的記録管理
{
    /// <summary>
    /// UserControl_Search10.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControl_Search10 : Window
    {
        /// <summary>
        /// Never assigned in this class, so it must be set before Button2_Click runs; the result
        /// list, settings and combo lists are all reached through it.
        /// </summary>
        public MainWindow mainWindow;
        /// <summary>
        /// Built from the static filename declared further down. Static fields are initialized
        /// before any instance field, so the name is already set here.
        /// </summary>
        private string filefullname=System.IO.Path.Combine(App.sysFolder, filename);
        private List<string> _comboBoxList = new List<string>();


        public UserControl_Search10()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Window20_Backup.FolderListRead supplies the remembered destination folders, and the
            // first one is preselected.
            _comboBoxList = Window20_Backup.FolderListRead(filefullname);
            comboBox.ItemsSource = _comboBoxList;
            if (_comboBoxList.Count > 0) comboBox.SelectedIndex = 0;
        }


        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            //**--------------------------------------------------
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog
            {
                // ダイアログに表示する説明テキストを指定する
                Description = "フォルダを選択してください",
            };

            // 初期選択するフォルダを指定する
            fbd.SelectedPath = @"c:\";
            // Browsing starts at the first remembered folder when there is one, otherwise at the
            // drive root set just above.
            if (_comboBoxList.Count > 0) fbd.SelectedPath = _comboBoxList[0];

            System.Windows.Forms.DialogResult result = fbd.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK) return;

            // Only the combo text is set here; the list is handed to
            // Window20_Backup.FolderListSave after a successful copy.
            comboBox.Text = fbd.SelectedPath;
        }

        private void Button2_Click(object sender, RoutedEventArgs e)
        {           
            // The destination is whatever text the combo holds, typed or chosen. It must be
            // non-empty and an existing folder.
            string savefolder = comboBox.Text;
            if(savefolder=="")
            {
                System.Windows.MessageBox.Show("コピー先フォルダを選択してください。", "コピー", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
            if (!System.IO.Directory.Exists(savefolder))
            {
                System.Windows.MessageBox.Show("指定されたフォルダが存在しません", "コピー", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
            //-------------------
            textBlock2.Text = "--- 索引簿の抽出　---";
            DoEvents();
            //-------------------
            List<dataClass> dclist = new List<dataClass>();
            // Snapshot of the rows shown in the main list view, each cast to dataClass; every
            // later step works from this list.
            for (int i=0;i< mainWindow.userControlListView.listView.Items.Count;i++)
            {
                dclist.Add((dataClass) mainWindow.userControlListView.listView.Items[i]);
            }
            if (dclist.Count == 0) 
            {
                System.Windows.MessageBox.Show("検索結果がありません。", "コピー", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
            //--------------------
            if (System.Windows.MessageBox.Show(string.Concat(dclist.Count.ToString(), "件 コピーします。\n よろしいですか?"), "コピー", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question)
                      != MessageBoxResult.Yes) { return; }
            //-------------------*
            textBlock2.Text = "--- フォルダ作成 ---";
            DoEvents();
            //-------------------*
            string filename = DateTime.Now.ToString("電磁的記録検索 yy年MM月dd日HH時mm分ss秒");
            string mainfolder = Path.Combine(savefolder,filename);
            if (Directory.Exists(mainfolder))
            {
                System.Windows.MessageBox.Show(filename + string.Concat(" フォルダが既に存在します\n",
                                        "削除または移動,名前変更してください "), "コピー", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                System.Diagnostics.Process.Start("EXPLORER.EXE", "\"" + savefolder + "\"");
                return;
            }

            // CreateDirectory makes every missing level of the path, so this also creates
            // mainfolder itself.
            string sysfolder = Path.Combine(savefolder, filename+@"\sys");
            try
            {
                Directory.CreateDirectory(sysfolder);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("[sys] 作成に失敗しました。\n" + ex.Message , "コピー",System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
            string delfolder = Path.Combine(savefolder, filename+@"\del");
            try
            {
                Directory.CreateDirectory(delfolder);
                System.IO.DirectoryInfo info = new System.IO.DirectoryInfo(delfolder);
                // The del subfolder is marked hidden right after it is created; a failure here
                // ends the export.
                info.Attributes = info.Attributes | FileAttributes.Hidden;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("[del] 作成に失敗しました。\n" + ex.Message, "アーカイブ",  MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            //-------------------*
            textBlock2.Text = "--- 電磁的記録 データの抽出 ---";
            DoEvents();
            //-------------------*
            var filelist = new List<string>();
            // Record files are resolved against App.folder. Rows with no filename or whose file is
            // missing are skipped without notice.
            for(int i=0;i<dclist.Count;i++)
            {
                string fn=dclist[i].filename;
                if (fn == null) continue;
                fn = Path.Combine(App.folder, fn); 
                if(File.Exists(fn))
                {
                    filelist.Add(fn);
                }
            }
            // All found record files are copied straight into mainfolder in one shell call. A
            // non-zero code is translated by getError and ends the export.
            int result = MyFileIO.Copy( filelist, mainfolder);
            if(result!=0) 
            {
                System.Windows.MessageBox.Show("電磁的記録の抽出に失敗しました。\n" + MyFileIO.getError(result) , "コピー",System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
            // Then every source file under App.folder is marked read-only, including those that
            // were writable before the copy.
            MyFileIO.ReadOnlySet(filelist);
            //---------------------------------
            textBlock2.Text = "--- 索引簿　コピー　---";
            DoEvents();

            //-------------*
            // 索引簿のコピー
            string fullfilename = Path.Combine(sysfolder, App.DatabaseName);
            // The index database is created in sys under the application's database name, and each
            // selected row goes into a new dataClass table.
            try
            {
                using (var dbconn = new SQLite.SQLiteConnection(fullfilename, true))
                {
                    dbconn.CreateTable<dataClass>();
                    for (int i = 0; i < dclist.Count; i++) dbconn.Insert(dclist[i]);
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show("索引簿の抽出に失敗しました。\n\n" + ex.Message, "コピー",
                                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
            //---------------------------------
            textBlock2.Text = "--- 操作履歴　抽出　---";
            DoEvents();
            //---------------------------------
            List<logClass> logclist=new List<logClass>();
            try
            {
                using (var dbconn = new SQLite.SQLiteConnection(App.DatabaseFullName, true))
                {
                    dbconn.CreateTable<logClass>();
                    // All history rows are read from the main database in date order. CreateTable
                    // runs first so the query does not fail on a database without that table.
                    logclist = dbconn.Query<logClass>("select * from logClass ORDER BY date ASC").ToList();
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show("履歴の抽出に失敗しました。" + ex.Message, "コピー",
                                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
            //対象データのIDだけ取り戻す
            List<logClass> logclass1 = new List<logClass>();
            // Keeps only history rows whose id equals the idno of an exported record, in their
            // date order; e.g. with records idno 3 and 7, only log rows with id 3 or 7 remain.
            for(int i=0;i<logclist.Count;i++)
            {
                int id1 = logclist[i].id;
                var ff1 = dclist.Find(x => x.idno == id1);
                    if (ff1 != null) logclass1.Add(logclist[i]);
            }

            //------------
            try
            {
                using (var dbconn = new SQLite.SQLiteConnection(fullfilename, true))
                {
                    dbconn.CreateTable<logClass>();
                    for (int i = 0; i < logclass1.Count; i++) dbconn.Insert(logclass1[i]);
                    dbconn.Close();
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show("履歴のコピーに失敗しました。\n\n" + ex.Message, "コピー",
                                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
            //--------------------------------
            List<string> dellist = new List<string>();
            // History rows name files kept in App.delFolder. The ones still present are gathered,
            // skipping null or empty names and missing files, and copied into the hidden del
            // folder.
            for (int i = 0; i < logclass1.Count; i++)
            {
                string ss = logclass1[i].filename;
                if (ss == null) continue;
                if (ss == "") continue;
                ss = Path.Combine(App.delFolder, ss);
                if (File.Exists(ss))
                {
                    dellist.Add(ss);
                }
            }
            if (dellist.Count > 0)
            {
                result = MyFileIO.Copy(dellist, delfolder);
                if (result != 0)
                {
                    System.Windows.MessageBox.Show(
                        "電磁的記録delの複写に失敗しました。\n" + MyFileIO.getError(result),
                                                    "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // As with the record files, these App.delFolder sources are set read-only after
                // the copy.
                MyFileIO.ReadOnlySet(dellist);
            }

            //---------------------
            textBlock2.Text = "--- TSVデータの作成　 ---";
            DoEvents();

            //==================================
            TSVFileClass.SaveTSV(dclist, sysfolder);
            this.mainWindow.SettingFile.Save(sysfolder);
            this.mainWindow.comboBoxList.save(sysfolder);
            //------------------------------------
            if (check1.IsChecked == true)
            {
                // When check1 is ticked the application is copied too. A non-zero result returns
                // here, before SetDBType and before the folder list is saved.
                result = Window20_Backup.CopyApp(sysfolder);
                if (result != 0) return;
            }
            //--------------------
            Window30.SetDBType(fullfilename, 10);

            //---------------------------------
            textBlock2.Text = "";
            // Explorer is started with "/select," so it opens the destination with the new folder
            // highlighted.
            if (System.Windows.MessageBox.Show(string.Concat(dclist.Count.ToString(), "件 コピー完了\n\nフォルダーを開きますか?"), "コピー", 
                                System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Information) == MessageBoxResult.Yes)
            {
                string a = "/select," + mainfolder;
                System.Diagnostics.Process.Start("EXPLORER.EXE", a);
            }
            //------------------------------------------------------------
            Window20_Backup.FolderListSave(savefolder, filefullname, _comboBoxList);
            comboBox.ItemsSource = _comboBoxList;
            comboBox.Items.Refresh();
        }

        /// <summary>
        /// Name of the list file under App.sysFolder that holds remembered destinations. It is
        /// static so that the filefullname initializer can use it.
        /// </summary>
        private static  string filename = "検索結果複写先フォルダ.txt";
        //---------------------------------------------------------------------        
        private void DoEvents()
        {

            // Handles pending dispatcher work on the UI thread. A nested frame is pushed, and a
            // Background-priority callback ends it, so everything queued at higher priority, such
            // as rendering the new status text, runs first.
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherOperationCallback callback = new DispatcherOperationCallback

                 (

                 delegate (object obj)

                 {

                     ((DispatcherFrame)obj).Continue = false;

                     return null;

                 });



            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, callback, frame);

            Dispatcher.PushFrame(frame);

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog and hands true back to the ShowDialog caller.
            DialogResult = true;
        }

    }
}
