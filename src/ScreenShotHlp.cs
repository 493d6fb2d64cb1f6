using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Rect = System.Drawing.Rectangle;
using BitmapSource = System.Windows.Media.Imaging.BitmapSource;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Point = System.Windows.Point;
using System.ComponentModel;

namespace ZX_AAA_Workshop {
    /// <summary>
    /// Helper class for taking screen shots and converting to WPF-friendly images
    /// </summary>
    static class ScreenShotHlp {
        /// <summary>
        /// Captures a screen-shot of the entire desktop, and returns it as a System.Drawing.Bitmap
        /// </summary>
        /// <returns>A System.Drawing.Bitmap of the desktop</returns>
        public static System.Drawing.Bitmap CaptureScreen() {
            // Take the screenshot from the desktop window (e.g. the topmost)
            return CaptureWindow(User32.GetDesktopWindow());
        }

        /// <summary>
        /// Captures a screen-shot of a specific window, and returns it as a System.Drawing.Bitmap
        /// </summary>
        /// <param name="handle">The handle to the window. (In windows forms, this is obtained by the Handle property)</param>
        /// <returns>A System.Drawing.Bitmap of the window</returns>
        public static System.Drawing.Bitmap CaptureWindow(IntPtr handle) {
            Int32Rect rect = ScreenShotHlp.GetWindowRect(handle);
            // The origin is 0,0 because a window DC is addressed from the window's own top-left
            // corner, frame included; only the size of the screen rectangle is used.
            return CaptureWindow(handle, new Int32Rect(0, 0, rect.Width, rect.Height));
        }

        /// <summary>
        /// Captures a screen-shot of a specific window, and returns it as a System.Drawing.Bitmap
        /// </summary>
        /// <param name="handle">The handle to the window. (In windows forms, this is obtained by the Handle property)</param>
        /// <param name="rect">The part of the window to capture</param>
        /// <returns>A System.Drawing.Bitmap of the window</returns>
        public static System.Drawing.Bitmap CaptureWindow(IntPtr handle, Int32Rect rect) {
            // get te hDC of the target window
            IntPtr hdcSrc = User32.GetWindowDC(handle);
            // Resources are released in reverse order of acquisition, using ReleaseDC for the
            // window DC and DeleteDC for the created one.
            try {
                // create a device context we can copy to
                IntPtr hdcDest = Gdi32.CreateCompatibleDC(hdcSrc);
                try {
                    // create a bitmap we can copy it to,
                    // using the size of the requested rectangle
                    IntPtr hBitmap = Gdi32.CreateCompatibleBitmap(hdcSrc, rect.Width, rect.Height);
                    try {
                        // select the bitmap object
                        IntPtr hOld = Gdi32.SelectObject(hdcDest, hBitmap);
                        // The previous object must be selected back before hBitmap is deleted in
                        // the outer finally, because GDI does not delete a bitmap that is still
                        // selected into a device context.
                        try {
                            // bitblt over
                            Gdi32.BitBlt(hdcDest, 0, 0, rect.Width, rect.Height, hdcSrc,
                                rect.X, rect.Y, Gdi32.SRCCOPY);
                        }
                        finally { Gdi32.SelectObject(hdcDest, hOld); }

                        // convert back to a bitmap
                        return System.Drawing.Image.FromHbitmap(hBitmap);

                    }
                    finally { Gdi32.DeleteObject(hBitmap); }
                }
                finally { Gdi32.DeleteDC(hdcDest); }
            }
            finally { User32.ReleaseDC(handle, hdcSrc); }
        }

        /// <summary>
        /// Helper for converting a System.Drawing.Bitmap to a WPF-friendly BitmapSource
        /// </summary>
        /// <param name="source">The System.Drawing.Bitmap to convert</param>
        /// <returns>The converted images</returns>
        public static BitmapSource ToBitmapSource(this System.Drawing.Bitmap source) {
            BitmapSource result = null;
            // GetHbitmap returns a new GDI bitmap owned here, and the finally deletes it whether
            // or not the conversion succeeds.
            IntPtr ptr = source.GetHbitmap(); // obtain the Hbitmap

            try {
                result = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    ptr,
                    IntPtr.Zero, 
                    Int32Rect.Empty, 
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
            catch (Win32Exception) {
                // Callers receive null rather than an exception when the conversion fails.
                result = null;
            }
            finally {
                Gdi32.DeleteObject(ptr); // release the HBitmap
            }
            
            return result;
        }

        /// <summary>
        /// Gets the bounding rectangle of the window
        /// </summary>
        /// <param name="hWnd">The handle to the window</param>
        /// <returns>The window rectangle</returns>
        public static Int32Rect GetWindowRect(IntPtr hWnd) {
            RECT r = new RECT();
            User32.GetWindowRect(hWnd, ref r);
            // Left 100 and right 900 give a width of 800.
            return new Int32Rect(r.left, r.top, r.right - r.left, r.bottom - r.top);
        }

        /// <summary>
        /// Gets the client rectangle of the window
        /// </summary>
        /// <param name="hWnd">The handle to the window</param>
        /// <returns>The client rectangle</returns>
        public static Int32Rect GetClientRect(IntPtr hWnd) {
            RECT clientRect;
            User32.GetClientRect(hWnd, out clientRect);
            POINT clientOrigin = new POINT();
            User32.ClientToScreen(hWnd, ref clientOrigin);
            RECT windowRect = new RECT();
            User32.GetWindowRect(hWnd, ref windowRect);

            // x,y is absolute client.left, x,y relative to .left
            int x = clientOrigin.x - windowRect.left;
            // These offsets are relative to the window's top-left, matching what
            // CaptureWindow(handle, rect) expects. A window at (100,50) with its client origin at
            // (108,81) gives (8,31).
            int y = clientOrigin.y - windowRect.top;
            int w = clientRect.right - clientRect.left;
            int h = clientRect.bottom - clientRect.top;

            return new Int32Rect(x, y, w, h);
        }

        /// <summary>
        /// Finds all the windows that belongs to a given process
        /// </summary>
        /// <param name="process"></param>
        /// <returns>The list of windows belonging to the process</returns>
        /// <remarks>This will find windows in subwindows as well, e.g. remote desktop windows</remarks>
        public static IntPtr[] FindProcessWindows(Process process) {
            List<IntPtr> windows = new List<IntPtr>();
            EnumWindowsProc childProc = (hWnd, lParam2) => {
                windows.Add(hWnd);
                // EnumChildWindows already visits all descendants, not just direct children, so no
                // further recursion is needed.
                User32.EnumChildWindows(hWnd, (hWnd2, lParam1) => {
                    windows.Add(hWnd2);
                    return true;
                }, IntPtr.Zero);
                return true;
            };

            foreach (ProcessThread t in process.Threads) {
                User32.EnumThreadWindows(t.Id, childProc, IntPtr.Zero);
            }
            return windows.ToArray();
        }

        /// <summary>
        /// Gets the window text of a window
        /// </summary>
        /// <param name="hWnd">The handle to the window</param>
        /// <returns>The window text</returns>
        public static string GetWindowText(IntPtr hWnd) {
            int len = User32.GetWindowTextLength(hWnd);
            // The extra slot holds the terminating null, which GetWindowTextLength does not count.
            StringBuilder sb = new StringBuilder(len + 1);
            User32.GetWindowText(hWnd, sb, sb.Capacity);
            return sb.ToString();
        }

        /// <summary>Enumerates a window, then all its parent windows.</summary>
        /// <param name="hWnd">The handle to the window</param>
        /// <returns>The enumerated windows</returns>
        public static IEnumerable<IntPtr> EnumerateWindowAncestorsAndSelf(IntPtr hWnd)
        {
            // A zero handle yields an empty sequence, and parents are looked up lazily as the
            // caller iterates.
            while (hWnd != IntPtr.Zero)
            {
                yield return hWnd;
                // GetParent returns zero at the top of the chain, which ends the loop. For an
                // owned top-level window it returns the owner instead.
                hWnd = User32.GetParent(hWnd);
            }
        }
    }
}
