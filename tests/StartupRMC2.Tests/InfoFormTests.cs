/*
 * Walks the StartupRMC2 setup window through its steps against the simulated robot: Introduzione,
 * connecting on a port, Trim and Home Position. Each test checks the step label, the channel boxes
 * and the values the robot ends up holding. WithForm shows the form on the UI thread and waits for
 * SerialController's send thread to finish before closing, because changes made in the form reach
 * the robot in the background. The first test runs the program's own Main instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RMC2;
using StartupRMC2;
using Tests;
using Xunit;

public class InfoFormTests
{
    private static string Step(InfoForm form)
    {
        return Ui.Field<Label>(form, "labelStep").Text;
    }

    private static NumericUpDown[] Channels(InfoForm form)
    {
        // The form's array of numeric boxes, one per channel. The Trim and Home tests compare it
        // with 24 values.
        return Ui.Field<NumericUpDown[]>(form, "channels");
    }

    /// <summary>From INTRO to a connect on the given port.</summary>
    private static void Connect(InfoForm form, string port)
    {
        // Next from the intro step reaches the connection step, where the port is typed in and
        // Connect is pressed.
        Ui.Click(form, "buttonNext");
        Ui.Field<ComboBox>(form, "comboBoxPort").Text = port;
        Ui.Click(form, "buttonConnect");
    }

    /// <summary>Shows the setup window as Program.cs creates it, runs the job on the UI thread, closes it.</summary>
    private static void WithForm(Action<InfoForm> job)
    {
        Ui.Shown.Clear();
        Ui.Run(() =>
        {
            using (var form = new InfoForm())
            {
                form.Show();
                job(form);
                // as a user does, the window is closed once the robot has answered the last send
                Ui.Wait(() => SerialController.Instance.sendThread?.IsAlive != true);
                form.Close();
            }
        });
    }

    [Fact]
    public void StepsFollowInOrderAndTheEndClosesThePortAndTheProgram()
    {
        using (var robot = new Robot())
        {
            var steps = new List<string>();
            string firmVer = null;
            // StartupRMC2.Program.Main is non-public and static, so it is invoked through
            // reflection. The callback drives the InfoForm it opens and returns null for every
            // other form.
            Ui.Run(() => typeof(InfoForm).Assembly.GetType("StartupRMC2.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null),
                f => f is InfoForm form ? () =>
                {
                    steps.Add(Step(form));
                    Connect(form, robot.Port);
                    steps.Add(Step(form));
                    firmVer = Ui.Field<Label>(form, "labelFirmVer").Text;
                    // Four Next clicks pass Trim and Home and reach Fine. The fourth, pressed on
                    // Fine, still reads Fine, and afterwards the serial port is expected to be
                    // closed.
                    for (int i = 0; i < 4; i++)
                    {
                        Ui.Click(form, "buttonNext");
                        steps.Add(Step(form));
                    }
                } : null);
            Assert.Equal(new[] { "Introduzione", "Connessione", "Calibrazione (Trim)", "Home Position", "Fine", "Fine" }, steps);
            // The default simulated robot reports firmware 1.1.0, which the form accepts.
            Assert.Equal("Versione Firmware: 1.1.0", firmVer);
            Assert.False(Ui.Field<RK01SC>(SerialController.Instance, "target").IsOpen);
        }
    }

    [Fact]
    public void ConnectTellsAPortThatDoesNotOpenAndRefusesAnotherFirmware()
    {
        // This robot reports firmware 1.2.0, which the form is expected to refuse even though its
        // port opens.
        using (var robot = new Robot("firmware 1 2 0\n"))
        {
            WithForm(form =>
            {
                // Both failures show "Errore", keep Next disabled and stay on the Connessione
                // step.
                Connect(form, "/nonexistent/port");
                Assert.Equal(new[] { "Errore" }, Ui.Shown);
                Assert.False(Ui.Field<Button>(form, "buttonNext").Enabled);

                Ui.Field<ComboBox>(form, "comboBoxPort").Text = robot.Port;
                Ui.Click(form, "buttonConnect");
                Assert.Equal(new[] { "Errore", "Errore" }, Ui.Shown);
                Assert.False(Ui.Field<Button>(form, "buttonNext").Enabled);
                Assert.Equal("Connessione", Step(form));
            });
        }
    }

    [Fact]
    public void TrimShowsTheRobotsTrimsAndStoresAChange()
    {
        // The robot holds trim 17 on channel 0 and 25 on the other 23 channels. The boxes show
        // each value minus 20, so -3 and 5.
        using (var robot = new Robot("trim 17" + string.Concat(Enumerable.Repeat(" 25", 23)) + "\n"))
        {
            WithForm(form =>
            {
                Connect(form, robot.Port);
                Ui.Click(form, "buttonNext");
                Assert.Equal(new[] { -3 }.Concat(Enumerable.Repeat(5, 23)), Channels(form).Select(c => (int)c.Value));
                // Entering the Trim step sends a default Position to the robot.
                Assert.Equal(new Position().Pos.Select(b => (int)b), robot["pos"]);

                Channels(form)[4].Value = -7;
                // Setting box 4 to -7 is stored on the robot as -7 + 20 = 13, while channel 0
                // keeps 17.
                Assert.True(Ui.Wait(() => robot["trim"][4] == 13));
                Assert.Equal(17, robot["trim"][0]);
            });
        }
    }

    [Fact]
    public void HomeShowsTheRobotsHomeMovesItAndRegistersIt()
    {
        using (var robot = new Robot("home " + string.Join(" ", Enumerable.Range(60, 24)) + "\n"))
        {
            WithForm(form =>
            {
                Connect(form, robot.Port);
                Ui.Click(form, "buttonNext");
                Ui.Click(form, "buttonNext");
                // In the Home step the boxes show the robot's home values 60 to 83 unchanged, with
                // no offset.
                Assert.Equal(Enumerable.Range(60, 24), Channels(form).Select(c => (int)c.Value));

                Channels(form)[2].Value = 120;
                // Changing box 2 to 120 moves servo 2 and leaves the other servos at their home
                // values.
                Assert.True(Ui.Wait(() => robot["pos"][2] == 120));
                Assert.Equal(Enumerable.Range(60, 24).Select(v => v == 62 ? 120 : v), robot["pos"]);
                // Register is pressed only after the send thread has finished, so the home the
                // robot records matches its current position.
                Assert.True(Ui.Wait(() => !SerialController.Instance.sendThread.IsAlive));

                Ui.Click(form, "buttonRegister");
                Assert.Equal(robot["pos"], robot["home"]);

                // a change made while the robot is still busy with the one before is sent after it
                robot.Stop();
                Channels(form)[3].Value = 121;
                // With the robot stopped, box 3 is changed and the test waits until sbTimer is
                // disabled. Box 4 is then changed, and once the robot continues, this later change
                // must still reach servo 4.
                Assert.True(Ui.Wait(() => !Ui.Field<System.Timers.Timer>(SerialController.Instance, "sbTimer").Enabled));
                Channels(form)[4].Value = 122;
                robot.Continue();
                Assert.True(Ui.Wait(() => robot["pos"][4] == 122));
            });
            // The run through the Home step is expected to show an "Attenzione e cautela" message
            // at some point.
            Assert.Contains("Attenzione e cautela", Ui.Shown);
        }
    }
}
