/*
 * Checks RMC2's SerialController, RK01SC driver and FileManager against a separate robot process.
 * Results are verified through the robot's state file via robot[...] and through
 * DisplayState.Instance. Each test builds its own Robot; its Run opens the port, runs the job on
 * the shared UI thread while answering message boxes, and closes the port afterwards. Because the
 * tests share DisplayState and the serial singleton, they run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using RMC2;
using GainPosition = StartupRMC2.GainPosition;
using Tests;
using static Tests.Robot;
using Xunit;

public class RobotTests
{
    /// <summary>
    /// This writes the 24 angles without the speed, so Line("pos", Pose(0, 30)) gives "pos 30 31
    /// ... 53" and a newline.
    /// </summary>
    private static string Line(string name, Position p)
    {
        return name + " " + string.Join(" ", p.Pos) + "\n";
    }

    [Fact]
    public void GetPosReadsTheRobotsPosition()
    {
        using (var robot = new Robot(Line("pos", Pose(0, 30))))
        {
            robot.Run(SerialController.Instance.GetPos);
            Assert.Equal(Pose(0, 30), DisplayState.Instance.NowPos);
        }
    }

    [Fact]
    public void SendPosNowSendsAtOnceAndTheQueueSendsTheNewest()
    {
        using (var robot = new Robot())
        {
            robot.Run(() =>
            {
                SerialController.Instance.SendPosNow(Pose(0, 60));
                // SendPosNow is checked right after it returns, with no polling, so it must finish
                // the exchange before returning.
                Assert.Equal(Pose(0, 60).Pos.Select(b => (int)b), robot["pos"]);
                SerialController.Instance.SetPosQueue(Pose(0, 40));
                SerialController.Instance.SetPosQueue(Pose(0, 50));
                // The queue sends asynchronously, so this polls for up to ten seconds until the
                // newest pose, 50, reaches the robot.
                Assert.True(Ui.Wait(() => robot["pos"][0] == 50));
            });
            Assert.Equal(0, Robot.Fails);
        }
    }

    [Fact]
    public void HomeIsReadWrittenAndSent()
    {
        using (var robot = new Robot())
        {
            robot.Run(() =>
            {
                SerialController.Instance.SendPosNow(Pose(0, 70));
                // The true variant stores the robot's current pose as home; it is 70 from the
                // previous send.
                SerialController.Instance.WriteHomePos(true);
                Assert.Equal(70, robot["home"][0]);

                // NowPos is cleared so that ReadHomePos must refill it.
                DisplayState.Instance.NowPos = new Position();
                SerialController.Instance.ReadHomePos();
                Assert.Equal(Pose(0, 70), DisplayState.Instance.NowPos);

                DisplayState.Instance.NowPos = Pose(0, 80);
                SerialController.Instance.WriteHomePos(false);
                // The false variant shows one Attenzione box and writes NowPos, 80, as both home
                // and current pose.
                Assert.Equal(new[] { "Attenzione" }, Ui.Shown);
                Assert.Equal(80, robot["home"][0]);
                Assert.Equal(80, robot["pos"][0]);

                SerialController.Instance.SendPosNow(Pose(0, 20));
                SerialController.Instance.SendHomePos();
                // After the robot is moved to 20, SendHomePos must bring it back to 80.
                Assert.True(Ui.Wait(() => robot["pos"][0] == 80));
            });
        }
    }

    [Fact]
    public void MotionWithAGainPoseIsWrittenAndReadBackEqual()
    {
        using (var robot = new Robot())
        {
            Motion mot = new Motion();
            mot.AddData(Pose(3, 100));
            // The first argument is the speed, checked below as 11; the four gains must come back
            // unchanged.
            mot.AddData(new GainPosition(11, 1, 2, 3, 4));
            DisplayState.Instance.MotIndex = 5;
            DisplayState.Instance.NowMot[5] = mot;
            robot.Run(SerialController.Instance.WriteMot);
            Assert.Equal(2, robot["motcount"][5]);

            // An empty motion replaces the stored one so that the read-back has to fill it again.
            DisplayState.Instance.NowMot[5] = new Motion();
            robot.Run(SerialController.Instance.ReadMot);
            var read = DisplayState.Instance.NowMot[5].PosList;
            Assert.Equal(Pose(3, 100), read[0]);
            GainPosition gain = Assert.IsType<GainPosition>(read[1]);
            Assert.Equal(11, gain.Speed);
            Assert.Equal(((GainPosition)mot.PosList[1]).Pos, gain.Pos);
            Assert.Equal(0, Robot.Fails);
        }
    }

    [Fact]
    public void QueuedMotionIsPlayed()
    {
        // Motion slot 2 holds two poses, starting at angles 10 and 110; the third count value is
        // 2, followed by 37 zeros.
        using (var robot = new Robot("motcount 0 0 2" + string.Concat(Enumerable.Repeat(" 0", 37)) + "\nmot.2.0 0 " + Line("", Pose(0, 10)) + "mot.2.1 0 " + Line("", Pose(0, 110))))
        {
            robot.Run(() =>
            {
                SerialController.Instance.SetPlayMotQueue(2);
                // Playback is judged done once channel 0 reaches 110, the first angle of the last
                // pose.
                Assert.True(Ui.Wait(() => robot["pos"][0] == 110));
            });
        }
    }

    [Fact]
    public void TrimIsReadAtTheNeutralPositionAndWrittenWithNegativeValues()
    {
        // The robot's trim holds 17 and then 25 on the other channels; reading subtracts 20,
        // giving -3 and 5 below.
        using (var robot = new Robot("pos " + string.Join(" ", Enumerable.Repeat(7, 24)) + "\ntrim 17" + string.Concat(Enumerable.Repeat(" 25", 23)) + "\n"))
        {
            robot.Run(() =>
            {
                SerialController.Instance.ReadTrim();
                Assert.Equal(new[] { "Attenzione" }, Ui.Shown);
                // ReadTrim first moves the robot to a default-constructed Position.
                Assert.Equal(new Position().Pos.Select(b => (int)b), robot["pos"]);
                Assert.Equal(new[] { -3 }.Concat(Enumerable.Repeat(5, 23)), DisplayState.Instance.NowTrim.Pos);

                Trim trim = new Trim();
                trim.Pos[23] = -20;
                trim.Pos[0] = 9;
                // Sending adds 20 back, so -20 is stored as 0 and 9 as 29.
                SerialController.Instance.SetTrimQueue(trim);
                Assert.True(Ui.Wait(() => robot["trim"][23] == 0));
                Assert.Equal(29, robot["trim"][0]);
            });
        }
    }

    [Fact]
    public void DriverPingsRefusesOutOfRangeNumbersAndBadChecksumsAndTimesOut()
    {
        using (var robot = new Robot())
        {
            // The driver is used directly, without SerialController, and is closed in finally even
            // when an assertion fails.
            RK01SC driver = new RK01SC();
            driver.PortName = robot.Port;
            driver.OpenPort();
            try
            {
                Assert.Equal(0, driver.Ping());
                // This argument yields -1 instead of an exception, unlike the calls below.
                Assert.Equal(-1, driver.SetPosCST(new Position(), 0x7F));
                // Assert.Throws needs the exact type, so these out-of-range calls must throw plain
                // Exception.
                Assert.Throws<Exception>(() => driver.WritePos(40, 0, new Position()));
                Assert.Throws<Exception>(() => driver.WritePos(0, 40, new GainPosition()));
                Assert.Throws<Exception>(() => driver.WritePosNum(0, 41));
                Assert.Throws<Exception>(() => driver.ReadMot(0, 200));
                Assert.Throws<Exception>(() => driver.PlayScen(4));
                robot.Stop();
                // Once the process is suspended, Ping fails with the message "Time Out Exception".
                Assert.Equal("Time Out Exception", Assert.Throws<Exception>(() => driver.Ping()).Message);
            }
            finally
            {
                driver.ClosePort();
            }
        }
    }

    [Fact]
    public void TimeoutOfAQueuedSendIsReported()
    {
        using (var robot = new Robot())
        {
            // The robot is stopped before Run, so the send gets no answer and exactly one failure
            // is reported.
            robot.Stop();
            robot.Run(() => SerialController.Instance.SendPosNow(new Position()));
            Assert.Equal(1, Robot.Fails);
        }
    }

    [Fact]
    public void ConnectRefusesAnotherFirmware()
    {
        using (var robot = new Robot("firmware 1 2 0\n"))
        {
            robot.Run(SerialController.Instance.Connect);
            // A mismatched firmware shows one Errore box and leaves IsConnected false, but still
            // records the version read, 1.2.0.
            Assert.Equal(new[] { "Errore" }, Ui.Shown);
            Assert.False(DisplayState.Instance.IsConnected);
            Assert.Equal("1.2.0", DisplayState.Instance.FirmVerStr);
        }
    }

    [Fact]
    public void FilesOfEachKindLoadBackEqualAndOtherKindsLoadAsNull()
    {
        string pos = Path.GetTempFileName(), mot = Path.GetTempFileName(), trim = Path.GetTempFileName();
        Assert.True(FileManager.SavePosData(Pose(4, 60), pos));
        Assert.Equal(Pose(4, 60), FileManager.LoadPosData(pos));

        Motion motion = new Motion();
        motion.AddData(Pose(2, 1));
        // The negative gain -6 must survive the file round trip.
        motion.AddData(new GainPosition(10, -6, 7, 8, 9));
        Assert.True(FileManager.SaveMotData(motion, mot));
        var read = FileManager.LoadMotData(mot).PosList;
        Assert.Equal(Pose(2, 1), read[0]);
        Assert.Equal(((GainPosition)motion.PosList[1]).Pos, ((GainPosition)read[1]).Pos);

        // The trim values are -12 through 11.
        Trim t = new Trim(Enumerable.Range(-12, 24).ToArray());
        Assert.True(FileManager.SaveTrimData(t, trim));
        Assert.Equal(t.Pos, FileManager.LoadTrimData(trim).Pos);

        // Loading a file saved as another kind returns null instead of throwing.
        Assert.Null(FileManager.LoadPosData(trim));
        Assert.Null(FileManager.LoadMotData(pos));
        Assert.Null(FileManager.LoadTrimData(mot));
    }
}
