/*
 * Tests ComboBoxListClass loading and saving its lists as text files in App.sysFolder. They cover
 * the defaults written when no files exist, cleaning of lines read back, removal of a surplus 分類2
 * file, and writes being suppressed in portable or browsing mode. Each test runs inside a
 * TempStore scope.
 */
using System.IO;
using System.Text;
using Xunit;

namespace 電磁的記録管理.Tests
{
    /// <summary>
    /// 分類1・分類2・項目のリスト (登録・検索・環境設定の画面が使う)
    /// </summary>
    public class ComboBoxListClassTests
    {
        static string Sys(string name)
        {
            return Path.Combine(App.sysFolder, name);
        }

        [Fact]
        public void LoadInEmptySysFolderGivesDefaultsAndWritesThem()
        {
            using (var store = new TempStore())
            {
                var list = new ComboBoxListClass();
                list.Load();

                Assert.Equal(new[] { "売上", "仕入れ", "従業員", "その他" }, list.s分類1);
                Assert.Equal(new[] { "注文書", "請求書", "領収書" }, list.s分類2[3]);
                Assert.Empty(list.s項目);
                Assert.Equal(new[] { "売上", "仕入れ", "従業員", "その他" }, File.ReadAllLines(Sys("分類1.txt")));
                Assert.True(File.Exists(Sys("分類2-04.txt")));
                Assert.True(File.Exists(Sys("項目.txt")));
            }
        }

        [Fact]
        public void LoadCleansListFilesAndFillsUndefinedEntries()
        {
            using (var store = new TempStore())
            {
                // Expected after Load: spaces are trimmed, the blank line and the repeated 売上 are
                // dropped, the apostrophe becomes full-width and the tab a space, leaving 3
                // entries. With n分類1_要素数 = 5, two 未定義 entries numbered 4 and 5 fill the rest.
                File.WriteAllLines(Sys("分類1.txt"), new[] { " 売上 ", "", "売上", "O'Brien", "仕入\t外注" }, Encoding.UTF8);
                var list = new ComboBoxListClass();
                list.n分類1_要素数 = 5;
                list.Load();

                Assert.Equal(new[] { "売上", "O＇Brien", "仕入 外注", "未定義 4", "未定義 5" }, list.s分類1);
            }
        }

        [Fact]
        public void SaveDropsSurplusListsAndWritesNothingWhilePortableOrBrowsing()
        {
            using (var store = new TempStore())
            {
                // With the four default 分類1 entries, Load deletes a fifth 分類2 file.
                File.WriteAllText(Sys("分類2-05.txt"), "古い");
                var list = new ComboBoxListClass();
                list.Load();
                Assert.False(File.Exists(Sys("分類2-05.txt")));

                string copy = Path.Combine(store.Root, "コピー");
                Directory.CreateDirectory(copy);
                list.s項目.Add("交通費");
                list.save(copy);
                Assert.Equal(new[] { "交通費" }, File.ReadAllLines(Path.Combine(copy, "項目.txt")));

                // Mode 1 sets portable and mode 2 sets browsing. In each, save("") leaves 項目.txt
                // as Load wrote it, empty, even though s項目 now holds 交通費.
                foreach (int mode in new[] { 1, 2 })
                {
                    App.portable = mode == 1 ? 1 : 0;
                    App.f閲覧中 = mode == 2 ? 1 : 0;
                    list.save("");
                    Assert.Empty(File.ReadAllLines(Sys("項目.txt")));
                }
            }
        }
    }
}
