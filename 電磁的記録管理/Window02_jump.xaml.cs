/*
 * A dialog that jumps to one record by its identification number, typed as a year part and a
 * serial part. On load it pre-fills both boxes from the lowest idno in the SQLite table of
 * dataClass rows. On OK it validates the two parts, combines them into one key and fetches that
 * row into rec; OK closes with DialogResult true, Cancel with false.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using SQLite;
using System.Linq;

namespace 電磁的記録管理
{
    /// <summary>
    /// Window02_jump.xaml の相互作用ロジック
    /// </summary>
    public partial class Window02 : Window
    {
        /// <summary>
        /// Assigned only by a successful lookup in Button_Click, before DialogResult becomes true,
        /// so a caller that gets true can read the fetched record here.
        /// </summary>
        public dataClass rec;

        public Window02()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            textBox1.Focus();
            using (var db = new SQLiteConnection(App.DatabaseFullName, true))
            {
                textBox1.Text = "";
                textBox2.Text = "";
                try
                {
                    // Min would throw on an empty table, so in that case both boxes stay blank.
                    if (db.Table<dataClass>().Count() != 0)
                    {
                        var list = db.Table<dataClass>();
                        int minno = list.Min(m => m.idno);
                        dataClass member = new dataClass();
                        member.idno = minno;
                        // The first two characters of idno_s go to the year box and everything
                        // from index 3 goes to the number box, skipping index 2; a string of three
                        // or fewer characters leaves both blank.
                        if (member.idno_s.Length > 3)
                        {
                            textBox1.Text = member.idno_s.Substring(0, 2);
                            textBox2.Text = member.idno_s.Substring(3);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("識別番号が正しくありません\n" + ex.Message, "ジャンプ", MessageBoxButton.OK, MessageBoxImage.Error);
                    // The explicit Close is skipped here, but the using block still disposes the
                    // connection.
                    return;
                }
                db.Close();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            int noNo;
            int yy;
            // Non-numeric input leaves yy at 0, which fails the range check below; the same
            // applies to no.
            int.TryParse(textBox1.Text, out yy);
            if (yy < 20 || yy >= 100)
            {
                MessageBox.Show("指定された識別番号が正しくありません(YY)", "ジャンプ", MessageBoxButton.OK, MessageBoxImage.Error);
                textBox1.Focus();
                return;
            }

            int no;

            int.TryParse(textBox2.Text, out no);

            if (no < 1 || no >= 100000)
            {
                MessageBox.Show("指定された識別番号が正しくありません(no)", "ジャンプ", MessageBoxButton.OK, MessageBoxImage.Error);
                textBox2.Focus();
                return;
            }



            // The year part sits above five decimal digits of serial, so yy 23 and no 45 give
            // 2300045; the checked ranges keep the key between 2000001 and 9999999.
            noNo = yy * 100000 + no;
            try
            {
                using (var db = new SQLiteConnection(App.DatabaseFullName, true))
                {
                    if (db.Table<dataClass>().Count() == 0)
                    {
                        MessageBox.Show("データがありません!!", "ジャンプ", MessageBoxButton.OK, MessageBoxImage.Error);
                        textBox1.Focus();
                        return;
                    }
                    try
                    {
                        this.rec = db.Get<dataClass>(noNo);
                    }
                    catch (Exception ex)
                    {
                        // When the exception text contains this phrase (after its first
                        // character), the not-found message is shown, otherwise a generic one;
                        // either way the dialog stays open for correction.
                        if (ex.ToString().IndexOf("要素が含まれていません") > 0)
                        {
                            MessageBox.Show("指定された識別番号が見つかりません\n" + ex.Message, "ジャンプ", MessageBoxButton.OK, MessageBoxImage.Error);
                            textBox1.Focus();
                            return;
                        }
                        MessageBox.Show("指定された識別番号が正しくありません\n" + ex.Message, "ジャンプ", MessageBoxButton.OK, MessageBoxImage.Error);
                        textBox1.Focus();
                        return;
                    }
                    db.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("索引簿の検索に失敗しました。" + ex.Message, "ジャンプ", MessageBoxButton.OK, MessageBoxImage.Error);
                textBox1.Focus();
                return;
            }
            // Reached only after rec is assigned; this closes the modal dialog.
            this.DialogResult = true;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }


    }
}
