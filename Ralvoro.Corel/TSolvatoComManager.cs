/*
 * Runs a serial-port link that carries datagrams framed by STX and ETX. Incoming text is appended
 * to a buffer under a lock, split into complete frames by ExtractDatagram, parsed by
 * TSolvatoDatagram.ParseDatagramm and raised through OnReceiveDatagram. PostDatagram writes a
 * datagram's text as a line and then raises OnPostDatagram. A caller sets PortName, subscribes to
 * OnReceiveDatagram and then calls Connect, because IsConnected also needs a subscriber.
 */
using System;
using Ralvoro.Types;
using System.Threading;

namespace Ralvoro.Corel
{
	public class TSolvatoComManager
	{
		/// <summary>
		/// Received text not yet framed; a partial frame waits here for the next DataReceived
		/// event.
		/// </summary>
		private string datagramstream ="";
		private readonly object datagramstreamLock = new object();
		private string FPortName = "";
		System.IO.Ports.SerialPort FSerialPort = new System.IO.Ports.SerialPort();

        #region Members
        public event	TSolvatoDatagramEvent						OnReceiveDatagram;
		public event  TSolvatoDatagramEvent						OnPostDatagram;

		#endregion


		/// <summary>
		/// DataReceived fires on a thread owned by the port, which is why the buffer is used only
		/// under datagramstreamLock.
		/// </summary>
		public TSolvatoComManager()
		{
            FSerialPort.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(this.OnDataReceived);
            FSerialPort.ErrorReceived += new System.IO.Ports.SerialErrorReceivedEventHandler(this.DoOnSerialPortError);
        }

		/// <summary>
		/// A frame runs from STX (0x02) to the first ETX (0x03) after it, both included; text before
		/// the STX, a stray ETX included, is dropped. Fails when no full frame exists, and the
		/// buffer then stays as it is.
		/// </summary>
		private bool ExtractDatagram(ref string aSource,out string aDest)
		{
			int start_pos,end_pos;
			start_pos	= aSource.IndexOf('\u0002');
			// With no STX, start_pos is -1 and the search starts at index 0; the start_pos check
			// below then rejects the result.
			end_pos		= aSource.IndexOf('\u0003', start_pos + 1);
			if (start_pos >= 0 && end_pos > start_pos)
			{
				aDest		= aSource.Substring(start_pos, end_pos - start_pos + 1);
				// The text after the ETX is kept for the next frame.
				aSource		= aSource.Substring(end_pos + 1);
				return true;
			}
			else
			{
				aDest		= "";
				return false;
			}
		}

		private void OnDataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
		{
            lock (datagramstreamLock)
            {
                datagramstream += FSerialPort.ReadExisting();
                string DGMstr;
                // Drains every complete frame in the buffer before releasing the lock.
                while (ExtractDatagram(ref datagramstream, out DGMstr))
                {
                    if (OnReceiveDatagram != null)
                    {
                        TSolvatoDatagram DG;
                        DG = TSolvatoDatagram.ParseDatagramm(ref DGMstr);
                        if (DG != null && OnReceiveDatagram != null)
                        {
                            if (DG is TSolvatoDatagramPM)
                            {
                                // A PM datagram is raised only when T1 + T2 is not zero; for
                                // example, T1 = 0 and T2 = 0 is dropped, while T1 = 0 and T2 = 3
                                // goes through.
                                if ((DG as TSolvatoDatagramPM).T1 + (DG as TSolvatoDatagramPM).T2 != 0)
                                {
                                    // Handlers run inside the lock on the port's thread, so
                                    // further received data waits until they return.
                                    OnReceiveDatagram(DG);
                                }
                            }
                            else
                            {
                                OnReceiveDatagram(DG);
                            }
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Any write failure, including the 5000 ms write timeout, is swallowed; OnPostDatagram
		/// fires only after a successful write.
		/// </summary>
		public void PostDatagram(TSolvatoDatagram DG)
		{
            try
            {
                FSerialPort.WriteLine(DG.ToString());
                if (OnPostDatagram != null) OnPostDatagram(DG);
            }
            catch (Exception)
            {

            }
		}
        /// <summary>
        /// Ignored while connected; otherwise it also fixes the line to 9600 baud, 8 data bits, no
        /// parity, one stop bit.
        /// </summary>
        public String PortName
        {
            get
            {
                return FPortName;
            }
            set
            {
                if (IsConnected) return;
                FPortName = value;
                FSerialPort.PortName = value;
                FSerialPort.BaudRate = 9600;
                FSerialPort.Parity = System.IO.Ports.Parity.None;
                FSerialPort.DataBits = 8;
                FSerialPort.StopBits = System.IO.Ports.StopBits.One;
                FSerialPort.WriteTimeout = 5000;
            }
        }

        private void TryToConnect()
        {
            if (FSerialPort.IsOpen==false)
            {
                // A busy, missing or refused port leaves it closed, and Connect then returns false.
                try
                {
                    FSerialPort.Open();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Opens the port on a separate thread and waits up to 30000 ms. Returns false if the
        /// attempt has not finished by then, the port stayed closed or no receive handler is
        /// attached.
        /// </summary>
        public bool Connect()
        {
            Thread ConnectThread = new Thread(new ThreadStart(TryToConnect));
            ConnectThread.Start();
            return ((ConnectThread.Join(30000)) && this.IsConnected);

        }

        private void DoOnSerialPortError(object sender, System.IO.Ports.SerialErrorReceivedEventArgs e)
        {
        }


        /// <summary>
        /// The result is true unless the port still reports open after Close.
        /// </summary>
        public bool Disconnect()
        {
            FSerialPort.Close();
            return !this.IsConnected;
        }

        public bool IsConnected
        {
            get
            {
                // Requires a receive subscriber as well as an open port, so an open port with no
                // listener counts as disconnected.
                return ((OnReceiveDatagram != null) && (FSerialPort.IsOpen));
            }
        }
    }
}
