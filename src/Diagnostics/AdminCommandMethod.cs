/*
 * Pairs a reflected method with the admin command attribute that describes it, as an immutable
 * value that AdminCommandAction compares against.
 */
using System.Reflection;

namespace Belmeto.Diagnostics
{
    public sealed class AdminCommandMethod 
    {
        public AdminCommandMethod(MethodInfo methodInfo, AdminCommandAttribute options)
        {
            MethodInfo = methodInfo;
            Options = options;
        }

        public MethodInfo MethodInfo { get; }

        public AdminCommandAttribute Options { get; }
    }
}
