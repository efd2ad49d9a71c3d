/*
 * Keeps the ordered list of motion numbers that make up a scenario, capped at 200 entries, and
 * prints it as one "index,motion" line per entry.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace StartupRMC2
{
    /// <summary>
    /// シナリオデータです.
    /// Limitted to MAX_MOT=200 (width of EEPROM area / sizeof(word))
    /// </summary>
    public class Scenario
    {
        private const int MAX_MOT = 200;
        private List<int> motList = new List<int>();
        public List<int> MotList
        {
            get { return motList; }
            set { motList = value; }
        }

        public Scenario()
        {
            motList.Clear();
        }

        public void AddData(int motNo)
        {
            if (motList.Count < MAX_MOT)
                motList.Add(motNo);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (motList.Count > 0)
            {
                for (int i = 0; i < motList.Count; i++)
                    sb.Append(i.ToString() + "," + motList[i].ToString() + "\n");

                return sb.ToString();
            }
            else
            {
                return "NO MOTION IN THIS SCENARIO";
            }
        }
    }
}
