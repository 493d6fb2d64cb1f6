using System;
using System.ComponentModel;
using System.Windows;
using Size=System.Drawing.Size;

namespace ZX_AAA_Workshop
{
	/// <summary>
	/// How to find an emulator's window and the Spectrum screen in it. Both rects are relative to
	/// the client area.
	/// </summary>
	public class SnapshotDefinition : INotifyPropertyChanged
	{
		public string ProcessName { get; set; }

		public string WindowClassName { get; set; }

		public string WindowTitleFormat { get; set; }

		public Int32Rect WindowRect { get; set; }

		public Int32Rect SnapshotRect { get; set; }

		public Size WindowSize
		{
			get { return WindowRect.Size(); }
		}

		/// <summary>
		/// SnapshotRect with the Spectrum border, 32 px left and right and 24 px top and bottom for
		/// each whole 256 px of its width, kept inside WindowRect.
		/// </summary>
		public Int32Rect CalcWithBorderRect
		{
			get
			{
				var scale = SnapshotRect.Width / 256;
				var left = Math.Max(WindowRect.X, SnapshotRect.X - 32 * scale);
				var top = Math.Max(WindowRect.Y, SnapshotRect.Y - 24 * scale);
				var right = Math.Min(WindowRect.X + WindowRect.Width, SnapshotRect.X + SnapshotRect.Width + 32 * scale);
				var bottom = Math.Min(WindowRect.Y + WindowRect.Height, SnapshotRect.Y + SnapshotRect.Height + 24 * scale);
				return new Int32Rect(left, top, right - left, bottom - top);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
