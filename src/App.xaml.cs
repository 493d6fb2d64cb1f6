using System.Windows;

namespace ZX_AAA_Workshop
{
	public partial class App : Application
	{
	}
}
