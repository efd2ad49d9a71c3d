/*
 * Runs the RMC2 program's entry point, reached through reflection, inside a fresh working folder
 * that holds its own Setting.xml. It checks what startup does: connecting to the simulated robot
 * and telling the user when the port cannot be opened. It also checks that after a run that did
 * not end normally, startup warns and restores the scenarios from Backup.xml.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using RMC2;
using Tests;
using Xunit;

public class StartTests
{
    /// <summary>
    /// Passed as the extra type list to SettingManager whenever Setting.xml is read or written.
    /// </summary>
    internal static readonly Type[] NoTypes = new Type[0];

    /// <summary>A working folder of its own with a Setting.xml, as a user's RMC2 folder has.</summary>
    internal static void Session(string comName, bool normalEnd)
    {
        // Each session gets a new folder under the temp path named with a GUID, so runs never
        // share a Setting.xml or Backup.xml.
        Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rmc2-" + Guid.NewGuid().ToString("N"))).FullName;
        SettingManager.Write(new Setting { ComName = comName, NormalEnd = normalEnd }, NoTypes, "Setting.xml");
    }

    internal static void Main()
    {
        // Program.Main is non-public, static and takes no arguments, so it is invoked through
        // reflection with a null target and null arguments.
        typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
    }

    internal static Setting ReadSetting()
    {
        Setting setting;
        SettingManager.Read(out setting, NoTypes, "Setting.xml");
        return setting;
    }

    [Fact]
    public void StartConnectsAndShowsTheScenarioWindow()
    {
        using (var robot = new Robot())
        {
            Session(robot.Port, true);
            string title = null;
            bool endedWhileRunning = true;
            Ui.Run(Main, f =>
            {
                if (!(f is ScenarioForm)) return null;
                title = f.Text;
                // This is read while the window is still open, and NormalEnd is expected to be
                // false by then.
                endedWhileRunning = ReadSetting().NormalEnd;
                return f.Close;
            });
            Assert.Equal("RMC 2 - FENDABEX - EDITOR SCENARIO 1.1.0", title);
            Assert.False(endedWhileRunning);
        }
    }

    [Fact]
    public void PortThatDoesNotOpenIsToldAndTheWindowStillOpens()
    {
        Session("/nonexistent/port", true);
        Ui.Shown.Clear();
        string title = null;
        Ui.Run(Main, f => f is ScenarioForm && (title = f.Text) != null ? f.Close : null);
        Assert.Equal("Errore", Ui.Shown[0]);
        Assert.NotNull(title);
    }

    [Fact]
    public void StartAfterAKilledSessionWarnsAndRestoresTheBackup()
    {
        using (var robot = new Robot())
        {
            Session(robot.Port, true);
            string setting = null;
            Ui.Run(Main, f =>
            {
                if (!(f is ScenarioForm)) return null;
                DisplayState.Instance.NowScen[2] = new Scenario();
                DisplayState.Instance.NowScen[2].AddData(7);
                // what a kill leaves once the timer has written the 7: a whole backup (the timer
                // may be mid-write, and other scenarios may hold a 7 of their own)
                Backup saved;
                // Backup.xml is copied before parsing. The wait ends only when Read returns 0 and
                // scenario 2 of the copy is exactly [7].
                Ui.Wait(() => { File.Copy("Backup.xml", "Killed.xml", true); return SettingManager.Read(out saved, (Type[])typeof(Program).GetField("backupTypes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null), "Killed.xml") == 0 && saved.NowScen[2].MotList.SequenceEqual(new[] { 7 }); });
                // Setting.xml is captured while the session runs, so it holds the state a killed
                // run would leave behind.
                setting = File.ReadAllText("Setting.xml");
                return f.Close;
            });
            // After the normal close, the mid-run Setting.xml and the captured backup are put
            // back, which makes the folder look like a killed session.
            File.WriteAllText("Setting.xml", setting);
            File.Copy("Killed.xml", "Backup.xml", true);
            // Emptied so that a 7 in scenario 2 after the next start can only come from the
            // restored backup.
            DisplayState.Instance.NowScen[2] = new Scenario();
            Ui.Shown.Clear();

            Ui.Run(Main, f => f is ScenarioForm ? f.Close : null);
            // The second start shows an "Attenzione" message first and brings scenario 2 back to
            // [7].
            Assert.Equal("Attenzione", Ui.Shown[0]);
            Assert.Equal(new[] { 7 }, DisplayState.Instance.NowScen[2].MotList);
        }
    }
}
