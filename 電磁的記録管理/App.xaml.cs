/*
 * Sets the data folders at startup and keeps the app to one running instance. By default the paths
 * sit in a folder under the user's Documents, with sys holding the database and del holding the
 * files. When the program runs from a folder whose path contains \sys\app, every path is moved
 * under the part before it, and the app is flagged portable. Startup then looks for another
 * process running the same executable, brings that process's window forward, and shuts this one
 * down. Unhandled UI-thread exceptions are shown before the app closes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;

namespace 電磁的記録管理
{
    public partial class App : Application
    {
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        private const int SW_RESTORE = 9;

        public static string folderName = "電磁的記録保管";
        public static string folder = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + folderName;
        public static string sysFolder = folder + "\\sys";
        public static string delFolder = folder + "\\del";
        public static string TSVFileName = "TSV索引簿.tsv";
        public static string DatabaseName = "索引簿.db";
        public static string DatabaseFullName = System.IO.Path.Combine(sysFolder, DatabaseName);

        public static int idno = 0;
        public static int id桁数 = 0;
        public static int n分類1_Max = 50;

        public static int nハッシュ = 0;
        public static int portable = 0;
        public static int f閲覧中 = 0;

        public static string s項目名 = "項目";

        public static int f二重化 = 1;
        public static string s二重化dir = "";
        /// <summary>
        /// Static fields are set in the order written, so each path follows the one it is built
        /// from. The portable startup rewrites only the first set of paths, not these.
        /// </summary>
        public static string folder2 = "f:\\" + folderName;
        public static string sysFolder2 = folder2 + "\\sys";
        public static string delFolder2 = folder2 + "\\del";
        public static string DatabaseFullName2 = System.IO.Path.Combine(sysFolder2, DatabaseName);

        public static bool IsLicense = false;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            FileInfo fileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
            string s1 = fileInfo.Directory.FullName;
            // For example, an executable in D:\box\sys\app gives the root D:\box, the database
            // D:\box\sys\索引簿.db and the files in D:\box\del. n > 0 requires some text before
            // \sys\app.
            int n = s1.IndexOf("\\sys\\app");
            if (n > 0)
            {
                string rs1 = s1.Substring(0, n);

                string s2 = rs1 + "\\sys";
                string s3 = rs1 + "\\del";
                string dfn = System.IO.Path.Combine(s2, DatabaseName);
                // Shutdown does not stop this method, so the lines below still run and the path
                // fields are still rewritten.
                if (File.Exists(dfn) == false)
                {
                    MessageBox.Show("  起動できません  ");
                    this.Shutdown();
                }
                App.portable = 1;
                App.folder = rs1;
                App.sysFolder = s2;
                App.delFolder = s3;
                App.DatabaseFullName = dfn;
            }

            // プロセスがなければ nullが戻る。
            Process process = GetPreviousProcess();
            // Another instance of the same executable is brought forward and this one exits.
            if (process != null)
            {
                WakeupWindow(process.MainWindowHandle);
                Shutdown();
            }
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show("回復不可能なエラーが発生しました\n製造元に連絡ください。\n" + e.Exception.Message, "System", MessageBoxButton.OK, MessageBoxImage.Error);
            // The exception is marked handled so WPF does not end the process itself, and Shutdown
            // then closes the app after the message.
            e.Handled = true;
            Shutdown();
        }

        /// <summary>
        /// 前回起動したプロセスを取得する。
        /// </summary>
        /// <returns>nullの場合、初回起動</returns>
        public static Process GetPreviousProcess()
        {
            Process currentProcess = Process.GetCurrentProcess();    // 現在実行しているプロセス
            foreach (Process process in Process.GetProcessesByName(currentProcess.ProcessName))//プロセスの検索
            {
                // Processes are matched by name, then by full executable path compared
                // case-insensitively, so a same-named program in another folder does not count.
                // The current process is excluded by its id.
                if ((process.Id != currentProcess.Id)    //起動中の実行プロセスと判定したプロセスが一致しないとき
                 && (string.Compare(process.MainModule.FileName, currentProcess.MainModule.FileName, true) == 0))//プロセスの実行ファイル名を比較し一致すれば既起動と判定する
                {
                    return process;
                }
            }
            return null;
        }

        /// <summary>
        /// アクティブにする。
        /// </summary>
        /// <param name="hWnd">アクティブにしたいウィンドウハンドル</param>
        public static void WakeupWindow(IntPtr hWnd)
        {
            // A minimized window is restored with SW_RESTORE before it is brought to the front.
            if (IsIconic(hWnd))
            {
                // 閉じるボタンでの最小化はできない。
                ShowWindowAsync(hWnd, SW_RESTORE);
            }

            SetForegroundWindow(hWnd);
        }
    }
}
