/*
 * Redirects the process-wide Console output and error streams to a supplied console's writers
 * while the instance lives, and puts the previous writers back on Dispose or finalization. The
 * originals are captured before redirecting, and a flag makes the restore happen at most once.
 */
using System;
using System.IO;

namespace Belmeto.Terminal
{
    public class ConsoleHooker : IDisposable
    {
        private bool _restored;

        public ConsoleHooker(IConsoleSupport console)
        {
            Console = console;
            OriginalOut = System.Console.Out;
            OriginalError = System.Console.Error;
            System.Console.SetOut(Console.Out);
            System.Console.SetError(Console.Error);
        }

        ~ConsoleHooker()
        {
            Dispose(false);
        }

        public IConsoleSupport Console { get; }

        public TextWriter OriginalError { get; }
        public TextWriter OriginalOut { get; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The original writers are handed back, so they stay open.
            ReleaseUnmanagedResources();
        }

        private void ReleaseUnmanagedResources()
        {
            // A repeated Dispose call returns here, so it does not put the saved writers back over
            // any set since the first restore.
            if (_restored)
                return;
            _restored = true;
            // restore output   
            System.Console.SetOut(OriginalOut);
            System.Console.SetError(OriginalError);
        }
    }
}
