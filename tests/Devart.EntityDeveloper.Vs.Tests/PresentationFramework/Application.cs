/* Stand-in of WPF's System.Windows.Application for the test run under Mono: the application object
   of the thread that asks for it, whose Dispatcher is that thread's dispatcher. */
namespace System.Windows
{
	using System.Windows.Threading;

	public class Application : DispatcherObject
	{
		[ThreadStatic]
		private static Application current;

		public static Application Current
		{
			get { return current ?? (current = new Application()); }
		}
	}
}
