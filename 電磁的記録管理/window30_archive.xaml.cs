/*
 * Splits older records off into an archive folder. The user picks a destination folder and a
 * boundary identifier made of a two-digit year part and a number. Button2_Click copies every index
 * row and log row at or below that boundary, with their files, into a timestamped folder that gets
 * its own SQLite index, a TSV export and the settings. It then deletes those rows and files from
 * the live database and folders, and also from the App.DatabaseFullName2 side when App.f二重化 is
 * nonzero. Every failing step before the live index is trimmed returns without touching live data,
 * and DoEvents lets the status text repaint between the blocking steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.IO;
using Path = System.IO.Path;
using System.Diagnostics;
using System.Windows.Threading;

using SQLite;
using System.Xaml.Permissions;

//SQLite,System.Xaml
namespace 電磁的記録管理
{
    /// <summary>
    /// window30_archive.xaml の相互作用ロジック
    /// </summary>
    public partial class Window30 : Window
    {

        /// <summary>
        /// Destination folders offered in the combo box, read from and saved back to filefullname
        /// through the Window20_Backup helpers.
        /// </summary>
        List<string> _comboBoxList = new List<string>();
        /// <summary>
        /// This instance initializer can use the static filename declared below it, because static
        /// fields are initialized before any instance is built.
        /// </summary>
        string filefullname = Path.Combine(App.sysFolder, filename);
        static string filename = "アーカイブ先フォルダ.txt";
        /// <summary>
        /// Button2_Click saves mainWindow.SettingFile and mainWindow.comboBoxList into the archive,
        /// so the caller must set this before the archive button is used.
        /// </summary>
        public MainWindow mainWindow;
        /// <summary>
        /// An idno to prefill the identifier boxes with. Zero means the smallest idno in the
        /// database is used instead.
        /// </summary>
        public int rp;

        public Window30()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Fills the folder list before the identifier is prefilled, so the combo box has
            // choices even if the database lookup below fails.
            _comboBoxList = Window20_Backup.FolderListRead(filefullname);
            comboBox.ItemsSource = _comboBoxList;
            // Selecting the first entry puts a path into comboBox.Text, which both buttons read.
            if(_comboBoxList.Count>0) comboBox.SelectedIndex = 0;

            if (rp != 0)
            {
                dataClass dataRecord = new dataClass();
                dataRecord.idno = rp;
                // The first two characters of idno_s go to textBox1, and Substring(3) skips the
                // character at index 2. The length check makes sure at least one character is left
                // for textBox2.
                if (dataRecord.idno_s.Length > 3)
                {
                    textBox1.Text = dataRecord.idno_s.Substring(0, 2);
                    textBox2.Text = dataRecord.idno_s.Substring(3);
                }
                textBox1.Focus();
            }
            else
            {
                try
                {
                    using (var db = new SQLiteConnection(App.DatabaseFullName, true))
                    {
                        textBox1.Text = "";
                        textBox2.Text = "";
                        try
                        {
                            // Min on an empty table would throw, so an empty index simply leaves
                            // both boxes blank.
                            if (db.Table<dataClass>().Count() != 0)
                            {
                                var iMin = db.Table<dataClass>().Select(m => m.idno).Min();
                                var dataRecord = new dataClass();
                                dataRecord.idno = iMin;
                                if (dataRecord.idno_s.Length > 3)
                                {
                                    textBox1.Text = dataRecord.idno_s.Substring(0, 2);
                                    textBox2.Text = dataRecord.idno_s.Substring(3);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Returning here skips the focus call; the using block still disposes
                            // the connection.
                            MessageBox.Show("先頭の識別番号が正しくありません" + "\n" + ex.Message, "開始", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        db.Close();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("索引簿の検索に失敗しました。" + "\n\n" + ex.Message, "開始", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Reached only when the lookup succeeded or the table was empty.
                textBox1.Focus();
            }
        }

        /////////////////////////////////////////////////////////////////////////////
        private void Window_SourceInitialized(object sender, EventArgs e)
        {

        }
        private void Button1_Click(object sender, RoutedEventArgs e)
        {

            // A Windows Forms folder dialog is used from WPF. It starts at the first remembered
            // folder, or at the drive root when the list is empty.
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            fbd.SelectedPath = @"c:\";
            if (_comboBoxList.Count > 0) fbd.SelectedPath = _comboBoxList[0];
            fbd.Description = "フォルダを選択してください";
            //ダイアログを表示する
            if (fbd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            // Writing Text instead of changing the selection lets a newly browsed folder be used
            // before it is added to the list.
            comboBox.Text = fbd.SelectedPath;
        }
        private void Button3_Click(object sender, RoutedEventArgs e)
        {
            // Opens the chosen folder in Explorer. The quotes keep paths with spaces as one
            // argument.
            string strPath = comboBox.Text;
            if (strPath == "")
            {
                MessageBox.Show("フォルダを選択してください。", "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            //指定したフォルダを開く
            Process.Start("EXPLORER.EXE", "\"" + strPath + "\"");
        }
        private void Button2_Click(object sender, RoutedEventArgs e)
        {
            string strPath = comboBox.Text;
            if (strPath == "")
            {
                MessageBox.Show("保存先フォルダを選択してください。", "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (System.IO.Directory.Exists(strPath) == false)
            {
                MessageBox.Show("指定されたフォルダが存在しません", "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            int i = 0;
            int ret = 0;

            int no1 = 0;
            // A failed parse leaves zero, which the range check below rejects.
            Int32.TryParse(textBox1.Text, out no1);
            // Only year parts 20 to 99 are accepted.
            if (no1 < 20 || no1 >= 100)
            {
                MessageBox.Show("指定された識別番号が正しくありません(YY)", "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                textBox1.Focus();
                return;
            }
            int no2 = 0;
            Int32.TryParse(textBox2.Text, out no2);
            // The number part must be 1 to 99999, so it fits in the five decimal places used when
            // the key is built.
            if (no2 < 1 || no2 >= 100000)
            {
                MessageBox.Show("指定された識別番号が正しくありません(no)", "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                textBox2.Focus();
                return;
            }
            // Builds the numeric key that idno and log id are compared against. For example, 24
            // and 123 give 24*100000+123 = 2400123. The largest possible key, 9999999, fits easily
            // in an int.
            i = no1 * 100000 + no2;
            textBlock2.Text = "--- 識別番号チェック ---";
            // Repaints the status text before the database work blocks the UI thread.
            DoEvents();

            dataClass data1; //先頭
            dataClass data2; //指定位置

            try
            {
                using (var db = new SQLiteConnection(App.DatabaseFullName, true))
                {
                    // Returning inside the using block still disposes the connection.
                    if (db.Table<dataClass>().Count() == 0)
                    {
                        MessageBox.Show("識別番号がありません!!", "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                        textBox1.Focus();
                        return;
                    }
                    try
                    {
                        // data1 is the oldest row. Its idno and idno_s are used later for the
                        // archive log entries.
                        var ino = db.Table<dataClass>().Select(m => m.idno).Min();
                        data1 = db.Get<dataClass>(ino); //先頭
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("先頭の識別番号が正しくありません" + "\n" + ex.Message, "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                        textBox1.Focus();
                        return;
                    }
                    try
                    {
                        // Get throws when no row has exactly this key, so the boundary must be an
                        // existing identifier, not just a value between two of them.
                        data2 = db.Get<dataClass>(i); //指定位置
                    }
                    catch (Exception ex)
                    {
                        // Exception text containing that phrase picks the not-found message; any
                        // other failure gets the generic invalid-identifier message.
                        if (ex.ToString().IndexOf("要素が含まれていません") > 0)
                        {
                            MessageBox.Show("指定された識別番号が見つかりません" + "\n" + ex.Message, "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                            textBox1.Focus();
                            return;
                        }
                        MessageBox.Show("指定された識別番号が正しくありません" + "\n" + ex.Message, "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                        textBox1.Focus();
                        return;
                    }
                    db.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("識別番号の検索に失敗しました。" + ex.Message, "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                textBox1.Focus();
                return;
            }

            //現在の索引簿の抽出
            textBlock2.Text = "--- 索引簿の抽出　 ---";
            DoEvents();
            List<dataClass> dt_base = new List<dataClass>();
            List<logClass> lg_base = new List<logClass>();
            try
            {
                using (var db = new SQLiteConnection(App.DatabaseFullName, true))
                {
                    string strSQL = "";
                    if (db.Table<dataClass>().Count() > 0)
                    {
                        // Every index row at or below the boundary is archived. The key i is bound
                        // to the placeholder.
                        strSQL = "Select * from dataClass where idno <= ?";
                        dt_base = db.Query<dataClass>(strSQL, i).ToList();
                    }
                    // CreateTable makes sure the log table exists, so the count and the later
                    // deletes do not fail on a database that has no log table yet.
                    db.CreateTable<logClass>();
                    if (db.Table<logClass>().Count() > 0)
                    {
                        // Log rows use the same boundary on id and are ordered by date, so the
                        // archive index receives them in time order.
                        strSQL = "Select * from logClass where id <= ? ORDER BY date ASC";
                        lg_base = db.Query<logClass>(strSQL, i).ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("索引簿の抽出に失敗しました。" + ex.Message, "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            //保存領域の作成
            MessageBoxResult dlgrst = MessageBox.Show(dt_base.Count.ToString() + "件 分割します。"+ "\n よろしいですか?", "アーカイブ", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (dlgrst != MessageBoxResult.Yes)
            {
                return;
            }
            textBlock2.Text = "--- フォルダ作成 ---";
            DoEvents();
            // The name is precise to the second, so two runs within the same second produce the
            // same name. The existence check below stops the second run.
            string strArchiveName = DateTime.Now.ToString("電磁的記録アーカイブ yy年MM月dd日HH時mm分ss秒");
            string folder1 = Path.Combine(strPath, strArchiveName);
            if (System.IO.Directory.Exists(folder1) == true)
            {
                MessageBox.Show(strArchiveName + " フォルダが既に存在します" + "\n" + "削除または移動,名前変更してください ", "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                //指定したフォルダを開く
                Process.Start("EXPLORER.EXE", "\"" + strPath + "\"");
                return;
            }
            // CreateDirectory also creates the missing parent, so this call creates the archive
            // root folder1 as well.
            string fold_sys = Path.Combine(strPath, strArchiveName + "\\" + "sys");
            try
            {
                System.IO.Directory.CreateDirectory(fold_sys);
            }
            catch (Exception ex)
            {
                MessageBox.Show("[sys] 作成に失敗しました。" + "\n" + ex.Message, "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            string fold_del = Path.Combine(strPath, strArchiveName + "\\" + "del");
            try
            {
                System.IO.Directory.CreateDirectory(fold_del);
                // The del copy of the log files is hidden from casual browsing.
                DirectoryInfo dInfo = new DirectoryInfo(fold_del);
                dInfo.Attributes |= FileAttributes.Hidden;   // 隠しフォルダにする
            }
            catch (Exception ex)
            {
                MessageBox.Show("[del] 作成に失敗しました。" + "\n" + ex.Message, "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }


            //対象ファイルの電磁的記録複写
            textBlock2.Text = "--- 電磁的記録 データの移行　 ---";
            DoEvents();

            List<string> files = new List<string>();
            // Builds the paths of index files that exist under App.folder. Missing files are
            // skipped without a message, and the same list is used later to delete the originals.
            for (int k = 0; k < dt_base.Count; k++)
            {
                string fl = dt_base[k].filename;
                if (fl != null)
                {
                    fl = Path.Combine(App.folder, fl);
                    if (System.IO.File.Exists(fl))
                    {
                        files.Add(fl);
                    }
                }
            }
            // Copies into the archive root. A nonzero result is an error code that
            // MyFileIO.getError turns into text.
            ret = MyFileIO.Copy(files, folder1);
            if (ret != 0)
            {
                MessageBox.Show("電磁的記録の複写に失敗しました。" + "\n" + MyFileIO.getError(ret), "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            //対象ファイルの電磁的記録delの複写
            List<string> files2 = new List<string>();
            // Log files come from App.delFolder. Null and empty names are skipped.
            for (int k = 0; k < lg_base.Count; k++) //複写対象
            {
                string fl = lg_base[k].filename;
                if (fl != null && fl != "")
                {
                    fl = Path.Combine(App.delFolder, fl);
                    if (System.IO.File.Exists(fl))
                    {
                        files2.Add(fl);
                    }
                }
            }
            // The copy is skipped when no log files exist, which also avoids creating an empty set
            // of work.
            if (files2.Count > 0)
            {
                ret = MyFileIO.Copy(files2, fold_del);
                if (ret != 0)
                {
                    MessageBox.Show("電磁的記録delの複写に失敗しました。" + "\n" + MyFileIO.getError(ret), "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            //保存側の別索引簿と電磁的記録delの作成
            textBlock2.Text = "--- 索引簿　移行　 ---";
            DoEvents();
            // The archive index has the same file name as the live database and sits in sys.
            string strPath1 = Path.Combine(fold_sys, App.DatabaseName);
            try
            {
                using (var db = new SQLiteConnection(strPath1, true))
                {
                    {
                        // Index rows and log rows go into one archive database, each into its own
                        // table.
                        db.CreateTable<dataClass>();
                        for (int k = 0; k < dt_base.Count; k++)
                        {
                            db.Insert(dt_base[k]);
                        }
                    }
                    //del
                    {
                        db.CreateTable<logClass>();
                        for (int k = 0; k < lg_base.Count; k++)
                        {
                            db.Insert(lg_base[k]);
                        }
                    }
                    db.Close();
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("保存側の索引簿の移行に失敗しました。" + "\n\n" + ex.Message, "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            //データ型保存(30:txt)
            SetDBType(strPath1, 30);

            //TSVファイル作成 _dat  このデータで復旧できる
            textBlock2.Text = "--- TSVデータの作成　 ---";
            DoEvents();

            // The TSV written into sys holds the same rows as the archive index.
            TSVFileClass.SaveTSV(dt_base, fold_sys);

            // Settings and the combo list are stored in sys so the archive carries its own
            // configuration.
            mainWindow.SettingFile.Save(fold_sys);
            mainWindow.comboBoxList.save(fold_sys);


            //システムフォルダの複写
            if (check1.IsChecked == true)
            {
                // A nonzero result stops the run before the live index or files are touched.
                ret = Window20_Backup.CopyApp(fold_sys);
                if (ret != 0)
                {
                    return ;
                }
            }

            //既存データ保護設定
            List<string> fils1 = new List<string>();
            // Marks the archived copies read-only. The paths are rebuilt against folder1 from the
            // same index rows.
            for (int k = 0; k < dt_base.Count; k++)
            {
                string fl = dt_base[k].filename;
                if (fl != null)
                {
                    fl = Path.Combine(folder1, fl);
                    if (System.IO.File.Exists(fl))
                    {
                        fils1.Add(fl);
                    }
                }
            }
            MyFileIO.ReadOnlySet(fils1);
            List<string> fils2 = new List<string>();
            for (int k = 0; k < lg_base.Count; k++)
            {
                string fl = lg_base[k].filename;
                if (fl != null && fl != "")
                {
                    fl = Path.Combine(fold_del, fl);
                    if (System.IO.File.Exists(fl))
                    {
                        fils2.Add(fl);
                    }
                }
            }
            if (files2.Count > 0)
            {
                MyFileIO.ReadOnlySet(fils2);
            }

            // 索引簿関係をバックアップ
            textBlock2.Text = "--- 索引簿　分離(削除)　 ---";
            DoEvents();

            //索引簿のバックアップ
            string backupFolder = Path.Combine(App.sysFolder, "索引簿BK.db");
            try
            {
                File.Copy(App.DatabaseFullName, backupFolder, true); //失敗していいやOK
            }
            catch
            {
                //失敗しても大丈夫(無視)
            }

            //索引簿(Before)移送
            try
            {
                using (var db = new SQLiteConnection(App.DatabaseFullName, true))
                {
                    if (db.Table<dataClass>().Count() > 0)
                    {
                        string strSQL = "delete from dataClass where idno <= ?";
                        // The delete is sent through Query, which returns no rows. The boundary
                        // matches the one used for extraction, so exactly the archived rows go.
                        db.Query<dataClass>(strSQL, i);
                    }
                    //del
                    if (db.Table<logClass>().Count() > 0)
                    {
                        string strSQL = "delete from logClass where id <= ?";
                        db.Query<logClass>(strSQL, i);
                    }
                    //log追加
                    logClass slg0 = Window1_Add.MKLogClass(
                        data1.idno,
                        String.Format("< アーカイブ >  {0} → {1} ", data1.idno_s, data2.idno_s) + "  " + DateTime.Now.ToString("yy/MM/dd HH:mm"),
                        "", "");
                    // The archive entry is inserted after the delete, so it stays in the live log.
                    // It records the range from data1 to data2 and the time, under data1's idno.
                    db.Insert(slg0);
                    slg0 = Window1_Add.MKLogClass(
                        data1.idno,
                        "",
                        "", "");
                    // A second entry for the same idno with empty text follows the archive entry.
                    db.Insert(slg0);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("索引簿の分離(削除)に失敗しました。" + "\n\n" + ex.Message, "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            //SQLiteデータベース更新直後に、メモリに記憶したデータがファイルへ反映される
            //だから、BK削除
            try
            {
                // The backup is removed only after the trim succeeded. If the trim fails, the
                // return above leaves the backup in place.
                File.Delete(backupFolder); //失敗していいやOK
            }
            catch
            {
                //失敗しても大丈夫(無視)
            }

            // When App.f二重化 is nonzero, the same trim and log entries are applied to
            // App.DatabaseFullName2.
            if (App.f二重化 != 0)
            {
                try
                {
                    using (var db = new SQLiteConnection(App.DatabaseFullName2, true))
                    {
                        if (db.Table<dataClass>().Count() > 0)
                        {
                            string strSQL = "delete from dataClass where idno <= ?";
                            db.Query<dataClass>(strSQL, i);
                        }
                        //del
                        if (db.Table<logClass>().Count() > 0)
                        {
                            string strSQL = "delete from logClass where id <= ?";
                            db.Query<logClass>(strSQL, i);
                        }
                        //log追加
                        logClass slg0 = Window1_Add.MKLogClass(
                            data1.idno,
                            String.Format("< アーカイブ >  {0} → {1} ", data1.idno_s, data2.idno_s) + "  " + DateTime.Now.ToString("yy/MM/dd HH:mm"),
                            "", "");
                        db.Insert(slg0);
                        slg0 = Window1_Add.MKLogClass(
                            data1.idno,
                            "",
                            "", "");
                        db.Insert(slg0);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("<二重化側> 索引簿の分離(削除)に失敗しました。" + "\n\n" + ex.Message, "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

            }

            //電磁的記録移送
            textBlock2.Text = "--- 電磁的記録　分離(削除)　 ---";
            DoEvents();
            // Deletes the originals that were copied into the archive. A failure is reported, but
            // the del files are still processed.
            ret = MyFileIO.Delete(files);
            if (ret != 0)
            {
                MessageBox.Show("電磁的記録の削除に失敗しました。" + "\n" + MyFileIO.getError(ret), "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                //失敗しても、電磁的記録delは実行する。
            }
            ret = MyFileIO.Delete(files2);
            if (ret != 0)
            {
                MessageBox.Show("電磁的記録 delの削除に失敗しました。" + "\n" + MyFileIO.getError(ret), "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            //二重化側
            if (App.f二重化 != 0)
            {
                //対象ファイルの電磁的記録削除
                List<string> files1d = new List<string>();
                // Rebuilds the file paths against App.folder2 and deletes only the ones that exist
                // there.
                for (int k = 0; k < dt_base.Count; k++)
                {
                    string fl = dt_base[k].filename;
                    if (fl != null)
                    {
                        fl = Path.Combine(App.folder2, fl);
                        if (System.IO.File.Exists(fl))
                        {
                            files1d.Add(fl);
                        }
                    }
                }
                ret = MyFileIO.Delete(files1d);
                if (ret != 0)
                {
                    MessageBox.Show("<二重化側> 電磁的記録の削除に失敗しましたの削除に失敗しました。" + "\n" + MyFileIO.getError(ret), "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                    //失敗しても、電磁的記録delは実行する。
                }
                //対象ファイルの電磁的記録delの削除
                List<string> files2d = new List<string>();
                for (int k = 0; k < lg_base.Count; k++)
                {
                    string fl = lg_base[k].filename;
                    if (fl != null && fl != "")
                    {
                        fl = Path.Combine(App.delFolder2, fl);
                        if (System.IO.File.Exists(fl))
                        {
                            files2d.Add(fl);
                        }
                    }
                }
                ret = MyFileIO.Delete(files2d);
                if (ret != 0)
                {
                    MessageBox.Show("<二重化側> 電磁的記録delの複写に失敗しました。" + "\n" + MyFileIO.getError(ret), "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                    // Returning here skips the completion dialog and leaves the folder list
                    // unsaved.
                    return;
                }

            }

            textBlock2.Text = "";
            MessageBoxResult dlgrst1 = MessageBox.Show(dt_base.Count.ToString() + "件 分割完了" + "\n\n" + "フォルダーを開きますか　?", "アーカイブ", MessageBoxButton.YesNo, MessageBoxImage.Information);
            if (dlgrst1 == MessageBoxResult.Yes)
            {
                // The /select switch opens the parent folder with the archive folder highlighted.
                string param = "/select," + folder1;
                System.Diagnostics.Process.Start("EXPLORER.EXE", param);
            }

            //ここまで到達したら保存して次へ
            Window20_Backup.FolderListSave(comboBox.Text, filefullname, _comboBoxList);
            comboBox.ItemsSource = _comboBoxList;
        }
        /// <summary>
        /// Pushes a nested dispatcher frame. The Background-priority callback ends that frame once
        /// the higher-priority work queued before it, such as rendering the new status text, has
        /// been processed.
        /// </summary>
        private void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();

            DispatcherOperationCallback callback =
                 delegate (object obj)
                 {
                     ((DispatcherFrame)obj).Continue = false;
                     return null;
                 };

            Dispatcher.CurrentDispatcher.BeginInvoke
                (DispatcherPriority.Background, callback, frame);
            Dispatcher.PushFrame(frame);
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window. This works only when the window was opened
            // with ShowDialog.
            DialogResult = true;
        }

        /// <summary>
        /// Returns the fileype of the first fTypeClass row. An empty table, or an error after its
        /// message box, yields 0.
        /// </summary>
        public static int GetDBType(string dbfile)
        {
            try
            {
                using (var db = new SQLiteConnection(dbfile, true))
                {
                    db.CreateTable<fTypeClass>();
                    if (db.Table<fTypeClass>().Count() > 0)
                    {
                        var rst1 = db.Query<fTypeClass>("Select * from fTypeClass");
                        // Only the first row is read, even if the table holds more than one.
                        return rst1[0].fileype;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("ファイル種類の取得に失敗しました。(type)" + ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return 0; //設定　TXT
        }
        /// <summary>
        /// Stores the type in the row with pKey 1. It updates when the table already has rows and
        /// inserts otherwise, and always returns 0.
        /// </summary>
        public static int SetDBType(string dbfile,int ftype)
        {
            try
            {
                using (var db = new SQLiteConnection(dbfile, true))
                {
                    db.CreateTable<fTypeClass>();
                    fTypeClass p = new fTypeClass();
                    p.pKey = 1;
                    p.fileype = ftype;

                    if (db.Table<fTypeClass>().Count() > 0)
                    {
                        db.Update(p);
                    }
                    else
                    {
                        db.Insert(p);
                    }

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("ファイル種類の設定に失敗しました。(type)" + ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return 0; //設定　TXT
        }

        private void Button4_Click(object sender, RoutedEventArgs e)
        {
            // Opens Window31 as a modal child, owned by this window.
            var w1 = new Window31();
            w1.Owner = this;           // 親ウィンドウを設定
            w1.ShowDialog();           // モーダルウィンドウにする
        }
    }
}
