// The progress dialog's jobs, in either program through its own SerialController, against a robot
// that refuses commands or does not answer: what is stored stays, and the job is not told as done.
// (StartupRMC2's own classes come from its test project's global using.)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RMC2;
using Tests;
using Xunit;

public class ProgressDialogTests
{
    private static int fails;
    /// <summary>What the last progress dialog said as it closed.</summary>
    private static string told;

    static ProgressDialogTests()
    {
        SerialController.Instance.NotifyCommunicationFail += () => fails++;
    }

    private static void WithRobot(Robot robot, Action job)
    {
        Assert.True(SerialController.Instance.Open(robot.Port));
        fails = 0;
        var dialogs = new HashSet<Form>();
        try
        {
            Ui.Run(job, f =>
            {
                if (f is ProgressDialog && dialogs.Add(f)) f.FormClosing += (s, e) => told = Ui.Field<Label>(f, "label1").Text;
                return null;
            });
        }
        finally
        {
            SerialController.Instance.Close();
        }
    }

    private static Position Pose(int first)
    {
        return new Position(0, Enumerable.Range(first, 24).Select(i => (byte)i).ToArray());
    }

    [Fact]
    public void PositionReadsThatTheRobotRefusesKeepThePosition()
    {
        using (var robot = new Robot("nak 252 250\n"))
        {
            DisplayState.Instance.NowPos = Pose(30);
            WithRobot(robot, () =>
            {
                // a home just registered is read from the robot again
                SerialController.Instance.WriteHomePos(true);
                SerialController.Instance.GetPos();
                SerialController.Instance.ReadHomePos();
            });
            Assert.Equal(Pose(30), DisplayState.Instance.NowPos);
            Assert.Equal(2, fails);
            Assert.DoesNotContain("COMPLET", told);
        }
    }

    [Fact]
    public void MotionAndScenarioReadsThatTheRobotRefusesKeepWhatIsStored()
    {
        // first the counts, then the entries behind the counts are refused
        foreach (string refused in new[] { "246 242", "248 244" })
        {
            using (var robot = new Robot("nak " + refused + "\nmotcount 2" + string.Concat(Enumerable.Repeat(" 0", 39)) + "\nscencount 2 0 0 0\n"))
            {
                Motion mot = new Motion();
                mot.AddData(Pose(10));
                Scenario scen = new Scenario();
                scen.AddData(7);
                DisplayState.Instance.MotIndex = 0;
                DisplayState.Instance.NowMot[0] = mot;
                DisplayState.Instance.ScenIndex = 0;
                DisplayState.Instance.NowScen[0] = scen;
                WithRobot(robot, () =>
                {
                    SerialController.Instance.ReadMot();
                    SerialController.Instance.ReadScen();
                });
                Assert.Same(mot, DisplayState.Instance.NowMot[0]);
                Assert.Same(scen, DisplayState.Instance.NowScen[0]);
                Assert.Equal(2, fails);
            }
        }
    }

    [Fact]
    public void WritesThatTheRobotRefusesOrDoesNotAnswerAreNotTakenAsDone()
    {
        using (var robot = new Robot("nak 249 251\n"))
        {
            Motion mot = new Motion();
            mot.AddData(Pose(10));
            mot.AddData(Pose(20));
            DisplayState.Instance.MotIndex = 3;
            DisplayState.Instance.NowMot[3] = mot;
            RK01SC driver = Ui.Field<RK01SC>(SerialController.Instance, "target");
            byte[] home = (byte[])driver.Home.Clone();
            DisplayState.Instance.NowPos = Pose(200);
            WithRobot(robot, () =>
            {
                SerialController.Instance.WriteMot();
                Assert.Equal(0, robot["motcount"][3]);
                Assert.Equal(1, fails);

                SerialController.Instance.WriteHomePos(false);
                SerialController.Instance.WriteHomePos(true);
                Assert.Equal(home, driver.Home);
                Assert.Equal(3, fails);

                robot.Stop();
                SerialController.Instance.WriteMot();
            });
            Assert.DoesNotContain("COMPLET", told);
        }
    }
}
