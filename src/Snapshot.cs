/*
 * Holds one capture's data: its process, file name, window title and comment, its image in both
 * GDI+ and WPF forms, and its SnapshotDefinition.
 */
using System.Drawing;
using System.Windows.Media.Imaging;

namespace ZX_AAA_Workshop
{
	/// <summary>
	/// One capture of an emulator's screen.
	/// </summary>
	public class Snapshot
	{
		public string ProcessName { get; set; }

		public string FileName { get; set; }

		public string WindowTitle { get; set; }

		public string Comment { get; set; }

		public Bitmap Bitmap { get; set; }

		public BitmapSource WpfBitmapSource { get; set; }

		public SnapshotDefinition Definition { get; set; }
	}
}
