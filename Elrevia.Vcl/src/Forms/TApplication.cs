using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Windows;
using WinApi = Elrevia.Vcl.Windows.Unit;

namespace Elrevia.Vcl.Forms
{
    /// <summary>
    /// The program: its forms (the first one made with CreateForm is the main form) and the
    /// message loop over the stand-in's queue. Run shows the main form and handles messages until
    /// Terminate (closing the main form calls it) posts WM_QUIT.
    /// </summary>
    public class TApplication : Component, IDisposable
    {
        internal TCustomForm FMainForm;
        internal bool FTerminated, FRunning, FShowMainForm = true;
        internal uint FHandle;
        internal string FTitle = "";
        internal TExceptionEvent FOnException;
        internal TNotifyEvent FOnIdle;

        static TApplication()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public TApplication(Component AOwner) { TComponentHelper.Create(this, AOwner); }

        public new virtual void Dispose() { base.Dispose(); }

        public void Initialize() { }

        /// <summary>Makes a form of the class, owned by the application; the first one becomes the main form.</summary>
        public void CreateForm(DelphiClass InstanceClass, ref object Reference)
        {
            Component Instance;
            if (InstanceClass is TControl.ControlClassInfo C) Instance = (Component)C.CreateInstance(this);
            else Instance = (Component)Activator.CreateInstance(InstanceClass.InstanceType, new object[] { this });
            Reference = Instance;
            if (FMainForm == null && Instance is TCustomForm F)
            {
                F.HandleNeeded();
                FMainForm = F;
            }
        }

        public TCustomForm MainForm => FMainForm;

        public bool ShowMainForm { get { return FShowMainForm; } set { FShowMainForm = value; } }

        /// <summary>Shows the main form and handles messages until the application is terminated.</summary>
        public void Run()
        {
            FRunning = true;
            try
            {
                if (FMainForm != null)
                {
                    if (FShowMainForm) FMainForm.Visible = true;
                    while (!FTerminated) HandleMessage();
                }
            }
            finally { FRunning = false; }
        }

        /// <summary>Handles one message, or waits for one when none is there.</summary>
        public void HandleMessage()
        {
            if (!ProcessMessage())
            {
                FOnIdle?.Invoke(this);
                if (!FTerminated) WinApi.WaitMessage();
            }
        }

        internal bool ProcessMessage()
        {
            tagMSG Msg;
            if (!WinApi.PeekMessage(out Msg, 0, 0, 0, Const.PM_REMOVE)) return false;
            if (Msg.message == (uint)Messages.Unit.WM_QUIT) FTerminated = true;
            else
            {
                WinApi.TranslateMessage(ref Msg);
                WinApi.DispatchMessage(ref Msg);
            }
            return true;
        }

        public void ProcessMessages()
        {
            while (ProcessMessage()) { }
        }

        public void Terminate()
        {
            if (!FTerminated) WinApi.PostQuitMessage(0);
            FTerminated = true;
        }

        public bool Terminated => FTerminated;

        /// <summary>The window the application's own messages go to: the main form's (0 before there is one).</summary>
        public uint Handle { [return: HWND] get { return FMainForm != null && FMainForm.HandleAllocated() ? FMainForm.FHandle : FHandle; } set { FHandle = value; } }

        public string Title { get { return FTitle; } set { FTitle = value ?? ""; } }

        public TExceptionEvent OnException { get { return FOnException; } set { FOnException = value; } }
        public TNotifyEvent OnIdle { get { return FOnIdle; } set { FOnIdle = value; } }

        /// <summary>An exception a message handler did not catch: OnException gets it, or a message box shows it.</summary>
        public void HandleException(object Sender)
        {
            Exception E = Sender as Exception;
            if (E == null || E is SysUtils.EAbort) return;
            if (FOnException != null) FOnException(Sender, E);
            else ShowException(E);
        }

        public void ShowException(Exception E)
        {
            Windows.Unit.MessageBox(Handle, E.Message, FTitle, Windows.Unit.MB_OK | Windows.Unit.MB_ICONSTOP);
        }
    }

    /// <summary>The screen: its size, the cursor shown over the application, the cursors by index, the forms.</summary>
    public class TScreen : Component, IDisposable
    {
        internal TCursor FCursor;
        internal readonly List<TCustomForm> FForms = new List<TCustomForm>();
        internal string FDefaultIme = "";
        internal uint FDefaultKbLayout;

        public TScreen(Component AOwner) { TComponentHelper.Create(this, AOwner); }

        public new virtual void Dispose() { base.Dispose(); }

        public int Width => WinApi.GetSystemMetrics(0);
        public int Height => WinApi.GetSystemMetrics(1);

        public TCursor Cursor
        {
            get { return FCursor; }
            set
            {
                if (FCursor == value) return;
                FCursor = value;
                WinApi.SetCursor(get_Cursors((int)value));
            }
        }

        /// <summary>The cursor handle for an index: the predefined shapes map to the system cursors.</summary>
        [return: Elrevia.Vcl.Windows.HWND]
        public uint get_Cursors(int Index)
        {
            int Id;
            switch (Index)
            {
                case (int)TCursor.crHourGlass: Id = 32514; break;
                case (int)TCursor.crSQLWait: Id = 32514; break;
                case (int)TCursor.crHSplit: Id = 32644; break;
                case (int)TCursor.crVSplit: Id = 32645; break;
                case (int)TCursor.crDrag: Id = 32512; break;
                default: Id = 32512; break;
            }
            uint H = WinApi.LoadCursor(0, Id);
            return H != 0 ? H : WinApi.LoadCursor(0, 32512);
        }

        public string DefaultIme => FDefaultIme;
        public uint DefaultKbLayout => FDefaultKbLayout;

        public int FormCount => FForms.Count;
        public TCustomForm get_Forms(int Index) => FForms[Index];
        internal void AddForm(TCustomForm F) { if (!FForms.Contains(F)) FForms.Add(F); }
        internal void RemoveForm(TCustomForm F) { FForms.Remove(F); }
    }
}
