using System.Windows.Markup;

namespace ZX_AAA_Workshop
{
	static class XamlHlp
	{
		/// <summary>
		/// The object's XAML text, which XamlReader.Parse reads back.
		/// </summary>
		public static string SaveToXamlText(object obj)
		{
			return XamlWriter.Save(obj);
		}
	}
}
