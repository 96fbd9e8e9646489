/*
 * Saves and restores a WPF window's placement through the Win32 window-placement API as a string
 * of nine comma-separated integers, and wraps the kernel32 tone call. SaveWindowPlacement writes
 * showCmd, the minimized and maximized points, and the normal rectangle in that order.
 * SetWindowPlacement parses the same order back, so the two must change together.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace 電磁的記録管理
{
    public class Win32Class
    {
        [DllImport("user32.dll")]
        private static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        private static extern bool GetWindowPlacement(IntPtr hWnd, out WINDOWPLACEMENT lpwndpl);

        [DllImport("kernel32.dll")]
        private static extern bool Beep(UInt32 dwFreq, UInt32 dwDuration);



        [DllImport("user32.dll")]
        public static extern uint SetWindowLong(IntPtr hWnd, int index, uint dwLong);

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowLong(IntPtr hWnd, int nIndex);



        /// <summary>
        /// Win32 show states; on restore, a saved minimized state is replaced by the normal one.
        /// </summary>
        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;

        /// <summary>
        /// Sequential layout matching the native WINDOWPLACEMENT; length is filled with the
        /// struct's size before it is passed in.
        /// </summary>
        [Serializable]
        public struct WINDOWPLACEMENT
        {
            public int length;
            public int flags;
            public int showCmd;
            public POINT minPosition;
            public POINT maxPosition;
            public RECT normalPosition;
        }

        /// <summary>
        /// Restores from a string such as "1,-1,-1,-1,-1,100,50,900,650", read as showCmd, min X
        /// and Y, max X and Y, then Left, Top, Right, Bottom. Fewer than nine fields or any
        /// non-integer leaves the window unchanged; extra fields are ignored.
        /// </summary>
        public static void SetWindowPlacement(Window mainWnd, string str)
        {
            var sp = str.Split(',');
            if (sp.Length < 9) return;
            WINDOWPLACEMENT temp = new WINDOWPLACEMENT();
            try
            {
                // 構造体のサイズ
                temp.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
                temp.flags = 0;
                temp.showCmd = int.Parse(sp[0]);
                temp.minPosition.X = int.Parse(sp[1]);
                temp.minPosition.Y = int.Parse(sp[2]);
                temp.maxPosition.X = int.Parse(sp[3]);
                temp.maxPosition.Y = int.Parse(sp[4]);
                temp.normalPosition.Left=int.Parse(sp[5]);
                temp.normalPosition.Top = int.Parse(sp[6]);
                temp.normalPosition.Right = int.Parse(sp[7]);
                temp.normalPosition.Bottom = int.Parse(sp[8]);
            }
            catch
            {
                return;
            }
            // A negative top edge is raised to 0 so the restored window does not start above the
            // top of the screen.
            if(temp.normalPosition.Top<0)
            {
                temp.normalPosition.Top = 0;
            }

            // A minimized window is brought back in the normal state instead, e.g. showCmd 2
            // becomes 1.
            temp.showCmd = (temp.showCmd == SW_SHOWMINIMIZED ? SW_SHOWNORMAL : temp.showCmd);
            // WindowInteropHelper gives a zero handle until the window has one, so this has effect
            // only on a window that already has its native window.
            var hWnd = new System.Windows.Interop.WindowInteropHelper(mainWnd).Handle;
            SetWindowPlacement(hWnd, ref temp);
        }

        public static string  SaveWindowPlacement(Window mainWnd)
        {
            WINDOWPLACEMENT temp;
            var hWnd = new System.Windows.Interop.WindowInteropHelper(mainWnd).Handle;
            GetWindowPlacement(hWnd, out temp);
            // Writes the nine values in the same order that SetWindowPlacement reads them.
            string txt = temp.showCmd.ToString() + "," +
                  temp.minPosition.X.ToString() + "," +
                  temp.minPosition.Y.ToString() + "," +
                  temp.maxPosition.X.ToString() + "," +
                  temp.maxPosition.Y.ToString() + "," +
                  temp.normalPosition.Left.ToString() + "," +
                  temp.normalPosition.Top.ToString() + "," +
                  temp.normalPosition.Right.ToString() + "," +
                  temp.normalPosition.Bottom.ToString();
            return txt;
        }

        /// <summary>
        /// Plays a tone of f hertz for d milliseconds through kernel32 Beep, casting both int
        /// arguments to uint.
        /// </summary>
        public static void Beep(int f,int d) 
        {
            Beep((uint)f, (uint)d);
        }


    }
}
