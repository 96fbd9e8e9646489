/*
 * Accepts a licence key, checks it, and stores a licence string tied to this machine in the
 * settings file. A key is hex text, with dashes ignored, that Decrypt turns back into six 16-bit
 * values using AES-128 in CBC mode with PKCS7 padding. CheckLicenseKey accepts it only when the
 * first value matches the expected marker and Check3 approves the rest. After a good key,
 * CreateLicenseString appends the processor id after a tab and Base64-encodes the pair, and
 * CheckLicenseString reverses that and refuses a string made on another processor.
 */
using SQLite;
using System;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;


namespace 電磁的記録管理
{
    public partial class Window60 : Window
    {
        public Window60()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Once licensed, the key box is locked and the key button hidden, so a new key cannot
            // be entered here.
            if (App.IsLicense == true)
            {
                text2.Text = "認証済み";
                text2.IsEnabled = false;
                button2.Visibility = Visibility.Hidden;
            }
            else
            {
                text2.Focus();
            }
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)     // 書換
        {
            if (App.IsLicense == true)
            {
                return;
            }

            // Spaces are trimmed before the empty check, so a key made only of spaces is refused
            // as empty.
            string cod = text2.Text.Trim();
            if (cod == "")
            {
                MessageBox.Show("認証NG\nライセンスキーを入力してください。", "認証", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            int nLicense = CheckLicenseKey(cod);

            // Codes 2 and -6 also clear the box, while the catch-all below leaves the typed key in
            // place for correction.
            if (nLicense == 2)
            {
                MessageBox.Show("認証NG\nライセンスキーが間違っています。(" + nLicense.ToString() + ")", "認証", MessageBoxButton.OK, MessageBoxImage.Error);
                text2.Text = "";
                return;
            }

            if (nLicense == -6)
            {
                MessageBox.Show("認証NG\nライセンスキーが間違っています。(" + nLicense.ToString() + ")", "認証", MessageBoxButton.OK, MessageBoxImage.Error);
                text2.Text = "";
                return;
            }

            // Only 1, 3 and 4 count as success, and CheckLicenseKey returns 3 for a valid key and
            // negative codes otherwise.
            if (nLicense != 1 && nLicense != 3 && nLicense != 4)
            {
                MessageBox.Show("認証NG\nライセンスキーが間違っています。(" + nLicense.ToString() + ")", "認証", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            MessageBox.Show("認証OK", "認証", MessageBoxButton.OK, MessageBoxImage.Information);
            // The value saved is the Base64 licence string bound to this processor, not the raw
            // key, under section sys, entry License.
            string license = CreateLicenseString(cod);

            mainWindow.SettingFile.WriteString("sys", "License", license);
            mainWindow.SettingFile.Save("");
            // When duplication is on, the same settings are also written to the second sys folder.
            if (App.f二重化 != 0)
            {
                mainWindow.SettingFile.Save(App.sysFolder2);
            }

            // The string just built is read back through CheckLicenseString as a round-trip check.
            // A negative result only shows a message, and the licence is still marked valid below.
            if (CheckLicenseString(license) < 0)
            {
                MessageBox.Show("認証NG\nライセンス文字列が間違っています。(" + nLicense.ToString() + ")", "認証", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            App.IsLicense = true;
            text2.Text = "認証済み";
            text2.IsEnabled = false;
            button2.Visibility = Visibility.Hidden;
            label.Content = "";
            return;
        }

        /// <summary>
        /// 保存ボタン
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {

            DialogResult = true;
        }

        /// <summary>
        /// Owner window whose SettingFile receives the licence string; it is used without a null
        /// check, so it must be set before a key is submitted.
        /// </summary>
        public MainWindow mainWindow;

        /// <summary>
		/// ライセンス文字列をCheck
		/// </summary>
		/// <param name="base64EncodedData">ライセンス文字列</param>
		/// <returns>成功時はライセンスキーの検証結果、失敗時は負の値</returns>
		public static int CheckLicenseString(string base64EncodedData)
        {
            // FromBase64String throws on malformed text and nothing here catches it. The decoded
            // text splits at the tab into the key and the processor id, and text with no tab skips
            // the processor comparison.
            byte[] b = Convert.FromBase64String(base64EncodedData);
            string[] arrString = Encoding.UTF8.GetString(b).Split('\t');
            if (arrString.Length > 1)
            {
                if (getProcessorId() != arrString[1])
                {
                    return -3;      //  ProcessorId一致しない
                }
            }
            return CheckLicenseKey(arrString[0]);
        }

        /// <summary>
        /// ライセンス文字列作成
        /// </summary>
        public static string CreateLicenseString(string key)
        {
            // For key K on a processor with id P, the result is the Base64 of the UTF-8 text K,
            // tab, P.
            string str1 = key + "\t" + getProcessorId();
            string b64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(str1));
            return b64;
        }

        /// <summary>
        /// ProcessorId
        /// </summary>
        public static string getProcessorId()
        {
            // Only the first processor returned is read, and if the query returns none the id
            // stays empty.
            ManagementObjectSearcher mos = new ManagementObjectSearcher("Select ProcessorId From Win32_processor");
            ManagementObjectCollection moc = mos.Get();
            string sId = "";
            foreach (ManagementObject mo in moc)
            {
                sId = mo["ProcessorId"].ToString();
                break;
            }
            return sId;
        }

        /// <summary>
        /// ライセンス文字列
        /// </summary>
        /// <param name="code">コード文字列</param>
        /// <returns></returns>
        public static int CheckLicenseKey(string code)
        {
            // Decrypt gives null for text that is not hex or that fails to decrypt with valid
            // padding, which maps to -1.
            ushort[] hx = Decrypt(code);
            if (hx == null)
            {
                return -1;
            }

            if (hx.Length != 6)
            {
                return -2;
            }

            // Only the first value selects the licence kind, and any other leading value gives -3.
            if (hx[0] == 0x22F6)  //  8950
            {
                if (Check3(hx))
                {
                    return 3;   //  無期限
                }
                else
                {
                    return -7;  //  認証不可
                }
            }

            return -3;
        }

        /// <summary>
        /// 無期限のライセンス文字列検証
        /// </summary>
        public static bool Check3(ushort[] hx)
        {
            // hx[1] and hx[2] form one 32-bit int with hx[1] as the high word. For example, 0x0001
            // and 0x0002 give 65538. The result is negative only when hx[1] is 0x8000 or more, and
            // that fails the check.
            int int15 = (((int)hx[1]) << 16) + hx[2];
            if(int15<0)
            {
                return false;
            }

            // The last three values must all be zero for the unlimited licence.
            if (hx[3] != 0)
            {
                return false;
            }

            if (hx[4] != 0)
            {
                return false;
            }

            if (hx[5] != 0)
            {
                return false;
            }

            return true;    //  OK
        }

        /// <summary>
        /// Reverses Decrypt: the six values are packed into bytes, encrypted with the same AES
        /// settings, and printed as uppercase hex in dash-separated groups of four.
        /// </summary>
        public static string Encrypt(ushort[] hx)
        {
            string str1 = "IV--PLACEHOLDER-";    //  16
            string str2 = "KEY-PLACEHOLDER-";    //  16

            try
            {
                AesCryptoServiceProvider encrypter = new AesCryptoServiceProvider();

                encrypter.BlockSize = 128;
                encrypter.KeySize = 128;
                encrypter.IV = Encoding.UTF8.GetBytes(str1);  // 16バイト : 128ビット
                encrypter.Key = Encoding.UTF8.GetBytes(str2);  // そのビット長が KeySize プロパティに設定したビット数と一致
                encrypter.Mode = CipherMode.CBC;
                encrypter.Padding = PaddingMode.PKCS7;

                // The 12 bytes pad to a single 16-byte block, which prints as 32 hex digits, or
                // eight groups of four, the same shape as the fallback below.
                byte[] bs = new byte[6 * 2];
                for (int i = 0; i < 6; i++)
                {
                    // Each value is split high byte first, so 0x22F6 becomes 0x22 then 0xF6.
                    bs[i * 2] = (byte)(hx[i] >> 8);
                    bs[i * 2 + 1] = (byte)(hx[i] & 0xff);
                }
                //  12 byte

                using (ICryptoTransform encryptor = encrypter.CreateEncryptor())
                {
                    string text = BitConverter.ToString(encryptor.TransformFinalBlock(bs, 0, bs.Length)).Replace("-", "");
                    string s = text.Substring(0, 4);
                    for (int i = 4; i < text.Length; i += 4)
                    {
                        s += "-" + text.Substring(i, 4);
                    }
                    return s;
                }
            }
            catch (Exception e)
            {
                // After showing the error, the method returns the all-zero fallback instead of
                // throwing.
                MessageBox.Show(" [FF36] " + e.Data.ToString(), "Error Message ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return "0000-0000-0000-0000-0000-0000-0000-0000";
        }

        public static ushort[] Decrypt(string text1)
        {
            string str1 = "IV--PLACEHOLDER-";    //  16
            string str2 = "KEY-PLACEHOLDER-";    //  16

            // Dashes are dropped, so grouping is optional. An odd trailing hex digit is ignored
            // because the byte count halves the length.
            string text = text1.Replace("-", "");

            AesCryptoServiceProvider rijn = new AesCryptoServiceProvider();
            rijn.BlockSize = 128;
            rijn.KeySize = 128;
            rijn.IV = Encoding.UTF8.GetBytes(str1);  // 16バイト : 128ビット
            rijn.Key = Encoding.UTF8.GetBytes(str2);  // そのビット長が KeySize プロパティに設定したビット数と一致
            rijn.Mode = CipherMode.CBC;
            rijn.Padding = PaddingMode.PKCS7;

            ushort[] hx = new ushort[6];
            try
            {
                var bs = new byte[text.Length / 2];
                for (int i = 0; i < bs.Length; i++)
                {
                    bs[i] = Convert.ToByte(text.Substring(i * 2, 2), 16);
                }

                using (ICryptoTransform decryptor = rijn.CreateDecryptor())
                {
                    byte[] b = decryptor.TransformFinalBlock(bs, 0, bs.Length);

                    // Bytes are read back as high-low pairs and only the first six pairs are kept.
                    // A shorter plaintext leaves the remaining values zero, and an odd byte count
                    // throws and ends in the catch.
                    for (int i = 0; i < b.Length; i += 2)
                    {
                        int n = i / 2;
                        if (n >= 6)
                        {
                            break;
                        }
                        hx[n] = (ushort)((((ushort)b[i]) << 8) | b[i + 1]);
                    }
                    return hx;
                }
            }
            catch
            {
                // Bad hex, a wrong block length and a padding failure all end here and give null.
                hx = null;
            }

            return hx;
        }
    }
}
