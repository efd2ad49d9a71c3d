/*
 * Drives the scenario editor window against a simulated robot. The robot is seeded with text lines
 * such as a motcount list. Each test checks both the rows the window shows and the Scenario data
 * held in the shared DisplayState.Instance. WithForm resets that shared state before each run and
 * hands the open form to the test body, while Rows and Select read and set the two list views by
 * their field names. The file test calls FileManager directly, and the last test starts the whole
 * program and closes it through its menu.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RMC2;
using Tests;
using Xunit;

public class ScenarioFormTests
{
    /// <summary>
    /// Turns each scenario row into "index:label" from its first two sub-items, for example "0:M3",
    /// so a whole list compares as one array.
    /// </summary>
    private static string[] Rows(ScenarioForm form)
    {
        return Ui.Field<ListView>(form, "listViewScenario").Items.Cast<ListViewItem>().Select(i => i.SubItems[0].Text + ":" + i.SubItems[1].Text).ToArray();
    }

    /// <summary>
    /// Selects exactly the given row indices in the named list view and deselects every other row;
    /// passing no rows clears the selection.
    /// </summary>
    private static void Select(ScenarioForm form, string list, params int[] rows)
    {
        ListView view = Ui.Field<ListView>(form, list);
        foreach (ListViewItem item in view.Items) item.Selected = rows.Contains(item.Index);
    }

    /// <summary>Shows the scenario window on the UI thread against a robot, runs the job, closes it.</summary>
    private static void WithForm(Robot robot, Action<ScenarioForm> job)
    {
        // DisplayState.Instance is static and outlives each test, so all four scenario slots and
        // the chosen index are reset first; otherwise edits from an earlier test would show up
        // here.
        for (int i = 0; i < 4; i++) DisplayState.Instance.NowScen[i] = new Scenario();
        DisplayState.Instance.ScenIndex = 0;
        robot.Run(() =>
        {
            using (var form = new ScenarioForm())
            {
                form.Show();
                job(form);
                form.Close();
            }
        });
    }

    [Fact]
    public void LoadListsTheMotionCountsStoredOnTheRobot()
    {
        // The motcount line holds 40 values: 0 0 0 5, then 35 zeros, then 40. So motion 3 reads 5,
        // motion 39 reads 40 and motion 4 reads 0.
        using (var robot = new Robot("motcount 0 0 0 5" + string.Concat(Enumerable.Repeat(" 0", 35)) + " 40\n"))
        {
            string[] counts = null;
            // Column 1 of each motion row holds the count read from the robot.
            WithForm(robot, form => counts = Ui.Field<ListView>(form, "listViewMotions").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray());
            Assert.Equal(40, counts.Length);
            Assert.Equal("5", counts[3]);
            Assert.Equal("40", counts[39]);
            Assert.Equal("0", counts[4]);
        }
    }

    [Fact]
    public void EditingTheSelectedScenarioKeepsRowsAndDataTogether()
    {
        using (var robot = new Robot())
        {
            WithForm(robot, form =>
            {
                // Adding motion 3 twice and then motion 5 appends each to the end of scenario 0,
                // giving rows M3, M3, M5.
                Select(form, "listViewMotions", 3);
                Ui.Click(form, "buttonAddMot");
                Ui.Click(form, "buttonAddMot");
                Select(form, "listViewMotions", 5);
                Ui.Click(form, "buttonAddMot");
                Assert.Equal(new[] { "0:M3", "1:M3", "2:M5" }, Rows(form));

                Select(form, "listViewScenario", 2);
                // Up on row 2 swaps it with row 1, and both the rows and MotList must change
                // together.
                Ui.Click(form, "buttonUp");
                Assert.Equal(new[] { "0:M3", "1:M5", "2:M3" }, Rows(form));
                Assert.Equal(new[] { 3, 5, 3 }, DisplayState.Instance.NowScen[0].MotList);

                Select(form, "listViewScenario", 0);
                // Down on row 0 swaps the M5 with the M3 below it.
                Ui.Click(form, "buttonDown");
                Assert.Equal(new[] { "0:M5", "1:M3", "2:M3" }, Rows(form));
                Assert.Equal(new[] { 5, 3, 3 }, DisplayState.Instance.NowScen[0].MotList);

                // With rows 0 and 2 selected, one Delete removes both, leaving only the middle M3.
                Select(form, "listViewScenario", 0, 2);
                Ui.Click(form, "buttonDelete");
                Assert.Equal(new[] { "0:M3" }, Rows(form));
                Assert.Equal(new[] { 3 }, DisplayState.Instance.NowScen[0].MotList);

                // Switching to scenario 1 shows its own empty list. The motion selection from
                // before (5) is still set, so Add puts 5 into scenario 1, not scenario 0.
                Ui.Field<ComboBox>(form, "comboBoxScenNo").SelectedIndex = 1;
                Assert.Empty(Rows(form));
                Ui.Click(form, "buttonAddMot");
                Assert.Equal(new[] { 5 }, DisplayState.Instance.NowScen[1].MotList);

                Ui.Field<ComboBox>(form, "comboBoxScenNo").SelectedIndex = 0;
                Assert.Equal(new[] { "0:M3" }, Rows(form));
                // Clear empties only the scenario shown, and scenario 1 keeps its 5.
                Ui.Click(form, "buttonClear");
                Assert.Empty(Rows(form));
                Assert.Empty(DisplayState.Instance.NowScen[0].MotList);
                Assert.Equal(new[] { 5 }, DisplayState.Instance.NowScen[1].MotList);
            });
        }
    }

    [Fact]
    public void EditsWithNothingSelectedAreRefused()
    {
        using (var robot = new Robot())
        {
            WithForm(robot, form =>
            {
                // One row is added first so that Delete, Up and Down have a row to act on; then
                // both selections are cleared.
                Select(form, "listViewMotions", 4);
                Ui.Click(form, "buttonAddMot");
                Select(form, "listViewMotions");
                Select(form, "listViewScenario");
                // Each of the four buttons is expected to refuse with a "Cautela" message and
                // leave the single row as it was.
                foreach (string button in new[] { "buttonAddMot", "buttonDelete", "buttonUp", "buttonDown" }) Ui.Click(form, button);
                Assert.Equal(new[] { "0:M4" }, Rows(form));
            });
            Assert.Equal(new[] { "Cautela", "Cautela", "Cautela", "Cautela" }, Ui.Shown);
        }
    }

    [Fact]
    public void ScenarioSavedToAFileLoadsBackAndOtherFilesAreRefused()
    {
        // the calls that the File menu's Save and Load make with the file the user picked
        string file = Path.GetTempFileName();
        Scenario scen = new Scenario();
        scen.AddData(7);
        scen.AddData(2);
        // SaveScenData reports success with true, and loading gives back the motions in their
        // saved order.
        Assert.True(FileManager.SaveScenData(scen, file));
        Assert.Equal(new[] { 7, 2 }, FileManager.LoadScenData(file).MotList);

        // A file holding trim data instead, and a path that does not exist, both make LoadScenData
        // return null.
        FileManager.SaveTrimData(new Trim(), file);
        Assert.Null(FileManager.LoadScenData(file));
        Assert.Null(FileManager.LoadScenData(file + ".missing"));
    }

    [Fact]
    public void ScenarioIsWrittenToReadFromAndPlayedOnTheRobot()
    {
        // pose is a leading 0 followed by the 24 values 100 to 123; the asserts below skip the 0
        // and expect the robot to end on those 24 values.
        string pose = "0" + string.Concat(Enumerable.Range(0, 24).Select(i => " " + (100 + i)));
        // The motcount line gives motion 1 a count of 1 and every other motion 0, and mot.1.0
        // holds that single pose. So of the scenario 6, 1, only motion 1 moves the robot.
        using (var robot = new Robot("motcount 0 1" + string.Concat(Enumerable.Repeat(" 0", 38)) + "\nmot.1.0 " + pose + "\n"))
        {
            WithForm(robot, form =>
            {
                Ui.Field<ComboBox>(form, "comboBoxScenNo").SelectedIndex = 2;
                Select(form, "listViewMotions", 6);
                Ui.Click(form, "buttonAddMot");
                Select(form, "listViewMotions", 1);
                Ui.Click(form, "buttonAddMot");
                Ui.Click(form, "buttonWriteScen");
                // Writing scenario index 2 with two motions sets slot 2 of the robot's scencount
                // to 2 and stores 6, 1 first in scen.2.
                Assert.Equal(new[] { 0, 0, 2, 0 }, robot["scencount"]);
                Assert.Equal(new[] { 6, 1 }, robot["scen.2"].Take(2));

                // The local copy is emptied so that the rows after Read can only have come from
                // the robot.
                DisplayState.Instance.NowScen[2] = new Scenario();
                Ui.Click(form, "buttonReadScen");
                Assert.Equal(new[] { "0:M6", "1:M1" }, Rows(form));
                Assert.Equal(new[] { 6, 1 }, DisplayState.Instance.NowScen[2].MotList);

                Ui.Click(form, "buttonPlayScen");
                // Playing runs in the background, so the test polls until the first servo reaches
                // 100 before comparing all 24 values.
                Assert.True(Ui.Wait(() => robot["pos"][0] == 100));
                Assert.Equal(pose.Split(' ').Skip(1).Select(int.Parse), robot["pos"]);
            });
        }
    }

    [Fact]
    public void ChiudiEndsRMC2Normally()
    {
        using (var robot = new Robot())
        {
            StartTests.Session(robot.Port, true);
            // The callback leaves every form but ScenarioForm alone, and for that form it clicks
            // the close item of its menu.
            Ui.Run(StartTests.Main, f => f is ScenarioForm ? () => Ui.Field<ToolStripMenuItem>(f, "closeCToolStripMenuItem").PerformClick() : null);
            // After that close, the Setting.xml read from the working folder holds NormalEnd true.
            Assert.True(StartTests.ReadSetting().NormalEnd);
        }
    }
}
