using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ZX_AAA_Workshop
{
	static class CursorHlp
	{
		/// <summary>
		/// A cursor showing the element as drawn, with its hot spot at hotSpot as a fraction of
		/// the element's size (.5,.5 is its centre).
		/// </summary>
		public static Cursor CreateCursor(FrameworkElement element, Point hotSpot)
		{
			var width = (int) Math.Ceiling(element.ActualWidth);
			var height = (int) Math.Ceiling(element.ActualHeight);
			// Drawn through a brush, so that the element's offset in its parent is left out.
			var visual = new DrawingVisual();
			using (var context = visual.RenderOpen())
				context.DrawRectangle(new VisualBrush(element), null, new Rect(0, 0, width, height));
			var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
			bitmap.Render(visual);
			var encoder = new PngBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(bitmap));
			using (var png = new MemoryStream())
			{
				encoder.Save(png);
				// A .cur file: its header, one directory entry, then the PNG image.
				var stream = new MemoryStream();
				var writer = new BinaryWriter(stream);
				writer.Write((short) 0);
				writer.Write((short) 2);
				writer.Write((short) 1);
				writer.Write((byte) width);
				writer.Write((byte) height);
				writer.Write((byte) 0);
				writer.Write((byte) 0);
				writer.Write((short) (hotSpot.X * width));
				writer.Write((short) (hotSpot.Y * height));
				writer.Write((int) png.Length);
				writer.Write(22);
				png.WriteTo(stream);
				stream.Position = 0;
				return new Cursor(stream);
			}
		}
	}
}
