// Stand-in for Ralsavel.Diagnostics, a tracing library no registry here serves: assertions that
// report a failed condition in the trace log and never throw, and formatted trace lines.
namespace Ralsavel.Diagnostics
{
    public static class Trace
    {
        public static void Assert(bool condition)
        {
            Assert(condition, null);
        }

        public static void Assert(bool condition, string message)
        {
            if (!condition)
                System.Diagnostics.Trace.WriteLine("Assertion failed: " + (message ?? new System.Diagnostics.StackTrace(1, true).ToString()));
        }

        public static void Write(string format, params object[] args)
        {
            System.Diagnostics.Trace.WriteLine(args == null || args.Length == 0 ? format : string.Format(format, args));
        }
    }
}
