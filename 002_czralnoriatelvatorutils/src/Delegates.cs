using System;

namespace cz.ralnoria.telvator.utils
{
    public delegate void CardStatusChangedHandler(string readerName, CTLLayer.CardState newState);

    public delegate void CardStatusChangedErrorHandler(Exception error);
}

namespace cz.ralnoria.telvator.utils.ctl
{
    public delegate void WaitForEventHandler(string readerName, CTL.Event what);
}

namespace cz.ralnoria.telvator.utils.gui
{
    /// <summary>
    /// Called when another instance of a single instance application already runs.
    /// </summary>
    public delegate void OnSingleInstanceAppRunningProc();

    /// <summary>
    /// A main form that is told before its message loop starts and after it ends.
    /// </summary>
    public interface IFormWithOnRun
    {
        /// <summary>
        /// Returns false to cancel the start.
        /// </summary>
        bool OnBeforeRun();
        void OnAfterRun();
    }
}
