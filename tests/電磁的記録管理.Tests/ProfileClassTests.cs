/*
 * Checks the settings store that MainWindow loads at start and saves on closing. Each test runs
 * inside a TempStore, so App's folders point at a fresh temporary tree. Values are written, saved
 * and read back, covering copies in both the main and the mirror sys folders, defaults for missing
 * or unparsable entries, and dates under a culture with another separator.
 */
using System;
using System.Globalization;
using System.IO;
using Xunit;

namespace 電磁的記録管理.Tests
{
    /// <summary>
    /// 設定の保存 (MainWindow の Profile.xml)
    /// </summary>
    public class ProfileClassTests
    {
        [Fact]
        public void SettingsSavedOnClosingAreReadBackAtStart()
        {
            // TempStore must exist before any ProfileClass call, because Load and Save use the App
            // folder paths it sets, and disposing it deletes the whole tree.
            using (var store = new TempStore())
            {
                var p = new ProfileClass();
                p.Load(App.sysFolder);
                p.WriteString("設定", "ウィンドウ位置", "1,-1,-1,-1,-1,10,20,910,620");
                p.WriteInt("view", "sort", 21);
                p.WriteInt("Add", "MoveFlag", 1);
                p.WriteString("view", "項目名", "部門");
                p.WriteInt("sys", "二重化", 1);
                p.WriteInt("sys", "ハッシュ", 0);
                // The second write replaces the first, so the read-back expects 1.
                p.WriteInt("sys", "ハッシュ", 1);
                // MainWindow saves its main copy with an empty argument, and the loop expects that
                // copy in App.sysFolder, the folder given to Load.
                p.Save("");
                p.Save(App.sysFolder2);

                foreach (string folder in new[] { App.sysFolder, App.sysFolder2 })
                {
                    var q = new ProfileClass();
                    q.Load(folder);
                    Assert.Equal("1,-1,-1,-1,-1,10,20,910,620", q.ReadString("設定", "ウィンドウ位置", ""));
                    Assert.Equal(21, q.ReadInt("view", "sort", "0"));
                    Assert.Equal(1, q.ReadInt("Add", "MoveFlag", "0"));
                    Assert.Equal("部門", q.ReadString("view", "項目名", "項目"));
                    Assert.Equal(1, q.ReadInt("sys", "二重化", "0"));
                    Assert.Equal(1, q.ReadInt("sys", "ハッシュ", "0"));
                }
            }
        }

        [Fact]
        public void MissingOrBadValuesFallBack()
        {
            using (var store = new TempStore())
            {
                var p = new ProfileClass();
                p.Load(App.sysFolder);
                p.WriteString("view", "idlength", "四");
                p.WriteString("view", "日付", "2025-12-01");

                Assert.Equal("項目", p.ReadString("なし", "項目名", "項目"));
                Assert.Equal(4, p.ReadInt("view", "なし", "4"));
                // Unparsable text is expected to yield 0 rather than the default, unlike the
                // missing key above.
                Assert.Equal(0, p.ReadInt("view", "idlength", "4"));
                // An unparsable date is expected to read back as today.
                Assert.Equal(DateTime.Today, p.ReadDate("view", "日付"));
            }
        }

        [Fact]
        public void DateReadsBackUnderACultureWithAnotherSeparator()
        {
            // The culture is kept so the finally block can restore it; otherwise later tests would
            // run under de-DE.
            CultureInfo culture = CultureInfo.CurrentCulture;
            using (var store = new TempStore())
            {
                try
                {
                    CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                    var p = new ProfileClass();
                    p.Load(App.sysFolder);
                    p.WriteDate("view", "日付", new DateTime(2025, 12, 1));
                    Assert.Equal(new DateTime(2025, 12, 1), p.ReadDate("view", "日付"));
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                }
            }
        }
    }
}
