/*
 * Unpacks files stored inside this program's own executable into a fresh ExpandTemp folder under
 * the system temp path, then starts one of them and waits for it to exit. The constructor sets a
 * debug flag from the first argument and calls Process. Process reads a tab-separated Shift_JIS
 * info block, located through an offset stored in the executable. It then checks the required
 * Windows version and platform, picks one of two file sets, writes those files out and launches
 * the chosen one. Every step logs to listBox1 and returns early on failure, and Window_Closed
 * restores the saved working directory and deletes the temp folder.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Diagnostics;

namespace Loader
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Both are set in Process: appPath is this executable's file, which is also the archive
        /// being read, and extractPath is the temp folder that receives the files and that
        /// Window_Closed deletes.
        /// </summary>
        private string appPath, extractPath;
        /// <summary>
        /// Working directory at start; Process switches it to extractPath and Window_Closed puts it
        /// back.
        /// </summary>
        private string currentDirectory;
        /// <summary>
        /// Nonzero keeps the window open after the OS and platform refusals and after the launched
        /// program exits, so the log can be read; it also adds the block-size log line.
        /// </summary>
        private int DebugMode = 0;
        /// <summary>
        /// Taken from field 4 of the info block and used as the caption of the OS and platform
        /// error boxes.
        /// </summary>
        private string Product;

        public MainWindow()
        {
            InitializeComponent();
            // Only the first argument is examined: "/debug" and "/Debug" set debug mode, and any
            // other spelling such as "/DEBUG" leaves it at 0.
            if(App.CommandLineArgs != null) { 
                if(App.CommandLineArgs.Length >=1)
                {
                    if(App.CommandLineArgs[0]=="/debug")
                    {
                        DebugMode = 1;
                    }
                    if (App.CommandLineArgs[0] == "/Debug")
                    {
                        DebugMode = 1;
                    }
                }
            }
            // All work runs here inside the constructor on the UI thread, so the window cannot
            // respond until extraction and the launched program have finished.
            Process();
        }

        private void Process()
        {
            currentDirectory = Directory.GetCurrentDirectory();
            try
            {
                appPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                listBox1.Items.Add("アプリケーションパス >> " + appPath);

                // GetTempPath ends with a separator, so plain concatenation gives ...\ExpandTemp.
                // A folder left from an earlier run is deleted with its contents, so only this
                // run's files are in it.
                extractPath = System.IO.Path.GetTempPath() + "ExpandTemp";
                if(Directory.Exists(extractPath))
                {
                    Directory.Delete(extractPath, true);
                }
                Directory.CreateDirectory(extractPath);
                // Extracted files are later opened by bare name, so making extractPath the working
                // directory is what places them inside it.
                Directory.SetCurrentDirectory(extractPath); 

                listBox1.Items.Add("一時ファイルパス >> " + extractPath);
            }
            catch (Exception ee)
            {
                listBox1.Items.Add("一時ファイル作成失敗 >> " + ee.Message);
                MessageBox.Show(ee.Message, "一時ファイル作成失敗", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            int infoStart = 0xce00;
            listBox1.Items.Add("アプリ自身のサイズ >> " + infoStart.ToString("X4"));

            Infoblock infoblock = new Infoblock();

            string execFullpath = "";
            FileStream fi = null;
            try
            {
                fi = new FileStream(appPath, FileMode.Open, FileAccess.Read);
                // The 4 bytes at offset 156 hold the position of the info block, least significant
                // byte first: bytes 10 02 00 00 give 0x10 + 0x02*256 = 0x210 (528).
                fi.Seek(156, SeekOrigin.Begin);
                byte[] b4 = new byte[4];
                fi.Read(b4, 0, 4);
                infoStart = b4[0];
                infoStart += b4[1] * 256;
                infoStart += b4[2] * 65536;
                infoStart += b4[3] * 16777216;

                listBox1.Items.Add("アプリ自身のサイズ >> " + infoStart.ToString("X4"));

                // At infoStart a 2-byte length comes first, most significant byte first (01 2C
                // gives 300), followed by that many bytes of block. The packed files follow the
                // block directly, so the stream position after reading it is where extraction
                // later starts.
                fi.Seek(infoStart, SeekOrigin.Begin);
                byte[] b2 = new byte[2];
                int n2 = fi.Read(b2, 0, 2);
                if (n2 < 2)
                {
                    listBox1.Items.Add("情報ファイル処理エラー >> ファイルが短い  " + fi.Length.ToString("X"    ) );
                    MessageBox.Show("ファイル異常\n情報ファイルが見つかりません。", "情報ファイル", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                int infoBytes = b2[0] * 256 + b2[1];
                // Lengths outside 41..2048 are rejected before a buffer of that size is allocated.
                if ( (infoBytes <= 40) || ( infoBytes >= 2049 ) )
                {
                    listBox1.Items.Add("情報ファイル処理エラー >> ファイルバイト数が異常 " + infoBytes.ToString("X4"));
                    MessageBox.Show("ファイル異常\n情報ファイルバイトサイズが異常です。", "情報ファイル", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                if (DebugMode != 0)
                {
                    listBox1.Items.Add("情報ファイル処理 >> ファイルバイト数 " + infoBytes.ToString("X4"));
                }

                byte[] bInfo = new byte[infoBytes];
                n2 = fi.Read(bInfo, 0, infoBytes);
                if (n2 != infoBytes)
                {
                    listBox1.Items.Add("情報ファイル処理エラー >> ファイルが短い" + n2.ToString("X4"));
                    return;
                }

                // nc is 48 when the block splits into exactly 48 fields and 0 otherwise.
                // infoString is set in both cases, so the non-empty fields are still logged below,
                // and only after that does nc == 0 stop the run.
                int nc = infoblock.ToStringArray(bInfo);
                if (infoblock.infoString == null)
                {
                    listBox1.Items.Add("情報ファイル処理エラー >> 文字列変換で失敗");
                    return;
                }

                Product = infoblock.GetProductName();
                listBox1.Items.Add("製品名>> " + Product);

                for (int i = 0; i < infoblock.infoString.Length; i++)
                {
                    if (infoblock.infoString[i] != "")
                    {
                        listBox1.Items.Add("情報ファイル処理 >> (" + i.ToString() + ") " + infoblock.infoString[i]);
                    }
                }
                if (nc == 0)
                {
                    listBox1.Items.Add("情報ファイル処理エラー >> 文字列変換で失敗 48個以外:" +infoblock.infoString.Length.ToString());
                    return;
                }
            }
            catch(Exception e)
            {
                listBox1.Items.Add("情報ファイル処理エラー >>" + e.Message);
                MessageBox.Show(e.Message, "情報ファイル処理", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

           /*
            * バージョンサポート
            */
            try
            {

                int WinMaj = 0;
                int WinMin = 0;
                // Field 0 holds the lowest supported Windows version as major*10+minor, e.g. "61"
                // for 6.1; 0, empty or non-numeric skips the check.
                int version = infoblock.GetVersion();
                if (version > 0)
                {

                    // The running Windows version is read from the file version of kernel32.dll in
                    // the system folder, and the check is skipped if that file is missing. A
                    // version string "10.0.x.y" gives WinMaj 10 and WinMin 0.
                    string sysdir = System.IO.Path.Combine(Environment.SystemDirectory, "kernel32.dll");
                    if (File.Exists(sysdir))
                    {
                        string[] OSVer = System.Diagnostics.FileVersionInfo.GetVersionInfo(sysdir).FileVersion.Split('.');
                        if (OSVer.Length != 0)
                            Int32.TryParse(OSVer[0], out WinMaj);
                        if (OSVer.Length >= 2)
                            Int32.TryParse(OSVer[1], out WinMin);
                        listBox1.Items.Add("サポート >> 指定OS <" + (version / 10.0).ToString("F1") + "> 現OS <" + (WinMaj + WinMin / 10.0).ToString("F1") + ">");

                        // Example: field "100" on a system reporting 6.3 compares 100 > 63 and
                        // refuses to run, while on 10.0 it compares 100 > 100 and continues.
                        if (version > (WinMaj * 10 + WinMin))
                        {
                            string OSname = "現在ご使用のOS";
                            // The registry ProductName only feeds the message; if neither key
                            // opens, the generic wording set just above is shown.
                            var winRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", false);
                            if (winRegKey == null)
                            {
                                winRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion", false);
                            }
                            if (winRegKey != null)
                            {
                                OSname = (string)winRegKey.GetValue("ProductName");

                            }
                            listBox1.Items.Add("サポートエラー >> OSサポート外 " + OSname );
                            MessageBox.Show("このソフトは " + OSname + " には対応していません" ,Product,MessageBoxButton.OK, MessageBoxImage.Error);
                            if(DebugMode == 0)
                            {
                                Close();
                            }
                            return;
                        }
                    }
                }
                else
                {
                    listBox1.Items.Add("サポート >> OS制限指定　なし");
                }


                // Field 1 is the platform code. Code 1 uses file set one and refuses on a 32-bit
                // OS. Code 2 uses set two on a 64-bit OS and set one otherwise. 0 or any other
                // value uses set one.
                int platformCode = infoblock.GetPlatform();
                string platform = "0: 32Bit";
                if (platformCode == 1)
                {
                    platform = "1: 64Bit専用";
                }
                if (platformCode == 2)
                {
                    platform = "2: 自動選択";
                }
                listBox1.Items.Add("サポート >> プラットフォーム 指定 <" + platform + ">　現 64ビットOS = " + Environment.Is64BitOperatingSystem.ToString());
                if(platformCode == 1)
                {
                    if (Environment.Is64BitOperatingSystem == false)
                    {
                        listBox1.Items.Add("サポートエラー >> 64ビット専用アプリです");
                        MessageBox.Show("このソフトは64ビット専用です",Product, MessageBoxButton.OK, MessageBoxImage.Error);
                        if (DebugMode == 0)
                        {
                            Close();
                        }
                        return;
                    }
                }

                // Set one's data is stored before set two's, so on this path the stream is first
                // moved past every set-one file by its listed size, and only then is set two read.
                if (platformCode == 2 && Environment.Is64BitOperatingSystem)
                {
                    int fileCount2 = infoblock.GetFileCount();
                    if (fileCount2 > 0)
                    {
                        for (int i = 0; i < fileCount2; i++)
                        {
                            int size1 = infoblock.GetFileSize(i);
                            fi.Seek(size1, SeekOrigin.Current);
                        }
                    }

                    fileCount2 = infoblock.GetFileCount2();
                    if (fileCount2 == 0)
                    {
                        listBox1.Items.Add("分離2エラー >> ファイル件数が0です");
                        MessageBox.Show("設定異常(ファイルが登録されていません)", "実行エラー");
                        return;
                    }


                    listBox1.Items.Add("分離2 >> ファイル数 = " + fileCount2.ToString());
                    for (int i = 0; i < fileCount2; i++)
                    {
                        string fName = infoblock.GetFileName2(i);
                        int fsize = infoblock.GetFileSize2(i);
                        listBox1.Items.Add("分離2 >> (" + (i + 1).ToString() + ")  " + fName + "   <" + fsize.ToString() + ">");
                        // Each file is read in one call into a buffer of its listed size and
                        // written under its listed name in the working directory; FileMode.Create
                        // overwrites an existing file. A short read is logged but does not stop
                        // extraction.
                        byte[] data1 = new byte[fsize];
                        int n1 = fi.Read(data1, 0, fsize);
                        FileStream fw = new FileStream(fName, FileMode.Create);
                        fw.Write(data1, 0, fsize);
                        fw.Close();
                        if (n1 != fsize)
                        {
                            listBox1.Items.Add("分離2エラー >> (" + n1.ToString() + ")  " + fName + "   <" + fsize.ToString() + ">");
                        }
                    }

                    fi.Close();
                    // A run index outside 0..count-1 leaves execFullpath empty, which is reported
                    // after this block as no file to run.
                    int runnumber2 = infoblock.GetRunIndex2();
                    if ((runnumber2 >= 0) && (runnumber2 < fileCount2))
                    {
                        execFullpath = infoblock.GetFileName2(runnumber2);
                        listBox1.Items.Add("実行ファイル名2 >> " + execFullpath);
                    }

                }
                else
                {
                    // Reached for platform 0 and 1, and for 2 on a 32-bit OS; the stream already
                    // sits on set one's first file.
                    int fileCount = infoblock.GetFileCount();
                    if (fileCount == 0)
                    {
                        listBox1.Items.Add("分離エラー >> ファイル件数が0です");
                        MessageBox.Show("設定異常(ファイルが登録されていません)", "実行エラー");
                        return;
                    }

                    listBox1.Items.Add("分離 >> ファイル数 = " + fileCount.ToString());
                    for (int i = 0; i < fileCount; i++)
                    {
                        string fName = infoblock.GetFileName(i);
                        int fsize = infoblock.GetFileSize(i);
                        listBox1.Items.Add("分離 >> (" + (i + 1).ToString() + ")  " + fName + "   <" + fsize.ToString() + ">");
                        byte[] data1 = new byte[fsize];
                        int n1 = fi.Read(data1, 0, fsize);
                        FileStream fw = new FileStream(fName, FileMode.Create);
                        fw.Write(data1, 0, fsize);
                        fw.Close();
                        if (n1 != fsize)
                        {
                            listBox1.Items.Add("分離エラー >> (" + n1.ToString() + ")  " + fName + "   <" + fsize.ToString() + ">");
                        }
                    }

                    fi.Close();
                    int runnumber = infoblock.GetRunIndex();
                    if ((runnumber >= 0) && (runnumber < fileCount))
                    {
                        execFullpath = infoblock.GetFileName(runnumber);
                        listBox1.Items.Add("実行ファイル名 >> " + execFullpath);
                    }
                }
            }
            catch(Exception e2)
            {
                listBox1.Items.Add("分離エラー >> " + e2.Message);
                MessageBox.Show(e2.Message, "分離失敗");
                return;
            }

            /*
             * 実行
             */

            System.Diagnostics.Process proc = null;
            if (execFullpath != "")
            {
                try
                {
                    // Field 2 set to anything other than empty or "0" makes the program start with
                    // the extra argument.
                    if (infoblock.GetShortcut() == 0)
                    {
                        proc = System.Diagnostics.Process.Start(execFullpath);
                    }
                    else
                    {
                        proc = System.Diagnostics.Process.Start(execFullpath,"DISABLEADVTSHORTCUTS=1");
                    }
                    
                    // Blocking until exit lets the exit code be logged. It also keeps the Close
                    // below, and with it the temp-folder deletion, from running while the started
                    // program is still going.
                    proc.WaitForExit();
                }
                catch(Exception e3)
                {
                    listBox1.Items.Add("実行エラー >>" + e3.Message);
                    MessageBox.Show(e3.Message, "実行失敗");
                    return;
                }
                listBox1.Items.Add("実行 >> " + execFullpath + " (ExitCode " + proc.ExitCode.ToString() + ")");
            }
            else
            {
                listBox1.Items.Add("実行ファイル名エラー >> ファイル未登録");
                MessageBox.Show("設定異常(実行ファイル未登録)", "実行エラー");
            }

            // Closing runs Window_Closed, which deletes the extracted files; in debug mode they
            // remain until the user closes the window.
            if (DebugMode == 0)
            {
                Close();
            }

        }

        /// <summary>
        /// In debug mode this is how the window, and with it the temp folder, is removed.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // The working directory has to leave extractPath first, because Windows will not
                // delete a folder that is a process's current directory.
                Directory.SetCurrentDirectory(currentDirectory);
                Directory.Delete(extractPath,true);
            }
            catch(Exception ee)
            {
                // Any failure here is only shown and does not stop shutdown.
                MessageBox.Show(ee.Message);
            }
        }
        /// <summary>
        /// Holds the split info block and reads settings by fixed field position. The layout is: 0
        /// version*10, 1 platform code, 2 shortcut flag, 4 product name, 16 "count,runIndex" and
        /// 17–31 "name,size" for file set one, and 32 and 33–47 the same for set two. Numbers that
        /// fail TryParse come back as 0, and file slot indexes outside 0..14 give "" or 0 without
        /// touching the array.
        /// </summary>
        public class Infoblock
        {
            public string[] infoString;
            /// <summary>
            /// Decodes the bytes as Shift_JIS and splits on tabs; a trailing tab yields one more,
            /// empty, field. Returns 48 only for exactly 48 fields, otherwise 0.
            /// </summary>
            public int ToStringArray(byte[] hx)
            {
                string s = Encoding.GetEncoding("shift_jis").GetString(hx);
                infoString = s.Split('\t');
                if (infoString.Length != 48)
                {
                    return 0;
                }
                return infoString.Length;
            }

            public int GetVersion()
            {
                if (infoString[0] == "")
                {
                    return 0;
                }
                // "61" gives 61, but "6.1" fails TryParse and gives 0, which Process treats as no
                // restriction.
                int.TryParse(infoString[0], out int versionx10);
                return versionx10;
            }
            public int GetPlatform()
            {
                if (infoString[1] == "")
                {
                    return 0;
                }
                int.TryParse(infoString[1], out int platformCode);
                return platformCode;
            }
            public int GetShortcut()
            {
                if (infoString[2] == "")
                {
                    return 0;
                }
                // Any value other than empty or "0", including "no", counts as 1.
                if (infoString[2] == "0")
                {
                    return 0;
                }
                return 1;
            }

            public string GetProductName()
            {
                return infoString[4];
            }

            public int GetFileCount()
            {
                // "2,1" gives a count of 2; an empty field gives 0.
                string[] boot = infoString[16].Split(',');
                if (boot.Length < 1)
                {
                    return 0;
                }
                int.TryParse(boot[0], out int cnt);
                return cnt;
            }
            public int GetRunIndex()
            {
                // "2,1" gives run index 1, while "2" alone gives 0, so the first file is run.
                string[] boot = infoString[16].Split(',');
                if (boot.Length < 2)
                {
                    return 0;
                }
                int.TryParse(boot[1], out int runidx);
                return runidx;
            }
            public string GetFileName(int idx)
            {
                // Fifteen slots: idx 0 is field 17 and idx 14 is field 31.
                if ((idx < 0) || (idx > 14))
                {
                    return "";
                }
                string[] files = infoString[17 + idx].Split(',');
                if (files.Length >= 1)
                {
                    return files[0];
                }
                return "";
            }
            public int GetFileSize(int idx)
            {
                if ((idx < 0) || (idx > 14))
                {
                    return 0;
                }
                string[] files = infoString[17 + idx].Split(',');
                int size = 0;
                // "setup.msi" with no size part gives 0, so a zero-length file is written.
                if (files.Length > 1)
                {
                    int.TryParse(files[1],out size);
                }

                return size;
            }


            public int GetFileCount2()
            {
                string[] boot = infoString[32].Split(',');
                if (boot.Length < 1)
                {
                    return 0;
                }
                int.TryParse(boot[0], out int cnt);
                return cnt;
            }
            public int GetRunIndex2()
            {
                string[] boot = infoString[32].Split(',');
                if (boot.Length < 2)
                {
                    return 0;
                }
                int.TryParse(boot[1], out int runidx);
                return runidx;
            }
            public string GetFileName2(int idx)
            {
                if ((idx < 0) || (idx > 14))
                {
                    return "";
                }
                // Set-two slots: idx 0 is field 33 and idx 14 is field 47.
                string[] files = infoString[33 + idx].Split(',');
                if (files.Length >= 1)
                {
                    return files[0];
                }
                return "";
            }
            public int GetFileSize2(int idx)
            {
                if ((idx < 0) || (idx > 14))
                {
                    return 0;
                }
                string[] files = infoString[33 + idx].Split(',');
                int size = 0;
                if (files.Length > 1)
                {
                    int.TryParse(files[1], out size);
                }

                return size;
            }

        }
    }
}
