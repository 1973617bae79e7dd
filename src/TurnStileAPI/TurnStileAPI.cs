/*
 * Drives turnstiles over UDP with a '|'-separated text protocol, through one socket bound the same
 * way as the NuxIO one. Open binds the socket and starts a background thread that blocks in
 * Receber, and commands go out fire-and-forget through Enviar. Property replies are parsed into a
 * per-address T1000Properties object. GetProperties learns they arrived through a lock and monitor
 * on _hRespostas. Event messages are raised as NuxIO.ValueEnteredEventArgs on the receiver thread.
 */
using System.IO.Ports;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using NuxIOAPI;

namespace TurnStileAPI
{
    public enum PassMode{AlwaysClosed=1, AlwaysOpen=2, Controlled=3}

    /// <summary>
    /// Propriedades de um torniquete T1000 (lidas e escritas pelo frmProperties)
    /// </summary>
    public class T1000Properties
    {
        public string FirmwareVersion = "";
        public PassMode LeftPassMode = PassMode.Controlled;
        public PassMode RightPassMode = PassMode.Controlled;
        public bool LeftCounterActive;
        public bool RightCounterActive;
        public string LeftProgramableCounter = "0";
        public string RightProgramableCounter = "0";
        public string StaticCounterLeft = "0";
        public string StaticCounterRight = "0";
        public bool LeftPassMessageActive;
        public bool RightPassMessageActive;
        public int PassTimeout = 10;
        public int AlarmTimeout = 5;
        public decimal BlockTime = 2;
        public string LCDLine1 = "";
        public string LCDLine2 = "";
    }

    /// <summary>
    /// Controlador dos torniquetes T1000 por UDP, na mesma porta nos dois lados (como o NuxIO).
    /// Mensagens em texto ASCII, campos separados por '|':
    ///   servidor -> torniquete: GP (pedir propriedades), SP|nome=valor|... (enviar propriedades),
    ///     LP|passagens|texto LCD (abrir passagem esquerda), RP|passagens|texto LCD (direita),
    ///     LT|linha|texto (texto temporário no LCD), AU (braço em cima), AD (braço em baixo)
    ///   torniquete -> servidor: PR|nome=valor|... (resposta ao GP), EV|tipo|valor (evento:
    ///     8/9 código do leitor S1/S2, 10 passagem expirada, 12 passagem esquerda, 13 passagem direita,
    ///     14 OK, 15 NOK, 16 password alterada)
    /// Nas propriedades, bool é 1/0, PassMode o seu número e decimal com ponto.
    /// </summary>
    public class T1000
    {
        public int PortNo = 0;
        public String LastError = "";
        /// <summary>
        /// Milliseconds that GetProperties waits for a reply.
        /// </summary>
        public int nTempoResposta = 1000;

        public event NuxIO.ValueEnteredEventHandler ValueEnteredEvent;

        private Socket m_clientSocket = null;
        /// <summary>
        /// One properties object per sender address text, created on the first PR reply from that
        /// address.
        /// </summary>
        private Dictionary<string, T1000Properties> _hPropriedades = new Dictionary<string, T1000Properties>();
        /// <summary>
        /// Addresses whose PR reply has arrived since GetProperties last cleared them; this set
        /// also serves as the lock and monitor shared by GetProperties and the receiver thread.
        /// </summary>
        private HashSet<string> _hRespostas = new HashSet<string>();

        public int Open()
        {
            try
            {
                m_clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                foreach (IPAddress address in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        m_clientSocket.Bind(new IPEndPoint(address, PortNo));
                        break;
                    }
                }
                // An unbound socket means no IPv4 address was found; the exception takes the
                // cleanup path below, and Open returns 0.
                if (!m_clientSocket.IsBound)
                    throw new SocketException((int)SocketError.AddressNotAvailable);
                // The thread gets the socket as an argument and keeps its own reference; after
                // Close, receiving fails and the thread ends on ObjectDisposedException.
                Thread thread = new Thread(Receber);
                thread.IsBackground = true;
                thread.Start(m_clientSocket);
                return 1;
            }
            catch (Exception exception)
            {
                if (m_clientSocket != null)
                    m_clientSocket.Close();
                m_clientSocket = null;
                LastError = exception.Message;
                return 0;
            }
        }

        public void Close()
        {
            if (m_clientSocket != null)
                m_clientSocket.Close();
            m_clientSocket = null;
        }

        public void LeftPassage(string strDestinationAddress, int nPasses, string strLCDText)
        {
            Enviar(strDestinationAddress, "LP|" + nPasses + "|" + strLCDText);
        }

        public void RightPassage(string strDestinationAddress, int nPasses, string strLCDText)
        {
            Enviar(strDestinationAddress, "RP|" + nPasses + "|" + strLCDText);
        }

        public void SetTemporaryLCDText(string strDestinationAddress, int nLine, string strText)
        {
            Enviar(strDestinationAddress, "LT|" + nLine + "|" + strText);
        }

        public void ArmUp(string strDestinationAddress)
        {
            Enviar(strDestinationAddress, "AU");
        }

        public void ArmDown(string strDestinationAddress)
        {
            Enviar(strDestinationAddress, "AD");
        }

        public void SetProperties(string strDestinationAddress, T1000Properties properties)
        {
            // Builds 'SP' followed by one '|name=value' pair per public field, with pairs such as
            // '|LeftPassMode=3', '|LeftCounterActive=1' or '|BlockTime=2.5'.
            StringBuilder sb = new StringBuilder("SP");
            foreach (FieldInfo field in typeof(T1000Properties).GetFields())
            {
                object value = field.GetValue(properties);
                if (value is bool)
                    value = (bool)value ? 1 : 0;
                else if (value is PassMode)
                    value = (int)value;
                sb.Append("|" + field.Name + "=" + Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            Enviar(strDestinationAddress, sb.ToString());
        }

        /// <summary>
        /// Pede as propriedades ao torniquete; o objeto de cada endereço é atualizado no lugar.
        /// Devolve null quando o torniquete não responde.
        /// </summary>
        public T1000Properties GetProperties(string strDestinationAddress)
        {
            // Sending while holding the lock means the reply cannot be recorded between clearing
            // the flag and waiting, because GuardarPropriedades needs this same lock; Monitor.Wait
            // releases the lock so that it can run.
            lock (_hRespostas)
            {
                _hRespostas.Remove(strDestinationAddress);
                if (!Enviar(strDestinationAddress, "GP"))
                    return null;
                DateTime dtLimite = DateTime.Now.AddMilliseconds(nTempoResposta);
                // The key is the sender address as IPAddress.ToString prints it, so
                // strDestinationAddress must be written in that form to match. Math.Max keeps the
                // timeout from going negative, which Monitor.Wait rejects.
                while (!_hRespostas.Contains(strDestinationAddress) && DateTime.Now < dtLimite)
                    Monitor.Wait(_hRespostas, Math.Max(0, (int)(dtLimite - DateTime.Now).TotalMilliseconds));
                if (!_hRespostas.Contains(strDestinationAddress))
                    return null;
                return _hPropriedades[strDestinationAddress];
            }
        }

        /// <summary>
        /// Returns false, recording LastError where an exception occurred, when the socket is not
        /// open or the address parse or send fails; characters outside ASCII are sent as '?'.
        /// </summary>
        private bool Enviar(string strDestinationAddress, string strMensagem)
        {
            try
            {
                if (m_clientSocket == null)
                    return false;
                m_clientSocket.SendTo(Encoding.ASCII.GetBytes(strMensagem), new IPEndPoint(IPAddress.Parse(strDestinationAddress), PortNo));
                return true;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Runs on the background thread from Open until the socket is disposed. A SocketException
        /// from a receive is skipped, and a malformed message or a throwing handler only sets
        /// LastError, so the loop keeps going.
        /// </summary>
        private void Receber(object obSocket)
        {
            Socket socket = (Socket)obSocket;
            byte[] buffer = new byte[1024];
            while (true)
            {
                EndPoint epFrom = new IPEndPoint(IPAddress.Any, 0);
                string[] campos;
                string strEndereco;
                try
                {
                    int nSize = socket.ReceiveFrom(buffer, ref epFrom);
                    campos = Encoding.ASCII.GetString(buffer, 0, nSize).Split('|');
                    strEndereco = ((IPEndPoint)epFrom).Address.ToString();
                }
                catch (SocketException)
                {
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                try
                {
                    // Split always yields at least one element, so campos[0] exists even for an
                    // empty datagram.
                    if (campos[0] == "PR")
                        GuardarPropriedades(strEndereco, campos);
                    else if (campos[0] == "EV" && campos.Length > 1 && ValueEnteredEvent != null)
                    {
                        NuxIO.ValueEnteredEventArgs args = new NuxIO.ValueEnteredEventArgs();
                        args.strData = string.Join("|", campos);
                        args.IPAddress = strEndereco;
                        // 'EV|12|x' gives Type 12 and Value 'x'; a type that is not a number
                        // throws, and the message is dropped.
                        args.Type = Convert.ToInt32(campos[1]);
                        args.Value = campos.Length > 2 ? campos[2] : "";
                        ValueEnteredEvent(this, args);
                    }
                }
                catch (Exception ex)
                {
                    LastError = ex.Message;
                }
            }
        }

        /// <summary>
        /// Applies each 'name=value' field to the object for this address. Fields without '=', with
        /// an empty name, or whose name is not a public field are skipped. For example,
        /// 'PassTimeout=15' sets 15 and 'RightCounterActive=0' sets false. If a value fails to
        /// convert, the fields before it keep their new values, the flag is not set, and
        /// GetProperties times out with null.
        /// </summary>
        private void GuardarPropriedades(string strEndereco, string[] campos)
        {
            lock (_hRespostas)
            {
                T1000Properties properties;
                if (!_hPropriedades.TryGetValue(strEndereco, out properties))
                    _hPropriedades[strEndereco] = properties = new T1000Properties();
                for (int i = 1; i < campos.Length; i++)
                {
                    int n = campos[i].IndexOf('=');
                    FieldInfo field = n > 0 ? typeof(T1000Properties).GetField(campos[i].Substring(0, n)) : null;
                    if (field == null)
                        continue;
                    string strValor = campos[i].Substring(n + 1);
                    if (field.FieldType == typeof(bool))
                        field.SetValue(properties, strValor == "1");
                    else if (field.FieldType == typeof(PassMode))
                        field.SetValue(properties, (PassMode)Convert.ToInt32(strValor));
                    else
                        field.SetValue(properties, Convert.ChangeType(strValor, field.FieldType, CultureInfo.InvariantCulture));
                }
                _hRespostas.Add(strEndereco);
                // Wakes every waiting GetProperties call; each one rechecks whether its own
                // address has arrived.
                Monitor.PulseAll(_hRespostas);
            }
        }
    }
}
