// Stand-in for the WG3000 (S-IO II) controller maker's SDK, namespace WG3000_COMM.Core: only the members
// that SmartTicketLibrary.ATermSIOII calls, doing their work over UDP with a controller at IP:PORT.
// Text messages, fields separated by '|', each request answered by one datagram:
//   SN|TIME|yyyy-MM-dd HH:mm:ss          -> SN|OK
//   SN|CONFIG|door:control:delay|...     -> SN|OK        (only the doors given change)
//   SN|TIMESEG|hex                       -> SN|OK
//   SN|OPEN|door                         -> SN|OK        (remote open)
//   SN|GETCONFIG                         -> SN|CONFIG|door:control:delay|...   (doors 1-4)
//   SN|RUNINFO                           -> SN|RUNINFO|doors open as 4 digits 0/1
//   0|SEARCH                             -> SN|FOUND|ip|mask|gateway|port|mac|pcip   (one per controller)
//   SN|NETCONFIG|mac|ip|mask|gateway|port|pcip -> SN|OK
// Search and network settings go to the search address (WG3000_SEARCH, this machine by default) at port 60000.
// The controllers send each swipe to the watching service (port WG3000_WATCH, 61005 by default):
//   SWIPE|SN|reason|card|door
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace WG3000_COMM.Core
{
    public delegate void OnEventHandler(string message);

    public class wgMjController : IDisposable
    {
        public int ControllerSN;
        public string IP = "";
        public int PORT = 60000;
        public wgMjControllerRunInformation RunInfo = new wgMjControllerRunInformation();

        public int AdjustTimeIP(DateTime dt)
        {
            return Ok(Pedir("TIME|" + dt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
        }

        public int UpdateConfigureIP(wgMjControllerConfigure configure)
        {
            return Ok(Pedir("CONFIG" + configure.Texto()));
        }

        public int UpdateControlTimeSegListIP(byte[] timeSegList)
        {
            return Ok(Pedir("TIMESEG|" + BitConverter.ToString(timeSegList).Replace("-", "")));
        }

        public int RemoteOpenDoorIP(int door)
        {
            return Ok(Pedir("OPEN|" + door));
        }

        public int GetConfigureIP(ref wgMjControllerConfigure configure)
        {
            string[] resposta = Pedir("GETCONFIG");
            if (resposta == null || resposta[1] != "CONFIG")
                return -1;
            configure = new wgMjControllerConfigure();
            configure.Ler(resposta.Skip(2));
            return 1;
        }

        public int GetMjControllerRunInformationIP()
        {
            string[] resposta = Pedir("RUNINFO");
            if (resposta == null || resposta[1] != "RUNINFO")
                return -1;
            RunInfo = new wgMjControllerRunInformation();
            RunInfo.Portas = resposta[2];
            return 1;
        }

        public void SearchControlers(ref ArrayList results)
        {
            results = new ArrayList();
            using (UdpClient udp = new UdpClient(0))
            {
                udp.Client.ReceiveTimeout = 1000;
                byte[] pedido = Encoding.ASCII.GetBytes("0|SEARCH");
                udp.Send(pedido, pedido.Length, new IPEndPoint(EnderecoPesquisa(), 60000));
                try
                {
                    while (true)
                    {
                        IPEndPoint remoto = null;
                        string[] campos = Encoding.ASCII.GetString(udp.Receive(ref remoto)).Split('|');
                        if (campos.Length < 8 || campos[1] != "FOUND")
                            continue;
                        wgMjControllerConfigure configure = new wgMjControllerConfigure();
                        configure.controllerSN = Convert.ToInt32(campos[0]);
                        configure.ip = IPAddress.Parse(campos[2]);
                        configure.mask = IPAddress.Parse(campos[3]);
                        configure.gateway = IPAddress.Parse(campos[4]);
                        configure.port = Convert.ToInt32(campos[5]);
                        configure.MACAddr = campos[6];
                        configure.pcIPAddr = campos[7];
                        results.Add(configure);
                    }
                }
                catch (SocketException)
                {
                }
            }
        }

        public int NetIPConfigure(string sn, string mac, string ip, string mask, string gateway, string port, string pcIP)
        {
            ControllerSN = Convert.ToInt32(sn);
            IP = EnderecoPesquisa().ToString();
            PORT = 60000;
            return Ok(Pedir(string.Join("|", "NETCONFIG", mac, ip, mask, gateway, port, pcIP)));
        }

        public void Dispose()
        {
        }

        private static IPAddress EnderecoPesquisa()
        {
            return IPAddress.Parse(Environment.GetEnvironmentVariable("WG3000_SEARCH") ?? IPAddress.Loopback.ToString());
        }

        private static int Ok(string[] resposta)
        {
            return resposta != null && resposta[1] == "OK" ? 1 : -1;
        }

        private string[] Pedir(string strPedido)
        {
            try
            {
                using (UdpClient udp = new UdpClient(0))
                {
                    udp.Client.ReceiveTimeout = 1000;
                    byte[] pedido = Encoding.ASCII.GetBytes(ControllerSN + "|" + strPedido);
                    udp.Send(pedido, pedido.Length, new IPEndPoint(IPAddress.Parse(IP), PORT));
                    IPEndPoint remoto = null;
                    string[] campos = Encoding.ASCII.GetString(udp.Receive(ref remoto)).Split('|');
                    return campos.Length > 1 && campos[0] == ControllerSN.ToString() ? campos : null;
                }
            }
            catch (SocketException)
            {
                return null;
            }
        }
    }

    public class wgMjControllerRunInformation
    {
        internal string Portas = "0000";

        public bool IsOpen(int door)
        {
            return door >= 1 && door <= Portas.Length && Portas[door - 1] == '1';
        }
    }

    public class wgMjControllerConfigure
    {
        public int controllerSN;
        public IPAddress ip = IPAddress.None;
        public IPAddress mask = IPAddress.None;
        public IPAddress gateway = IPAddress.None;
        public int port;
        public string MACAddr = "";
        public string pcIPAddr = "";

        private SortedDictionary<int, int> _controlo = new SortedDictionary<int, int>();
        private SortedDictionary<int, int> _atraso = new SortedDictionary<int, int>();

        public void DoorControlSet(int door, Int16 control)
        {
            _controlo[door] = control;
        }

        public void DoorDelaySet(int door, int delay)
        {
            _atraso[door] = delay;
        }

        public int DoorControlGet(int door)
        {
            int control;
            return _controlo.TryGetValue(door, out control) ? control : 0;
        }

        internal string Texto()
        {
            StringBuilder sb = new StringBuilder();
            foreach (int door in _controlo.Keys.Union(_atraso.Keys))
                sb.Append("|" + door + ":" + (_controlo.ContainsKey(door) ? _controlo[door].ToString() : "") + ":" + (_atraso.ContainsKey(door) ? _atraso[door].ToString() : ""));
            return sb.ToString();
        }

        internal void Ler(IEnumerable<string> portas)
        {
            foreach (string porta in portas)
            {
                string[] p = porta.Split(':');
                _controlo[Convert.ToInt32(p[0])] = Convert.ToInt32(p[1]);
                _atraso[Convert.ToInt32(p[0])] = Convert.ToInt32(p[2]);
            }
        }
    }

    public class wgMjControllerTimeSegList
    {
        public byte[] ToByte()
        {
            return new byte[0];
        }
    }

    public class wgMjControllerSwipeRecord
    {
        public int ControllerSN;
        public int ReasonNo;
        public long CardID;
        public int DoorNo;

        public wgMjControllerSwipeRecord(string message)
        {
            string[] campos = (message ?? "").Split('|');
            if (campos.Length < 5 || campos[0] != "SWIPE")
                return;
            int.TryParse(campos[1], out ControllerSN);
            int.TryParse(campos[2], out ReasonNo);
            long.TryParse(campos[3], out CardID);
            int.TryParse(campos[4], out DoorNo);
        }
    }

    public class wgWatchingService : IDisposable
    {
        public event OnEventHandler EventHandler;

        private UdpClient _udp;
        private Dictionary<int, wgMjController> _controllers;

        /// <summary>The controllers watched; listening starts when it is set and stops when it is null.</summary>
        public Dictionary<int, wgMjController> WatchingController
        {
            get { return _controllers; }
            set
            {
                _controllers = value;
                if (value != null && _udp == null)
                {
                    _udp = new UdpClient(new IPEndPoint(IPAddress.Any, Convert.ToInt32(Environment.GetEnvironmentVariable("WG3000_WATCH") ?? "61005")));
                    Thread thread = new Thread(Escutar);
                    thread.IsBackground = true;
                    thread.Start(_udp);
                }
            }
        }

        public void StopWatch()
        {
            if (_udp != null)
                _udp.Close();
            _udp = null;
        }

        public void Dispose()
        {
            StopWatch();
        }

        private void Escutar(object obUdp)
        {
            UdpClient udp = (UdpClient)obUdp;
            while (true)
            {
                string message;
                try
                {
                    IPEndPoint remoto = null;
                    message = Encoding.ASCII.GetString(udp.Receive(ref remoto));
                }
                catch (Exception)
                {
                    if (udp.Client == null)
                        return;
                    continue;
                }
                if (EventHandler != null && _controllers != null)
                    EventHandler(message);
            }
        }
    }
}
