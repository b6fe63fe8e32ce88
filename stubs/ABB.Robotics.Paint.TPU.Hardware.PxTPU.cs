// Plain stand-in for ABB's driver of the teach pendant's hardware (ABB.Robotics.Paint.TPU.Hardware.PxTPU),
// which is not to be had: the real device restarts on Reset; this one only logs it.
namespace ABB.Robotics.Paint.TPU.Hardware.PxTPU
{
    #region Using Directives

    using ABB.Robotics.Paint.Logging;

    #endregion

    public class Hardware
    {
        public void Reset()
        {
            Log.Msg(Log.Severity.Info, "TPU hardware reset");
        }
    }
}
