/*
 * Edits four numbered scenarios, each an ordered list of motion numbers kept in
 * DisplayState.Instance.NowScen and picked by DisplayState.Instance.ScenIndex. The left list shows
 * 40 motion numbers with counts from DisplayState.Instance.MotCountList, and the right list shows
 * the current scenario as rows of "INDEX" and "M<number>". Adding, deleting, clearing, moving or
 * dragging rows changes the list view first, then UpdateScenarioData rebuilds the scenario from
 * the row texts. Switching scenarios, loading a CSV file or reading from SerialController goes the
 * other way, refilling the list from the scenario through UpdateList. Play, read and write are
 * handed to SerialController, and the File menu saves or loads the current scenario through
 * FileManager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.IO;

namespace RMC2
{
    public class ScenarioForm : Form
    {
        private IContainer components;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileFToolStripMenuItem;
        private ToolStripMenuItem saveScenarioSToolStripMenuItem;
        private ToolStripMenuItem loadScenarioLToolStripMenuItem;
        private ListView listViewMotions;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader26;
        private GroupBox groupBox1;
        private Button buttonAddMot;
        private ListView listViewScenario;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ComboBox comboBoxScenNo;
        private Button buttonPlayScen;
        private Button buttonReadScen;
        private Button buttonWriteScen;
        private Button buttonDelete;
        private Button buttonClear;
        private Button buttonDown;
        private Button buttonUp;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private ToolStripMenuItem fileFToolStripMenuItem1;
        private ToolStripMenuItem saveScenarioSToolStripMenuItem1;
        private ToolStripMenuItem loadScenarioLToolStripMenuItem1;
        private SaveFileDialog saveFileDialog3;
        private OpenFileDialog openFileDialog3;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem closeCToolStripMenuItem;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout between paired SuspendLayout and ResumeLayout calls. The menu strip
        /// holds only fileFToolStripMenuItem1, with save, load and close items. listViewScenario
        /// has AllowDrop and drag handlers so rows can be reordered by dragging, and both file
        /// dialogs default to Scenario.csv with a csv filter.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ScenarioForm));
            this.menuStrip1 = new MenuStrip();
            this.fileFToolStripMenuItem1 = new ToolStripMenuItem();
            this.saveScenarioSToolStripMenuItem1 = new ToolStripMenuItem();
            this.loadScenarioLToolStripMenuItem1 = new ToolStripMenuItem();
            this.toolStripMenuItem1 = new ToolStripSeparator();
            this.closeCToolStripMenuItem = new ToolStripMenuItem();
            this.fileFToolStripMenuItem = new ToolStripMenuItem();
            this.saveScenarioSToolStripMenuItem = new ToolStripMenuItem();
            this.loadScenarioLToolStripMenuItem = new ToolStripMenuItem();
            this.listViewMotions = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader26 = new ColumnHeader();
            this.groupBox1 = new GroupBox();
            this.buttonAddMot = new Button();
            this.listViewScenario = new ListView();
            this.columnHeader2 = new ColumnHeader();
            this.columnHeader3 = new ColumnHeader();
            this.comboBoxScenNo = new ComboBox();
            this.buttonPlayScen = new Button();
            this.buttonReadScen = new Button();
            this.buttonWriteScen = new Button();
            this.buttonDelete = new Button();
            this.buttonClear = new Button();
            this.groupBox2 = new GroupBox();
            this.buttonDown = new Button();
            this.buttonUp = new Button();
            this.groupBox3 = new GroupBox();
            this.saveFileDialog3 = new SaveFileDialog();
            this.openFileDialog3 = new OpenFileDialog();
            this.menuStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new ToolStripItem[] {
                this.fileFToolStripMenuItem1});
            this.menuStrip1.Location = new Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Padding = new Padding(8, 2, 0, 2);
            this.menuStrip1.Size = new Size(679, 26);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileFToolStripMenuItem1
            // 
            this.fileFToolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] {
                this.saveScenarioSToolStripMenuItem1,
                this.loadScenarioLToolStripMenuItem1,
                this.toolStripMenuItem1,
                this.closeCToolStripMenuItem});
            this.fileFToolStripMenuItem1.Name = "fileFToolStripMenuItem1";
            this.fileFToolStripMenuItem1.Size = new Size(60, 22);
            this.fileFToolStripMenuItem1.Text = "File(&F)";
            // 
            // saveScenarioSToolStripMenuItem1
            // 
            this.saveScenarioSToolStripMenuItem1.Name = "saveScenarioSToolStripMenuItem1";
            this.saveScenarioSToolStripMenuItem1.Size = new Size(238, 22);
            this.saveScenarioSToolStripMenuItem1.Text = "Salva File Scenario (&S)";
            this.saveScenarioSToolStripMenuItem1.Click += new EventHandler(this.saveScenarioSToolStripMenuItem1_Click);
            // 
            // loadScenarioLToolStripMenuItem1
            // 
            this.loadScenarioLToolStripMenuItem1.Name = "loadScenarioLToolStripMenuItem1";
            this.loadScenarioLToolStripMenuItem1.Size = new Size(238, 22);
            this.loadScenarioLToolStripMenuItem1.Text = "Carica File Scenario (&L)";
            this.loadScenarioLToolStripMenuItem1.Click += new EventHandler(this.loadScenarioLToolStripMenuItem1_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new Size(235, 6);
            // 
            // closeCToolStripMenuItem
            // 
            this.closeCToolStripMenuItem.Name = "closeCToolStripMenuItem";
            this.closeCToolStripMenuItem.Size = new Size(238, 22);
            this.closeCToolStripMenuItem.Text = "Chiudi (&C)";
            this.closeCToolStripMenuItem.Click += new EventHandler(this.closeCToolStripMenuItem_Click);
            // 
            // fileFToolStripMenuItem
            // 
            this.fileFToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.saveScenarioSToolStripMenuItem,
                this.loadScenarioLToolStripMenuItem});
            this.fileFToolStripMenuItem.Name = "fileFToolStripMenuItem";
            this.fileFToolStripMenuItem.Size = new Size(51, 20);
            this.fileFToolStripMenuItem.Text = "File(&F)";
            // 
            // saveScenarioSToolStripMenuItem
            // 
            this.saveScenarioSToolStripMenuItem.Name = "saveScenarioSToolStripMenuItem";
            this.saveScenarioSToolStripMenuItem.Size = new Size(202, 22);
            this.saveScenarioSToolStripMenuItem.Text = "Save Scenario(&S)";
            // 
            // loadScenarioLToolStripMenuItem
            // 
            this.loadScenarioLToolStripMenuItem.Name = "loadScenarioLToolStripMenuItem";
            this.loadScenarioLToolStripMenuItem.Size = new Size(202, 22);
            this.loadScenarioLToolStripMenuItem.Text = "Load Scenario(&L)";
            // 
            // listViewMotions
            // 
            this.listViewMotions.Columns.AddRange(new ColumnHeader[] {
                this.columnHeader1,
                this.columnHeader26});
            this.listViewMotions.FullRowSelect = true;
            this.listViewMotions.GridLines = true;
            this.listViewMotions.Location = new Point(4, 25);
            this.listViewMotions.Margin = new Padding(4, 4, 4, 4);
            this.listViewMotions.MultiSelect = false;
            this.listViewMotions.Name = "listViewMotions";
            this.listViewMotions.Size = new Size(151, 473);
            this.listViewMotions.TabIndex = 3;
            this.listViewMotions.TabStop = false;
            this.listViewMotions.UseCompatibleStateImageBehavior = false;
            this.listViewMotions.View = View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "NO";
            this.columnHeader1.Width = 48;
            // 
            // columnHeader26
            // 
            this.columnHeader26.Text = "COUNT";
            this.columnHeader26.Width = 91;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.listViewMotions);
            this.groupBox1.Location = new Point(16, 48);
            this.groupBox1.Margin = new Padding(4, 4, 4, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new Padding(4, 4, 4, 4);
            this.groupBox1.Size = new Size(184, 507);
            this.groupBox1.TabIndex = 39;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Lista Movimenti ";
            // 
            // buttonAddMot
            // 
            this.buttonAddMot.Location = new Point(208, 249);
            this.buttonAddMot.Margin = new Padding(4, 4, 4, 4);
            this.buttonAddMot.Name = "buttonAddMot";
            this.buttonAddMot.Size = new Size(108, 71);
            this.buttonAddMot.TabIndex = 40;
            this.buttonAddMot.TabStop = false;
            this.buttonAddMot.Text = "  Inserisci >>";
            this.buttonAddMot.UseVisualStyleBackColor = true;
            this.buttonAddMot.Click += new EventHandler(this.buttonAddMot_Click);
            // 
            // listViewScenario
            // 
            this.listViewScenario.AllowDrop = true;
            this.listViewScenario.AutoArrange = false;
            this.listViewScenario.Columns.AddRange(new ColumnHeader[] {
                this.columnHeader2,
                this.columnHeader3});
            this.listViewScenario.FullRowSelect = true;
            this.listViewScenario.GridLines = true;
            this.listViewScenario.Location = new Point(8, 94);
            this.listViewScenario.Margin = new Padding(4, 4, 4, 4);
            this.listViewScenario.Name = "listViewScenario";
            this.listViewScenario.Size = new Size(168, 370);
            this.listViewScenario.TabIndex = 39;
            this.listViewScenario.TabStop = false;
            this.listViewScenario.UseCompatibleStateImageBehavior = false;
            this.listViewScenario.View = View.Details;
            this.listViewScenario.DragEnter += new DragEventHandler(this.listViewScenario_DragEnter);
            this.listViewScenario.DragDrop += new DragEventHandler(this.listViewScenario_DragDrop);
            this.listViewScenario.DragOver += new DragEventHandler(this.listViewScenario_DragOver);
            this.listViewScenario.SelectedIndexChanged += new EventHandler(this.listViewScenario_SelectedIndexChanged);
            this.listViewScenario.ItemDrag += new ItemDragEventHandler(this.listViewScenario_ItemDrag);
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "INDEX";
            this.columnHeader2.Width = 65;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "MOTION";
            this.columnHeader3.Width = 91;
            // 
            // comboBoxScenNo
            // 
            this.comboBoxScenNo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxScenNo.FormattingEnabled = true;
            this.comboBoxScenNo.Location = new Point(217, 48);
            this.comboBoxScenNo.Margin = new Padding(4, 4, 4, 4);
            this.comboBoxScenNo.Name = "comboBoxScenNo";
            this.comboBoxScenNo.Size = new Size(84, 24);
            this.comboBoxScenNo.TabIndex = 42;
            this.comboBoxScenNo.TabStop = false;
            this.comboBoxScenNo.SelectedIndexChanged += new EventHandler(this.comboBoxScenNo_SelectedIndexChanged);
            // 
            // buttonPlayScen
            // 
            this.buttonPlayScen.Location = new Point(217, 81);
            this.buttonPlayScen.Margin = new Padding(4, 4, 4, 4);
            this.buttonPlayScen.Name = "buttonPlayScen";
            this.buttonPlayScen.Size = new Size(117, 31);
            this.buttonPlayScen.TabIndex = 43;
            this.buttonPlayScen.TabStop = false;
            this.buttonPlayScen.Text = "Esegui";
            this.buttonPlayScen.UseVisualStyleBackColor = true;
            this.buttonPlayScen.Click += new EventHandler(this.buttonPlayScen_Click);
            // 
            // buttonReadScen
            // 
            this.buttonReadScen.Location = new Point(217, 117);
            this.buttonReadScen.Margin = new Padding(4, 4, 4, 4);
            this.buttonReadScen.Name = "buttonReadScen";
            this.buttonReadScen.Size = new Size(117, 31);
            this.buttonReadScen.TabIndex = 44;
            this.buttonReadScen.TabStop = false;
            this.buttonReadScen.Text = "Leggi";
            this.buttonReadScen.UseVisualStyleBackColor = true;
            this.buttonReadScen.Click += new EventHandler(this.buttonReadScen_Click);
            // 
            // buttonWriteScen
            // 
            this.buttonWriteScen.Location = new Point(217, 156);
            this.buttonWriteScen.Margin = new Padding(4, 4, 4, 4);
            this.buttonWriteScen.Name = "buttonWriteScen";
            this.buttonWriteScen.Size = new Size(117, 31);
            this.buttonWriteScen.TabIndex = 45;
            this.buttonWriteScen.TabStop = false;
            this.buttonWriteScen.Text = "Scrivi";
            this.buttonWriteScen.UseVisualStyleBackColor = true;
            this.buttonWriteScen.Click += new EventHandler(this.buttonWriteScen_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Location = new Point(60, 25);
            this.buttonDelete.Margin = new Padding(4, 4, 4, 4);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new Size(117, 28);
            this.buttonDelete.TabIndex = 46;
            this.buttonDelete.TabStop = false;
            this.buttonDelete.Text = "Cancella";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new EventHandler(this.buttonDelete_Click);
            // 
            // buttonClear
            // 
            this.buttonClear.Location = new Point(60, 60);
            this.buttonClear.Margin = new Padding(4, 4, 4, 4);
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.Size = new Size(117, 28);
            this.buttonClear.TabIndex = 48;
            this.buttonClear.TabStop = false;
            this.buttonClear.Text = "Cancella Lista";
            this.buttonClear.UseVisualStyleBackColor = true;
            this.buttonClear.Click += new EventHandler(this.buttonClear_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.listViewScenario);
            this.groupBox2.Controls.Add(this.buttonDown);
            this.groupBox2.Controls.Add(this.buttonUp);
            this.groupBox2.Controls.Add(this.buttonClear);
            this.groupBox2.Controls.Add(this.buttonDelete);
            this.groupBox2.Location = new Point(8, 25);
            this.groupBox2.Margin = new Padding(4, 4, 4, 4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new Padding(4, 4, 4, 4);
            this.groupBox2.Size = new Size(187, 475);
            this.groupBox2.TabIndex = 51;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Lista Scenario ";
            // 
            // buttonDown
            // 
            this.buttonDown.Image = (Image)resources.GetObject("buttonDown.Image");
            this.buttonDown.Location = new Point(12, 60);
            this.buttonDown.Margin = new Padding(4, 4, 4, 4);
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.Size = new Size(40, 28);
            this.buttonDown.TabIndex = 50;
            this.buttonDown.TabStop = false;
            this.buttonDown.UseVisualStyleBackColor = true;
            this.buttonDown.Click += new EventHandler(this.buttonDown_Click);
            // 
            // buttonUp
            // 
            this.buttonUp.Image = (Image)resources.GetObject("buttonUp.Image");
            this.buttonUp.Location = new Point(12, 25);
            this.buttonUp.Margin = new Padding(4, 4, 4, 4);
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.Size = new Size(40, 28);
            this.buttonUp.TabIndex = 49;
            this.buttonUp.TabStop = false;
            this.buttonUp.UseVisualStyleBackColor = true;
            this.buttonUp.Click += new EventHandler(this.buttonUp_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.comboBoxScenNo);
            this.groupBox3.Controls.Add(this.buttonWriteScen);
            this.groupBox3.Controls.Add(this.groupBox2);
            this.groupBox3.Controls.Add(this.buttonReadScen);
            this.groupBox3.Controls.Add(this.buttonPlayScen);
            this.groupBox3.Location = new Point(316, 48);
            this.groupBox3.Margin = new Padding(4, 4, 4, 4);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Padding = new Padding(4, 4, 4, 4);
            this.groupBox3.Size = new Size(351, 507);
            this.groupBox3.TabIndex = 53;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Scenario";
            // 
            // saveFileDialog3
            // 
            this.saveFileDialog3.DereferenceLinks = false;
            this.saveFileDialog3.FileName = "Scenario.csv";
            this.saveFileDialog3.Filter = "csv file |*.csv";
            this.saveFileDialog3.Title = "Select Save File";
            // 
            // openFileDialog3
            // 
            this.openFileDialog3.DereferenceLinks = false;
            this.openFileDialog3.FileName = "Scenario.csv";
            this.openFileDialog3.Filter = "csv file |*.csv";
            this.openFileDialog3.Title = "Select Load File";
            // 
            // ScenarioForm
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(679, 569);
            this.Controls.Add(this.buttonAddMot);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.groupBox3);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MainMenuStrip = this.menuStrip1;
            this.Margin = new Padding(4, 4, 4, 4);
            this.MaximizeBox = false;
            this.Name = "ScenarioForm";
            this.Text = "RMC 2 - FENDABEX - EDITOR SCENARIO";
            this.VisibleChanged += new EventHandler(this.ScenarioForm_VisibleChanged);
            this.Load += new EventHandler(this.ScenarioForm_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public ScenarioForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The combo box is filled with S0 to S3 before SelectedIndex is set, because ScenIndex
        /// must fall inside the item count or the setter throws. Setting SelectedIndex also raises
        /// comboBoxScenNo_SelectedIndexChanged, which writes the same index back and fills the
        /// scenario list.
        /// </summary>
        private void ScenarioForm_Load(object sender, EventArgs e)
        {
            for (int i = 0; i < 4; i++)
            {
                comboBoxScenNo.Items.Add("S" + i);
            }
            comboBoxScenNo.SelectedIndex = DisplayState.Instance.ScenIndex;
            UpdateList(DisplayState.Instance.NowScen[DisplayState.Instance.ScenIndex]);

            // The motion-count read is requested before the motion table is rebuilt from
            // MotCountList.
            SerialController.Instance.ReadMotCountList();
            UpdateMotCountList();
        }

        /// <summary>
        /// Rebuilds 40 rows, so MotCountList needs at least 40 entries. The NO column is the motion
        /// number i, and buttonAddMot_Click copies that text into the scenario as "M" plus the
        /// number.
        /// </summary>
        private void UpdateMotCountList()
        {
            listViewMotions.Items.Clear();
            for (int i = 0; i < 40; i++)
            {
                String[] items = { i.ToString(), DisplayState.Instance.MotCountList[i].ToString() };
                listViewMotions.Items.Add(new ListViewItem(items));
            }
        }

        private void ScenarioForm_VisibleChanged(object sender, EventArgs e)
        {
            DisplayState.Instance.IsScenFromShowed = Visible;
        }

        /// <summary>
        /// Writes each row's current position into its INDEX column. Inserting or removing rows
        /// leaves the old numbers in place: after row 1 of rows 0, 1, 2 is deleted the list shows
        /// 0, 2 until this runs.
        /// </summary>
        private void RepairIndex()
        {
            foreach (ListViewItem item in this.listViewScenario.Items)
            {
                item.SubItems[0].Text = "" + item.Index;
            }
        }

        /// <summary>
        /// Replaces the current scenario's MotList with the MOTION column read top to bottom.
        /// Clearing first keeps the list from being appended to a second time; scen and
        /// NowScen[curScenIndex] are the same object.
        /// </summary>
        private void UpdateScenarioData()
        {
            int curScenIndex = DisplayState.Instance.ScenIndex;
            Scenario scen = DisplayState.Instance.NowScen[curScenIndex];
            // 一旦削除する
            scen.MotList.Clear();

            foreach (ListViewItem item in this.listViewScenario.Items)
            {
                // Drops the leading "M", so "M12" gives "12" and then 12; a text not shaped like
                // "M" plus an integer makes int.Parse throw.
                string strMotNo = item.SubItems[1].Text.Substring(1);

                DisplayState.Instance.NowScen[curScenIndex].AddData(int.Parse(strMotNo));
            }
        }

        /// <summary>
        /// Writes rows in the same "M" plus number format that UpdateScenarioData parses back,
        /// numbering INDEX from 0.
        /// </summary>
        private void UpdateList(Scenario scen)
        {
            listViewScenario.Items.Clear();

            int index = 0;
            foreach (int n in scen.MotList)
            {
                String[] items = { index.ToString(), "M" + n };
                listViewScenario.Items.Add(new ListViewItem(items));
                index++;
            }
        }

        /// <summary>
        /// Makes the chosen scenario current and shows its motions; the old scenario needs no
        /// saving here because every edit has already been written into it.
        /// </summary>
        private void comboBoxScenNo_SelectedIndexChanged(object sender, EventArgs e)
        {
            DisplayState.Instance.ScenIndex = comboBoxScenNo.SelectedIndex;
            UpdateList(DisplayState.Instance.NowScen[DisplayState.Instance.ScenIndex]);
        }

        /// <summary>
        /// Appends the selected motion at the end of the scenario. Its INDEX is the row count
        /// before the add, which equals its new position, so RepairIndex is not needed here.
        /// </summary>
        private void buttonAddMot_Click(object sender, EventArgs e)
        {
            if (listViewMotions.SelectedItems.Count > 0)
            {
                if (listViewScenario.Items.Count < 200)     // 200はデータサイズの都合
                {
                    string numStr = listViewMotions.SelectedItems[0].SubItems[0].Text;
                    String[] items = { "" + listViewScenario.Items.Count, "M" + numStr };
                    this.listViewScenario.Items.Add(new ListViewItem(items));
                    // Focus and selection go back to the motion list so repeated clicks add the
                    // same motion again.
                    listViewMotions.Focus();
                    listViewMotions.SelectedItems[0].Selected = true;

                    UpdateScenarioData();
                }
                else
                {
                    MessageBox.Show("Scenario è di MAX 200 Movimenti", "Cautiela");
                }
            }
            else
            {
                MessageBox.Show("Seleziona punto da aggiungere", "Cautela");
            }
        }

        private void buttonClear_Click(object sender, EventArgs e)
        {
            listViewScenario.Items.Clear();
            UpdateScenarioData();
        }

        /// <summary>
        /// Removes the selected rows and then selects a neighbour. idx is read from the first
        /// selected row before anything is removed.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            if (listViewScenario.SelectedItems.Count > 0)
            {
                IEnumerator ie = this.listViewScenario.SelectedItems.GetEnumerator();

                int idx = listViewScenario.SelectedItems[0].Index;

                while (ie.MoveNext())
                {
                    listViewScenario.Items.Remove((ListViewItem)ie.Current);
                }
                listViewScenario.Focus();

                // Selects the row that moved into idx, or the last row if the tail was deleted.
                // For example, with 5 rows, deleting row 4 leaves 4 rows, so idx 4 is out of range
                // and row 3 is selected. If the list is empty, idx is 0 and nothing is selected.
                if (idx < listViewScenario.Items.Count)
                    listViewScenario.Items[idx].Selected = true;
                else if (idx != 0)
                    listViewScenario.Items[listViewScenario.Items.Count - 1].Selected = true;

                RepairIndex();
                UpdateScenarioData();
            }
            else
            {
                MessageBox.Show("Seleziona il punto da cancellare", "Cautela");
            }
            return;
        }

        /// <summary>
        /// Moves the selected row up by one. The clone is inserted at idx-1, which pushes the
        /// original to idx+1, and removing the original leaves the clone at idx-1. For idx 2, the
        /// clone goes to 1, the original shifts to 3 and is then removed. The top row stays where
        /// it is and is only reselected.
        /// </summary>
        private void buttonUp_Click(object sender, EventArgs e)
        {
            if (listViewScenario.SelectedItems.Count > 0)
            {
                ListViewItem item = listViewScenario.SelectedItems[0];
                int idx = item.Index;

                // 最初の列でない場合
                if (idx > 0)
                {
                    ListViewItem itemNew = (ListViewItem)item.Clone();

                    this.listViewScenario.Items.Insert(idx - 1, itemNew);

                    item.Remove();

                    listViewScenario.Focus();
                    listViewScenario.Items[idx - 1].Selected = true;
                }
                else
                {
                    listViewScenario.Focus();
                    listViewScenario.Items[idx].Selected = true;
                }
                RepairIndex();
                UpdateScenarioData();
            }
            else
            {
                MessageBox.Show("Seleziona il punto da Muovere ", "Cautela");
            }
            return;
        }

        /// <summary>
        /// Moves the selected row down by inserting a clone of the row below at idx. That pushes
        /// the selected row to idx+1 and the lower row to idx+2, which is then removed, so the two
        /// swap. The last row stays where it is and is only reselected.
        /// </summary>
        private void buttonDown_Click(object sender, EventArgs e)
        {
            if (listViewScenario.SelectedItems.Count > 0)
            {
                ListViewItem item = listViewScenario.SelectedItems[0];         // now
                int idx = item.Index;            // now idx

                // 最終行でない場合
                if (idx < (this.listViewScenario.Items.Count - 1))
                {
                    // 次のアイテムと入れ替える
                    ListViewItem item2 = this.listViewScenario.Items[idx + 1];  // south
                    ListViewItem itemNew = (ListViewItem)item2.Clone();          // ClonedItem

                    this.listViewScenario.Items.Insert(idx, itemNew);
                    item2.Remove();

                    this.listViewScenario.Focus();
                    this.listViewScenario.Items[idx + 1].Selected = true;
                }
                else
                {
                    listViewScenario.Focus();
                    listViewScenario.Items[idx].Selected = true;
                }

                RepairIndex();
                UpdateScenarioData();
            }
            else
            {
                MessageBox.Show("Seleziona il punto da Muovere", "Cautela");
            }
        }

        /// <summary>
        /// Saves only the current scenario slot to the chosen file.
        /// </summary>
        private void saveScenarioSToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (DialogResult.OK == saveFileDialog3.ShowDialog())
            {
                FileManager.SaveScenData(DisplayState.Instance.NowScen[DisplayState.Instance.ScenIndex], saveFileDialog3.FileName);
            }
        }


        // 保存してるScenarioファイル（CSV）を読み込んで、現在のScenarioに代入する
        private void loadScenarioLToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Only the current slot is replaced by the file's scenario; the other three slots stay
            // as they are. A null result is treated as a failed load.
            if (DialogResult.OK == openFileDialog3.ShowDialog())
            {
                int curScenIndex = DisplayState.Instance.ScenIndex;
                Scenario scen = FileManager.LoadScenData(openFileDialog3.FileName);

                if (null != scen)
                {
                    DisplayState.Instance.NowScen[curScenIndex] = scen; // 今のScenarioにデータを代入
                    UpdateList(DisplayState.Instance.NowScen[curScenIndex]); // ファイルから至新しましょう
                }
                else
                {
                    MessageBox.Show("Caricamento file CSV Fallito", "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void buttonPlayScen_Click(object sender, EventArgs e)
        {
            // Sends the current scenario number, 0 to 3, as a byte.
            SerialController.Instance.SetPlayScenQueue((byte)DisplayState.Instance.ScenIndex);
        }

        private void buttonReadScen_Click(object sender, EventArgs e)
        {
            // The list is refilled from NowScen only after ReadScen returns, so it shows whatever
            // that call left in the current slot.
            SerialController.Instance.ReadScen();                       // ロボットlist →　variableScenList
            UpdateList(DisplayState.Instance.NowScen[DisplayState.Instance.ScenIndex]);      // 変数　scenarioListbox            
        }

        private void buttonWriteScen_Click(object sender, EventArgs e)
        {
            // Takes no scenario argument; what is sent is decided inside SerialController.
            SerialController.Instance.WriteScen();
        }

        private void closeCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Passes the ListViewItem itself as the drag data, which is the only payload the DragEnter
        /// and DragDrop handlers accept.
        /// </summary>
        private void listViewScenario_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // ドラッグを開始
            this.listViewScenario.DoDragDrop(e.Item, DragDropEffects.Move);
        }
        /// <summary>
        /// The drop is allowed only for ListViewItem data; any other data leaves Effect unset, so
        /// it cannot be dropped here.
        /// </summary>
        private void listViewScenario_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ListViewItem)))
            {
                e.Effect = DragDropEffects.Move;
            }
        }
        private void listViewScenario_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ListViewItem)))
            {
                // 目的リストビュー上の座標に変えます
                Point pt = this.listViewScenario.PointToClient(new Point(e.X, e.Y));
                // 目的リストビューで該当のアイテムを取得します。なければNull
                ListViewItem dstItem = this.listViewScenario.GetItemAt(pt.X, pt.Y);
            }
        }
        /// <summary>
        /// Moves the dragged row to the position of the row under the cursor by inserting a clone
        /// and then removing the original. When moving down, targetIndex is raised by one because
        /// the original still sits above it until removal. For example, dragging row 1 onto row 3
        /// inserts at 4, and after removal the row ends at 3. Dragging row 3 onto row 1 inserts at
        /// 1, which pushes the original to 4 before it is removed.
        /// </summary>
        private void listViewScenario_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ListViewItem)))
            {
                // データはListViewItem
                ListViewItem item = (ListViewItem)e.Data.GetData(typeof(ListViewItem));
                // 目的リストビュー上の座標に変えます
                Point pt = this.listViewScenario.PointToClient(new Point(e.X, e.Y));
                // 目的リストビューで該当のアイテムを取得します。なければNull
                ListViewItem dstItem = this.listViewScenario.GetItemAt(pt.X, pt.Y);
                // 目的リストビュー上の該当位置を取得します。なければ-1
                int targetIndex = listViewScenario.Items.IndexOf(dstItem);
                // 該当のアイテムがなければ末尾に
                if (targetIndex == -1)
                {
                    // A drop below the last row or on empty space appends at the end; once the
                    // original is removed, the row becomes the last one.
                    targetIndex = listViewScenario.Items.Count;
                }
                else if (targetIndex > item.Index)
                {
                    // 後ろに入れる場合
                    ++targetIndex;
                }

                // ドラッグしてきたアイテムをクローンします
                ListViewItem newItem = (ListViewItem)item.Clone();

                // 目的のリストビューに挿入
                this.listViewScenario.Items.Insert(targetIndex, newItem);
                // The clone is selected before the original is removed, so the moved row stays
                // highlighted.
                newItem.Selected = true;

                this.listViewScenario.Items.Remove(item);
                RepairIndex();
                UpdateScenarioData();
            }
        }

        private void listViewScenario_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
    }
}
