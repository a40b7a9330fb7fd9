[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Belmeto.Tests {
  using System.Linq;

  using log4net;
  using log4net.Appender;
  using log4net.Config;

  /// <summary>
  /// Sends log4net's events to memory for one test. Tests redirect Console, so none run in
  /// parallel.
  /// </summary>
  internal static class TestLog {
    public static MemoryAppender Capture() {
      var repository = LogManager.GetRepository(typeof(TestLog).Assembly);
      repository.ResetConfiguration();
      var appender = new MemoryAppender();
      BasicConfigurator.Configure(repository, appender);

      return appender;
    }

    public static string[] Lines(this MemoryAppender appender) {
      return appender.GetEvents().Select(e => $"{e.Level} {e.LoggerName} {e.RenderedMessage}").ToArray();
    }
  }
}
