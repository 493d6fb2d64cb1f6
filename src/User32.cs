/*
 * Declares the user32.dll window calls and the RECT and POINT layouts they take, for finding
 * windows by thread, parent or screen point and reading their text, rectangles and device
 * contexts.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ZX_AAA_Workshop
{
	/// <summary>
	/// Sequential layout keeps the native field order; right and bottom are edges, so left 10 and
	/// right 330 give width 320.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct POINT
	{
		public int x;
		public int y;
	}

	/// <summary>
	/// Return true to keep enumerating; false stops EnumThreadWindows or EnumChildWindows early.
	/// </summary>
	public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

	/// <summary>
	/// The user32.dll calls that the program makes.
	/// </summary>
	static class User32
	{
		[DllImport("user32.dll")]
		public static extern IntPtr GetDesktopWindow();

		[DllImport("user32.dll")]
		public static extern IntPtr GetWindowDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		[DllImport("user32.dll")]
		public static extern bool GetWindowRect(IntPtr hWnd, ref RECT rect);

		[DllImport("user32.dll")]
		public static extern bool GetClientRect(IntPtr hWnd, out RECT rect);

		[DllImport("user32.dll")]
		public static extern bool ClientToScreen(IntPtr hWnd, ref POINT point);

		[DllImport("user32.dll")]
		public static extern bool EnumThreadWindows(int threadId, EnumWindowsProc callback, IntPtr lParam);

		[DllImport("user32.dll")]
		public static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsProc callback, IntPtr lParam);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern int GetWindowTextLength(IntPtr hWnd);

		/// <summary>
		/// maxCount includes the terminating null, so a buffer of GetWindowTextLength plus one
		/// holds the whole title.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int maxCount);

		[DllImport("user32.dll")]
		public static extern IntPtr GetParent(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern IntPtr WindowFromPoint(POINT point);

		/// <summary>
		/// Returns the thread id that EnumThreadWindows takes.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern int GetWindowThreadProcessId(IntPtr hWnd, out int processId);
	}
}
