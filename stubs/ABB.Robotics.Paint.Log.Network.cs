// Plain stand-in for ABB's network channel that carries the log (ABB.Robotics.Paint.Log.Network), which is
// not to be had: it holds no connection, so disposing it has nothing to close.
namespace ABB.Robotics.Paint.Log.Network
{
    #region Using Directives

    using System;

    #endregion

    public sealed class Transport : IDisposable
    {
        private static readonly Transport _instance = new Transport();

        private Transport()
        {
        }

        public static Transport Instance
        {
            get
            {
                return _instance;
            }
        }

        public void Dispose()
        {
        }
    }
}
