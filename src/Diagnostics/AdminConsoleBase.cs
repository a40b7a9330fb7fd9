/*
 * Runs an interactive, keyboard-driven admin console. The class finds its own attributed methods
 * by reflection and turns them into commands. Run then shows a logo and the help, executes any
 * startup commands, and hands the key loop to the input helper until the Quit event is set. The
 * constructor creates Quit first, then the display helper, then the input helper, which needs
 * both. Commands run on the console thread through MethodInfo.Invoke with no arguments. Quit is
 * the one signal shared by the loop, the input helper and the Ctrl+C handler.
 */
namespace Belmeto.Diagnostics {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Reflection;
  using System.Threading;

  using log4net;

  public class AdminConsoleBase : IDisposable {
    private static readonly ILog Log = LogManager.GetLogger(typeof (AdminConsoleBase));

    public AdminConsoleBase() {
      this.Quit = new ManualResetEvent(false);
      this.Display = new AdminConsoleDisplayHelper(this);
      this.Input = new AdminConsoleInputHelper(this, this.Display);
      // GetType() returns the runtime type, so commands declared on a derived class are found even
      // though this runs in the base constructor. The list is built only here and never rebuilt.
      this.Commands = this.GetCommands();
    }

    /// <summary>
    ///   Commands to auto execute
    /// </summary>
    protected List<AdminCommandAction> StartupCommands { get; set; } =
      new List<AdminCommandAction>();

    public List<AdminCommandMethod> Commands { get; }
    internal AdminConsoleDisplayHelper Display { get; }
    internal AdminConsoleInputHelper Input { get; }

    public ManualResetEvent Quit { get; }

    public void Run() {
      this.DisplayLogo();
      this.DisplayHelp();

      // Auto execute commands
      this.AutoRun();

      // WaitOne(0) only polls the event, and ReadShortcut itself blocks until a key arrives or
      // Quit is set. An exception from one key press is logged and the loop keeps reading.
      while (!this.Quit.WaitOne(0)) {
        try {
          this.Input.ReadShortcut();
        } catch (Exception ex) {
          AdminConsoleBase.Log.Error(ex.Message, ex);
        }
      }

      Thread.Sleep(200);
      this.Terminated();
    }

    /// <summary>
    /// Called once, on the Run thread, after the loop has ended. The base version does nothing.
    /// </summary>
    protected virtual void Terminated() {
    }

    internal void ExecCommand(AdminCommandMethod command) {
      try {
        // The method is invoked with no arguments, so every command method must be parameterless.
        // An exception it throws arrives wrapped in TargetInvocationException, is logged as a
        // warning and is rethrown to the caller.
        command.MethodInfo.Invoke(this, null);
      } catch (Exception ex) {
        AdminConsoleBase.Log.
          Warn(string.
                 Format("ExecCommand {0} failed! {1}",
                        command.Options.Description,
                        ex.Message));

        throw;
      }
    }

    internal void ExecCommandWithPrompt(AdminCommandMethod command) {
      if (command == null) {
        throw new ArgumentNullException("command");
      }

      // Echoes the command name on a fresh prompt line before running it, so startup commands
      // appear as if they were typed.
      this.Display.WriteLineCommand(command.Options.Command, true);
      this.ExecCommand(command);
    }

    internal void ExecCommandWithPrompt(Action action) {
      if (action == null) {
        throw new ArgumentNullException("action");
      }

      // Unlike the command overload, this calls the delegate directly, so its exceptions are not
      // logged here and go straight to the caller.
      this.Display.WriteLineCommand(action.Method.Name + "()", true);
      action.Invoke();
    }

    internal void ExecCommandWithPrompt(MethodInfo methodInfo) {
      if (methodInfo == null) {
        throw new ArgumentNullException("methodInfo");
      }

      this.Display.WriteLineCommand(methodInfo.Name + "()", true);
      methodInfo.Invoke(this, null);
    }

    [AdminCommand("Help", ConsoleKey.F1, "help")]
    protected void DisplayHelp() {
      // Column widths are the longest shortcut text and the longest command name across all
      // commands, with null counted as 0, so every help line pads to the same columns.
      var maxShortcutWidth =
        this.Commands.Max(
                          c => c.Options.Shortcut?.ToString().Length ?? 0);
      var maxCommandWidth =
        this.Commands.Max(c => c.Options.Command?.Length ?? 0);

      foreach (var command in this.Commands) {
        command.Options.DisplayHelp(maxShortcutWidth, maxCommandWidth);
      }
    }

    protected void DisplayLogo() {
      this.Display.
        WriteLine(ConsoleColor.White,
                  $"Admin Console {EntryAssembly.VersionString}");
    }

    /// <summary>
    /// Four key bindings for the same method: Alt+F4, Ctrl+F4, Alt+X and Ctrl+D.
    /// </summary>
    [AdminCommand("Quit",
      ConsoleKey.F4,
      "quit",
      Alt = true)]
    [AdminCommand("Quit",
      ConsoleKey.F4,
      Control = true)]
    [AdminCommand("Quit",
      ConsoleKey.X,
      "exit",
      Alt = true)]
    [AdminCommand("Quit",
      ConsoleKey.D,
      Control = true)]
    protected virtual void QuitCommand() {
      // Setting Quit ends Run's loop and wakes any WaitAny in the input helper, which then leaves
      // ReadShortcut.
      this.Quit.Set();
    }

    private void AutoRun() {
      // The try wraps the whole loop, so the first startup entry that throws stops all the
      // remaining ones; the error is logged and Run carries on to the key loop.
      try {
        foreach (var startupCommand in this.StartupCommands) {
          if (startupCommand == null) {
            continue;
          }

          // Each startup entry is resolved in this order: a registered command matched by IsEqual,
          // else its Action, else a MethodInfo it can supply, else an error is logged.
          var command =
            this.Commands.
                 FirstOrDefault(c => startupCommand.IsEqual(c));

          if (command != null) {
            this.ExecCommandWithPrompt(command);
          } else if (startupCommand.Action != null) {
            this.ExecCommandWithPrompt(startupCommand.Action);
          } else {
            var mi = startupCommand.GetMethodInfo();

            if (mi == null) {
              AdminConsoleBase.Log.
                Error("Startup command can not execute: " + startupCommand);
            } else {
              this.ExecCommandWithPrompt(mi);
            }
          }
        }
      } catch (Exception ex) {
        AdminConsoleBase.Log.Error($"AutoRun error: {ex.Message}", ex);
      }
    }

    private List<AdminCommandMethod> GetCommands() {
      var cmds = new List<AdminCommandMethod>();

      // Only non-public instance methods are scanned, which is why DisplayHelp and QuitCommand are
      // protected. Inherited attributes count because of the true argument.
      foreach (var mi in this.GetType().
                              GetMethods(BindingFlags.Instance
                                         | BindingFlags.NonPublic)) {
        var attrs =
          mi.GetCustomAttributes(typeof(AdminCommandAttribute),
                                 true).
             OfType<AdminCommandAttribute>().
             ToArray();

        // Skip method if any attribute is disabled
        if (attrs.Any(a => !a.Enabled)) {
          continue;
        }

        // One method may carry several attributes, and it yields one command per runnable
        // attribute.
        foreach (var attr in attrs.Where(a => a.IsRunnable)) {
          var cmd = new AdminCommandMethod(mi, attr);

          // The first registration wins. A later command whose shortcut is equal, or whose name is
          // equal ignoring case, is logged and dropped whole, even if its other key is new.
          if (cmd.Options.Shortcut != null
              && cmds.Any(
                          c => c.Options.Shortcut?.Equals(cmd.Options.Shortcut)
                               ?? false)) {
            AdminConsoleBase.Log.
              Warn($"Duplicate shortcut: {cmd.Options.Shortcut}");
          } else if (cmd.Options.Command != null
                     && cmds.Any(
                                 c => c.Options.Command?.
                                        Equals(cmd.Options.Command,
                                               StringComparison.
                                                 CurrentCultureIgnoreCase)
                                      ?? false)) {
            AdminConsoleBase.Log.Warn($"Duplicate Command: {cmd.Options.Command}");
          } else {
            cmds.Add(cmd);
          }
        }
      }

      return cmds;
    }

    #region disposable

    protected virtual void Dispose(bool disposing) {
      if (disposing) {
        this.Quit?.Dispose();
      }
    }

    public void Dispose() {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion
  }
}
