/*
 * Holds a point as two integer coordinates in the field order of the Win32 POINT structure, as
 * WINDOWPLACEMENT uses it for its minimized and maximized positions.
 */
using System;

namespace 電磁的記録管理
{
	/// <summary>
	/// Win32APIにて使用するPOINT構造体を再現
	/// </summary>
	[Serializable]
	public struct POINT
	{
		public int X;
		public int Y;
	}
}
