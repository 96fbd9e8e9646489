/*
 * Tests Loader.MainWindow.Infoblock by joining 48 fields with tabs, encoding them as Shift_JIS,
 * parsing them back and reading each setting through its getter.
 */
using System.Text;
using Xunit;

namespace 電磁的記録管理.Tests
{
    /// <summary>
    /// Loader の情報ブロック (タブ区切り 48 個、shift_jis)
    /// </summary>
    public class LoaderInfoblockTests
    {
        static Loader.MainWindow.Infoblock Parse(string[] fields, out int count)
        {
            // .NET Framework (Loader の実行環境) には shift_jis が組み込まれている
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var info = new Loader.MainWindow.Infoblock();
            // string.Join puts a tab between fields, so 48 fields give 47 tabs and split back into
            // 48.
            count = info.ToStringArray(Encoding.GetEncoding("shift_jis").GetBytes(string.Join("\t", fields)));
            return info;
        }

        static string[] Fields()
        {
            // All 48 start empty so that unset fields read as not specified.
            string[] f = new string[48];
            for (int i = 0; i < f.Length; i++) f[i] = "";
            return f;
        }

        [Fact]
        public void InfoBlockOf48FieldsParses()
        {
            string[] f = Fields();
            f[0] = "100";
            f[1] = "2";
            f[2] = "1";
            f[4] = "電磁的記録管理 セットアップ";
            // Set one: 2 files with run index 1; fields 17 and 18 are its slots 0 and 1.
            f[16] = "2,1";
            f[17] = "setup.msi,1234";
            f[18] = "説明.txt,56";
            // Set two: 1 file with run index 0, held in field 33.
            f[32] = "1,0";
            f[33] = "setup64.msi,999";
            Loader.MainWindow.Infoblock info = Parse(f, out int count);

            Assert.Equal(48, count);
            Assert.Equal(100, info.GetVersion());
            Assert.Equal(2, info.GetPlatform());
            Assert.Equal(1, info.GetShortcut());
            Assert.Equal("電磁的記録管理 セットアップ", info.GetProductName());
            Assert.Equal(2, info.GetFileCount());
            Assert.Equal(1, info.GetRunIndex());
            Assert.Equal("説明.txt", info.GetFileName(1));
            Assert.Equal(1234, info.GetFileSize(0));
            Assert.Equal(1, info.GetFileCount2());
            Assert.Equal(0, info.GetRunIndex2());
            Assert.Equal("setup64.msi", info.GetFileName2(0));
            Assert.Equal(999, info.GetFileSize2(0));
        }

        [Fact]
        public void OtherFieldCountsIndexesAndEmptyFields()
        {
            // 47 null entries join as 46 tabs, which split into 47 fields, so ToStringArray
            // returns 0.
            Parse(new string[47], out int count);
            Assert.Equal(0, count);

            string[] f = Fields();
            f[2] = "0";
            Loader.MainWindow.Infoblock info = Parse(f, out count);
            Assert.Equal(0, info.GetVersion());
            Assert.Equal(0, info.GetPlatform());
            Assert.Equal(0, info.GetShortcut());
            // Indexes 15 and -1 fall outside slots 0..14 and give "" or 0 instead of reading a
            // neighbouring field.
            Assert.Equal("", info.GetFileName(15));
            Assert.Equal(0, info.GetFileSize(-1));
            Assert.Equal("", info.GetFileName2(-1));
            Assert.Equal(0, info.GetFileSize2(15));
        }
    }
}
