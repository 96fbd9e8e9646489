/*
 * Tests dataBaseClass in the order registration, correction and deletion call it: NextIdno,
 * StoreFile, SendToDel and WriteRecord against App.DatabaseFullName. Results are checked through
 * the stored files and direct SQLite queries on dataClass and logClass. Register performs a whole
 * new registration and returns the record. WriteRecord modes 0, 1 and 2 mean insert, correction
 * and deletion, and each call is given the two log rows that Logs builds.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Xunit;

namespace 電磁的記録管理.Tests
{
    /// <summary>
    /// 新規登録・訂正・削除 (Window1_Add が dataBaseClass を呼ぶ順に)
    /// </summary>
    public class DataBaseClassTests
    {
        /// <summary>
        /// Two-digit current year; the first number of a year is yy*100000 + 1.
        /// </summary>
        static readonly int yy = DateTime.Now.Year % 100;

        /// <summary>
        /// Writes a source file under store.Root/元 and returns its path.
        /// </summary>
        static string Source(TempStore store, string name, string text)
        {
            string dir = Path.Combine(store.Root, "元");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Each operation logs two rows: the first carries the message, the moved file name and the
        /// hash, and the second is blank apart from id. History counts and indexes in the tests
        /// depend on this pair.
        /// </summary>
        static List<logClass> Logs(int id, string message, string filename, string hash)
        {
            var log = new logClass { id = id, message = message, filename = filename, hash = hash };
            return new List<logClass> { log, new logClass { id = id, filename = "", hash = "" } };
        }

        // 新規登録: 次の番号、保管 (複写)、行と履歴
        static dataClass Register(string src, int move = 0, int hashType = 0)
        {
            var rec = new dataClass();
            rec.idno = dataBaseClass.NextIdno(App.DatabaseFullName);
            rec.item1 = "売上";
            // Stored name is the display number followed by the source name, e.g. yy-0001_請求書.pdf.
            rec.filename = rec.idno_s + "_" + Path.GetFileName(src);
            // StoreFile copies (move 0) or moves (1) the source and hashes it with SHA-256 (0) or
            // SHA-512 (1). It fills rec and returns 0 on success.
            Assert.Equal(0, dataBaseClass.StoreFile(src, Path.Combine(App.folder, rec.filename), move, hashType, rec));
            Assert.Equal(0, dataBaseClass.WriteRecord(App.DatabaseFullName, 0, rec, Logs(rec.idno, "< 新規登録 >", "", rec.hash)));
            return rec;
        }

        static List<logClass> History(int id)
        {
            using (var db = new SQLiteConnection(App.DatabaseFullName))
            {
                // Ordering by pKey keeps write order: indexes 0 and 1 come from registration, and
                // 2 and 3 from the next operation.
                return db.Query<logClass>("select * from logClass where id = ? ORDER BY pKey", id);
            }
        }

        static dataClass Row(int id)
        {
            using (var db = new SQLiteConnection(App.DatabaseFullName))
            {
                // Find returns null when no row has this key, which the deletion test relies on.
                return db.Find<dataClass>(id);
            }
        }

        [Fact]
        public void RegisteredFileIsStoredReadOnlyWithItsRowAndHistory()
        {
            using (var store = new TempStore())
            {
                string src = Source(store, "請求書.pdf", "請求書 12月分");
                dataClass rec = Register(src);

                Assert.Equal(yy * 100000 + 1, rec.idno);
                string stored = Path.Combine(App.folder, string.Format("{0}-0001_請求書.pdf", yy));
                Assert.True(File.Exists(stored));
                Assert.True(File.Exists(src));
                // Stored originals are made read-only.
                Assert.True(File.GetAttributes(stored).HasFlag(FileAttributes.ReadOnly));
                // The hash is the uppercase hex SHA-256 of the source bytes, matching hashType 0.
                Assert.Equal(Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(src))), rec.hash);

                dataClass row = Row(rec.idno);
                Assert.Equal(Path.GetFileName(stored), row.filename);
                Assert.Equal(new FileInfo(src).Length, row.filesize);
                Assert.Equal(rec.hash, row.hash);
                Assert.Equal(new[] { "< 新規登録 >", "" }, History(rec.idno).Select(l => l.message));
            }
        }

        [Fact]
        public void NumbersCountUpWithinTheYearAndAreNotReused()
        {
            using (var store = new TempStore())
            {
                Register(Source(store, "a.pdf", "a"));
                dataClass second = Register(Source(store, "b.pdf", "b"));
                Assert.Equal(yy * 100000 + 2, second.idno);

                // アーカイブが行を移した後も番号は戻らない
                using (var db = new SQLiteConnection(App.DatabaseFullName))
                {
                    // Removing the rows does not lower the counter, so the next number is 3, not
                    // 1.
                    db.Execute("delete from dataClass where idno <= ?", second.idno);
                }
                Assert.Equal(yy * 100000 + 3, dataBaseClass.NextIdno(App.DatabaseFullName));

                // 年が変われば 1 から
                using (var db = new SQLiteConnection(App.DatabaseFullName))
                {
                    // Setting the counter row to last year's ninth number makes the year prefix
                    // differ, so numbering restarts at 1.
                    db.InsertOrReplace(new idnoClass { pKey = 1, idno = (yy - 1) * 100000 + 9 });
                }
                Assert.Equal(yy * 100000 + 1, dataBaseClass.NextIdno(App.DatabaseFullName));
            }
        }

        [Fact]
        public void MoveTakesTheOriginalAndHashMethod2IsSha512()
        {
            using (var store = new TempStore())
            {
                string src = Source(store, "領収書.pdf", "領収書");
                byte[] bytes = File.ReadAllBytes(src);
                dataClass rec = Register(src, 1, 1);

                // Move 1 removes the source file.
                Assert.False(File.Exists(src));
                Assert.True(File.Exists(Path.Combine(App.folder, rec.filename)));
                Assert.Equal(Convert.ToHexString(SHA512.HashData(bytes)), rec.hash);
            }
        }

        [Fact]
        public void CorrectionWithANewFileSendsTheOldOneToDelAndLogsIt()
        {
            using (var store = new TempStore())
            {
                dataClass rec = Register(Source(store, "旧.pdf", "旧"));
                string oldName = rec.filename;
                string oldHash = rec.hash;

                // Replaced or deleted files go to delFolder under a timestamp-prefixed name.
                string delName = "20251201120000_" + oldName;
                Assert.Equal(0, dataBaseClass.SendToDel(Path.Combine(App.folder, oldName), App.delFolder, delName));
                rec.filename = rec.idno_s + "_新.pdf";
                rec.item1 = "仕入れ";
                Assert.Equal(0, dataBaseClass.StoreFile(Source(store, "新.pdf", "新しい内容"), Path.Combine(App.folder, rec.filename), 0, 0, rec));
                Assert.Equal(0, dataBaseClass.WriteRecord(App.DatabaseFullName, 1, rec, Logs(rec.idno, "< 訂正 >", delName, oldHash)));

                Assert.False(File.Exists(Path.Combine(App.folder, oldName)));
                Assert.True(File.GetAttributes(Path.Combine(App.delFolder, delName)).HasFlag(FileAttributes.ReadOnly));
                dataClass row = Row(rec.idno);
                Assert.Equal("仕入れ", row.item1);
                Assert.Equal(rec.idno_s + "_新.pdf", row.filename);
                Assert.NotEqual(oldHash, row.hash);
                // Index 2 is the first correction log row, after the two registration rows; it
                // records where the old file went and its old hash.
                logClass log = History(rec.idno)[2];
                Assert.Equal(delName, log.filename);
                Assert.Equal(oldHash, log.hash);
            }
        }

        [Fact]
        public void DeletionSendsTheFileToDelRemovesTheRowAndLogsIt()
        {
            using (var store = new TempStore())
            {
                dataClass rec = Register(Source(store, "注文書.pdf", "注文書"));
                string delName = "20251201120000_" + rec.filename;

                Assert.Equal(0, dataBaseClass.SendToDel(Path.Combine(App.folder, rec.filename), App.delFolder, delName));
                Assert.Equal(0, dataBaseClass.WriteRecord(App.DatabaseFullName, 2, rec, Logs(rec.idno, "< 削除 >", delName, rec.hash)));

                Assert.Null(Row(rec.idno));
                Assert.False(File.Exists(Path.Combine(App.folder, rec.filename)));
                Assert.True(File.Exists(Path.Combine(App.delFolder, delName)));
                List<logClass> history = History(rec.idno);
                // Two registration rows plus two deletion rows; the history survives removal of
                // the data row.
                Assert.Equal(4, history.Count);
                Assert.Equal(delName, history[2].filename);
                Assert.Equal(rec.hash, history[2].hash);
            }
        }
    }
}
