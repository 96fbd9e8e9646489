/*
 * Sends files to the recycle bin, deletes, moves and copies them through the Windows shell's
 * SHFileOperation, and turns its integer results into Japanese messages with getError. Each public
 * operation fills an SHFILEOPSTRUCT with a source string and, for move and copy, a target, then
 * returns the shell's result code, where 0 means success. Before the shell call most operations
 * clear the read-only attribute on the sources with ReadOnlyReset. The copy methods first record
 * which sources were read-only and afterwards put that attribute back with ReadOnlySet. List
 * overloads skip empty entries and join the rest into one null-separated string that ends in an
 * extra null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using static 電磁的記録管理.MyFileIO;

namespace 電磁的記録管理
{
    class MyFileIO
    {
        /// <summary>
        /// P/Invoke into the shell. CharSet.Unicode selects the wide-character entry point,
        /// matching the LPWStr marshalling of the struct's strings. The returned int is 0 on
        /// success, otherwise a code that getError translates.
        /// </summary>
        [DllImport("Shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

        /// <summary>
        /// Operation codes placed in wFunc; this class uses FO_DELETE, FO_MOVE and FO_COPY.
        /// </summary>
        public enum FOFunc : uint
        {
            FO_MOVE = 0x0001,
            FO_COPY = 0x0002,
            FO_DELETE = 0x0003,
            FO_RENAME = 0x0004
        }

        /// <summary>
        /// Bit flags combined with | into fFlags. This class sets only FOF_ALLOWUNDO,
        /// FOF_NOCONFIRMATION and FOF_MULTIDESTFILES, and passes 0 for move and copy, so the
        /// shell's own prompts and progress dialog stay on there.
        /// </summary>
        public enum FOFlags : ushort
        {
            FOF_MULTIDESTFILES = 0x0001,
            FOF_CONFIRMMOUSE = 0x0002,
            FOF_SILENT = 0x0004,
            FOF_RENAMEONCOLLISION = 0x0008,
            FOF_NOCONFIRMATION = 0x0010,
            FOF_WANTMAPPINGHANDLE = 0x0020,
            FOF_ALLOWUNDO = 0x0040,
            FOF_FILESONLY = 0x0080,
            FOF_SIMPLEPROGRESS = 0x0100,
            FOF_NOCONFIRMMKDIR = 0x0200,
            FOF_NOERRORUI = 0x0400,
            FOF_NOCOPYSECURITYATTRIBS = 0x0800,
            FOF_NORECURSION = 0x1000,
            FOF_NO_CONNECTED_ELEMENTS = 0x2000,
            FOF_WANTNUKEWARNING = 0x4000,
            FOF_NORECURSEREPARSE = 0x8000
        }

        /// <summary>
        /// Managed mirror of the shell's operation descriptor, passed by ref with default
        /// sequential layout; the three strings are marshalled as wide-character pointers. pFrom
        /// and pTo are lists that end in an empty string, so every caller appends an extra null.
        /// </summary>
        public struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public FOFunc wFunc;
            [MarshalAs(UnmanagedType.LPWStr)]
            public String pFrom;
            [MarshalAs(UnmanagedType.LPWStr)]
            public String pTo;
            public FOFlags fFlags;
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean fAnyOperationsAborted;
            public IntPtr hNameMappings;
            [MarshalAs(UnmanagedType.LPWStr)]
            public String lpszProgressTitle;
        }

        /// <summary>
        /// Sends several files to the recycle bin in one shell call; FOF_ALLOWUNDO is what sends
        /// them to the bin instead of erasing them. FOF_NOCONFIRMATION is not set, so the shell may
        /// ask the user to confirm. Example: ["a.txt", "", "b.txt"] becomes "a.txt\0b.txt\0\0"; the
        /// empty entry is dropped because an empty segment would end the list early.
        /// </summary>
        public static int ごみ箱(List<string> FileName)
        {
            // The read-only attribute is cleared first so it does not block the delete.
            ReadOnlyReset(FileName);
            string fns = "";
            for (int i = 0; i < FileName.Count; i++)
            {
                if (FileName[i] == "") continue;
                fns = fns + FileName[i] + "\0";
            }
            // Second terminator: the shell reads paths until it meets an empty one, so the last
            // path's own null must be followed by another.
            fns = fns + "\0";
            var opts = new SHFILEOPSTRUCT();
            opts.hwnd = IntPtr.Zero;
            opts.wFunc = FOFunc.FO_DELETE;
            opts.pFrom = fns;   //  削除するファイル名
            opts.pTo = null;
            opts.fFlags = FOFlags.FOF_ALLOWUNDO | FOFlags.FOF_MULTIDESTFILES;            // ごみ箱へ
            opts.fAnyOperationsAborted = false;
            opts.hNameMappings = IntPtr.Zero;
            opts.lpszProgressTitle = "ごみ箱";
            return SHFileOperation(ref opts);
        }

        /// <summary>
        /// Single-path recycle-bin variant. One null is appended and the marshalled string adds its
        /// own terminator, giving the double null the shell needs.
        /// </summary>
        public static int ごみ箱(string FileName)
        {
            ReadOnlyReset(FileName);
            var opts = new SHFILEOPSTRUCT();
            opts.hwnd = IntPtr.Zero;
            opts.wFunc = FOFunc.FO_DELETE;
            opts.pFrom = FileName + "\0";   //  削除するファイル名
            opts.pTo = null;
            opts.fFlags = FOFlags.FOF_ALLOWUNDO ;  // ごみ箱へ 確認
            opts.fAnyOperationsAborted = false;
            opts.hNameMappings = IntPtr.Zero;
            opts.lpszProgressTitle = "ごみ箱";
            return SHFileOperation(ref opts);
        }
        /// <summary>
        /// Deletes several files permanently (no FOF_ALLOWUNDO) without a confirmation prompt. It
        /// uses the same read-only clearing and list joining as the recycle-bin overload.
        /// </summary>
        public static int Delete(List<string> FileName)
        {
            ReadOnlyReset(FileName);
            string fns = "";
            for (int i = 0; i < FileName.Count; i++)
            {
                if (FileName[i] == "") continue;
                fns = fns + FileName[i] + "\0";
            }
            fns = fns + "\0";

            var opts = new SHFILEOPSTRUCT();
            opts.hwnd = IntPtr.Zero;
            opts.wFunc = FOFunc.FO_DELETE;
            opts.pFrom = fns;   //  削除するファイル名
            opts.pTo = null;
            opts.fFlags = FOFlags.FOF_NOCONFIRMATION |             // 確認なし
                          FOFlags.FOF_MULTIDESTFILES;
            opts.fAnyOperationsAborted = false;
            opts.hNameMappings = IntPtr.Zero;
            opts.lpszProgressTitle = "Delete";
            return SHFileOperation(ref opts);
        }
        /// <summary>
        /// Permanent, unconfirmed delete of one path. Existence is not checked here, so a bad path
        /// only shows up in the returned code.
        /// </summary>
        public static int Delete(string FileName)
        {
            ReadOnlyReset(FileName);
            var opts = new SHFILEOPSTRUCT();
            opts.hwnd = IntPtr.Zero;
            opts.wFunc = FOFunc.FO_DELETE;
            opts.pFrom = FileName + "\0";   //  削除するファイル名
            opts.pTo = null;
            opts.fFlags = FOFlags.FOF_NOCONFIRMATION;  //確認なし
            opts.fAnyOperationsAborted = false;
            opts.hNameMappings = IntPtr.Zero;
            opts.lpszProgressTitle = "Delete";
            return SHFileOperation(ref opts);
        }

        // 移動 1
        public static int Move(string pFrom , string pTo)
        {
            // Moves one path to pTo with flags 0, so the shell's normal prompts apply. Only the
            // source's read-only attribute is cleared, and nothing here sets it again afterwards.
            ReadOnlyReset(pFrom);
            var opts = new SHFILEOPSTRUCT();
            opts.hwnd = IntPtr.Zero;
            opts.wFunc = FOFunc.FO_MOVE;
            opts.pFrom = pFrom + "\0";
            opts.pTo = pTo + "\0";
            opts.fFlags =  0;
            opts.fAnyOperationsAborted = false;
            opts.hNameMappings = IntPtr.Zero;
            opts.lpszProgressTitle = "移動";
            return SHFileOperation(ref opts);
        }
        // 移動 2
        public static int Move(List<string> pFrom, string pTo)
        {
            // Clears read-only on every source, then joins the non-empty paths as the other list
            // methods do; pTo is the one destination for all of them.
            ReadOnlyReset(pFrom);
            string fns = "";
            for (int i = 0; i < pFrom.Count; i++)
            {
                if (pFrom[i] == "") continue;
                fns = fns + pFrom[i] + "\0";
            }
            fns = fns + "\0";

            var opts = new SHFILEOPSTRUCT();
            opts.hwnd = IntPtr.Zero;
            opts.wFunc = FOFunc.FO_MOVE;
            opts.pFrom = fns + "\0";
            opts.pTo = pTo + "\0";
            opts.fFlags =  0;
            opts.fAnyOperationsAborted = false;
            opts.hNameMappings = IntPtr.Zero;
            opts.lpszProgressTitle = "移動";
            return SHFileOperation(ref opts);
        }
        //複写　1
        public static int Copy(string pFrom, string pTo)
        {
            // Records whether the source was read-only before it is cleared, so the attribute can
            // be put back on the source after the copy. A missing path counts as not read-only.
            bool readOnly = File.Exists(pFrom) && (File.GetAttributes(pFrom) & FileAttributes.ReadOnly) != 0;
            ReadOnlyReset(pFrom);
            var opts = new SHFILEOPSTRUCT();
            opts.hwnd = IntPtr.Zero;
            opts.wFunc = FOFunc.FO_COPY;
            opts.pFrom = pFrom + "\0";
            opts.pTo = pTo + "\0";
            opts.fFlags = 0;
            opts.fAnyOperationsAborted = false;
            opts.hNameMappings = IntPtr.Zero;
            opts.lpszProgressTitle = "複写";
            // The result is kept rather than returned at once, so the attribute restore below runs
            // whether the copy succeeded or not.
            int result = SHFileOperation(ref opts);
            if (readOnly) ReadOnlySet(pFrom);   // 複写元の読み取り専用を戻す
            return result;
        }
        //複写　2
        public static int Copy(List<string> pFrom, string pTo)
        {
            // Collects the sources that are read-only now, before ReadOnlyReset clears them. Only
            // these get the attribute back after the copy, so sources that were writable stay
            // writable.
            List<string> readOnlyList = pFrom.FindAll(fn => File.Exists(fn) && (File.GetAttributes(fn) & FileAttributes.ReadOnly) != 0);
            ReadOnlyReset(pFrom);
            string fns = "";
            for (int i = 0; i < pFrom.Count; i++)
            {
                if (pFrom[i] == "") continue;
                fns = fns + pFrom[i] + "\0";
            }
            fns = fns + "\0";

            var opts = new SHFILEOPSTRUCT();
            opts.hwnd = IntPtr.Zero;
            opts.wFunc = FOFunc.FO_COPY;  //コピー
            opts.pFrom = fns + "\0";
            opts.pTo = pTo + "\0";
            opts.fFlags = 0;
            opts.fAnyOperationsAborted = false;
            opts.hNameMappings = IntPtr.Zero;
            opts.lpszProgressTitle = "複写";
            int result = SHFileOperation(ref opts);
            ReadOnlySet(readOnlyList);   // 複写元の読み取り専用を戻す
            return result;
        }

        /// <summary>
        /// Copies pFrom to pTo like the single-path Copy, but leaves read-only attributes on the
        /// source alone.
        /// </summary>
        public static int FolderCopy(string pFrom, string pTo)
        {
            var opts = new SHFILEOPSTRUCT();
            opts.hwnd = IntPtr.Zero;
            opts.wFunc = FOFunc.FO_COPY;  //コピー
            opts.pFrom = pFrom + "\0";
            opts.pTo = pTo + "\0";
            opts.fFlags = 0;
            opts.fAnyOperationsAborted = false;
            opts.hNameMappings = IntPtr.Zero;
            opts.lpszProgressTitle = "複写";
            return SHFileOperation(ref opts);
        }


        /// <summary>
        /// Maps a SHFileOperation result to a Japanese message. 0 gives an empty string, each
        /// listed code gives a fixed text, and any other value gives a generic text followed by the
        /// code in hexadecimal, e.g. 1000 yields the generic text plus "3E8".
        /// </summary>
        public static string getError(int result)
        {
            string err = "";
            if (result == 0) return "";
            if (result == 113) err = "ソースファイルと宛先ファイルは同じファイルです。";
            else if (result == 114) err = "ソースバッファに複数のファイルパスが指定されましたが、宛先ファイルパスは1つだけです";
            else if (result == 115) err = "名前の変更操作が指定されましたが、宛先パスが別のディレクトリです。代わりに移動操作を使用してください。.";
            else if (result == 116) err = "ソースはルートディレクトリであり、移動したり名前を変更したりすることはできません。";
            else if (result == 117) err = "操作がユーザーによってキャンセルされたか、適切なフラグがSHFileOperationに提供された場合はサイレントにキャンセルされました。";
            else if (result == 118) err = "宛先はソースのサブツリーです。";
            else if (result == 120) err = "セキュリティ設定がソースへのアクセスを拒否しました。";
            else if (result == 121) err = "送信元または宛先パスがMAX_PATHを超えたか、超える可能性があります。";
            else if (result == 122) err = "操作には複数の宛先パスが含まれ、移動操作の場合は失敗する可能性があります。";
            else if (result == 124) err = "送信元または宛先、あるいはその両方のパスが無効でした。";
            else if (result == 125) err = "ソースと宛先の親フォルダーは同じです。";
            else if (result == 126) err = "宛先パスは既存のファイルです。";
            else if (result == 128) err = "宛先パスは既存のフォルダーです。";
            else if (result == 129) err = "ファイルの名前がMAX_PATHを超えています。";
            else if (result == 130) err = "宛先は読み取り専用のCD-ROMであり、フォーマットされていない可能性があります。";
            else if (result == 131) err = "宛先は読み取り専用DVDであり、フォーマットされていない可能性があります。";
            else if (result == 132) err = "宛先は書き込み可能なCD-ROMであり、フォーマットされていない可能性があります。";
            else if (result == 133) err = "操作に関係するファイルが、宛先メディアまたはファイルシステムに対して大きすぎます。";
            else if (result == 134) err = "ソースは読み取り専用のCD-ROMであり、フォーマットされていない可能性があります。";
            else if (result == 135) err = "ソースは読み取り専用DVDであり、フォーマットされていない可能性があります。";
            else if (result == 136) err = "ソースは書き込み可能なCD-ROMであり、フォーマットされていない可能性があります。";
            else if (result == 183) err = "MAX_PATHを超えました。";
            else if (result == 1026) err = "不明なエラーが発生しました";
            else if (result == 65536) err = "宛先で不特定のエラーが発生しました。";
            else if (result == 65652) err = "宛先はルートディレクトリであり、名前を変更できません。";
            else err = "不明なエラーが発生しました。" + string.Format("{0:X}", result);

            return err;
        }
        /////////////////////////////////////////////////////////////////////////////

        public static void ReadOnlySet(string filename) 
        {
            // Adds the read-only bit to one existing file and keeps its other attributes. A
            // missing file is ignored and any exception is swallowed, so the caller gets no sign
            // of failure.
            try
            {
                if(!File.Exists(filename)) return;
                FileAttributes fa = File.GetAttributes(filename);
                File.SetAttributes(filename, fa | FileAttributes.ReadOnly);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// List form of ReadOnlySet. Each path has its own try, so one failing path does not stop
        /// the rest.
        /// </summary>
        public static void ReadOnlySet(List<string> list)
        {
            for(int i=0;i<list.Count;i++)
            {
                string fn=list[i];
                try
                {
                    if (!File.Exists(fn)) continue;
                    FileAttributes fa = File.GetAttributes(fn);
                    File.SetAttributes(fn, fa | FileAttributes.ReadOnly);
                }
                catch { }
            }
        }

        /// <summary>
        /// Clears only the read-only bit: fa &amp; ~ReadOnly keeps every other attribute. Missing
        /// files and exceptions are ignored.
        /// </summary>
        public static void ReadOnlyReset(string filename)
        {
            try
            {
                if(!File.Exists(filename)) return;
                FileAttributes fa = File.GetAttributes(filename);
                File.SetAttributes(filename, fa  & ~FileAttributes.ReadOnly);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Per-path clearing used by the list overloads. Directories fail File.Exists and are
        /// skipped, so their attributes are left as they are.
        /// </summary>
        public static void ReadOnlyReset(List<string> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                string fn = list[i];
                try
                {
                    if (!File.Exists(fn)) continue;
                    FileAttributes fa = File.GetAttributes(fn);
                    File.SetAttributes(fn, fa & ~FileAttributes.ReadOnly);
                }
                catch { }
            }
        }
    }
}
