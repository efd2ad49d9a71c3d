// Test helpers: the robot stand-in (stubs/robot/robot.py) as a process of its own, the program's
// SerialController opened on it, a UI thread for the forms, and a closer that answers the modal
// message boxes as a user would. (StartupRMC2's own classes come from its test project's global using.)
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RMC2;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class Robot : IDisposable
    {
        public static readonly string Root = FindRoot();
        public readonly string Port = Path.Combine(Path.GetTempPath(), "robot-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        private readonly Process process;

        /// <summary>Failures that SerialController reported, as the program's start subscribes to them.</summary>
        public static int Fails;
        /// <summary>What the last progress dialog said as it closed.</summary>
        public static string Told;

        static Robot()
        {
            SerialController.Instance.NotifyCommunicationFail += () => Fails++;
        }

        /// <param name="seed">state lines the robot starts from, such as "firmware 1 2 0"</param>
        public Robot(string seed = "")
        {
            File.WriteAllText(Port + ".state", seed);
            process = Process.Start(new ProcessStartInfo("python3", "\"" + Root + "/stubs/robot/robot.py\" \"" + Port + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            Ui.Wait(() => File.Exists(Port) && File.ReadAllText(Port + ".state").Contains("motcount"));
        }

        private static string FindRoot()
        {
            string dir = Path.GetDirectoryName(typeof(Robot).Assembly.Location);
            while (!File.Exists(Path.Combine(dir, "stubs/robot/robot.py")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return dir;
        }

        /// <summary>One line of the robot's state, such as "pos" or "mot.3.0".</summary>
        public int[] this[string name]
        {
            get
            {
                string line = File.ReadAllLines(Port + ".state").FirstOrDefault(l => l.StartsWith(name + " "));
                return line == null ? null : line.Split(' ').Skip(1).Select(int.Parse).ToArray();
            }
        }

        /// <summary>Stops the robot where it is, so that nothing answers on the line.</summary>
        public void Stop()
        {
            Process.Start("kill", "-STOP " + process.Id).WaitForExit();
        }

        /// <summary>Lets a stopped robot go on: it answers what was sent meanwhile.</summary>
        public void Continue()
        {
            Process.Start("kill", "-CONT " + process.Id).WaitForExit();
        }

        /// <summary>A pose of 24 angles counting up from first.</summary>
        public static Position Pose(byte speed, int first)
        {
            return new Position(speed, Enumerable.Range(first, 24).Select(i => (byte)i).ToArray());
        }

        /// <summary>Opens the program's SerialController on the robot and runs the job on the UI thread.</summary>
        public void Run(Action job)
        {
            Xunit.Assert.True(SerialController.Instance.Open(Port));
            Ui.Shown.Clear();
            Fails = 0;
            var dialogs = new HashSet<Form>();
            try
            {
                Ui.Run(job, f =>
                {
                    if (f is ProgressDialog && dialogs.Add(f)) f.FormClosing += (s, e) => Told = Ui.Field<Label>(f, "label1").Text;
                    return null;
                });
            }
            finally
            {
                // as a user does, the window is closed once the robot has answered the last send
                Ui.Wait(() => Ui.Field<Thread>(SerialController.Instance, "sendThread")?.IsAlive != true);
                SerialController.Instance.Close();
            }
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
            File.Delete(Port);
            File.Delete(Port + ".state");
        }
    }

    public static class Ui
    {
        /// <summary>The captions of the message boxes closed so far, oldest first.</summary>
        public static readonly List<string> Shown = new List<string>();

        /// <summary>A private field of a form or class, such as a form's button.</summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static void Click(Form form, string button)
        {
            Field<Button>(form, button).PerformClick();
        }

        /// <summary>Polls until the condition holds or ten seconds pass.</summary>
        public static bool Wait(Func<bool> condition)
        {
            for (int i = 0; i < 200; i++)
            {
                try { if (condition()) return true; } catch (IOException) { }
                Thread.Sleep(50);
            }
            return false;
        }

        /// <summary>
        /// One thread for every form of the run: under Mono, Windows Forms sends its worker
        /// completions to the first thread that made a control, so that thread must live on.
        /// </summary>
        private static readonly BlockingCollection<Action> jobs = StartUiThread();

        private static BlockingCollection<Action> StartUiThread()
        {
            var queue = new BlockingCollection<Action>();
            Thread ui = new Thread(() => { foreach (Action job in queue.GetConsumingEnumerable()) job(); });
            ui.IsBackground = true;
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            return queue;
        }

        /// <summary>
        /// Runs body on the UI thread (so that Windows Forms, not the test runner, owns its
        /// synchronization context), closes each message box that opens meanwhile, and closes any
        /// other visible form for which done gives the way to close it (Close, a menu item...).
        /// </summary>
        public static void Run(Action body, Func<Form, Action> done = null)
        {
            Exception error = null;
            var finished = new ManualResetEventSlim();
            jobs.Add(() => { try { body(); } catch (Exception e) { error = e; } finished.Set(); });
            var handled = new HashSet<Form>();
            FieldInfo shown = typeof(Form).GetField("shown_raised", BindingFlags.NonPublic | BindingFlags.Instance);
            while (!finished.Wait(100))
            {
                Form[] forms;
                try { forms = Application.OpenForms.Cast<Form>().ToArray(); } catch (InvalidOperationException) { continue; }
                foreach (Form form in forms.Where(f => f.IsHandleCreated && f.Visible && !handled.Contains(f)))
                {
                    Action closing = form.Close;
                    if (form.GetType().Name == "MessageBoxForm")
                    {
                        lock (Shown) Shown.Add(form.Text);
                    }
                    // a form is done with once Mono has raised its Shown (its Load has ended)
                    else if (done == null || !(bool)shown.GetValue(form) || (closing = done(form)) == null)
                    {
                        continue;
                    }
                    handled.Add(form);
                    form.BeginInvoke(new MethodInvoker(() =>
                    {
                        try { closing(); } catch (Exception e) { error = e; form.Close(); }
                    }));
                }
            }
            if (error != null) throw new Exception("on the UI thread", error);
        }
    }
}
