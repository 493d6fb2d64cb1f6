using System.IO;
using System.Linq;

namespace ZX_AAA_Workshop
{
	static class FileHlp
	{
		public static void EnsureDirectory(string path)
		{
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
		}

		/// <summary>
		/// Puts '_' for each character that a file name can't hold.
		/// </summary>
		public static string MakeValidFileName(string name)
		{
			return Path.GetInvalidFileNameChars().Aggregate(name, (result, ch) => result.Replace(ch, '_'));
		}
	}
}
