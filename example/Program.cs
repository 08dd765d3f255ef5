// Example: the calling BCD service's part. Sends a set point to node group 1 and a keypad lock to node 3 of the
// sample hub (sample-data.sql), then prints the BCDs queued for the hub. App.config names the database and NetworkID.
using System;
using System.Data;

namespace DorraTia.Example
{
    class Program
    {
        static void Main()
        {
            BCDCommandBuilder objBCDCommandBuilder = new BCDCommandBuilder();
            Console.WriteLine("Set point to node group 1: " + objBCDCommandBuilder.ChangeSetPoint(0, 1, 70, 4));
            Console.WriteLine("Keypad lock to node 3: " + objBCDCommandBuilder.ChangeKeypadLock(3, 0, true));

            DataTable dtBwdChannelData = new DBComponent().GetBwdChannelData().Tables[0];
            foreach (DataColumn dcColumn in dtBwdChannelData.Columns)
            {
                Console.Write(dcColumn.ColumnName + "\t");
            }
            Console.WriteLine();
            foreach (DataRow drBCD in dtBwdChannelData.Rows)
            {
                Console.WriteLine(string.Join("\t", drBCD.ItemArray));
            }
        }
    }
}
