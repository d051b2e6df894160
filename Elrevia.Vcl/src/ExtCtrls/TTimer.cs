/*
 * Runs a repeating OnTimer callback from a system timer. Every change to Interval, Enabled or the
 * handler goes through UpdateTimer, which drops any running timer and starts a new one only when
 * all three allow it. Each tick arrives in TimerProc, which checks the flags again before calling
 * Timer.
 */
using System;
using System.ComponentModel;
using Elrevia.Vcl.Classes;
using WinApi = Elrevia.Vcl.Windows.Unit;

namespace Elrevia.Vcl.ExtCtrls
{
    /// <summary>
    /// Runs OnTimer every Interval milliseconds while Enabled (and a handler is set), through a
    /// system timer that the message loop delivers.
    /// </summary>
    public class TTimer : Component, IDisposable
    {
        internal uint FInterval = 1000;
        internal bool FEnabled = true;
        internal TNotifyEvent FOnTimer;
        internal uint FTimerId;
        internal Elrevia.Vcl.Windows.TIMERPROC FProc;

        public TTimer(Component AOwner)
        {
            TComponentHelper.Create(this, AOwner);
            // The delegate is made once and kept in FProc, so every SetTimer call hands over the
            // same one.
            FProc = TimerProc;
        }

        void TimerProc(uint hWnd, uint Msg, uint idEvent, uint dwTime)
        {
            if (FEnabled && FOnTimer != null) Timer();
        }

        protected internal virtual void Timer() { FOnTimer?.Invoke(this); }

        internal void UpdateTimer()
        {
            // Killing first means a changed Interval restarts the count, and an Interval of 0, a
            // disabled timer or a missing handler leaves no timer running.
            if (FTimerId != 0) { WinApi.KillTimer(0, FTimerId); FTimerId = 0; }
            if (FInterval != 0 && FEnabled && FOnTimer != null)
                FTimerId = WinApi.SetTimer(0, 0, FInterval, FProc);
        }

        public bool Enabled { get { return FEnabled; } set { if (value != FEnabled) { FEnabled = value; UpdateTimer(); } } }
        public uint Interval { get { return FInterval; } set { if (value != FInterval) { FInterval = value; UpdateTimer(); } } }
        public TNotifyEvent get_OnTimer() => FOnTimer;
        public void set_OnTimer(TNotifyEvent Value) { FOnTimer = Value; UpdateTimer(); }
        public event TNotifyEvent OnTimer { add { set_OnTimer(FOnTimer + value); } remove { set_OnTimer(FOnTimer - value); } }

        public new virtual void Dispose()
        {
            // Clearing FEnabled first makes UpdateTimer only kill the timer before the component
            // goes away.
            FEnabled = false;
            UpdateTimer();
            base.Dispose();
        }
    }
}
