/*
 * Backs up the application's data folder into a new timestamped subfolder of a destination the
 * user picks, and can also copy the running program's folder so the backup can be run portably. On
 * load, the window reads the remembered destination list from a text file in App.sysFolder and
 * measures the data folder and the program folder. The backup button checks free space against
 * those sizes and copies the data with FolderBackup. It then writes a TSV of the dataClass rows
 * into the backup's sys folder, runs CopyApp when requested, and puts the destination at the head
 * of the remembered list. The static helpers show their own error message and return -1 on
 * failure, or 0 on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.IO;
using System.Reflection;
using SQLite;

using System.Diagnostics;
using Microsoft.Win32;
using System.Windows.Forms;
using MsgBox = System.Windows.MessageBox;
using DataGridRow = System.Windows.Controls.DataGridRow;
using DataGrid = System.Windows.Controls.DataGrid;
using MessageBox = System.Windows.MessageBox;
using System.Security.Cryptography;

namespace 電磁的記録管理
{
    /// <summary>
    /// Window20_backup.xaml の相互作用ロジック
    /// </summary>
    public partial class Window20_Backup : Window
    {
        /// <summary>
        /// The same list instance is bound to the combo box and changed in place by FolderListSave,
        /// so the new entry appears after Items.Refresh.
        /// </summary>
        List<string> _comboBoxList = new List<string>();
        static string filename = "バックアップ先フォルダ.txt";
        string filefullname = System.IO.Path.Combine(App.sysFolder, filename);

        /// <summary>
        /// Measured once in Window_Loaded and used by the free-space check in Button2_Click; these
        /// fields are not updated after a backup.
        /// </summary>
        private long dirsize;
        private long dirsize2;

        public Window20_Backup()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A missing list file yields an empty list, so nothing is selected and the combo box
            // text stays empty.
            _comboBoxList = FolderListRead(filefullname);

            comboBox.ItemsSource = _comboBoxList;
            if (_comboBoxList.Count > 0)
                comboBox.SelectedIndex = 0;

            dirsize = GetDirectorySize(new DirectoryInfo(App.folder));

            FileInfo myAssembly = new FileInfo(Assembly.GetExecutingAssembly().Location);
            dirsize2 = GetDirectorySize(new DirectoryInfo(myAssembly.Directory.FullName));

            textBlock1.Text = "現在使用されているファイルサイズは、" + FormatBytes(dirsize) + "です。";
            textBlock2.Text  = "                  ポータブルを含めると、" + FormatBytes(dirsize + dirsize2) + "です。";
        }

        /// <summary>
        /// Removes the TSV file, ポータブル.exe and the app folder from the sys folder; the last two are
        /// the names CopyApp creates. Each failure is swallowed so that a locked file does not stop
        /// the window from opening.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // 標準TSVファイルは削除する
            string fname = System.IO.Path.Combine(App.sysFolder, App.TSVFileName);
            if (File.Exists(fname))
            {
                try { File.Delete(fname); } catch { }
            }

            // ポータブルのみ　ポータブルを削除する
            fname = System.IO.Path.Combine(App.sysFolder, "ポータブル.exe");
            if (File.Exists(fname))
            {
                try { File.Delete(fname); } catch { }
            }

            // セットアップ実行ファイルのみ　appフォルダ削除する
            fname = System.IO.Path.Combine(App.sysFolder, "app");
            if (System.IO.Directory.Exists(fname))
            {
                try { MyFileIO.Delete(fname); } catch { }
            }

        }

        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            var folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            // Starts at the first remembered folder when there is one; FolderListSave inserts at
            // index 0, so that is the most recently added destination.
            folderDialog.SelectedPath = @"c:\";
            if (_comboBoxList.Count > 0)
                folderDialog.SelectedPath = _comboBoxList[0];
            folderDialog.Description = "フォルダを選択してください";
            if (folderDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            // Only fills the text; the folder is remembered after a backup to it succeeds.
            comboBox.Text = folderDialog.SelectedPath;
        }



        private void Button3_Click(object sender, RoutedEventArgs e)
        {
            string path = comboBox.Text;
            if (path == "")
            {
                MessageBox.Show("フォルダを選択してください。", "バックアップ", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // The path is quoted so that a folder name containing spaces reaches Explorer as one
            // argument.
            System.Diagnostics.Process.Start("EXPLORER.EXE", "\"" + path + "\"");
        }

        private void Button2_Click(object sender, RoutedEventArgs e)
        {
            string path = comboBox.Text;

            if (path == "")
            {
                MessageBox.Show("バックアップ先フォルダを選択してください。", "バックアップ", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            if (Directory.Exists(path) == false)
            {
                MessageBox.Show("指定されたフォルダが存在しません", "バックアップ", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }


            // 空容量確認
            try
            {
                // Takes the drive from the first character. For a UNC path such as \\server\share
                // that character is a backslash, DriveInfo throws ArgumentException, and the
                // filtered catch below skips the space check.
                DriveInfo drive = new DriveInfo(path.Substring(0, 1));

                if (drive.IsReady == true)
                {
                    // ポータブル実行ならば、余裕を考慮する
                    if (check1.IsChecked == true)
                    {
                        // サイズ確認
                        if (drive.AvailableFreeSpace < dirsize + dirsize2)
                        {
                            // With the portable option the requirement is dirsize + dirsize2; for
                            // example, 300 MB of data plus a 50 MB program folder needs at least
                            // 350 MB free.
                            MessageBox.Show("   容量が足りません   \n 利用可能サイズ " + FormatBytes(drive.AvailableFreeSpace));
                            return;
                        }
                    }
                    else
                    {
                        // サイズ確認
                        if (drive.AvailableFreeSpace < dirsize)
                        {
                            MessageBox.Show("   容量が足りません   \n 利用可能サイズ " + FormatBytes(drive.AvailableFreeSpace));
                            return;
                        }
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("ドライブエラー \n Device Not Ready");
                    return;
                }
            }
            catch (ArgumentException) when (path.StartsWith(@"\\"))
            {
                // ネットワークフォルダは空容量を確認しない
            }
            catch (Exception ee)
            {
                System.Windows.MessageBox.Show("ドライブエラー \n" + ee.Message);
                return;
            }

            // The name is unique only to the second, so two backups in the same second reach the
            // existence check below.
            string foldername = DateTime.Now.ToString("電磁的記録バックアップ yy年MM月dd日HH時mm分ss秒");
            string folder = System.IO.Path.Combine(path, foldername);
            // The TSV, the portable copy and the database-type update all target this sys folder
            // inside the new backup.
            string folder2 = System.IO.Path.Combine(folder, "sys");

            if (Directory.Exists(folder))
            {
                MessageBox.Show(App.folderName + " フォルダが既に存在します。\n削除または移動,名前変更してください",
                    "バックアップ", MessageBoxButton.OK, MessageBoxImage.Hand);

                System.Diagnostics.Process.Start("EXPLORER.EXE", "\"" + path + "\"");
                return;
            }

            // FolderBackup has already shown its message when it returns nonzero.
            if (FolderBackup(folder) != 0)
                return;

            // sys直下にTSVファイルの作成を行う。
            try
            {
                using (var db = new SQLite.SQLiteConnection(App.DatabaseFullName))
                {
                    // When the table is empty, no TSV is written.
                    if (db.Table<dataClass>().Count() > 0)
                    {
                        string query = $"Select * from dataClass ORDER BY idno ASC";
                        List<dataClass> searchList = db.Query<dataClass>(query);
                        TSVFileClass.SaveTSV(searchList, folder2);
                    }
                }
            }
            catch (Exception ee)
            {
                MessageBox.Show("TSVの作成に失敗しました。" + ee.Message, "バックアップ", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // ポータブル実行ならば、ポータブルをコピーする
            if (check1.IsChecked == true)
            {
                if (CopyApp(folder2) != 0)
                    return;
            }

            // Applied to the database file inside the backup copy, not to App.DatabaseFullName.
            Window30.SetDBType(System.IO.Path.Combine(folder2, App.DatabaseName), 20);


            MessageBoxResult result = MessageBox.Show("バックアップが完了しました。\n\nバックアップ先を開きますか",
                    "バックアップ", MessageBoxButton.YesNo, MessageBoxImage.Information);

            if (result == MessageBoxResult.Yes)
            {
                string argument = "/select,\"" + folder + "\"";
                System.Diagnostics.Process.Start("EXPLORER.EXE", argument);
            }

            // FolderListSave trims the path and ignores one already in the list, so repeated
            // backups to the same folder leave the order unchanged.
            FolderListSave(path, filefullname, _comboBoxList);

            comboBox.ItemsSource = _comboBoxList;
            // Refresh is needed because ItemsSource is reassigned to the same list instance, which
            // by itself does not redraw the new item.
            comboBox.Items.Refresh();
        }

        /// <summary>
        /// Clears any earlier app folder and ポータブル.exe under dst, copies the whole folder of the
        /// running assembly into dst\app, then moves app\ポータブル.exe up into dst. It returns 0 on
        /// success or -1 after a message. The move fails if the program folder has no ポータブル.exe.
        /// </summary>
        public static int CopyApp(string dst)
        {
            string appFolder = System.IO.Path.Combine(dst, "app");
            string portableFile = System.IO.Path.Combine(dst, "ポータブル.exe");
            string portableFile2 = System.IO.Path.Combine(appFolder, "ポータブル.exe");
            try
            {
                if (Directory.Exists(appFolder))
                    MyFileIO.Delete(appFolder);
                if (File.Exists(portableFile))
                    File.Delete(portableFile);

                Directory.CreateDirectory(appFolder);
            }
            catch (Exception ee)
            {
                MessageBox.Show("ポータブルのコピーに失敗しました\n" + ee.Message, "App", MessageBoxButton.OK, MessageBoxImage.Hand);
                return -1;
            }

            // ポータブルを実行しているフォルダをバックアップする
            FileInfo myAssembly = new FileInfo(Assembly.GetExecutingAssembly().Location);
            // A nonzero result is a MyFileIO code, turned into text by getError.
            int ret = MyFileIO.Copy(myAssembly.Directory.FullName + @"\*.*", appFolder);
            if (ret != 0)
            {
                MessageBox.Show("ポータブルコピーに失敗しました\n" + MyFileIO.getError(ret), "App", MessageBoxButton.OK, MessageBoxImage.Hand);
                return -1;
            }

            try
            {
                File.Move(portableFile2, portableFile);
            }
            catch (Exception ee)
            {
                MessageBox.Show("ポータブルのコピーに失敗しました2\n" + ee.Message, "App", MessageBoxButton.OK, MessageBoxImage.Hand);
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Recomputes both sizes into locals that shadow the fields, so the figures reflect changes
        /// since load while the fields used by the backup check stay as they were.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            long dirsize = GetDirectorySize(new DirectoryInfo(App.folder));

            FileInfo myAssembly = new FileInfo(Assembly.GetExecutingAssembly().Location);
            long dirsize2 = GetDirectorySize(new DirectoryInfo(myAssembly.Directory.FullName));

            MessageBox.Show("現在使用されているファイルサイズは、" + FormatBytes(dirsize) +
                "です。" + "\n     ポータブルを含めると、" + FormatBytes(dirsize + dirsize2) + "です。" + "\n"
                , "容量");
        }


        /// <summary>
        /// Sums file lengths recursively through every subfolder. Exceptions from GetFiles or
        /// GetDirectories, such as an access denial, are not caught here and reach the caller.
        /// </summary>
        public static long GetDirectorySize(DirectoryInfo dirInfo)
        {
            long result = 0;

            // Add file sizes.
            FileInfo[] fis = dirInfo.GetFiles();
            foreach (FileInfo fi in fis)
            {
                result += fi.Length;
            }

            // Add subdirectory sizes.
            DirectoryInfo[] dis = dirInfo.GetDirectories();
            foreach (DirectoryInfo di in dis)
            {
                result += GetDirectorySize(di);
            }

            return result;
        }


        /// <summary>
        /// Integer bytes is divided by 1024 while it is at least 1024, and dblSByte keeps the last
        /// division as a double. For example, 1536 gives dblSByte = 1.5 and i = 1, which prints
        /// "1.5 KB"; 500 never enters the loop and prints "500 B". The format shows at most two
        /// decimals.
        /// </summary>
        static string FormatBytes(long bytes)
        {
            string[] Suffix = { "B", "KB", "MB", "GB", "TB" };
            int i;
            double dblSByte = bytes;
            for (i = 0; i < Suffix.Length && bytes >= 1024; i++, bytes /= 1024)
            {
                dblSByte = bytes / 1024.0;
            }

            return String.Format("{0:0.##} {1}", dblSByte, Suffix[i]);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and returns true to the ShowDialog caller.
            DialogResult = true;
        }

        /// <summary>
        /// A missing file returns an empty list silently. Any other read error shows a message and
        /// also returns an empty list. Each line of the UTF-8 file is one folder.
        /// </summary>
        public static List<string> FolderListRead(string filename)
        {
            List<string> list = new List<string>();

            try
            {
                list = new List<string>(File.ReadAllLines(filename, Encoding.GetEncoding("utf-8")));
            }
            catch (FileNotFoundException) { }
            catch (Exception ee)
            {
                System.Windows.MessageBox.Show("フォルダ一覧 読み込みエラー " + ee.Message, "Load",
                              System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }

            return list;
        }



        /// <summary>
        /// Blank input is ignored and the path is trimmed. An entry already present returns before
        /// writing anything. A new one goes to index 0, so the file lists the newest first.
        /// </summary>
        public static void FolderListSave(string dir, string filename, List<string> list)
        {

            if (dir.Trim() == "")
                return;
            dir = dir.Trim();
            if (list.Contains(dir))
                return;

            list.Insert(0, dir);

            try
            {
                File.WriteAllLines(filename, list, Encoding.GetEncoding("utf-8"));
            }
            catch (Exception ee)
            {
                System.Windows.MessageBox.Show("フォルダ一覧エラー 書き込み " + ee.Message, "Save",
                              System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }

            // 二重化側
            if (App.f二重化 != 0)
            {
                // The mirror file keeps the same file name but lives in App.sysFolder2, and it is
                // written only when App.f二重化 is nonzero.
                string afilename = System.IO.Path.GetFileName(filename);
                string fullname = System.IO.Path.Combine(App.sysFolder2, afilename);
                try
                {
                    File.WriteAllLines(fullname, list, Encoding.GetEncoding("utf-8"));
                }
                catch (Exception ee)
                {
                    System.Windows.MessageBox.Show("<二重化側> フォルダ一覧エラー 書き込み " + ee.Message, "Save",
                                  System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Creates the target if needed and copies the contents of App.folder into it. It returns
        /// 0, or -1 after showing a message.
        /// </summary>
        public static int FolderBackup(string toFolder)
        {

            // 指定のフォルダが無ければ作成
            if (Directory.Exists(toFolder) == false)
            {
                try
                {
                    Directory.CreateDirectory(toFolder);
                }
                catch (Exception ee)
                {
                    MessageBox.Show("フォルダの作成に失敗しました。" + ee.Message, "バックアップ", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return -1;
                }
            }

            // ReadOnlyを外すリスト作成
            List<string> list1 = new List<string>(System.IO.Directory.GetFiles(App.folder, "*", SearchOption.TopDirectoryOnly));
            // Read-only is cleared on the top-level files of App.folder and App.delFolder so that
            // the copy can read them.
            MyFileIO.ReadOnlyReset(list1);
            List<string> list2 = new List<string>(System.IO.Directory.GetFiles(App.delFolder, "*", SearchOption.TopDirectoryOnly));
            MyFileIO.ReadOnlyReset(list2);


            // データフォルダにあるファイル
            int ret = MyFileIO.FolderCopy(App.folder + @"\*.*", toFolder);

            // Read-only is restored before ret is checked, so the source files get their attribute
            // back even when the copy failed.
            MyFileIO.ReadOnlySet(list1);
            MyFileIO.ReadOnlySet(list2);

            if (ret != 0)
            {
                MessageBox.Show("バックアップに失敗しました\n" + MyFileIO.getError(ret), "バックアップ", MessageBoxButton.OK, MessageBoxImage.Hand);
                return -1;
            }

            // Marks the copied top-level files and the files in the backup's del subfolder
            // read-only, matching the source. Directory.GetFiles throws if that del folder was not
            // created by the copy.
            list1 = new List<string>(System.IO.Directory.GetFiles(toFolder, "*", SearchOption.TopDirectoryOnly));
            MyFileIO.ReadOnlySet(list1);
            list2 = new List<string>(System.IO.Directory.GetFiles(toFolder + "\\del", "*", SearchOption.TopDirectoryOnly));
            MyFileIO.ReadOnlySet(list2);

            return 0;
        }





    }
}
