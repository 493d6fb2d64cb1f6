/*
 * Holds one shared zero-length array per element type, created once.
 */
namespace ZX_AAA_Workshop
{
	static class Array<T>
	{
		public static readonly T[] Empty = new T[0];
	}
}
