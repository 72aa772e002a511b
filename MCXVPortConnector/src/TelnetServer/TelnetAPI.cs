/*
 * Declares a delegate type for callbacks that take a byte array and return nothing.
 */
using System.Net.Sockets;

namespace TelnetServer
{
    public delegate void ReceivedData(byte[] data);

}
