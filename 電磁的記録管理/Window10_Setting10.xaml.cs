/*
 * Sets up a duplicate target folder. The user picks a parent folder, can open it in Explorer, and
 * can create a fresh copy under it with Window20_Backup.FolderBackup into a subfolder named
 * App.folderName that must not exist yet. Starting duplication checks that this subfolder and its
 * sys database file exist, then writes the derived paths into App's static fields and sets
 * App.f二重化 to 1. The folder box starts from App.s二重化dir.
 */
using System;
using System.IO;
using System.Windows;

namespace 電磁的記録管理
{
    /// <summary>
    /// Window10_Setting10.xaml の相互作用ロジック
    /// </summary>
    public partial class Window10_Setting10 : Window
    {
        public Window10_Setting10()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.comboBox.Text = App.s二重化dir;
        }
        private void Button2_Click(object sender, RoutedEventArgs e)
        {
            // Anything but OK on this reminder cancels without changing any App setting.
            if (MessageBox.Show(" 必ずバックアップをして現状を同じ状態にてください。", "二重化", MessageBoxButton.OKCancel, MessageBoxImage.Information) != MessageBoxResult.OK)
            {
                return;
            }
            if (comboBox.Text == "")
            {
                MessageBox.Show("二重化先フォルダを選択してください。", "二重化", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            string s2 = this.comboBox.Text;
            string s3 = "";
            string fo2;
            string sysFolder2;
            string DatabaseFullName2;

            // Path.Combine can throw on a malformed path typed into the box, so that is reported
            // as a folder error.
            try
            {
                s3 = System.IO.Path.Combine(s2, App.folderName);
                if (!Directory.Exists(s3))
                {
                    MessageBox.Show("二重化先フォルダを選択してください。", "二重化", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("二重化先フォルダ エラー\n" + ex.Message, "二重化", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            fo2 = s3;
            sysFolder2 = fo2 + "\\sys";
            // For a chosen folder D:\m the database is expected at
            // D:\m\<folderName>\sys\<DatabaseName>.
            DatabaseFullName2 = Path.Combine(sysFolder2, App.DatabaseName);

            if (!System.IO.File.Exists(DatabaseFullName2))
            {
                MessageBox.Show("二重化先フォルダ エラー\n索引簿が見つかりません", "二重化", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // All App fields are written only after every check above has passed, so a failed
            // check leaves the previous duplication settings unchanged.
            App.s二重化dir = this.comboBox.Text;
            App.folder2 = fo2;
            App.sysFolder2 = sysFolder2;
            App.delFolder2 = fo2 + "\\del";
            App.DatabaseFullName2 = DatabaseFullName2;
            App.f二重化 = 1;
            MessageBox.Show("二重化を開始します。", "二重化", MessageBoxButton.OK, MessageBoxImage.Information);
            this.DialogResult = true;
        }
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Window_SourceInitialized(object sender, System.EventArgs e)
        {
        }

        private void Button3_Click(object sender, RoutedEventArgs e)
        {
            string dir = comboBox.Text;
            if (dir == "")
            {
                MessageBox.Show("フォルダを選択してください。", "二重化", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // The path is wrapped in quotes so that a folder name with spaces reaches Explorer as
            // one argument.
            System.Diagnostics.Process.Start("EXPLORER.EXE", "\"" + dir + "\"");
        }

        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            // The dialog starts at c:\ unless the box already holds a folder.
            fbd.SelectedPath = @"c:\";
            string m_folder = this.comboBox.Text;
            if (m_folder != "")
            {
                fbd.SelectedPath = m_folder;
            }
            fbd.Description = "フォルダを選択してください";
            if (fbd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            this.comboBox.Text = fbd.SelectedPath;
        }

        private void Button6_Click(object sender, RoutedEventArgs e)
        {
            string s2 = this.comboBox.Text;
            if (s2 == "")
            {
                MessageBox.Show("二重化先フォルダを選択してください。", "二重化", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (!Directory.Exists(s2))
            {
                MessageBox.Show("指定されたフォルダが存在しません", "二重化", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            string dir = Path.Combine(s2, App.folderName);
            // A copy is made only into a new subfolder; an existing one is refused and its parent
            // is opened in Explorer.
            if (Directory.Exists(dir))
            {
                MessageBox.Show(App.folderName + " フォルダが既に存在します。\n削除してください", "二重化", MessageBoxButton.OK, MessageBoxImage.Error);
                System.Diagnostics.Process.Start("EXPLORER.EXE", "\"" + s2 + "\"");
                return;
            }
            // A nonzero result counts as failure, so the completion message is not shown.
            if (Window20_Backup.FolderBackup(dir) != 0)
                return;
            MessageBox.Show("バックアップが完了しました。\n 二重化を開始してくだい。", "二重化", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
