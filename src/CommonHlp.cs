using System;
using System.Collections.Generic;
using System.Windows;

namespace ZX_AAA_Workshop
{
	/// <summary>
	/// Extension methods that the program uses everywhere.
	/// </summary>
	static class CommonHlp
	{
		/// <summary>
		/// func(obj), or default when obj is null.
		/// </summary>
		public static TResult _n<T, TResult>(this T obj, Func<T, TResult> func) where T : class
		{
			return obj != null ? func(obj) : default(TResult);
		}

		/// <summary>
		/// Calls action only when obj is not null.
		/// </summary>
		public static void _n<T>(this T obj, Action<T> action) where T : class
		{
			if (obj != null)
				action(obj);
		}

		public static T As<T>(this object obj) where T : class
		{
			return obj as T;
		}

		public static string JoinToString(this IEnumerable<string> strings, string separator)
		{
			return String.Join(separator, strings);
		}

		public static bool IsNullOrEmpty(this string str)
		{
			return String.IsNullOrEmpty(str);
		}

		/// <summary>
		/// The whole number in the text, or null when there is none.
		/// </summary>
		public static int? ToInt(this string str)
		{
			int result;
			if (Int32.TryParse(str, out result))
				return result;
			return null;
		}

		public static System.Drawing.Size Size(this Int32Rect rect)
		{
			return new System.Drawing.Size(rect.Width, rect.Height);
		}
	}
}
