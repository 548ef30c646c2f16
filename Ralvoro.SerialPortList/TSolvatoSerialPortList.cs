/*
 * Reads the machine's serial port names and returns them either sorted by the number after a
 * three-character prefix or unsorted.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO.Ports;

namespace Ralvoro.SerialPortList
{
    public class TSolvatoSerialPortList
    {
        private class ComPortComparer : IComparer<string>
        {
            #region IComparer<string> Members

            int IComparer<string>.Compare(string x, string y)
            {
                int ret;
                try
                {
                    // Numeric order puts COM2 before COM10, which plain string order would
                    // reverse.
                    ret = Convert.ToInt32(x.Substring(3)).CompareTo(Convert.ToInt32(y.Substring(3)));
                }
                catch (Exception)
                {
                    // Any parse or substring failure, such as a non-numeric suffix, falls back to
                    // culture-sensitive string comparison.
                    ret = x.CompareTo(y);
                }

                return ret;
            }

            #endregion
        }

        public static string[] GetFreeSerialPortList()
        {
            string[] result = SerialPort.GetPortNames();

            Array.Sort(result, new ComPortComparer());

            return result;
        }

        public static string[] GetAllSerialPortList()
        {
            // Unlike the method above, the names are not sorted here.
            return SerialPort.GetPortNames();
        }
    }
}
