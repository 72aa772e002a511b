// Stand-in for the MyK USB-CAN adapter and its driver, a device that is not rebuilt here.
// The adapters plugged in are named by the environment variable MYK_ADAPTERS, entries
// "serial=description" separated by ';' (none when it is unset). The adapter runs at the speed
// index it is opened at or forced to; opened at -1 (its default) it keeps the speed it had,
// -1 while that is unknown.
using System;

namespace MCXVPortConnector
{
    public class MyK
    {
        string serial;

        public int Speed { get; private set; } = -1;

        public void Initialize(out string[] serials, out string[] descriptions)
        {
            string[] found = (Environment.GetEnvironmentVariable("MYK_ADAPTERS") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            serials = new string[found.Length];
            descriptions = new string[found.Length];
            for (int i = 0; i < found.Length; i++)
            {
                string[] p = found[i].Split(new[] { '=' }, 2);
                serials[i] = p[0];
                descriptions[i] = p.Length > 1 ? p[1] : "";
            }
        }

        public bool Open(string serial, int speed)
        {
            Initialize(out string[] serials, out _);
            this.serial = Array.IndexOf(serials, serial) >= 0 ? serial : null;
            if (speed != -1) Speed = speed;
            return IsOpen();
        }

        public bool IsOpen()
        {
            return serial != null;
        }

        public void SetNetworkSpeed(int speed)
        {
            if (IsOpen()) Speed = speed;
        }
    }
}
