/*
 * Runs a small operator console built on AdminConsoleBase, after Main sets up basic log4net output
 * for the entry assembly. Three private methods become commands through their AdminCommand
 * attributes, and the constructor queues status to run at startup. Terminated prints a farewell
 * once Run ends.
 */
namespace Belmeto.Example {
  using System;
  using System.Reflection;

  using Belmeto.Diagnostics;

  using log4net;
  using log4net.Config;

  /// <summary>
  /// An operator console with a few commands of its own.
  /// </summary>
  public class ExampleConsole : AdminConsoleBase {
    public ExampleConsole() {
      this.StartupCommands.Add(new AdminCommandAction("status"));
    }

    public static void Main() {
      BasicConfigurator.Configure(LogManager.GetRepository(Assembly.GetEntryAssembly()));

      using (var console = new ExampleConsole()) {
        console.Run();
      }
    }

    protected override void Terminated() {
      Console.WriteLine("Bye.");
    }

    [AdminCommand("Says hello", ConsoleKey.F2, "hello")]
    private void Hello() {
      Console.WriteLine("Hello, operator.");
    }

    [AdminCommand("Shows the time and the machine", "status")]
    private void Status() {
      Console.WriteLine($"{DateTime.Now:T} on {Environment.MachineName}");
    }

    [AdminCommand("Fails on purpose, to show the log", ConsoleKey.F3, "fail")]
    private void Fail() {
      // The exception is left to the console base; the tests expect it logged as an error, with
      // the console still running.
      throw new InvalidOperationException("The fail command failed.");
    }
  }
}
