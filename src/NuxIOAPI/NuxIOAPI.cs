/*
 * Talks to NuxIO boards over UDP through one socket bound to the host's first IPv4 address on
 * PortNo. Open binds the socket and starts an asynchronous receive. OnDataReceivedUdp handles each
 * datagram and then posts the next receive, so one receive is pending at a time. Datagrams that
 * begin with the text header are raised through ValueEnteredEvent, while those that begin with
 * 'A', 'D' or 'L' are queued in _messages and stamp the sender in _hEstados. Each command method
 * clears matching stale replies, sends a three-byte request, and then polls _messages through
 * ReceiveBytes for a four-byte reply from the same address.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;

namespace NuxIOAPI
{
    public class NuxIO
    {

        #region Net Socket

        /// <summary>
        /// The one UDP socket used both to send commands and to receive replies; it is null until
        /// Open succeeds and again after Close, and every command method checks it before doing
        /// anything.
        /// </summary>
        protected Socket m_clientSocket = null;

        /// <summary>
        /// Created on the first WaitForDataUdp call and reused for every later receive.
        /// </summary>
        protected AsyncCallback m_pfnCallBack = null ;

        protected IAsyncResult m_result;

        #endregion Net Socket

        /// <summary>
        /// Local port to bind and also the destination port of every command; it must be set before
        /// Open, and 0 lets the system pick the local port.
        /// </summary>
        public int PortNo = 0;

        /// <summary>
        /// Backing delegate for ValueEnteredEvent; the synchronized accessors lock on this
        /// instance, so subscribe and unsubscribe calls from different threads don't overwrite each
        /// other's handlers.
        /// </summary>
        private ValueEnteredEventHandler m_valueEnteredEvent;

        public static NuxIO _NuxIO;

        public string _strModelo = "NuxIO";

        public delegate void ValueEnteredEventHandler(object sender, ValueEnteredEventArgs e);
        
        public event ValueEnteredEventHandler ValueEnteredEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_valueEnteredEvent = (ValueEnteredEventHandler)Delegate.Combine(m_valueEnteredEvent, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_valueEnteredEvent = (ValueEnteredEventHandler)Delegate.Remove(m_valueEnteredEvent, value); }
        }

        /// <summary>
        /// Filled by OnDataReceivedUdp from a header datagram: IPAddress is the sender, Type is the
        /// digit after the header (it stays 0 unless that digit is 1, 2, 4, 5 or 6), and Value is
        /// the text after that digit; strData is not set here.
        /// </summary>
        public class ValueEnteredEventArgs : EventArgs
        {
            public string strData;
            public string IPAddress;
            public string Value;
            public int Type;
        }

        #region UDP stuff

        #region Public stuff

        public NuxIO()
        {
            PortNo = 0;
            m_clientSocket = null;
            _strModelo = "NuxIO";
        }

        /// <summary>
        /// Maps the sender address, as IPAddress.ToString text, to the local time its last 'A', 'D'
        /// or 'L' datagram arrived; it is written from the receive callback.
        /// </summary>
        public Hashtable _hEstados = new Hashtable();

        /// <summary>
        /// Message of the latest caught exception, set by Open, WaitForDataUdp, Close and SetRelay;
        /// nothing resets it after a later success.
        /// </summary>
        public String LastError = "";

        #endregion Public stuff

        #region protected stuff

        /// <summary>
        /// Reply queue shared by two threads: the receive callback appends to it, and the calling
        /// thread reads and removes entries. The synchronized wrapper makes each Add and Remove
        /// thread-safe, and readers enumerate ToArray snapshots. Entries stay until ClearMessages
        /// removes them.
        /// </summary>
        protected ArrayList _messages = ArrayList.Synchronized(new ArrayList());

        /// <summary>
        /// Receive state handed through BeginReceiveFrom; each receive gets a fresh 1024-byte
        /// buffer, so the callback reads only the bytes of its own datagram.
        /// </summary>
        private class SocketPacket
        {

            public Socket thisSocket;

            public byte[] dataBuffer = new byte[1024];

        }

        /// <summary>
        /// A queued reply: the sender address plus a copy of exactly the bytes received.
        /// </summary>
        private class NuxMessage
        {
            public System.Net.IPAddress ipFrom;

            public byte[] messageBuffer;
        }

        #endregion protected stuff

        #region Public methods

        /// <summary>
        /// Returns 1 when the socket is bound and the first receive is pending, and 0 otherwise;
        /// after an exception the socket is closed and the field reset, so Open can be called
        /// again.
        /// </summary>
        public int Open()
        {
            int retValue = 1;
            try
            {

                m_clientSocket = new Socket( AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

                // Binds to the first IPv4 address the host name resolves to, on PortNo; later
                // addresses are ignored.
                IPHostEntry iphostentry = Dns.GetHostEntry(Dns.GetHostName());

                foreach (IPAddress address in iphostentry.AddressList)
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        IPEndPoint endPoint = new IPEndPoint(address, PortNo);
                        m_clientSocket.Bind(endPoint);
                        break;
                    }
                }

                // Starts the receive chain; its 0 or 1 becomes the result of Open.
                retValue = this.WaitForDataUdp();
            }
            catch (Exception exception)
            {
                if (m_clientSocket != null)
                    m_clientSocket.Close();
                m_clientSocket = null;
                Trace.WriteLine(exception.Message);
                LastError = exception.Message;
                retValue = 0;
            }
            return retValue;
        }
       
        /// <summary>
        /// Posts one asynchronous receive from any sender, and OnDataReceivedUdp calls it again
        /// after each datagram to keep the chain going. It returns 0 and records LastError if
        /// posting throws; for example, once Close has set m_clientSocket to null, the call throws
        /// and the chain ends.
        /// </summary>
        public int WaitForDataUdp()
        {
            try
            {

                if (m_pfnCallBack == null)
                {
                    m_pfnCallBack = new AsyncCallback(OnDataReceivedUdp);
                }

                // Placeholder source endpoint that BeginReceiveFrom requires; the real sender is
                // read in the callback from EndReceiveFrom.
                IPEndPoint remoteEndPoint = new IPEndPoint(IPAddress.Any, 0);

                EndPoint tempRemoteEP = remoteEndPoint;

                SocketPacket state = new SocketPacket();
                state.thisSocket = m_clientSocket;


                m_result = m_clientSocket.BeginReceiveFrom(state.dataBuffer, 0, state.dataBuffer.Length, SocketFlags.None, ref tempRemoteEP, m_pfnCallBack, state);

            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception.Message);
                LastError = exception.Message;
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Closing the socket makes the pending receive end with ObjectDisposedException in the
        /// callback, and the cleared field then makes the callback's next receive attempt fail.
        /// </summary>
        public void Close()
        {
            try
            {
                if (m_clientSocket != null)
                {
                    m_clientSocket.Close();
                }
                m_clientSocket = null;
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception.Message);
                LastError = exception.Message;
            }

        }

        /// <summary>
        /// Runs on a pool thread for each completed receive. Text that begins with the 8-character
        /// header becomes an event. Otherwise, a datagram whose first byte is 'A', 'D' or 'L' is
        /// queued for ReceiveBytes, and anything else is dropped. The next receive is posted
        /// whatever happened in handling.
        /// </summary>
        public void OnDataReceivedUdp(IAsyncResult asyn)
        {
            IPEndPoint remoteEndPoint = new IPEndPoint(IPAddress.Any, 0);

            EndPoint epFrom = remoteEndPoint;

            SocketPacket state = (SocketPacket)asyn.AsyncState;

            try
            {
                int Size = state.thisSocket.EndReceiveFrom(asyn, ref epFrom);

                char[] chars = new char[Size + 1];

                Decoder decoder = Encoding.UTF8.GetDecoder();

                int nChars = decoder.GetChars(state.dataBuffer, 0, Size, chars, 0);

                String szMsg = new String(chars, 0, nChars);

                // Needs at least 9 bytes: 8 of header plus the type digit. For example,
                // '*Nux*IO*2abc' gives Type 2 and Value 'abc', while '*Nux*IO*3abc' leaves Type at
                // 0.
                if (Size >= 9 && szMsg.Substring(0, 8) == "*Nux*IO*")
                {
                    ValueEnteredEventArgs args = new ValueEnteredEventArgs();
                    
                    args.IPAddress = ((IPEndPoint)epFrom).Address.ToString();

                    args.Value = szMsg.Substring(9);

                    if (szMsg.Substring(8, 1) == "1")
                    {
                        args.Type = 1;
                    }

                    if( szMsg.Substring(8, 1) == "2" )
                    {
                        args.Type = 2;
                    }

                    if( szMsg.Substring(8, 1) == "4" )
                    {
                        args.Type = 4;
                    }

                    if (szMsg.Substring(8, 1) == "5")
                    {
                        args.Type = 5;
                    }

                    if (szMsg.Substring(8, 1) == "6")
                    {
                        args.Type = 6;
                    }

                    // Handlers run on the receive callback thread, not the UI thread; an exception
                    // thrown here is caught below and only traced.
                    this.m_valueEnteredEvent(this, args);

                }

                else if (state.dataBuffer[0] == 'A' || state.dataBuffer[0] == 'D' || state.dataBuffer[0] == 'L')
                {
                    // Copies only the Size bytes received, so ReceiveBytes can match a reply by
                    // its exact length.
                    NuxMessage message = new NuxMessage();

                    message.ipFrom = ((IPEndPoint)epFrom).Address;

                    message.messageBuffer = new byte[Size];

                    for (int i = 0; i < Size; i++)
                    {
                        message.messageBuffer[i] = state.dataBuffer[i];
                    }

                    _messages.Add(message);

                    object lockObject = _hEstados;

                    Monitor.TryEnter(lockObject, TimeSpan.FromSeconds(1)); // acquires a lock on this particular monitor
                    try
                    {
                        try
                        {
                            // Keyed by the sender's address text, so repeated replies from one
                            // board update a single entry rather than adding new ones.
                            if (_hEstados.ContainsKey(((IPEndPoint)epFrom).Address.ToString()))
                            {
                                _hEstados[((IPEndPoint)epFrom).Address.ToString()] = DateTime.Now;
                            }
                            else
                            {
                                _hEstados.Add( ((IPEndPoint)epFrom).Address.ToString(), DateTime.Now);
                            }
                        }
                        catch
                        {
                        }
                    }
                    finally
                    {
                        Monitor.Exit(lockObject);
                    }

                }





            }
            catch (ObjectDisposedException)
            {
                // The socket was closed while this receive was pending; the re-post below then
                // fails, and reception stops.
                Debugger.Log(0, "1", "\nOnDataReceived: Socket has been closed\n");
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception.Message);
            }

            try
            {
                // Posted even after an error while handling, so one bad datagram or one failing
                // handler does not stop reception.
                this.WaitForDataUdp();

            }
            catch (ObjectDisposedException)
            {
                Debugger.Log(0, "1", "\nOnDataReceived: Socket has been closed\n");
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception.Message);
            }


        }

        /// <summary>
        /// Switches a relay on ('A') or off ('D'). It returns 1 only if the board echoes the
        /// command with '1' appended within about a second. It returns 0 when the socket is not
        /// open, when the address or send fails, or when no confirmation arrives.
        /// </summary>
        public int SetRelay(int nRelay , bool nSet, String strDestinationAddress)
        {
            try
            {


                    if (m_clientSocket != null)
                    {

                        IPAddress addrDestination = IPAddress.Parse(strDestinationAddress);

                        IPEndPoint servidor = new IPEndPoint(addrDestination, PortNo);

                        byte[] messagebuf = new byte[3];

                        messagebuf[0] = Convert.ToByte(nSet ? 'A':'D');

                        messagebuf[1] = (byte)('R');

                        // Only the first character of the number is sent: relay 3 gives '3', and
                        // relay 12 gives '1'.
                        messagebuf[2] = Convert.ToByte(nRelay.ToString()[0]); //from int to char to byte

                        // Removes earlier queued replies that start with this same command, so
                        // CheckOK cannot accept an answer left over from a previous call.
                        ClearMessages(addrDestination, messagebuf);

                        m_clientSocket.SendTo(messagebuf, servidor);

                        // Expected answer: for example, SetRelay(2, true, ...) sends 'AR2' and
                        // waits for 'AR21'.
                        byte[] bufferValidar = new byte[4];

                        bufferValidar[0] = Convert.ToByte(nSet ? 'A' : 'D');

                        bufferValidar[1] = (byte)('R');

                        bufferValidar[2] = Convert.ToByte(nRelay.ToString()[0]); //from int to char to byte

                        bufferValidar[3] = (byte)('1');

                        return this.CheckOK(addrDestination, bufferValidar);

                    }
            }
            catch (SocketException ex)
            {
                LastError = ex.Message;
                Trace.WriteLine(ex.Message);
                return 0;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                
                return 0;

            }




            return 0;
        }

        /// <summary>
        /// Same exchange as SetRelay with 'O' as the target letter, so 'DO1' expects 'DO11'. Only
        /// SocketException is caught here, so other exceptions, such as one from a malformed
        /// address, reach the caller.
        /// </summary>
        public int SetOutput(int nOutput, bool nSet, String strDestinationAddress)
        {
            try
            {


                if (m_clientSocket != null)
                {

                    IPAddress addrDestination = IPAddress.Parse(strDestinationAddress);

                    IPEndPoint servidor = new IPEndPoint(addrDestination, PortNo);

                    byte[] messagebuf = new byte[3];

                    messagebuf[0] = Convert.ToByte(nSet ? 'A' : 'D');

                    messagebuf[1] = (byte)('O');

                    messagebuf[2] = Convert.ToByte(nOutput.ToString()[0]);

                    ClearMessages(addrDestination, messagebuf);

                    m_clientSocket.SendTo(messagebuf, servidor);

                    byte[] bufferValidar = new byte[4];

                    bufferValidar[0] = Convert.ToByte(nSet ? 'A' : 'D');

                    bufferValidar[1] = (byte)('O');

                    bufferValidar[2] = Convert.ToByte(nOutput.ToString()[0]); //from int to char to byte

                    bufferValidar[3] = (byte)('1');

                    return this.CheckOK(addrDestination, bufferValidar);
                
                }
            }
            catch (SocketException ex)
            {
                Trace.WriteLine(ex.Message);
                return 0;
            }
            

            return 0;
        }

        /// <summary>
        /// Waits through ReceiveBytes for a four-byte reply from ip that starts with nValidar, then
        /// compares each byte of nValidar against it; returns 1 only when all of them match.
        /// </summary>
        public int CheckOK(IPAddress ip, byte[] nValidar)
        {
            byte[] bufferReceived = new byte[4];
            if (this.ReceiveBytes(ip, nValidar, bufferReceived, 4) == 1)
            {
                for (int i = 0; i < nValidar.Length; i++)
                {
                    if (nValidar[i] != bufferReceived[i])
                    {
                        return 0;
                    }
                }
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Asks for a relay's state by sending 'LR' plus the digit, then reads the fourth byte of
        /// the answer: 'LR31' sets bStatus to true, and 'LR30' or any other fourth byte sets it to
        /// false. It returns 1 only when such an answer arrives, and bStatus is left unchanged
        /// otherwise.
        /// </summary>
        public int CheckRelay(int nRelay, ref bool bStatus, String strDestinationAddress)
        {
            try
            {
                if (m_clientSocket != null)
                {

                    IPAddress addrDestination = IPAddress.Parse(strDestinationAddress);

                    IPEndPoint servidor = new IPEndPoint(addrDestination, PortNo);

                    byte[] messagebuf = new byte[3];

                    messagebuf[0] = 76; // 'L'

                    messagebuf[1] = (byte)('R');

                    messagebuf[2] = Convert.ToByte(nRelay.ToString()[0]);

                    ClearMessages(addrDestination, messagebuf);
                    
                    m_clientSocket.SendTo(messagebuf, servidor);

                    byte[] bufferReceived = new byte[4];

                    // The three bytes sent serve as the prefix to match, so any 4-byte reply from
                    // this address that starts with them qualifies.
                    if (ReceiveBytes(addrDestination, messagebuf, bufferReceived, 4) == 1)
                    {
                        if (bufferReceived[0] == 'L' && bufferReceived[1] == 'R' && bufferReceived[2] == Convert.ToByte(nRelay.ToString()[0]))
                        {
                            if (bufferReceived[3] == '1')
                            {
                                bStatus = true;
                            }
                            else
                            {
                                bStatus = false;
                            }
                            return 1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return 0;
            }
            return 0; //if does not confirm answer
        }


        /// <summary>
        /// Sends the same state query as CheckRelay does for relay 1, but does not wait; any reply
        /// is only queued in _messages and stamped in _hEstados.
        /// </summary>
        public void Activate(String strDestinationAddress)
        {
            int nRelay = 1;
            try
            {
        
                if (m_clientSocket != null)
                {

                    IPAddress addrDestination = IPAddress.Parse(strDestinationAddress);

                    IPEndPoint servidor = new IPEndPoint(addrDestination, PortNo);

                    byte[] messagebuf = new byte[3];

                    messagebuf[0] = 76; // 'L'

                    messagebuf[1] = (byte)('R');

                    messagebuf[2] = Convert.ToByte(nRelay.ToString()[0]);

                    ClearMessages(addrDestination, messagebuf);

                    m_clientSocket.SendTo(messagebuf, servidor);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
   
        }

        /// <summary>
        /// Output counterpart of CheckRelay, using 'LO' plus the digit and the same rules for
        /// bStatus and the return value.
        /// </summary>
        public int CheckOutput(int nOutput, ref bool bStatus, String strDestinationAddress)
        {
           try
           {
                if (m_clientSocket != null)
                {

                    IPAddress addrDestination = IPAddress.Parse(strDestinationAddress);

                    IPEndPoint servidor = new IPEndPoint(addrDestination, PortNo);

                    byte[] messagebuf = new byte[3];

                    messagebuf[0] = 76; // 'L'

                    messagebuf[1] = (byte)('O');

                    messagebuf[2] = Convert.ToByte(nOutput.ToString()[0]);

                    ClearMessages(addrDestination, messagebuf);

                    m_clientSocket.SendTo(messagebuf, servidor);

                    byte[] bufferReceived = new byte[4];

                    if (ReceiveBytes(addrDestination, messagebuf, bufferReceived, 4) == 1)
                    {
                        if (bufferReceived[0] == 'L' && bufferReceived[1] == 'O' && bufferReceived[2] == Convert.ToByte(nOutput.ToString()[0]))
                        {
                            if (bufferReceived[3] == '1')
                            {
                                bStatus = true;
                            }
                            else
                            {
                                bStatus = false;
                            }
                            return 1;
                        }
                    }
                }
           }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return 0;
            }
            return 0; //if does not confirm answer
        }

        /// <summary>
        /// Input counterpart of CheckRelay, using 'LI' plus the digit; for example, 'LI2' answered
        /// by 'LI21' sets bStatus to true and returns 1.
        /// </summary>
        public int CheckInput(int nInput, ref bool bStatus, String strDestinationAddress)
        {

            try
            {
                if (m_clientSocket != null)
                {

                    IPAddress addrDestination = IPAddress.Parse(strDestinationAddress);

                    IPEndPoint servidor = new IPEndPoint(addrDestination, PortNo);

                    byte[] messagebuf = new byte[3];

                    messagebuf[0] = 76; // 'L'

                    messagebuf[1] = (byte)('I');

                    messagebuf[2] = Convert.ToByte(nInput.ToString()[0]);

                    ClearMessages(addrDestination, messagebuf);

                    m_clientSocket.SendTo(messagebuf, servidor);

                    byte[] bufferReceived = new byte[4];


                    if (ReceiveBytes(addrDestination, messagebuf, bufferReceived, 4) == 1)
                    {
                        if (bufferReceived[0] == 'L' && bufferReceived[1] == 'I' && bufferReceived[2] == Convert.ToByte(nInput.ToString()[0]))
                        {
                            if (bufferReceived[3] == '1')
                            {
                                bStatus = true;
                            }
                            else
                            {
                                bStatus = false;
                            }
                            return 1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return 0;
            }

            return 0; //if does not confirm answer
        }


        #endregion Public methods

        #region protected methods

        /// <summary>
        /// Polls _messages in rounds of about 100 ms, for roughly one second in total. It looks for
        /// a reply from ip that starts with 'L', 'A' or 'D', has exactly nNumberBytes bytes and
        /// begins with bytes. It copies the first match into buffer and returns 1, or returns 0 on
        /// timeout. The matched reply stays queued, because only ClearMessages removes entries.
        /// </summary>
        public virtual int ReceiveBytes(IPAddress ip, byte[] bytes, byte[] buffer, int nNumberBytes)
        {
            int startTickCount = Environment.TickCount;


            int endTickCount = 0;
            do
            {

                int lastTickCount = Environment.TickCount;
                int lastTickCount1 = 0 ;
                do
                {
                                    
                    // On a thread with a Windows Forms message loop, DoEvents keeps the window
                    // responding during the wait, which also lets other UI events run inside this
                    // call; on other threads the wait sleeps in 10 ms steps.
                    if (Application.MessageLoop)
                        Application.DoEvents();
                    else
                        Thread.Sleep(10);

                    lastTickCount1 = Environment.TickCount;
                }
                while (lastTickCount1 - lastTickCount < 100 );

                // Enumerates a snapshot because the receive callback may add entries during the
                // scan.
                foreach (Object message in _messages.ToArray())
                {
                    if ((((NuxMessage)message).ipFrom.Equals(ip)))
                    {
                        NuxMessage messageCompare = (NuxMessage)message;
                        if (messageCompare.messageBuffer[0] == 'L' || messageCompare.messageBuffer[0] == 'A' || messageCompare.messageBuffer[0] == 'D')
                        {
                            if (messageCompare.messageBuffer.Length == nNumberBytes)
                            {
                                bool bCompare = true;
                                for (int j = 0; j < bytes.Length; j++)
                                {
                                    if (bytes[j] != messageCompare.messageBuffer[j])
                                    {
                                        bCompare = false;
                                    }
                                }

                                if (bCompare == true)
                                {
                                    for (int i = 0; i < nNumberBytes; i++)
                                    {
                                        buffer[i] = messageCompare.messageBuffer[i];
                                    }
                                    return 1;
                                }
                            }
                        }
                    }
                }
              
                // The loop also ends when TickCount is no longer above its start value, which
                // happens once the counter wraps past int.MaxValue.
                endTickCount = Environment.TickCount;
           
            } while (endTickCount - startTickCount < 1000 && endTickCount > startTickCount );

            return 0;
        }

        /// <summary>
        /// Removes every queued message from ip whose first bytes equal bytes; messages shorter
        /// than bytes never match. Removal happens after the scan, so the snapshot being enumerated
        /// is never altered.
        /// </summary>
        private void ClearMessages(IPAddress ip, byte[] bytes)
        {
            ArrayList removeList = new ArrayList();

            foreach (Object message in _messages.ToArray())
            {
                if ((((NuxMessage)message).ipFrom.Equals(ip)))
                {

                    bool bCompare = ((NuxMessage)message).messageBuffer.Length >= bytes.Length;
                    for (int j = 0; bCompare && j < bytes.Length; j++)
                    {
                        if (bytes[j] != ((NuxMessage)message).messageBuffer[j])
                        {
                            bCompare = false;
                        }
                    }

                    if (bCompare == true)
                    {
                        removeList.Add(message);
                    }

                        
                }
            }

            foreach (Object removedMessage in removeList)
            {
                _messages.Remove(removedMessage);
            }
        }
        #endregion protected methods

        #endregion UDP stuff

    }
}
