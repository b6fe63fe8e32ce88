// Stand-in for ABB's log library (ABB.Robotics.Paint.Logging), which is not to be had: the real one sends
// its entries over the network; this one writes each entry to standard error.
namespace ABB.Robotics.Paint.Logging
{
    #region Using Directives

    using System;

    #endregion

    public static class Log
    {
        public enum Severity
        {
            Info
        }

        public static void Msg(Severity severity, string message)
        {
            Console.Error.WriteLine("{0}: {1}", severity, message);
        }

        public static void Exception(System.Exception exception)
        {
            Console.Error.WriteLine("Exception: {0}: {1}", exception.GetType().Name, exception.Message);
        }
    }
}
