using System.Windows;

namespace TAC
{
	public partial class App : Application
	{
	}
}
