/*
 * Moves index records between the working index database and an archive database in a folder the
 * user picks. Each move also carries the record's file, its log rows and the del files those logs
 * name. Loading fills the left list from App.DatabaseFullName. Choosing a folder runs setDstList,
 * which accepts the folder only if its sys database is of the archive type, and then fills the
 * right list. Button2 archives the left selection through sub1 and Button3 restores the right one
 * through sub2; each first places the record in the other list by idno, then updates the
 * databases, then moves files. When App.f二重化 is nonzero, changes are repeated on the mirror
 * database and folders.
 */
using Microsoft.Win32;
using SQLite;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using 電磁的記録管理;

namespace 電磁的記録管理
{
    /// <summary>
    /// Window31.xaml の相互作用ロジック
    /// </summary>
    public partial class Window31 : Window
    {
        /// <summary>
        /// Name of the folder-list text file under App.sysFolder. It fills the combo box at load
        /// and is written back by Button_Click.
        /// </summary>
        static string filename = "アーカイブ先フォルダ2.txt";
        private string filefullname = Path.Combine(App.sysFolder, filename);
        private List<string> _comboBoxList = new List<string>();
        /// <summary>
        /// userList1 mirrors the working database and backs listView1; userList2 mirrors the
        /// archive database and backs listView2. Their indexes match the list views' item indexes,
        /// which Button2 and Button3 rely on.
        /// </summary>
        private List<dataClass> userList1 = new List<dataClass>();
        private List<dataClass> userList2 = new List<dataClass>();
        /// <summary>
        /// Path of the archive database, set by setDstList. It stays empty until a folder passes
        /// validation and is cleared again on any failure, so Button2 and Button3 refuse to run
        /// while it is empty.
        /// </summary>
        string DatabaseFullName10 = "";
        /// <summary>
        /// Folder that archived files are moved into and out of; its del subfolder receives the
        /// deleted-file copies.
        /// </summary>
        string DstFolder = "";
        int[] sel_1 = new int[] { };

        public Window31()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The combo box is bound directly to the list read from the file, so Button_Click can
            // save that same list back.
            _comboBoxList = Window20_Backup.FolderListRead(filefullname);
            comboBox.ItemsSource = _comboBoxList;
            //---------------------------
            try
            {
                using (SQLiteConnection db = new SQLiteConnection(App.DatabaseFullName,true))
                {
                    String sql = "";
                    // If the table has no rows, userList1 stays empty and the left list shows
                    // nothing.
                    if (db.Table<dataClass>().Count() > 0)
                    {
                        sql = "Select * from dataClass ";
                        userList1 = db.Query<dataClass>(sql, new object[0]).ToList();
                    }
                }
                listView1.ItemsSource = userList1;
                sel_1 = new int[listView1.Items.Count];
            }
            catch (Exception ex)
            {
                // Any database error leaves the left list unfilled, and the window stays open.
                MessageBox.Show("索引簿1の抽出に失敗しました。" + ex.Message, "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            //---- setting firstDialog ------
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            // The dialog starts at the first remembered folder, or at c:\ when the list is empty.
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

            // Putting the chosen path into the combo box makes it the text that Button_Click saves
            // and Button5 opens.
            comboBox.Text = dialog.SelectedPath;
            string folder = comboBox.Text;
            if (folder == null || folder == "")
            {
                MessageBox.Show("フォルダを選択してください。", "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            setDstList(folder);
        }

        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the combo box has no matching entry, which is caught by
            // the check below.
            string folder = (string)comboBox.SelectedItem;
            if (folder == null || folder == "")
            {
                MessageBox.Show("フォルダを選択してください。", "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            setDstList(folder);
        }

        /// <summary>
        /// Validates a candidate archive folder and loads its records into the right list.
        /// DstFolder is set before validation, but DatabaseFullName10 is left empty on any failure.
        /// </summary>
        private void setDstList(string dir)
        {
            DstFolder = dir;
            // For example, a dir of D:\arc gives D:\arc\sys\ followed by App.DatabaseName.
            DatabaseFullName10 = Path.Combine(dir, "sys\\" + App.DatabaseName);
            // Only a database for which Window30.GetDBType returns 30 is accepted as an archive.
            if(Window30.GetDBType(DatabaseFullName10) != 30)
            {
                DatabaseFullName10 = "";
                MessageBox.Show("アーカイブ保存フォルダではありません\n正しいフォルダを選択してください。",
                    "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            
            try
            {
                // The list is reset first, so an empty archive table does not leave the previous
                // folder's records in the right list.
                userList2 = new List<dataClass>();
                using (SQLiteConnection db = new SQLiteConnection(DatabaseFullName10, true))
                {
                    String sql = "";
                    if (db.Table<dataClass>().Count() > 0)
                    {
                        sql = "Select * from dataClass ";
                        userList2 = db.Query<dataClass>(sql, new object[0]).ToList();
                    }
                }
                listView2.ItemsSource = userList2;
            }
            catch (Exception ex)
            {
                // Clearing the path makes later move attempts stop at the folder check.
                DatabaseFullName10 = "";
                MessageBox.Show("索引簿2の抽出に失敗しました。" + ex.Message, "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }
        private void Button5_Click(object sender, RoutedEventArgs e)
        {
            string url = comboBox.Text;
            if (url == "")
            {
                MessageBox.Show("フォルダを選択してください。", "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // The path is quoted so that folders with spaces reach Explorer as one argument.
            System.Diagnostics.Process.Start("EXPLORER.EXE", "\"" + url + "\"");
        }
        /// <summary>
        /// Archives the record selected on the left. The record is inserted into userList2 before
        /// the first entry with a larger idno, so the list keeps ascending idno order when it is
        /// already sorted. For right-hand ids 3, 7 and 9 with a record of 5, the loop inserts at
        /// index 1, giving 3, 5, 7, 9; a record of 10 finds no larger id and is appended. A
        /// matching idno aborts before anything changes.
        /// </summary>
        private void Button2_Click(object sender, RoutedEventArgs e)
        {
            if (DatabaseFullName10 == "")
            {
                MessageBox.Show("フォルダを選択してください。", "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            int i = listView1.SelectedIndex;
            if (i == -1)
            {
                MessageBox.Show("移動データを選択してください",
                           "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // i is also the record's position in userList1, because listView1 is bound to that
            // list.
            dataClass rec = (dataClass)listView1.Items[i];

            int fg = 0;
            for (int j = 0; j < listView2.Items.Count; ++j)
            {
                if (((dataClass)listView2.Items[j]).idno == rec.idno)
                {
                    MessageBox.Show("同じ識別番号が見つかりました ",
                        "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                else
                if (((dataClass)listView2.Items[j]).idno > rec.idno)
                {
                    fg = 1;
                    userList2.Insert(j, rec);
                    userList1.RemoveAt(i);
                    break;
                }
            }
            if (fg == 0)
            {
                userList2.Add(rec);
                userList1.RemoveAt(i);
            }

            // The lists are changed before the databases. If sub1 reports failure, the record is
            // put back at its original left-hand position and removed from the right.
            if (!sub1(rec))
            {
                userList2.Remove(rec);
                userList1.Insert(i, rec);
                return;
            }

            //ファイル移動
            string s = Path.Combine(App.folder, rec.filename);
            string t = Path.Combine(DstFolder, rec.filename);
            int err = MyFileIO.Move(s, t);
            if (err != 0)
            {
                MessageBox.Show(rec.filename + "\nの移動に失敗しました\n "
                                    + MyFileIO.getError(err),
                              "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // The archived file is marked read-only.
            MyFileIO.ReadOnlySet(t);

            // 二重化
            if (App.f二重化 != 0 && err == 0)
            {
                err = MyFileIO.Delete(Path.Combine(App.folder2, rec.filename));
                if (err != 0)
                {
                    MessageBox.Show("<二重化側> " + rec.filename + "\nの削除に失敗しました\n "
                                        + MyFileIO.getError(err),
                                  "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            // List<T> raises no change notifications, so each view is rebound and refreshed to
            // show the edited lists.
            listView1.ItemsSource = userList1;
            listView1.Items.Refresh();
            listView2.ItemsSource = userList2;
            listView2.Items.Refresh();
        }

        /// <summary>
        /// Performs the database side of archiving. The record is inserted into the archive
        /// database and deleted from the working and mirror databases. Its log rows are then moved
        /// to the archive database, replaced in the working database by two new rows, and the del
        /// files they name are moved. Returns false only when an exception is thrown, after showing
        /// it; steps already done by then are not reversed here.
        /// </summary>
        private bool sub1(dataClass rec1)
        {
            try
            {
                using (SQLiteConnection db1 = new SQLiteConnection(DatabaseFullName10, true))
                {
                    db1.Insert(rec1);
                }
                using (SQLiteConnection db2 = new SQLiteConnection(App.DatabaseFullName,true))
                {
                    db2.Delete(rec1);
                }
                // 二重化
                if (App.f二重化 != 0)
                {
                    using (SQLiteConnection db1 = new SQLiteConnection(App.DatabaseFullName2,true))
                    {
                        db1.Delete(rec1);
                    }
                }

                var listLog = new List<logClass>();
                using (SQLiteConnection db2 = new SQLiteConnection(App.DatabaseFullName,true))
                {
                    if (db2.Table<logClass>().Count() > 0)
                    {
                        // The logs are read in pKey order before being deleted, so they can be
                        // copied to the archive in their original sequence.
                        String sql = "Select * from logClass where id =" + rec1.idno.ToString() + " ORDER BY pKey ASC";
                        listLog = db2.Query<logClass>(sql, new object[0]).ToList();

                        sql = "delete from logClass where id = " + rec1.idno.ToString();
                        db2.Query<logClass>(sql, new object[0]);
                    }
                    // <ログ>
                    logClass rec2 = Window1_Add.MKLogClass(rec1.idno, String.Format("< アーカイブ >  {0} ", rec1.idno_s) +
                        "  " + DateTime.Now.ToString("yy/MM/dd HH:mm"), "", "");
                    // After the old rows are removed, the working database keeps only an archive
                    // marker with the display id and a yy/MM/dd HH:mm timestamp, followed by an
                    // empty log row.
                    db2.Insert(rec2); // <ログ>

                    logClass rec3 = Window1_Add.MKLogClass(rec1.idno, "", "", "");
                    db2.Insert(rec3); // <ログ>
                }
                //-------------------------------------------------------------------------------
                string DstDelFolder = DstFolder + "\\del";
                // Every del file named by a moved log is moved from App.delFolder to the archive's
                // del folder. Names that are empty, or whose file is missing, are skipped.
                for (int i = 0; i < listLog.Count; ++i)
                {
                    string fn = listLog[i].filename;
                    if (fn != null && fn != "")
                    {
                        String src = Path.Combine(App.delFolder, fn);
                        if (File.Exists(src))
                        {
                            string dst = Path.Combine(DstDelFolder, fn);
                            int err = MyFileIO.Move(src, dst);
                            if (err != 0)
                            {
                                MessageBox.Show("電磁的記録delの複写に失敗しました。\n" + MyFileIO.getError(err),
                                    "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                                // A failed move is reported and skipped, so the remaining files
                                // are still processed.
                                continue;
                            }
                            MyFileIO.ReadOnlySet(dst);
                        }
                    }
                }
                //----------------------------
                // 二重化
                if (App.f二重化 != 0)
                {
                    // The mirror database gets the same log deletion and the same two new rows as
                    // the working database.
                    using (SQLiteConnection db1 = new SQLiteConnection(App.DatabaseFullName2,true))
                    {
                        if (db1.Table<logClass>().Count() > 0)
                        {
                            String sql = "delete from logClass where id = " + rec1.idno.ToString();
                            db1.Query<logClass>(sql, new object[0]);
                        }
                        // <ログ>
                        logClass rec2 = Window1_Add.MKLogClass(rec1.idno, String.Format("< アーカイブ >  {0} ", rec1.idno_s) +
                            "  " + DateTime.Now.ToString("yy/MM/dd HH:mm"), "", "");
                        db1.Insert(rec2); // <ログ>

                        logClass rec3 = Window1_Add.MKLogClass(rec1.idno, "", "", "");
                        db1.Insert(rec3); // <ログ>
                    }
                }
                //-------------------------------------------
                if (listLog.Count > 0)
                {
                    // 追加した<log>で保存する
                    using (SQLiteConnection db = new SQLiteConnection(DatabaseFullName10, true))
                    {
                        // CreateTable makes the log table exist in the archive database before the
                        // copied rows are inserted.
                        db.CreateTable<logClass>();
                        for (int i = 0; i < listLog.Count; ++i)
                        {
                            db.Insert(listLog[i]);
                        }
                    }
                    // The mirror's copies of the moved del files are deleted. This runs whenever
                    // any logs were moved.
                    for (int i = 0; i < listLog.Count; ++i)
                    {
                        string fn = listLog[i].filename;
                        if (fn != null && fn != "")
                        {
                            String dst = Path.Combine(App.delFolder2, fn);
                            if (File.Exists(dst))
                            {
                                int err = MyFileIO.Delete(dst);
                                if (err != 0)
                                {
                                    MessageBox.Show("<二重化側> 電磁的記録delの複写に失敗しました。\n" + MyFileIO.getError(err),
                                        "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                                    // A failed deletion ends the loop but still counts as success,
                                    // so the caller goes on to move the record's file.
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("索引簿の操作に失敗しました。" + ex.Message, "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Restores the record selected on the right to the working side. It uses the same ordered
        /// insert and duplicate check as Button2, with the two lists swapped, and restores both
        /// lists if sub2 fails.
        /// </summary>
        private void Button3_Click(object sender, RoutedEventArgs e)
        {
            if (DatabaseFullName10 == "")
            {
                MessageBox.Show("フォルダを選択してください。", "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            int i = listView2.SelectedIndex;
            if (i == -1)
            {
                MessageBox.Show("移動データを選択してください",
                            "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            dataClass rec = (dataClass)listView2.Items[i];

            int fg = 0;
            for (int j = 0; j < listView1.Items.Count; ++j)
            {
                if (((dataClass)listView1.Items[j]).idno == rec.idno)
                {
                    MessageBox.Show("同じ識別番号が見つかりました ",
                        "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                else
                if (((dataClass)listView1.Items[j]).idno > rec.idno)
                {
                    fg = 1;
                    userList1.Insert(j, rec);
                    userList2.RemoveAt(i);
                    break;
                }
            }
            if (fg == 0)
            {
                userList1.Add(rec);
                userList2.RemoveAt(i);
            }
            if (!sub2(rec))
            {
                userList1.Remove(rec);
                userList2.Insert(i, rec);
                return;
            }

            //ファイル移動
            string s = Path.Combine(DstFolder, rec.filename);
            string t = Path.Combine(App.folder, rec.filename);
            int err = MyFileIO.Move(s, t);
            if (err != 0)
            {
                MessageBox.Show(rec.filename + "\nの移動に失敗しました\n "
                                    + MyFileIO.getError(err),
                              "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            MyFileIO.ReadOnlySet(t);

            // 二重化
            if (App.f二重化 != 0)
            {
                // When mirroring, the restored file is copied from the working folder to
                // App.folder2, and both copies are made read-only.
                string s2 = Path.Combine(App.folder, rec.filename);
                string t2 = Path.Combine(App.folder2, rec.filename);
                err = MyFileIO.Copy(s2, t2);
                if (err != 0)
                {
                    MessageBox.Show("<二重化側> " + rec.filename + "\nの複写に失敗しました\n "
                                        + MyFileIO.getError(err),
                                  "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                MyFileIO.ReadOnlySet(s2);
                MyFileIO.ReadOnlySet(t2);
            }

            listView2.ItemsSource = userList2;
            listView2.Items.Refresh();
            listView1.ItemsSource = userList1;
            listView1.Items.Refresh();
        }
        /// <summary>
        /// Performs the database side of restoring. The record is inserted into the working
        /// database (and the mirror database when enabled) and deleted from the archive database.
        /// Its archived log rows are then removed and appended to the working database after a new
        /// merge marker and an empty row, and the del files they name are moved back. Returns false
        /// only on an exception.
        /// </summary>
        private bool sub2(dataClass rec2)
        {
            try
            {
                using (SQLiteConnection db1 = new SQLiteConnection(App.DatabaseFullName, true))
                {
                    db1.Insert(rec2);
                }
                // 二重化
                if (App.f二重化 != 0)
                {
                    using (SQLiteConnection db1 = new SQLiteConnection(App.DatabaseFullName2, true))
                    {
                        db1.Insert(rec2);
                    }
                }
                using (SQLiteConnection db2 = new SQLiteConnection(DatabaseFullName10,true))
                {
                    db2.Delete(rec2);
                }

                var listLog = new List<logClass>();
                using (SQLiteConnection db2 = new SQLiteConnection(DatabaseFullName10,true))
                {
                    if (db2.Table<logClass>().Count() > 0)
                    {
                        // The archived logs are read in pKey order and then deleted from the
                        // archive database.
                        String sql = "Select * from logClass where id =" + rec2.idno.ToString() + " ORDER BY pKey ASC";
                        listLog = db2.Query<logClass>(sql, new object[0]).ToList();

                        sql = "delete from logClass where id = " + rec2.idno.ToString();
                        db2.Query<logClass>(sql, new object[0]);
                    }
                }
                using (SQLiteConnection db2 = new SQLiteConnection(App.DatabaseFullName,true))
                {
                    // This makes the log table exist in the working database before the inserts.
                    db2.CreateTable<logClass>();

                    // <ログ>
                    logClass rec3 = Window1_Add.MKLogClass(rec2.idno, String.Format("< マージ >  {0} ", rec2.idno_s) +
                        "  " + DateTime.Now.ToString("yy/MM/dd HH:mm"), "", "");
                    db2.Insert(rec3); // <ログ>

                    logClass rec4 = Window1_Add.MKLogClass(rec2.idno, "", "", "");
                    db2.Insert(rec4); // <ログ>

                    // The restored logs are inserted after the merge marker and the empty row, so
                    // in the working database they follow those two rows.
                    for (int i = 0; i < listLog.Count; ++i)
                    {
                        db2.Insert(listLog[i]);
                    }
                }
                // del files come back from the archive's del folder into App.delFolder and are
                // marked read-only. Failures are reported and skipped.
                String s = DstFolder + "\\del";
                for (int i = 0; i < listLog.Count; ++i)
                {
                    string fn = listLog[i].filename;
                    if (fn != null && fn != "")
                    {
                        String src = Path.Combine(s, fn);
                        if (File.Exists(src))
                        {
                            string dst = Path.Combine(App.delFolder, fn);
                            int err = MyFileIO.Move(src, dst);
                            if (err != 0)
                            {
                                MessageBox.Show("電磁的記録delの複写に失敗しました。\n" + MyFileIO.getError(err),
                                    "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                                continue;
                            }
                            MyFileIO.ReadOnlySet(dst);
                        }
                    }
                }
                if (App.f二重化 != 0)
                {
                    // The mirror database receives the same merge marker, empty row and restored
                    // logs.
                    using (SQLiteConnection db1 = new SQLiteConnection(App.DatabaseFullName2,true))
                    {
                        db1.CreateTable<logClass>();
                        // <ログ>
                        logClass rec3 = Window1_Add.MKLogClass(rec2.idno, String.Format("< マージ >  {0} ", rec2.idno_s) +
                            "  " + DateTime.Now.ToString("yy/MM/dd HH:mm"), "", "");
                        db1.Insert(rec3); // <ログ>

                        logClass rec4 = Window1_Add.MKLogClass(rec2.idno, "", "", "");
                        db1.Insert(rec4); // <ログ>

                        db1.CreateTable<logClass>();
                        for (int i = 0; i < listLog.Count; ++i)
                        {
                            db1.Insert(listLog[i]);
                        }
                    }
                    //-------------------------------------------------------------------------------
                    for (int i = 0; i < listLog.Count; ++i)
                    {
                        string fn = listLog[i].filename;
                        if (fn != null && fn != "")
                        {
                            string src = Path.Combine(App.delFolder, fn);
                            if (File.Exists(src))
                            {
                                string dst = Path.Combine(App.delFolder2, fn);
                                int err = MyFileIO.Copy(src, dst);
                                if (err != 0)
                                {
                                    MessageBox.Show("電磁的記録delの複写に失敗しました。\n" + MyFileIO.getError(err),
                                        "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                                    // A failed copy stops the remaining copies but still reports
                                    // success to Button3.
                                    return true;
                                }
                                MyFileIO.ReadOnlySet(src);
                                MyFileIO.ReadOnlySet(dst);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("索引簿の操作に失敗しました。" + ex.Message, "アーカイブ", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The combo box text is saved into the folder-list file before the window closes with a
        /// true result.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Window20_Backup.FolderListSave(comboBox.Text, filefullname, _comboBoxList);
            DialogResult = true;
        }

        /// <summary>
        /// Shows the fields of the left-hand selection in the detail text blocks. When nothing is
        /// selected, for example after the lists are rebound, all eight blocks are cleared.
        /// </summary>
        private void listView1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listView1.SelectedIndex == -1)
            {
                textBlock10.Text = "";
                textBlock11.Text = "";
                textBlock12.Text = "";
                textBlock13.Text = "";
                textBlock14.Text = "";
                textBlock15.Text = "";
                textBlock16.Text = "";
                textBlock17.Text = "";
                return;
            }
            dataClass p = listView1.SelectedItem as dataClass;

            textBlock10.Text = p.idno_s;
            textBlock11.Text = p.item1;
            textBlock12.Text = p.item2;
            textBlock13.Text = p.item3;
            textBlock14.Text = p.price_s;
            textBlock15.Text = p.date1_s;
            textBlock16.Text = p.comments;
            textBlock17.Text = p.filename;
        }

        /// <summary>
        /// Does the same as listView1_SelectionChanged for the archive list and its own text
        /// blocks.
        /// </summary>
        private void listView2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listView2.SelectedIndex == -1)
            {
                textBlock20.Text = "";
                textBlock21.Text = "";
                textBlock22.Text = "";
                textBlock23.Text = "";
                textBlock24.Text = "";
                textBlock25.Text = "";
                textBlock26.Text = "";
                textBlock27.Text = "";
                return;
            }
            dataClass p = listView2.SelectedItem as dataClass;

            textBlock20.Text = p.idno_s;
            textBlock21.Text = p.item1;
            textBlock22.Text = p.item2;
            textBlock23.Text = p.item3;
            textBlock24.Text = p.price_s;
            textBlock25.Text = p.date1_s;
            textBlock26.Text = p.comments;
            textBlock27.Text = p.filename;
        }
    }
}
