/*
 * Holds a rectangle as four integer edge coordinates in the field order of the Win32 RECT
 * structure, with a constructor that sets all four.
 */
using System;

namespace 電磁的記録管理
{
	/// <summary>
	/// Win32APIにて使用するRECT構造体を再現
	/// </summary>
	[Serializable]
	public struct RECT
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		/// <summary>
		/// 新しいRectangleを作る
		/// </summary>
		/// <param name="left">左方位置</param>
		/// <param name="top">上方位置</param>
		/// <param name="right">右方位置</param>
		/// <param name="bottom">下方位置</param>
		public RECT(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}
	}
}
