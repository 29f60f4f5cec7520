using CommandLine;
using System.Windows;

namespace MeldeRen
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);

			// Only valid arguments open the main window. On a parse failure (or --help, --version),
			// Parser.Default prints its help and errors and the application ends.
			Parser.Default.ParseArguments<ArgsOptions>(e.Args)
				.WithParsed(o => {
					LaunchApp(o);
				})
				.WithNotParsed((o) => {
					Shutdown();
				});
		}

		private void LaunchApp(ArgsOptions o)
		{
			MainWindow window = new MainWindow(o);
			window.Show();
		}
	}
}
