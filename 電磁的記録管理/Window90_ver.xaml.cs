using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Navigation;

namespace 電磁的記録管理
{
    /// <summary>
    /// バージョン情報
    /// </summary>
    public partial class Window90 : Window
    {
		/// <summary>
		/// バージョン情報
		/// </summary>
		public Window90()
        {
            InitializeComponent();
        }

        /// <summary>
		/// アセンブリ情報
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            FileVersionInfo fvInfo = FileVersionInfo.GetVersionInfo(asm.Location);
            Label_Product.Content = fvInfo.ProductName;
            Label_Version.Content = "Ver." + fvInfo.ProductVersion;
            Label_Copyright.Content = fvInfo.LegalCopyright;
            FileInfo fileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
            DateTime dt = fileInfo.CreationTime;
            // The en-US culture keeps the slash separators as written, because in a custom format
            // '/' is replaced by the culture's date separator.
            Label_Date.Content = dt.ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US"));
            if (App.f閲覧中 != 0)
            {
                textBlock2.Text = "( 閲覧 )";
            }
            // Portable is checked after viewing mode, so when both flags are set the portable
            // label is shown.
            if (App.portable != 0)
            {
                textBlock2.Text = "( ポータブル )";
            }

            if (Environment.Is64BitProcess == true)
            {
                textBox8.Text = "64bitプロセス";
            }
            else
            {
                textBox8.Text = "32bitプロセス";
            }
        }

        /// <summary>
		/// ハイパーリンク
		/// </summary>
		private void OnNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Marking the event handled stops the Hyperlink from also trying to navigate inside
            // the window.
            Process.Start(new ProcessStartInfo { FileName = e.Uri.AbsoluteUri, UseShellExecute = true });
            e.Handled = true;
        }

        /// <summary>
        /// 保存ボタン
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new System.Diagnostics.ProcessStartInfo("http://maker.example/Products/sub5.html") { UseShellExecute = true });
        }
    }

}
