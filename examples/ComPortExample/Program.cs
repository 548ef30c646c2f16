/*
 * Links the static com port and a com manager both ways and opens the serial port named by the
 * first argument, or a default path if there is none. It then sends lamp, text and sound commands
 * and waits up to a minute for one received datagram. If one arrives, it prints the pressed points
 * and both players' button masks.
 */
using System;
using System.Threading;
using Ralvoro.ComPort;
using Ralvoro.Corel;
using Ralvoro.Types;

/// <summary>
/// TSolvatoComPort on a board's port (stubs/board.py makes one): lamps, both display rows, a beep,
/// then the pressed points and buttons of the next PM datagram.
/// </summary>
public static class ComPortExample
{
    public static void Main(string[] args)
    {
        TSolvatoComManager manager = new TSolvatoComManager();
        TSolvatoComPort com = TSolvatoComPort.StaticComPort;
        // The port's outgoing datagrams are posted through the manager, and datagrams the manager
        // receives are handed to the port.
        com.OnDatagramSend += manager.PostDatagram;
        manager.OnReceiveDatagram += com.DoOnRecieveDatagram;
        ManualResetEvent received = new ManualResetEvent(false);
        com.OnDatagramRecieved += () => received.Set();
        manager.PortName = args.Length > 0 ? args[0] : "/tmp/ralvoro-board";
        if (!manager.Connect())
        {
            Console.WriteLine("cannot open " + manager.PortName);
            return;
        }
        com.SwitchOnButton((ushort)TSolvatoButtons.Ok, (ushort)(TSolvatoButtons.Die1 | TSolvatoButtons.Die2));
        com.TextOut(1, "Hello", "board");
        com.PlaySound(2, 300);
        Console.WriteLine("waiting for a PM datagram");
        // If no datagram arrives within 60000 ms, nothing is printed and the port is simply
        // closed.
        if (received.WaitOne(60000))
        {
            for (int col = 0; col < 13; col++)
                for (int row = 0; row <= 10; row++)
                    if (com.Pos(col, row)) Console.WriteLine("pressed: column {0}, row {1}", col, row);
            Console.WriteLine("buttons: player 1 {0}, player 2 {1}", com.Player1.Mask, com.Player2.Mask);
        }
        manager.Disconnect();
    }
}
