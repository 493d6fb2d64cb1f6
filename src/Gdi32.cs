using System;
using System.Runtime.InteropServices;

namespace ZX_AAA_Workshop
{
	/// <summary>
	/// The gdi32.dll calls that the program makes.
	/// </summary>
	static class Gdi32
	{
		/// <summary>BitBlt's raster operation that copies the source as it is.</summary>
		public const int SRCCOPY = 0x00CC0020;

		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateCompatibleDC(IntPtr hDC);

		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateCompatibleBitmap(IntPtr hDC, int width, int height);

		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

		[DllImport("gdi32.dll")]
		public static extern bool BitBlt(IntPtr hDestDC, int x, int y, int width, int height, IntPtr hSrcDC, int xSrc, int ySrc, int rop);

		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);

		[DllImport("gdi32.dll")]
		public static extern bool DeleteDC(IntPtr hDC);
	}
}
