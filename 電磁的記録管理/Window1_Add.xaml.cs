/*
 * 電磁的記録の新規登録 (mode 0)、訂正 (1)、削除 (2)、表示 (3)。入力を確かめ、履歴の行を MKLogClass で
 * 作り、ファイルと索引簿の操作は dataBaseClass に任せる。二重化中は同じ操作を二重化側
 * (App.folder2, App.delFolder2, App.DatabaseFullName2) にも行う。
 */
using Microsoft.Win32;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace 電磁的記録管理
{
    /// <summary>
    /// Window1_Add.xaml の相互作用ロジック
    /// </summary>
    public partial class Window1_Add : Window
    {
        /// <summary>
        /// Owning window; it must be set before the dialog is shown, because Window_Loaded and
        /// comboBox1_SelectionChanged read the combo lists through it.
        /// </summary>
        public MainWindow mainWindow;
        public string dropName = "";
        /// <summary>
        /// 1 ticks the move box. CheckInput writes the box state back here, and the value goes to
        /// StoreFile for the primary copy.
        /// </summary>
        public int moveFlag = 0;
        /// <summary>
        /// Index into modeName: 0 new, 1 correct, 2 delete, 3 view. It also picks which controls
        /// Window_Loaded enables.
        /// </summary>
        public int mode = 0;
        /// <summary>
        /// Primary key read with db.Get in modes 1 to 3; mode 0 ignores it.
        /// </summary>
        public int idno = 0;
        /// <summary>
        /// Set only after a successful new registration, so the caller can pick up the saved
        /// record.
        /// </summary>
        public dataClass lastRec = null;

        /// <summary>
        /// In mode 0 a fresh record that CheckInput fills. In the other modes it is replaced by the
        /// row loaded from the index book.
        /// </summary>
        private dataClass rec = new dataClass();
        /// <summary>
        /// Loaded values joined with " / ". They are captured before any edit, so the history line
        /// for modes 1 and 2 shows the old state.
        /// </summary>
        private string before = "";
        private static string[] modeName = { "新規登録", "訂正", "削除", "表示" };

        public Window1_Add()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 履歴の行 (日付は logClass が現在に)
        /// </summary>
        public static logClass MKLogClass(int id, string message, string filename, string hash)
        {
            logClass log = new logClass();
            log.id = id;
            log.message = message;
            log.filename = filename;
            log.hash = hash;
            return log;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Title = modeName[mode];
            labelItem3.Content = App.s項目名;
            comboBox1.ItemsSource = mainWindow.comboBoxList.s分類1;
            comboBox3.ItemsSource = mainWindow.comboBoxList.s項目;
            checkMove.IsChecked = moveFlag == 1;

            if (mode == 0)
            {
                // A value of 0 or less is not shown. The number is only a preview, because
                // ButtonAction_Click asks for the next idno again when saving.
                int next = dataBaseClass.NextIdno(App.DatabaseFullName);
                if (next > 0) labelIdno.Content = dataClass.GetStringIdno(next);
                textBoxFile.Text = dropName;
                return;
            }

            try
            {
                // Any exception while opening the index book or reading the row shows an error and
                // closes the window.
                using (var db = new SQLiteConnection(App.DatabaseFullName, true))
                {
                    rec = db.Get<dataClass>(idno);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("索引簿の読み込みに失敗しました。\n" + ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
                return;
            }
            before = string.Join(" / ", rec.item1, rec.item2, rec.item3, rec.price, rec.date1_s, rec.comments, rec.filename);
            labelIdno.Content = rec.idno_s;
            textBoxFile.Text = rec.filename;
            comboBox1.Text = rec.item1;
            comboBox2.Text = rec.item2;
            comboBox3.Text = rec.item3;
            // A price of 0 is shown as an empty box.
            textBoxPrice.Text = rec.price == 0 ? "" : rec.price.ToString();
            // A date1 of 0 leaves the picker empty, the same value CheckInput stores when no date
            // is chosen.
            if (rec.date1 != 0) datePicker.SelectedDate = MyDateClass.IntToDate(rec.date1);
            textBoxComments.Text = rec.comments;

            if (mode == 1)
            {
                buttonAction.Content = "訂正";
                return;
            }

            // 削除と表示は読み取りのみ
            foreach (Control c in new Control[] { textBoxFile, buttonRef, comboBox1, comboBox2, comboBox3, textBoxPrice, datePicker, textBoxComments })
            {
                c.IsEnabled = false;
            }
            checkMove.Visibility = Visibility.Collapsed;
            if (mode == 2)
            {
                buttonAction.Content = "削除";
                return;
            }
            // View mode has no action. It hides the button and shows size, dates and hash instead.
            buttonAction.Visibility = Visibility.Collapsed;
            gridInfo.Visibility = Visibility.Visible;
            labelSize.Content = string.Format("{0:#,0} バイト", rec.filesize);
            labelDate2.Content = rec.date2_s;
            textBoxHash.Text = rec.hash;
            labelDate3.Content = rec.date3_s;
        }

        // 「分類１」べつに「分類２」の内容設定
        private void comboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int no = comboBox1.SelectedIndex;
            // SelectedIndex is -1 when the text is typed rather than picked; the range check keeps
            // s分類2 from being indexed out of bounds.
            if (no < 0 || no >= mainWindow.comboBoxList.n分類1_要素数)
            {
                return;
            }
            comboBox2.ItemsSource = mainWindow.comboBoxList.s分類2[no];
        }

        private void ButtonRef_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = "電磁的記録を選択してください";
            if (dialog.ShowDialog() != true) return;
            textBoxFile.Text = dialog.FileName;
        }

        private void ButtonOpen_Click(object sender, RoutedEventArgs e)
        {
            UserControl_ListView.AppOpen(Path.Combine(App.folder, rec.filename));
        }

        /// <summary>
        /// 入力を確かめて rec に入れる
        /// </summary>
        private int CheckInput(string fname, bool newFile)
        {
            // The source file is required only when a file will be stored. A correction that keeps
            // the same file skips this check.
            if (newFile && (fname == "" || !File.Exists(fname)))
            {
                MessageBox.Show("電磁的記録が見つかりません。\nファイルを選択してください。", Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return -1;
            }
            // -1 is the conversion-failure marker.
            int price = dataClass.CheckPrice(textBoxPrice.Text.Trim());
            if (price == -1)
            {
                MessageBox.Show("金額エラー(変換)", Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return -1;
            }
            long date1 = 0;
            if (datePicker.SelectedDate != null)
            {
                DateTime date = datePicker.SelectedDate.Value;
                // Only years 2020 to 2099 are accepted.
                if (date.Year < 2020 || date.Year > 2099)
                {
                    MessageBox.Show("取引日エラー(範囲)", Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return -1;
                }
                date1 = MyDateClass.DateToInt(date);
            }
            // The combo Text is used, so typed values not in the lists are saved too.
            rec.item1 = dataClass.checkText(comboBox1.Text);
            rec.item2 = dataClass.checkText(comboBox2.Text);
            rec.item3 = dataClass.checkText(comboBox3.Text);
            rec.price = price;
            rec.date1 = date1;
            rec.comments = dataClass.checkText(textBoxComments.Text);
            moveFlag = checkMove.IsChecked == true ? 1 : 0;
            return 0;
        }

        // 登録・訂正・削除
        private void ButtonAction_Click(object sender, RoutedEventArgs e)
        {
            string fname = textBoxFile.Text.Trim();
            // Mode 0 always stores a file. Mode 1 stores one only when the path differs from the
            // stored name, for example when a new file was chosen with ButtonRef. Modes 2 and 3
            // never do.
            bool newFile = mode == 0 || (mode == 1 && fname != rec.filename);
            if (mode == 2)
            {
                // Delete skips CheckInput and acts on the record as loaded.
                if (MessageBox.Show(rec.idno_s + " を削除します。\nよろしいですか?", Title, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;
            }
            else if (CheckInput(fname, newFile) != 0)
            {
                return;
            }

            // Kept before StoreFile can change rec, so the history line can name and hash the old
            // file.
            string oldName = rec.filename;
            string oldHash = rec.hash;
            string delName = "";
            if (mode == 0)
            {
                // Asked again at save time, and a negative result aborts before any file or row is
                // written.
                rec.idno = dataBaseClass.NextIdno(App.DatabaseFullName);
                if (rec.idno < 0) return;
                rec.date3 = MyDateClass.DateToInt(DateTime.Now);
            }
            else if (mode == 2 || newFile)
            {
                // 差し替え・削除するファイルは del へ
                delName = DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + Path.GetFileName(oldName);
                // The name is a yyyyMMddHHmmss time stamp, "_" and the old file name. A nonzero
                // return stops the action before the index book is touched.
                if (dataBaseClass.SendToDel(Path.Combine(App.folder, oldName), App.delFolder, delName) != 0) return;
            }
            if (newFile)
            {
                // Stored name is idno_s, "_" and the source file name, so source C:\x\receipt.pdf
                // becomes idno_s + "_receipt.pdf".
                rec.filename = rec.idno_s + "_" + Path.GetFileName(fname);
                if (dataBaseClass.StoreFile(fname, Path.Combine(App.folder, rec.filename), moveFlag, App.nハッシュ, rec) != 0) return;
            }

            // Gives a line like "< 訂正 >  idno_s  yy/MM/dd HH:mm"; modes other than 0 then add the
            // before snapshot.
            string message = String.Format("< {0} >  {1} ", modeName[mode], rec.idno_s) + "  " + DateTime.Now.ToString("yy/MM/dd HH:mm");
            if (mode != 0) message += "  " + before;
            List<logClass> logs = new List<logClass>();
            // The filename column holds delName. The hash is the new hash in mode 0, the old hash
            // when a file went to del, and empty otherwise.
            logs.Add(MKLogClass(rec.idno, message, delName, mode == 0 ? rec.hash : (delName != "" ? oldHash : "")));
            // Each action writes a second log row with only the id set.
            logs.Add(MKLogClass(rec.idno, "", "", ""));
            // On failure the mirror update and the success message are skipped and the dialog
            // stays open.
            if (dataBaseClass.WriteRecord(App.DatabaseFullName, mode, rec, logs) != 0) return;

            // 二重化
            if (App.f二重化 != 0)
            {
                string side = "<二重化側> ";
                if (delName != "") dataBaseClass.SendToDel(Path.Combine(App.folder2, oldName), App.delFolder2, delName, side);
                // Copies from the primary folder's stored file rather than the original source. It
                // always copies (flag 0) and passes no record.
                if (newFile) dataBaseClass.StoreFile(Path.Combine(App.folder, rec.filename), Path.Combine(App.folder2, rec.filename), 0, App.nハッシュ, null, side);
                // The same log rows are written to the second index book.
                dataBaseClass.WriteRecord(App.DatabaseFullName2, mode, rec, logs, side);
            }

            if (mode == 0) lastRec = rec;
            MessageBox.Show(rec.idno_s + " を" + modeName[mode] + "しました。", Title, MessageBoxButton.OK, MessageBoxImage.Information);
            // Setting DialogResult closes the dialog and tells the caller the action completed.
            DialogResult = true;
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
