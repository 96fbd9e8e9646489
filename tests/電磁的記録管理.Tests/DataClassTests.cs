/*
 * Tests dataClass helpers and TSVFileClass: formatting of identification numbers, price and text
 * validation, and TSV export with a header line.
 */
using System.IO;
using System.Collections.Generic;
using System;
using Xunit;

namespace 電磁的記録管理.Tests
{
    /// <summary>
    /// 索引簿の行、識別番号の表示、入力のチェックと TSV (一覧・検索・バックアップ・コピー)
    /// </summary>
    public class DataClassTests
    {
        [Fact]
        public void IdnoTextFollowsIdDigits()
        {
            using (var store = new TempStore())
            {
                App.id桁数 = 3;
                // 2500007 splits into year 25 and sequence 7, and the sequence is zero-padded to
                // App.id桁数 digits.
                Assert.Equal("25-007", dataClass.GetStringIdno(2500007));
                App.id桁数 = 4;
                Assert.Equal("25-0007", dataClass.GetStringIdno(2500007));
                App.id桁数 = 5;
                Assert.Equal("25-00007", dataClass.GetStringIdno(2500007));
            }
        }

        [Fact]
        public void PriceAndTextChecks()
        {
            // CheckPrice returns -1 for null, negative, over 9999999 or comma-grouped input, and 0
            // for an empty string.
            Assert.Equal(-1, dataClass.CheckPrice(null));
            Assert.Equal(0, dataClass.CheckPrice(""));
            Assert.Equal(9999999, dataClass.CheckPrice("9999999"));
            Assert.Equal(-1, dataClass.CheckPrice("10000000"));
            Assert.Equal(-1, dataClass.CheckPrice("-1"));
            Assert.Equal(-1, dataClass.CheckPrice("1,000"));

            Assert.Equal("", dataClass.checkText(null));
            Assert.Equal("", dataClass.checkText("  "));
            // checkText trims, turns tabs into spaces and ASCII apostrophes into full-width ones;
            // null or blank input gives "".
            Assert.Equal("O＇Brien 様", dataClass.checkText(" O'Brien\t様 "));
        }

        [Fact]
        public void SaveTsvWritesHeaderAndOneLineEachRecordInHeaderOrder()
        {
            using (var store = new TempStore())
            {
                var rec = new dataClass();
                rec.idno = 2500001;
                rec.item1 = "売上";
                rec.price = 1200;
                rec.date1 = MyDateClass.DateToInt(new DateTime(2025, 12, 1));
                rec.comments = "12月分";
                rec.filename = "25-0001_請求書.pdf";
                var second = new dataClass();
                second.idno = 2500002;

                // Returns 0 on success and writes App.TSVFileName into the given folder.
                Assert.Equal(0, TSVFileClass.SaveTSV(new List<dataClass> { rec, second }, App.sysFolder));

                string[] lines = File.ReadAllLines(Path.Combine(App.sysFolder, App.TSVFileName));
                Assert.Equal(3, lines.Length);
                List<string> header = new List<string>(lines[0].Split('\t'));
                string[] fields = lines[1].Split('\t');
                // Columns are located by header name, so only the header-to-field count match
                // depends on column layout.
                Assert.Equal(header.Count, fields.Length);
                Assert.Equal("2500001", fields[header.IndexOf("識別番号")]);
                Assert.Equal("1200", fields[header.IndexOf("金額")]);
                // A date stored through MyDateClass.DateToInt is written as yyyy/MM/dd.
                Assert.Equal("2025/12/01", fields[header.IndexOf("取引日")]);
                Assert.Equal("12月分", fields[header.IndexOf("摘要")]);
                Assert.Equal("25-0001_請求書.pdf", fields[header.IndexOf("電磁的記録名")]);
                // A record with only idno set still gets its own line, and the number is the first
                // column.
                Assert.StartsWith("2500002\t", lines[2]);
            }
        }
    }
}
