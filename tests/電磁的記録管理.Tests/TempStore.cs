/*
 * Gives each test its own store: a uniquely named folder under the system temp path, with App's
 * static main and mirror paths redirected into it and the sys and del folders created. Dispose
 * then deletes the whole tree.
 */
using System;
using System.IO;
using Xunit;

// App の静的なパスを共有するので、テストは並列に走らせない
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace 電磁的記録管理.Tests
{
    /// <summary>
    /// 一時フォルダに保管フォルダ (sys, del) と二重化側を作り、App の静的なパスをそこへ向ける
    /// </summary>
    sealed class TempStore : IDisposable
    {
        /// <summary>
        /// A GUID in "N" form is 32 hex digits without hyphens, so each instance gets a distinct
        /// root.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "電磁的記録テスト_" + Guid.NewGuid().ToString("N"));

        public TempStore()
        {
            App.folder = Path.Combine(Root, App.folderName);
            App.sysFolder = Path.Combine(App.folder, "sys");
            App.delFolder = Path.Combine(App.folder, "del");
            App.DatabaseFullName = Path.Combine(App.sysFolder, App.DatabaseName);
            App.folder2 = Path.Combine(Root, "二重化", App.folderName);
            App.sysFolder2 = Path.Combine(App.folder2, "sys");
            App.delFolder2 = Path.Combine(App.folder2, "del");
            App.DatabaseFullName2 = Path.Combine(App.sysFolder2, App.DatabaseName);
            // These statics are reset so each test starts in normal, non-browsing mode with 4 ID
            // digits, whatever a previous test left in them.
            App.portable = 0;
            App.f閲覧中 = 0;
            App.id桁数 = 4;
            foreach (string dir in new[] { App.sysFolder, App.delFolder, App.sysFolder2, App.delFolder2 })
            {
                Directory.CreateDirectory(dir);
            }
        }

        public void Dispose()
        {
            // 保管したファイルは読み取り専用 (Windows ではそのままでは消せない)
            foreach (string file in Directory.GetFiles(Root, "*", SearchOption.AllDirectories))
            {
                File.SetAttributes(file, FileAttributes.Normal);
            }
            Directory.Delete(Root, true);
        }
    }
}
