/*
 * ポータブル.exe: バックアップ・アーカイブ・検索結果のコピーの sys フォルダに置かれ、となりの
 * app\電磁的記録管理.exe を起動して終わる (App は \sys\app から起動されるとポータブルで動く)。
 * Window20_Backup.CopyApp がこの exe だけを app から sys へ移すので、1 ファイルで動く。
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace ポータブル
{
    static class Program
    {
        static void Main()
        {
            string sys = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string app = Path.Combine(sys, "app");
            ProcessStartInfo psi = new ProcessStartInfo(Path.Combine(app, "電磁的記録管理.exe"));
            psi.WorkingDirectory = app;
            Process.Start(psi);
        }
    }
}
