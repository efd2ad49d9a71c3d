// The progress dialog's jobs, in either program through its own SerialController, against a robot
// that refuses commands or does not answer: what is stored stays, and the job is not told as done.
using System.Linq;
using RMC2;
using Tests;
using static Tests.Robot;
using Xunit;

public class ProgressDialogTests
{
    [Fact]
    public void PositionReadsThatTheRobotRefusesKeepThePosition()
    {
        // The robot starts from this state line; of the three calls below, exactly two are
        // expected to fail.
        using (var robot = new Robot("nak 252 250\n"))
        {
            // NowPos is preset so that any read that wrongly applied would show up as a changed
            // pose.
            DisplayState.Instance.NowPos = Pose(0, 30);
            robot.Run(() =>
            {
                // a home just registered is read from the robot again
                SerialController.Instance.WriteHomePos(true);
                SerialController.Instance.GetPos();
                SerialController.Instance.ReadHomePos();
            });
            Assert.Equal(Pose(0, 30), DisplayState.Instance.NowPos);
            // Fails counts NotifyCommunicationFail reports, and Run resets it to zero.
            Assert.Equal(2, Robot.Fails);
            // Told holds the last progress dialog's label text at closing; no job may end with a
            // completion message.
            Assert.DoesNotContain("COMPLET", Robot.Told);
        }
    }

    [Fact]
    public void MotionAndScenarioReadsThatTheRobotRefusesKeepWhatIsStored()
    {
        // first the counts, then the entries behind the counts are refused
        foreach (string refused in new[] { "246 242", "248 244" })
        {
            // The motcount line carries 40 values, 2 followed by 39 zeros; scencount carries four.
            using (var robot = new Robot("nak " + refused + "\nmotcount 2" + string.Concat(Enumerable.Repeat(" 0", 39)) + "\nscencount 2 0 0 0\n"))
            {
                Motion mot = new Motion();
                mot.AddData(Pose(0, 10));
                Scenario scen = new Scenario();
                scen.AddData(7);
                DisplayState.Instance.MotIndex = 0;
                DisplayState.Instance.NowMot[0] = mot;
                DisplayState.Instance.ScenIndex = 0;
                DisplayState.Instance.NowScen[0] = scen;
                robot.Run(() =>
                {
                    SerialController.Instance.ReadMot();
                    SerialController.Instance.ReadScen();
                });
                // Assert.Same checks identity, so a refused read must not even replace the entry
                // with an equal object.
                Assert.Same(mot, DisplayState.Instance.NowMot[0]);
                Assert.Same(scen, DisplayState.Instance.NowScen[0]);
                Assert.Equal(2, Robot.Fails);
            }
        }
    }

    [Fact]
    public void WritesThatTheRobotRefusesOrDoesNotAnswerAreNotTakenAsDone()
    {
        using (var robot = new Robot("nak 249 251\n"))
        {
            Motion mot = new Motion();
            mot.AddData(Pose(0, 10));
            mot.AddData(Pose(0, 20));
            DisplayState.Instance.MotIndex = 3;
            DisplayState.Instance.NowMot[3] = mot;
            // The private target driver is read by reflection so its cached Home can be compared.
            RK01SC driver = Ui.Field<RK01SC>(SerialController.Instance, "target");
            // A clone is taken, so in-place changes to driver.Home would show as a mismatch.
            byte[] home = (byte[])driver.Home.Clone();
            DisplayState.Instance.NowPos = Pose(0, 200);
            robot.Run(() =>
            {
                SerialController.Instance.WriteMot();
                // Slot 3's count stays 0 because the refused write recorded nothing.
                Assert.Equal(0, robot["motcount"][3]);
                Assert.Equal(1, Robot.Fails);

                SerialController.Instance.WriteHomePos(false);
                SerialController.Instance.WriteHomePos(true);
                Assert.Equal(home, driver.Home);
                // Fails goes from 1 to 3, so both home writes are reported.
                Assert.Equal(3, Robot.Fails);

                // The suspended process is never continued, so this write gets no answer at all
                // rather than a refusal; Run waits for the send thread to end before closing.
                robot.Stop();
                SerialController.Instance.WriteMot();
            });
            Assert.DoesNotContain("COMPLET", Robot.Told);
        }
    }
}
