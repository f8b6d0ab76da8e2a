/*
 * Drives a worker through three phases, Previous, Work and Exit, each split into Start, Execute
 * and Exit hooks, by posting private window messages to a form's handle and reacting to them in
 * WndProc. The form must hand over its handle with setFormHandle and forward its messages to
 * WndProc, which runs one hook per message and then posts the next, so the form's message loop
 * keeps running between hooks. Terminated and Canceled are volatile flags; any hook that leaves
 * Terminated set sends the chain straight to MSG_EXIT_EXIT. WorkerResult starts as UNKNOWN and is
 * set by the exit helpers.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Seal.DesignPattern
{
    public abstract class MessageWorker
    {
        //--------------- Worker Message global functions definitions ------------

        //----------------------------------------Win32
        [DllImport("user32.dll", EntryPoint = "PostMessageW", CharSet = CharSet.Auto)]
        public static extern int PostMessage(IntPtr handle, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Window that receives every posted phase message; it stays IntPtr.Zero until
        /// setFormHandle is called, and while it is zero WndProc handles nothing.
        /// </summary>
        protected IntPtr Handle;

        protected enum Status
        {
            ESTS_PREVIOUS = 0,
            ESTS_WORK,
            ESTS_EXIT,
        };

        public enum EWorkerResult
        {
            NOERROR,     //-------- Worker exited without error
            CANCELED,      //-------- Worker exited by cancelling
            ERROR,       //-------- Worker exited with error
            EXCEPTION,
            /// <summary>
            /// ABORT shares the value 3 with EXCEPTION, so the two read the same once stored in
            /// WorkerResult; UNKNOWN is set explicitly to 5, leaving 4 unused.
            /// </summary>
            ABORT = EXCEPTION,  //-------- Worker exited after Abort without executing the Worker
            UNKNOWN = 5,
        };
        //-----------------CONSTANTS DEFINITION
        public const int WM_USER = 0x400;
        /// <summary>
        /// All ids sit above WM_USER so they don't clash with system messages; with WM_USER at
        /// 0x400 the nine phase ids run consecutively from 0x900 to 0x908, the step id is 0x911 and
        /// the progress id is 0xA00.
        /// </summary>
        public const int MSG_PREVIOUS_START = WM_USER + 0x500;
        public const int MSG_PREVIOUS_EXECUTE = WM_USER + 0x501;
        public const int MSG_PREVIOUS_EXIT = WM_USER + 0x502;
        public const int MSG_WORK_START = WM_USER + 0x503;
        public const int MSG_WORK_EXECUTE = WM_USER + 0x504;
        public const int MSG_WORK_EXIT = WM_USER + 0x505;
        public const int MSG_EXIT_START = WM_USER + 0x506;
        public const int MSG_EXIT_EXECUTE = WM_USER + 0x507;
        public const int MSG_EXIT_EXIT = WM_USER + 0x508;
        public const int MSG_WORK_STEP = WM_USER + 0x511;
        public const int MSG_UPDATE_PROGRESS = WM_USER + 0x600;

        //---------------- public variables ---------------
        public EWorkerResult WorkerResult;

        /// <summary>
        /// Set by CancelRunning to record why the run stopped; WndProc never reads it, it only
        /// reads Terminated.
        /// </summary>
        public volatile bool Canceled = false;  //------- Thread has been canceled
        public volatile bool Terminated = false;//------- Thread has terminated

        //---------------------- Methods ------------------------

        public abstract int getTotalVolume();
        /// <summary>
        /// Counters a progress display can read, such as 30 processed out of 120 total;
        /// UpdateProgress posts a notice but passes neither value.
        /// </summary>
        public abstract int getProcessedVolume();

        //------------------ Constructor -------------------------
        public MessageWorker()
        {
            Handle = IntPtr.Zero;
            WorkerResult = EWorkerResult.UNKNOWN;
        }

        public void setFormHandle(IntPtr handle)
        { Handle = handle; }

        public void UpdateProgress()
        {
            // Posts rather than sends, so the call returns at once and the form handles
            // MSG_UPDATE_PROGRESS later on its own message loop.
            PostMessage(Handle, MSG_UPDATE_PROGRESS, IntPtr.Zero, IntPtr.Zero);
        }

        //---------------- Main Working Function ---------------
        public virtual bool WndProc(ref Message m)
        {
            bool result = false;
            // Returns false so the caller treats the message as unhandled while no form handle has
            // been set.
            if (this.Handle == IntPtr.Zero)
            {
                return result;
            }
            // Default next message: if a hook leaves Terminated set, the rest of the chain is
            // skipped but ExitExit still runs. Example: if WorkStart calls ErrorExit,
            // MSG_EXIT_EXIT is posted instead of MSG_WORK_EXECUTE.
            int nextMessage = MSG_EXIT_EXIT;
            switch (m.Msg)
            {
                //------------ PREVIOUS -------------
                //-----------------------------------
                case MSG_PREVIOUS_START:
                    PreviousStart();
                    if (!Terminated) nextMessage = MSG_PREVIOUS_EXECUTE;
                    PostMessage(Handle, nextMessage, IntPtr.Zero, IntPtr.Zero);
                    result = true;
                    break;

                case MSG_PREVIOUS_EXECUTE:
                    PreviousExecute();
                    if (!Terminated) nextMessage = MSG_PREVIOUS_EXIT;
                    PostMessage(Handle, nextMessage, IntPtr.Zero, IntPtr.Zero);
                    result = true;
                    break;

                case MSG_PREVIOUS_EXIT:
                    PreviousExit();
                    if (!Terminated) nextMessage = MSG_WORK_START;
                    PostMessage(Handle, nextMessage, IntPtr.Zero, IntPtr.Zero);
                    result = true;
                    break;

                //------------ WORK -------------
                //--------------------------------
                case MSG_WORK_START:
                    WorkStart();
                    if (!Terminated) nextMessage = MSG_WORK_EXECUTE;
                    PostMessage(Handle, nextMessage, IntPtr.Zero, IntPtr.Zero);
                    result = true;
                    break;

                case MSG_WORK_EXECUTE:
                    WorkExecute();
                    if (!Terminated)
                    {
                        // After WorkExecute, a step registered through setNextStep switches into
                        // the step loop; with none registered, the work phase ends.
                        if (NextStep != null) PostMessage(Handle, MSG_WORK_STEP, IntPtr.Zero, IntPtr.Zero);
                        else PostMessage(Handle, MSG_WORK_EXIT, IntPtr.Zero, IntPtr.Zero);
                    }
                    else PostMessage(Handle, nextMessage, IntPtr.Zero, IntPtr.Zero);
                    result = true;
                    break;

                case MSG_WORK_STEP:
                    // Pumps pending window messages before each step so input and repaints are
                    // processed between steps.
                    Application.DoEvents();
                    if (!Terminated)
                    {
                        if (NextStep != null)
                        {
                            // Each handled step posts the next MSG_WORK_STEP, so the loop repeats
                            // until a step passes null to setNextStep or something sets
                            // Terminated.
                            NextStep();
                            PostMessage(Handle, MSG_WORK_STEP, IntPtr.Zero, IntPtr.Zero);
                        }
                        else PostMessage(Handle, MSG_WORK_EXIT, IntPtr.Zero, IntPtr.Zero);
                    }
                    else PostMessage(Handle, nextMessage, IntPtr.Zero, IntPtr.Zero);
                    result = true;
                    break;

                case MSG_WORK_EXIT:
                    WorkExit();
                    if (!Terminated) nextMessage = MSG_EXIT_START;
                    PostMessage(Handle, nextMessage, IntPtr.Zero, IntPtr.Zero);
                    result = true;
                    break;

                //------------ EXIT -------------
                //-------------------------------
                case MSG_EXIT_START:
                    ExitStart();
                    if (!Terminated) nextMessage = MSG_EXIT_EXECUTE;
                    PostMessage(Handle, nextMessage, IntPtr.Zero, IntPtr.Zero);
                    result = true;
                    break;

                case MSG_EXIT_EXECUTE:
                    ExitExecute();
                    if (!Terminated) nextMessage = MSG_EXIT_EXIT;
                    PostMessage(Handle, nextMessage, IntPtr.Zero, IntPtr.Zero);
                    result = true;
                    break;

                case MSG_EXIT_EXIT:
                    ExitExit();
                    // No message is posted after this, so the chain stops here whichever exit
                    // helper was called.
                    Terminated = true;
                    result = true;
                    break;

                //-------------- COMMON -----------
                //---------------------------------
                case MSG_UPDATE_PROGRESS:
                    // Only marks the message handled; no work is done for it here.
                    result = true;
                    break;
            }
            return result;
        }

        //------------------ VIRTUAL FUNCTIONS -------------------------
        protected abstract void PreviousStart();
        protected abstract void PreviousExecute();
        protected abstract void PreviousExit();
        protected abstract void WorkStart();
        protected abstract void WorkExecute();
        protected abstract void WorkExit();
        protected abstract void ExitStart();
        protected abstract void ExitExecute();
        protected abstract void ExitExit();

        //------------- Miscalleneous Methods --------------
        Action NextStep;

        /// <summary>
        /// Replaces the action that MSG_WORK_STEP calls; passing null makes the next step message
        /// post MSG_WORK_EXIT and end the loop.
        /// </summary>
        protected void setNextStep(Action function)
        {
            NextStep = function;
            Application.DoEvents();
        }

        protected void stepContinue()
        {
            // Each MSG_WORK_STEP handled while NextStep is set posts its own successor, so a call
            // here adds one more step message to the queue.
            PostMessage(Handle, MSG_WORK_STEP, IntPtr.Zero, IntPtr.Zero);
        }

        public void CancelRunning()
        {
            // Terminated makes the next handled phase message go to MSG_EXIT_EXIT, and
            // WorkerResult records CANCELED.
            Canceled = true;
            Terminated = true;
            WorkerResult = EWorkerResult.CANCELED;
        }

        public void AbortExit()
        {
            Terminated = true;
            // Stores EXCEPTION, which has the same value as ABORT.
            WorkerResult = EWorkerResult.EXCEPTION;
        }

        public void ErrorExit()
        {
            Terminated = true;
            WorkerResult = EWorkerResult.ERROR;
        }

        public void ExceptionExit()
        {
            Terminated = true;
            WorkerResult = EWorkerResult.EXCEPTION;
        }

        public void SuccessfullyExit()
        {
            // Clears Canceled, so a run that was cancelled earlier and ends here reports NOERROR
            // with Canceled false.
            Canceled = false;
            WorkerResult = EWorkerResult.NOERROR;
            Terminated = true;
        }
    }
}
