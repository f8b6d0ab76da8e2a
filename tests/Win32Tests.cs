/*
 * Windows API tests for MessageWorker's phase sequence, DragAcceptWindowFinder, WindowCustomHook,
 * ShellExecuteEx and ComHelper, run against real Windows Forms windows. PumpUntil spins the
 * message loop until a condition holds or five seconds pass, so posted messages get delivered
 * before the checks. RunWorker shows a form whose WndProc offers each message to the worker first,
 * gives the worker the form's handle, and posts MSG_PREVIOUS_START to begin.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Seal.DesignPattern;
using Seal.General;
using Seal.Scoal;
using Seal.Stubs;
using Xunit;

namespace Seal.Tests
{
    // Runs through the user32, shell32 and COM server stand-ins in stubs/.
    public class Win32Tests
    {
        static void PumpUntil(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 5000)
                Application.DoEvents();
            // Checks again after the loop, so a timeout fails the test.
            Assert.True(done());
        }

        /// <summary>
        /// Three steps: each WorkExecute installs Step as the next step, and Step counts up,
        /// cancels at CancelAtStep, or clears the next step after the third call to end the work
        /// phase.
        /// </summary>
        class Worker : MessageWorker
        {
            public readonly List<string> Log = new List<string>();
            /// <summary>
            /// -1 never equals a step count, so no cancel happens.
            /// </summary>
            public int CancelAtStep = -1;
            int steps;

            public override int getTotalVolume() { return 3; }
            public override int getProcessedVolume() { return steps; }
            protected override void PreviousStart() { Log.Add("PreviousStart"); }
            protected override void PreviousExecute() { Log.Add("PreviousExecute"); }
            protected override void PreviousExit() { Log.Add("PreviousExit"); }
            protected override void WorkStart() { Log.Add("WorkStart"); }
            protected override void WorkExecute() { Log.Add("WorkExecute"); setNextStep(Step); }
            protected override void WorkExit() { Log.Add("WorkExit"); }
            protected override void ExitStart() { Log.Add("ExitStart"); }
            protected override void ExitExecute() { Log.Add("ExitExecute"); }
            protected override void ExitExit() { Log.Add("ExitExit"); }

            void Step()
            {
                Log.Add("Step" + ++steps);
                if (steps == CancelAtStep) CancelRunning();
                else if (steps == getTotalVolume()) setNextStep(null);
            }
        }

        class WorkerForm : Form
        {
            public MessageWorker Worker;
            protected override void WndProc(ref Message m)
            {
                // Worker.WndProc answers true for messages it handled; only the rest go on to the
                // form.
                if (Worker == null || !Worker.WndProc(ref m))
                    base.WndProc(ref m);
            }
        }

        static Worker RunWorker(int cancelAtStep)
        {
            var worker = new Worker { CancelAtStep = cancelAtStep };
            using (var form = new WorkerForm { Worker = worker })
            {
                form.Show();
                worker.setFormHandle(form.Handle);
                MessageWorker.PostMessage(form.Handle, MessageWorker.MSG_PREVIOUS_START, IntPtr.Zero, IntPtr.Zero);
                // Waits for both Terminated and ExitExit as the newest log entry.
                PumpUntil(() => worker.Terminated && worker.Log.Last() == "ExitExit");
            }
            return worker;
        }

        [Fact]
        public void MessageWorker_RunsPhasesInOrderOnAForm()
        {
            var worker = RunWorker(-1);
            Assert.Equal(new[] { "PreviousStart", "PreviousExecute", "PreviousExit", "WorkStart", "WorkExecute",
                "Step1", "Step2", "Step3", "WorkExit", "ExitStart", "ExitExecute", "ExitExit" }, worker.Log);
        }

        [Fact]
        public void MessageWorker_CancelRunningEndsAtExitExit()
        {
            var worker = RunWorker(2);
            // Cancelling at step 2 skips WorkExit, ExitStart and ExitExecute: after the five
            // set-up entries only Step1, Step2 and ExitExit follow.
            Assert.Equal(new[] { "Step1", "Step2", "ExitExit" }, worker.Log.Skip(5));
            Assert.True(worker.Canceled);
            Assert.Equal(MessageWorker.EWorkerResult.CANCELED, worker.WorkerResult);
        }

        /// <summary>
        /// A panel whose CreateParams carry WS_EX_ACCEPTFILES, so it reads as accepting dropped
        /// files.
        /// </summary>
        class DropPanel : Panel
        {
            protected override CreateParams CreateParams
            {
                get { var cp = base.CreateParams; cp.ExStyle |= (int)ExtendedWindowsStyle.WS_EX_ACCEPTFILES; return cp; }
            }
        }

        [Fact]
        public void DragAcceptWindowFinder_FindsJustTheAcceptingDescendants()
        {
            using (var form = new Form())
            {
                var outer = new DropPanel();
                var plain = new Panel();
                var nested = new DropPanel();
                plain.Controls.Add(nested);
                plain.Controls.Add(new TextBox());
                form.Controls.AddRange(new Control[] { outer, plain, new Button() });
                form.Show();

                var finder = new DragAcceptWindowFinder();
                Assert.True(finder.Find(form.Handle));
                // Only the two DropPanels are found, the outer one and the one nested in a plain
                // panel; order is ignored.
                Assert.Equal(new[] { outer.Handle, nested.Handle }.OrderBy(h => h.ToInt64()), finder.Handles.OrderBy(h => h.ToInt64()));
            }
        }

        class RecordingHook : WindowCustomHook
        {
            public readonly List<int> Messages = new List<int>();
            public RecordingHook(IntPtr handle) : base(handle) { }
            protected override void WndProc(ref Message m)
            {
                Messages.Add(m.Msg);
                base.WndProc(ref m);
            }
        }

        [Fact]
        public void WindowCustomHook_SeesMessagesUntilClose()
        {
            // A window that no other NativeWindow holds, as another program's window would be.
            var maker = new NativeWindow();
            maker.CreateHandle(new CreateParams { Caption = "other" });
            var handle = maker.Handle;
            // ReleaseHandle detaches the NativeWindow but keeps the window alive for the hook to
            // take over.
            maker.ReleaseHandle();

            var hook = new RecordingHook(handle);
            Assert.Equal(handle, hook.Handle);
            // A posted WM_USER + 1 must pass through the hook's WndProc.
            MessageWorker.PostMessage(handle, MessageWorker.WM_USER + 1, IntPtr.Zero, IntPtr.Zero);
            PumpUntil(() => hook.Messages.Contains(MessageWorker.WM_USER + 1));

            // 0x0010 is WM_CLOSE; after it the hook's Handle drops to zero.
            MessageWorker.PostMessage(handle, 0x0010, IntPtr.Zero, IntPtr.Zero);
            PumpUntil(() => hook.Handle == IntPtr.Zero);
        }

        [Fact]
        public void ShellExecuteEx_RunsScriptWithParameters()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // The script writes its arguments under a temporary name and then renames it, so
            // out.txt only appears once complete.
            File.WriteAllText(Path.Combine(dir, "run.sh"), "echo \"$@\" > out.tmp && mv out.tmp out.txt\n");

            var info = new ShellExecuteExtra.ShellExecuteInfo { File = "/bin/sh", Parameters = "run.sh hello world", Directory = dir, Show = ShellExecuteExtra.SW_HIDE };
            // Size is set to the marshalled size of the structure, as the Windows call expects.
            info.Size = Marshal.SizeOf(info);
            Assert.True(ShellExecuteExtra.ShellExecuteEx(ref info));
            var output = Path.Combine(dir, "out.txt");
            PumpUntil(() => File.Exists(output));
            Assert.Equal("hello world\n", File.ReadAllText(output));

            // A missing executable makes ShellExecuteEx return false.
            info.File = Path.Combine(dir, "missing");
            Assert.False(ShellExecuteExtra.ShellExecuteEx(ref info));
        }

        [Fact]
        public void ComHelper_NamesTheDispatchObjectsType()
        {
            // GetTypeName gives the name from a COM object's type information, and an empty string
            // for null or a non-COM object.
            Assert.Equal("Sample.Document", ComHelper.GetTypeName(ComServer.Create("Sample.Document")));
            Assert.Equal("", ComHelper.GetTypeName(null));
            Assert.Equal("", ComHelper.GetTypeName(new object()));
        }
    }
}
