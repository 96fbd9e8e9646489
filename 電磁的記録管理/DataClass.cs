/*
 * Keeps the category lists and the SQLite register for electronic records. ComboBoxListClass reads
 * and writes UTF-8 text files under App.sysFolder (or a given folder) for the category-1 names,
 * one category-2 list per category-1 entry, and the item list. dataBaseClass handles storage.
 * NextIdno reads the last number that WriteRecord in mode 0 saves to idnoClass row 1, StoreFile
 * copies or moves a file and fills the size, date and hash of a dataClass row, and SendToDel moves
 * a file out. Date fields hold DateTime.ToBinary values, which MyDateClass converts, and
 * TSVFileClass exports rows through dataClass.ToTSV. Failures show a message box and return -1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using SQLite;

namespace 電磁的記録管理
{
    /// <summary>
    /// コンボボックスリストビンクラス
    /// </summary>
    public class ComboBoxListClass
    {
        /// <summary>
        /// Holds the first n分類1_要素数 category-1 names after Load.
        /// </summary>
        public List<string> s分類1 = new List<string>();
        /// <summary>
        /// Sized App.n分類1_Max + 1, but Load fills only the indexes below n分類1_要素数, so the higher
        /// slots stay null.
        /// </summary>
        public List<string>[] s分類2 = new List<string>[App.n分類1_Max + 1];

        public List<string> s項目 = new List<string>();
 

        /// <summary>
        /// Load reads s項目1 at indexes 0 up to this count minus 1, so the list from 分類1.txt, after
        /// padding to App.n分類1_Max, must hold at least this many names.
        /// </summary>
        public int n分類1_要素数 = 4;
        public string item2Name = "";
       
        /// <summary>
        /// load1 sets this to 1 whenever a list file is missing, and Load then calls save("") so
        /// the defaults get written to disk.
        /// </summary>
        public int dFlag = 0;

        /// <summary>
        /// ファイル名リストをロードする
        /// </summary>
        public void Load()
        {
            // When 分類2.txt is missing it is created with three default names; the lists this class
            // loads come from 分類2-NN.txt instead.
            item2Name=System.IO.Path.Combine(App.sysFolder, "分類2.txt");

            if (! (System.IO.File.Exists(item2Name)))
            { 
                string[] s = { "注文書", "請求書", "領収書" };
                System.IO.File.WriteAllLines(item2Name, s, Encoding.GetEncoding("utf-8"));

            }
            //------------------------
            // 分類1 読み込み
            //
            List<string> s項目1 = load1("分類1.txt", new string[] { "売上", "仕入れ", "従業員", "その他" });

            // Pads short lists with placeholder names. For example, with App.n分類1_Max 6 and four
            // names read, n is 2 and nn is 5, which adds "未定義 5" and "未定義 6".
            if (App.n分類1_Max > s項目1.Count)
            {
                int n = App.n分類1_Max - s項目1.Count;
                int nn = s項目1.Count + 1;
                for(int i=0;i<n;i++)
                {
                    s項目1.Add("未定義 "+ (nn+i).ToString());
                }

            }

            s分類1.Clear();
            // Only the first n分類1_要素数 names are kept, so any extra lines in 分類1.txt are dropped
            // the next time the lists are saved.
            for (int i = 0; i < n分類1_要素数; i++)
            {
                s分類1.Add(s項目1[i]);
            }

            //----------------------------------
            // 分類2 読み込み

            for (int i = 0; i < n分類1_要素数; i++)
            {
                // D2 pads the number, so the files are named 分類2-01.txt through 分類2-04.txt for
                // four categories.
                string fName = string.Format("分類2-{0:D2}.txt", i + 1);
                s分類2[i] = load1(fName,new string[] { "注文書", "請求書", "領収書" });

            }
            //--------------------
            s項目=load1("項目.txt",new string[] { });

            // One missing file is enough to rewrite every list file. save itself does nothing in
            // portable or browsing mode.
            if (dFlag != 0) {
                save("");
            }
           

        }

       /// <summary>
       /// Reads a list file, trims each line, replaces apostrophes with the full-width form and
       /// tabs with spaces, then drops blank lines and repeats. A missing file returns a copy of
       /// Default1 and sets dFlag. A read error shows a message and returns an empty list without
       /// setting dFlag.
       /// </summary>
       public List<string> load1(string name,string[] Default1)
       {
            string FileName=System.IO.Path.Combine(App.sysFolder,name);
            if (System.IO.File.Exists(FileName))
            {
                try
                {
                    string[] s1 = System.IO.File.ReadAllLines(FileName, Encoding.GetEncoding("utf-8"));
                    List<string> s2 = new List<string>();
                    for (int i = 0; i < s1.Length; i++)
                    {
                        if (s1[i].Trim() == "") continue;
                        string s3 = s1[i].Trim().Replace("'", "＇");
                        s3=s3.Replace("\t", " ");

                        // Repeats are compared after the replacements, so lines that differ only
                        // in ' versus ＇ collapse into one entry.
                        if (s2.Contains(s3)) continue;
                        s2.Add(s3);
                    }

                    return s2;

                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show( "要素ファイル読み込み失敗\n" + e.Message,"コンボボックスリスト",
                        System.Windows.MessageBoxButton.OK,System.Windows.MessageBoxImage.Error);
                }

                return new List<string>();

            }
            else
            {
                dFlag = 1;

                return Default1.ToList<string>();
             }

        }


        /// <summary>
        /// リストを保存
        /// </summary>
        /// <param name="dir"></param>
        public void save(string dir)
        { 
            // In portable mode or while browsing (App.f閲覧中), none of the list files is written.
            if (App.portable != 0) return;
            if (App.f閲覧中 != 0) return;
           //-----------------------------------
           // 分類１ 保存
           //
            save1(dir, "分類1.txt", s分類1);

            // Runs up to App.n分類1_Max. Indexes below n分類1_要素数 are saved, and the 分類2 files for any
            // higher index are deleted so that no list remains for an unused category.
            for (int i = 0; i < App.n分類1_Max; i++)
            {
                string fName = string.Format("分類2-{0:D2}.txt", i + 1);

                if (i< n分類1_要素数)
                { 
                    // If a category-2 file fails to save, the method stops, and the later 分類2
                    // files and 項目.txt are not written.
                    if (save1(dir, fName, s分類2[i]) != 0) return;
                }
                else
                {
                    string Name="";
                    // An empty dir means App.sysFolder, the same rule save1 uses.
                    if (dir == "")
                    {
                        Name=System.IO.Path.Combine(App.sysFolder, fName);
                    }
                    else
                    {
                        Name = System.IO.Path.Combine(dir, fName);

                    }
                    if(System.IO.File.Exists(Name)==true)
                    {
                        System.IO.File.Delete(Name);
                    }
                }
            }


            save1(dir, "項目.txt", s項目);

        
            

        }
       /// <summary>
       /// Applies the same trimming, replacements and removal of repeats as load1, so a file that
       /// is saved and then loaded gives back the same list. Returns 0 on success and -1 after
       /// showing an error.
       /// </summary>
       private int save1(string dir,string name,List<string> list)
        {
            string FileName = "";

            if (dir == "")
            {
                FileName = System.IO.Path.Combine(App.sysFolder, name);
            }
            else
            {
                FileName = System.IO.Path.Combine(dir, name);

            }

            List<string> s = new List<string>();
            for(int i = 0; i < list.Count; i++ )
            {
                if (list[i].Trim() == "") continue;
                string s1 = list[i].Trim().Replace("'", "＇");
                s1 = s1.Replace("\t", " ");

                if (s.Contains(s1)) continue;
                s.Add(s1);
            }
            try
            {
                // The false argument overwrites the whole file instead of appending.
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(FileName, false, Encoding.GetEncoding("utf-8")))
                {
                    for (int i = 0; i < s.Count; i++)
                    {
                        sw.WriteLine(s[i]);
                    }
                }
            }
            catch(Exception e)
            {
                System.Windows.MessageBox.Show(name+"\n 保存に失敗しました。\n" + e.Message, "SAVE",
                    System.Windows.MessageBoxButton.OK,System.Windows.MessageBoxImage.Error);
                return -1;
            }
            return 0;
        }
      
    }


    /// <summary>
    /// dataBaseクラス
    /// 新規登録・訂正・削除で行う索引簿とファイルの操作。二重化側にも同じ呼び出しで使う。
    /// 失敗は戻り値 (-1) で知らせる。side はメッセージの頭に付ける ("<二重化側> " など)。
    /// </summary>
    public class dataBaseClass
    {
        /// <summary>
        /// 次の識別番号 (yy * 100000 + n) を求める。最後に発行した番号は idnoClass (pKey 1) に
        /// 残るので、アーカイブで移した番号も再び使わない。年が変われば n は 1 から。
        /// </summary>
        public static int NextIdno(string dbFile)
        {
            // Two-digit year; for example, 2025 gives 25.
            int yy = DateTime.Now.Year % 100;
            try
            {
                using (var db = new SQLiteConnection(dbFile))
                {
                    // CreateTable creates the table when it is missing, so on a new database Find
                    // returns null and numbering starts at yy * 100000 + 1.
                    db.CreateTable<idnoClass>();
                    idnoClass last = db.Find<idnoClass>(1);
                    // The stored number is compared by its year part. With a last number of
                    // 2500042 in 2025, 2500042 / 100000 is 25, so the result is 2500043. A last
                    // number of 2400999 gives 2500001 instead.
                    if (last != null && last.idno / 100000 == yy)
                    {
                        return last.idno + 1;
                    }
                    return yy * 100000 + 1;
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show("識別番号の取得に失敗しました。\n" + e.Message, "索引簿",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                // -1 is not a valid number, so callers must check for it before building a record.
                return -1;
            }
        }

        /// <summary>
        /// ファイルを dst へ複写 (move が 1 なら移動) して読み取り専用にする。
        /// rec があれば、そのファイルサイズ・最終更新日・ハッシュ値 (hashType 0 SHA-256, 1 SHA-512) を入れる。
        /// </summary>
        public static int StoreFile(string src, string dst, int move, int hashType, dataClass rec, string side = "")
        {
            try
            {
                // A move clears the read-only flag on the source through MyFileIO before
                // File.Move, while a copy only reads the source.
                if (move == 1)
                {
                    MyFileIO.ReadOnlyReset(src);
                    File.Move(src, dst);
                }
                else
                {
                    // File.Copy without overwrite throws when dst already exists, and that ends up
                    // in the error message and a -1 result.
                    File.Copy(src, dst);
                }
                MyFileIO.ReadOnlySet(dst);
                if (rec != null)
                {
                    // Size, last write time and hash all come from the stored file at dst, not
                    // from src.
                    FileInfo info = new FileInfo(dst);
                    rec.filesize = info.Length;
                    rec.date2 = MyDateClass.DateToInt(info.LastWriteTime);
                    using (FileStream fs = File.OpenRead(dst))
                    {
                        // Any hashType other than 1 uses SHA-256. ToHexString gives uppercase hex,
                        // 64 characters for SHA-256 and 128 for SHA-512.
                        rec.hash = Convert.ToHexString(hashType == 1 ? SHA512.HashData(fs) : SHA256.HashData(fs));
                    }
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(side + Path.GetFileName(src) + "\n電磁的記録の保管に失敗しました。\n" + e.Message, "電磁的記録",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// 保管中のファイルを delFolder へ delName の名前で移し、読み取り専用にする
        /// </summary>
        public static int SendToDel(string src, string delFolder, string delName, string side = "")
        {
            string dst = Path.Combine(delFolder, delName);
            try
            {
                // Read-only is cleared before the move and set again on the new file, so the file
                // stays read-only under its new name in delFolder.
                MyFileIO.ReadOnlyReset(src);
                File.Move(src, dst);
                MyFileIO.ReadOnlySet(dst);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(side + Path.GetFileName(src) + "\ndelへの移動に失敗しました。\n" + e.Message, "電磁的記録",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// 索引簿の行を mode (0 新規登録, 1 訂正, 2 削除) に従って書き、履歴の行を加える。
        /// 新規登録では発行した識別番号を idnoClass (pKey 1) に残す。
        /// </summary>
        public static int WriteRecord(string dbFile, int mode, dataClass rec, List<logClass> logs, string side = "")
        {
            try
            {
                using (var db = new SQLiteConnection(dbFile))
                {
                    db.CreateTable<dataClass>();
                    db.CreateTable<logClass>();
                    db.CreateTable<idnoClass>();
                    // The row change and the log rows are committed together. Any exception rolls
                    // all of them back and reaches the catch, which returns -1.
                    db.RunInTransaction(() =>
                    {
                        if (mode == 0)
                        {
                            // Insert fails on an idno that already exists, because idno is the
                            // primary key.
                            db.Insert(rec);
                            idnoClass last = new idnoClass();
                            last.pKey = 1;
                            last.idno = rec.idno;
                            // InsertOrReplace on pKey 1 keeps a single row holding the most
                            // recently issued number, which NextIdno reads later.
                            db.InsertOrReplace(last);
                        }
                        else if (mode == 1)
                        {
                            db.Update(rec);
                        }
                        else
                        {
                            // Any mode other than 0 or 1 deletes the row, matched by its idno
                            // primary key.
                            db.Delete(rec);
                        }
                        db.InsertAll(logs);
                    });
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(side + "索引簿の更新に失敗しました。\n" + e.Message, "索引簿",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return -1;
            }
            return 0;
        }
    }
    /// <summary>
    /// データベースに登録するクラス
    /// </summary>
    public class dataClass
    {
        /// <summary>
        /// The number is built as yy * 100000 + n by dataBaseClass.NextIdno.
        /// </summary>
        [SQLite.PrimaryKey]
        public int idno { get; set; } //識別番号
        public string idno_s
        {
            get
            {
                return GetStringIdno(idno);
            }
        }

        public string item1 { get; set; } //分類1
        public string item2 { get; set; } //分類2
        public string item3 { get; set; } //項目

        public int price { get; set; } //金額
   
        /// <summary>
        /// Zero shows as blank. Otherwise the amount gets thousands separators and a trailing
        /// space; for example, 1234567 gives "1,234,567 ".
        /// </summary>
        public string price_s {
            get
            {
                if (price == 0) return "";
                string s= string.Format("{0:#,0} ", price);
                return s;
            }
        } //金額

        public string comments { get; set; } //コメント

        /// <summary>
        /// This and the other date fields hold DateTime.ToBinary values, with 0 meaning not set;
        /// the _s properties then return "".
        /// </summary>
        public long date1 { get; set; } //登録日(取引日)
        public string date1_s { 
            get{
                if (date1 == 0) return "";
                return MyDateClass.IntToDateStr(date1,"yyyy/MM/dd");
            } 
        }

        public string filename { get; set; } //ファイル名
        public long filesize { get; set; } //ファイル size
        public long date2 { get; set; } //ファイルの最終更新日

        public string date2_s
        {
            get
            {
                if (date2 == 0) return "";
                return MyDateClass.IntToDateStr(date2, "yyyy/MM/dd HH:mm");
            }
        } //ファイルの最終更新日


        public string hash { get; set; } //ハッシュ値

        public string rsv1 { get; set; } //空き

        public long date3 { get; set; } //新規登録日
        public string date3_s
        {
            get
            {
                if (date3 == 0) return "";
                return MyDateClass.IntToDateStr(date3, "yyyy/MM/dd HH:mm");
            }
        } //新規登録日

        /// <summary>
        /// 初期化
        /// </summary>
        public dataClass()
        {
            idno = 0;
            item1 = "";
            item2 = "";
            item3 = "";
            price = 0;
            comments = "";
            date1 = 0;
            filename = "";
            filesize = 0;
            date2 = 0;
            hash = "";
            rsv1 = "";
            date3 = 0;
        }
        /// <summary>
        /// タブ区切りの文字列に変換
        /// </summary>
        /// <returns></returns>
        public string ToTSV()
        {
            // The columns follow the order of the header line in TSVFileClass.SaveTSV. The amount
            // is written as a plain number, while the dates use the display formats of the _s
            // properties.
            string sOut = idno.ToString() + "\t" +
                            item1 + "\t" +
                            item2 + "\t" +
                            item3 + "\t" +
                            price.ToString() + "\t" +
                            date1_s + "\t" +
                            comments + "\t" +
                            filename + "\t" +
                            filesize.ToString() + "\t" +
                            date2_s + "\t" +
                            hash + "\t" +
                            rsv1 + "\t" +
                            date3_s;
                      return sOut;
        }
       /// <summary>
       /// 識別番号を文字列に変換
       /// </summary>
       /// <param name="n"></param>
       /// <returns></returns>
        public static string GetStringIdno(int n)
        {
            // Splits the number into year and sequence. For 2500042, App.id桁数 3 gives "25-042", 4
            // gives "25-0042", and any other value gives "25-00042".
            int nn = n / 100000;
            if (App.id桁数 == 3)
            {
                return string.Format("{0}-{1:D3}", nn, n % 100000);

            }
            else if (App.id桁数 == 4)
            {
                return string.Format("{0}-{1:D4}", nn, n % 100000);

            }
            else
            {
                return string.Format("{0}-{1:D5}", nn, n % 100000);
            }
        }
        /// <summary>
        /// 金額のチェック
        /// </summary>
        /// <param name="tx"></param>
        /// <returns></returns>
        public static int CheckPrice(string tx)
        {
            // Returns -1 for invalid input, 0 for an empty string, and otherwise the amount if it
            // parses and lies between 0 and 9,999,999. For example, "10000000" and "-5" both give
            // -1.
            if (tx == null) return -1;
            if (tx == "") return 0;
            int n = 0;

            if ( int.TryParse(tx, out n)==true)
            {
                if (n >= 0 && n < 10000000)
                {
                    return n;
                }
                return -1;
            }
            else
            {
                return -1;
            }
        }
        /// <summary>
        /// 置き換え文字をチェックする
        /// </summary>
        /// <param name="tx"></param>
        /// <returns></returns>
        public static string checkText(string tx)
        {
            // Null or blank text gives "". Otherwise the text is trimmed, apostrophes become ＇ and
            // tabs become spaces, the same rules used for the list files.
            if (tx == null) return "";
            if (tx.Trim() == "") return "";

            string tx2 = tx.Trim().Replace("'", "＇").Replace("\t"," ");
            return tx2;
        }
         
    }
    /// <summary>
    /// ログ テーブル
    /// </summary>
    public class logClass
    {
        /// <summary>
        /// SQLite assigns pKey when a row is inserted, so the value set before WriteRecord's
        /// InsertAll does not matter.
        /// </summary>
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int pKey { get; set; }
        public int id { get; set; } //識別番号

        public long date { get; set; } //登録日
        public string message { get; set; } //摘要

        public string filename { get; set; } //ファイル名

        public string hash { get; set; } //ハッシュ

        public logClass()
        {
          
            id = 0;
            message = "";
            // The time is taken when the object is created, stored in the same ToBinary form as
            // the dataClass dates.
            date = DateTime.Now.ToBinary();
        
        }
    }
    /// <summary>
    /// idno テーブル
    /// </summary>
    public class idnoClass
    {
        /// <summary>
        /// dataBaseClass reads and writes only the row with pKey 1.
        /// </summary>
        [SQLite.PrimaryKey]
        public int pKey { get; set; }

        public int idno { get; set; } //識別番号

        public idnoClass()
        {

        }
    }
    /// <summary>
    /// ファイルタイプテーブル
    /// </summary>
    public class fTypeClass
    {
        [SQLite.PrimaryKey]
        public int pKey { get; set; }
        public int fileype { get; set; }

        public fTypeClass()
        { }
    }

    /// <summary>
    /// 日と時間のバイナリーデーター変換
    /// </summary>
    public class MyDateClass
    {
        /// <summary>
        /// DataTimeから64ビットバイナリーデーターに
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static long DateToInt(DateTime dt)
        {
            // ToBinary keeps the DateTime Kind together with the ticks, and FromBinary restores
            // both.
            return dt.ToBinary();
        }
        /// <summary>
        /// 64ビットバイナリーデーターからDataTimeに
        /// </summary>
        /// <param name="second"></param>
        /// <returns></returns>
        public static DateTime IntToDate(long second)
        {
            // 0 maps to new DateTime(0), whose ToBinary value is 0 again, so an unset date stays 0
            // on a round trip.
            if (second == 0)
            {
                return new DateTime(0);
            }
            else
            {
                DateTime dt = DateTime.FromBinary(second);
                return dt;
            }
        }
        /// <summary>
        /// Same decoding as IntToDate, but 0 gives an empty string instead of the minimum date.
        /// </summary>
        public static string IntToDateStr(long second,string format)
        {
            if (second == 0)
            {
                return "";
            }
            else
            {
                DateTime dt = DateTime.FromBinary(second);
                return dt.ToString(format);
            }
        }


    }
    /// <summary>
    /// TSVファイルの保存と読み込み
    /// </summary>
    public class TSVFileClass
    {
        public static int SaveTSV(List<dataClass>  csvList,string path)
        {
            // The file App.TSVFileName is written into path, overwriting any existing file, in
            // UTF-8.
            string saveName = System.IO.Path.Combine(path, App.TSVFileName);


            try
            {

                using System.IO.StreamWriter sw = new System.IO.StreamWriter(saveName, false, Encoding.GetEncoding("utf-8"));
                // This header has 13 columns, matching the field order of dataClass.ToTSV.
                sw.WriteLine("識別番号\t分類1\t分類2\t項目\t金額\t取引日\t摘要\t電磁的記録名\tファイルサイズ\t最終更新日\tハッシュ値\t予備\t登録日");
                for (int i = 0; i < csvList.Count; i++)
                {
                    string Line = csvList[i].ToTSV();


                    sw.WriteLine(Line);
                }
                sw.Close();
                return 0;

            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(App.TSVFileName + "\n書き込みに失敗しました\n\n" + e.Message, "TSV 書き込み",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return -1;
            }
        }
    }
}
