/*
 * Lets only one process at a time own the named mutex, keeps the startup arguments in a static
 * property, and reports unhandled exceptions in a message box. Startup takes the mutex and Exit
 * releases it; a null field tells Exit that this process never owned it.
 */
namespace Loader {
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : System.Windows.Application {
        /// <summary>
        /// Named mutex shared by every process using this name; created unowned and taken in
        /// Application_Startup.
        /// </summary>
        private System.Threading.Mutex mutex = new System.Threading.Mutex(false, "Loader");

        public static string[] CommandLineArgs { get; private set; }

        /// <summary>
        /// スタートアップ
        /// </summary>
        private void Application_Startup(object sender, System.Windows.StartupEventArgs e) {
            // 多重起動を防ぐ
            if (!mutex.WaitOne(0, false)) {
                // WaitOne(0, ...) returned at once without ownership, so another process holds it;
                // nulling the field stops Application_Exit from releasing a mutex it doesn't own.
                mutex.Close();
                mutex = null;
                Shutdown();
            }

            // 起動処理
            System.AppDomain.CurrentDomain.UnhandledException
                += new System.UnhandledExceptionEventHandler(this.CurrentDomain_UnhandledException);

            // コマンドライン引数の処理
            if (e.Args.Length == 0) {
                // With no arguments, CommandLineArgs stays null rather than an empty array.
                return;
            }
            CommandLineArgs = e.Args;
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        private void Application_Exit(object sender, System.Windows.ExitEventArgs e) {
            if (mutex != null) {
                mutex.ReleaseMutex();
                mutex.Close();
            }
        }

        /// <summary>
        /// ハンドルされないアプリケーションディメインの例外を捕捉
        /// </summary>
        private void CurrentDomain_UnhandledException(
            object sender,
            System.UnhandledExceptionEventArgs e
        ) {
            System.Exception ex = (System.Exception)e.ExceptionObject;

            System.Windows.MessageBox.Show(
                "回復不可能なエラーが発生しました。\n"
                +
                ex.Message,
                "ドメインで処理されない例外",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Error);
        }
    }
}
