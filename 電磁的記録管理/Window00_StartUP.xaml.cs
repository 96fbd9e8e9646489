/*
 * Notice shown at startup when no valid license is registered; its single button closes it with a
 * true dialog result.
 */
using System.Windows;

namespace 電磁的記録管理
{
    /// <summary>
    /// Window00_StartUP.xaml の相互作用ロジック
    /// ライセンス未登録のお知らせ
    /// </summary>
    public partial class Window00_StartUP : Window
    {
        public Window00_StartUP()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
