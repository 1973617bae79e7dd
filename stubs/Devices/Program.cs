// Stand-in for the devices this machine lacks: NuxIO / NuxVirtual boards, T1000 turnstiles and WG3000 (S-IO II)
// controllers, each bound to its own loopback address and answering the drivers' UDP messages
// (NuxIOAPI.NuxIO, TurnStileAPI.T1000, the stubs/WG3000_COMM library). It prints what each device is told.
//   dotnet Devices.dll [--server 127.0.0.1] [--nuxio 5000] [--t1000 5001] [--watch 61005] [--control PORT]
//                      [--device MODEL=ADDRESS[:SERIAL] ...]        (default: the terminals of demo.sql)
// Commands, one a line, typed here or sent to the control port (TCP on 127.0.0.1, each answer ends with "."):
//   code ADDRESS CODE [TYPE]  present a code: NuxIO type 1 access / 2 ticket (default 2); T1000 8 reader S1 /
//                             9 reader S2 (default 8); S-IO II the door (default 1), sent as a swipe record
//   left ADDRESS | right ADDRESS | timeout ADDRESS    T1000 pass events 12 / 13 / 10
//   button ADDRESS TYPE       a NuxVirtual's buttons: 4 free passage, 5 right -> left, 6 left -> right
//   state [ADDRESS]           each device's state
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DevicesStandIn;

static class Program
{
    public static IPAddress Server = IPAddress.Loopback;
    public static int NuxPort = 5000, T1000Port = 5001, WatchPort = 61005;
    static readonly List<Device> Devices = new();

    static void Main(string[] args)
    {
        var specs = new List<string>();
        int control = 0;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--server": Server = IPAddress.Parse(args[i + 1]); break;
                case "--nuxio": NuxPort = int.Parse(args[i + 1]); break;
                case "--t1000": T1000Port = int.Parse(args[i + 1]); break;
                case "--watch": WatchPort = int.Parse(args[i + 1]); break;
                case "--control": control = int.Parse(args[i + 1]); break;
                case "--device": specs.Add(args[i + 1]); break;
            }
        }
        if (specs.Count == 0)
            specs.AddRange(new[] { "NuxIO=127.0.0.2", "NuxVirtual=127.0.0.3", "T1000=127.0.0.4", "S-IO II=127.0.0.5:223000001" });
        foreach (string spec in specs)
        {
            string[] p = spec.Split('=', ':');
            Device device = p[0] switch
            {
                "NuxIO" or "NuxVirtual" => new NuxBoard(p[0], p[1]),
                "T1000" => new Turnstile(p[1]),
                _ => new Controller(p[1], p[2]),
            };
            Devices.Add(device);
            Console.WriteLine($"{device.Model} on {device.Address}");
        }
        var search = Devices.OfType<Controller>().ToList();
        if (search.Count > 0)
            Controller.StartSearchResponder(search);
        if (control > 0)
            new Thread(() => Control(control)) { IsBackground = true }.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
            Console.Write(Command(line));
        if (control > 0)
            Thread.Sleep(Timeout.Infinite);
    }

    static void Control(int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        while (true)
        {
            using TcpClient client = listener.AcceptTcpClient();
            using var reader = new StreamReader(client.GetStream());
            using var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
            string line;
            while ((line = reader.ReadLine()) != null)
                writer.Write(Command(line) + ".\n");
        }
    }

    public static void Log(string text)
    {
        Console.WriteLine(text);
    }

    static string Command(string line)
    {
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
            return "";
        Device device = w.Length > 1 ? Devices.FirstOrDefault(d => d.Address.ToString() == w[1]) : null;
        try
        {
            switch (w[0])
            {
                case "state":
                    return string.Concat(Devices.Where(d => device == null || d == device).Select(d => d.State() + "\n"));
                case "code" when device != null && w.Length > 2:
                    device.Code(w[2], w.Length > 3 ? int.Parse(w[3]) : 0);
                    return "";
                case "left" or "right" or "timeout" when device is Turnstile t:
                    t.Event(w[0] == "left" ? 12 : w[0] == "right" ? 13 : 10, "");
                    return "";
                case "button" when device is NuxBoard b && w.Length > 2:
                    b.Send(int.Parse(w[2]), "");
                    return "";
            }
        }
        catch (Exception ex)
        {
            return ex.Message + "\n";
        }
        return "commands: code ADDRESS CODE [TYPE] | left|right|timeout ADDRESS | button ADDRESS 4|5|6 | state [ADDRESS]\n";
    }
}

abstract class Device
{
    public string Model;
    public IPAddress Address;
    protected UdpClient Udp;

    protected Device(string model, string address, int port)
    {
        Model = model;
        Address = IPAddress.Parse(address);
        Udp = new UdpClient(new IPEndPoint(Address, port));
        new Thread(Listen) { IsBackground = true }.Start();
    }

    void Listen()
    {
        while (true)
        {
            IPEndPoint from = null;
            byte[] message;
            try
            {
                message = Udp.Receive(ref from);
            }
            catch (SocketException)
            {
                continue;
            }
            lock (this)
            {
                byte[] answer = Answer(message);
                if (answer != null)
                    Udp.Send(answer, answer.Length, from);
            }
        }
    }

    protected void Told(string what)
    {
        Program.Log($"{Address} {Model}: {what}");
    }

    protected abstract byte[] Answer(byte[] message);
    public abstract void Code(string code, int type);
    public abstract string State();
}

/// <summary>NuxIO / NuxVirtual: A|D R|O n switches relay or output n and confirms with a fourth byte '1'; L R|O|I n answers its state.</summary>
class NuxBoard : Device
{
    readonly bool[] _relays = new bool[10], _outputs = new bool[10], _inputs = new bool[10];

    public NuxBoard(string model, string address) : base(model, address, Program.NuxPort) { }

    protected override byte[] Answer(byte[] m)
    {
        if (m.Length < 3 || m[2] < '0' || m[2] > '9')
            return null;
        int n = m[2] - '0';
        bool[] bank = m[1] == 'R' ? _relays : m[1] == 'O' ? _outputs : m[1] == 'I' ? _inputs : null;
        if (bank == null)
            return null;
        if (m[0] == 'A' || m[0] == 'D')
        {
            bank[n] = m[0] == 'A';
            Told($"{(m[1] == 'R' ? "relay" : "output")} {n} {(bank[n] ? "on" : "off")}");
            return new[] { m[0], m[1], m[2], (byte)'1' };
        }
        return m[0] == 'L' ? new[] { m[0], m[1], m[2], (byte)(bank[n] ? '1' : '0') } : null;
    }

    public override void Code(string code, int type)
    {
        Send(type == 0 ? 2 : type, code);
    }

    public void Send(int type, string value)
    {
        byte[] message = Encoding.UTF8.GetBytes("*Nux*IO*" + type + value);
        Udp.Send(message, message.Length, new IPEndPoint(Program.Server, Program.NuxPort));
    }

    public override string State()
    {
        return $"{Address} {Model}: relays {On(_relays)} outputs {On(_outputs)}";
    }

    static string On(bool[] bank) => $"1={(bank[1] ? "on" : "off")} 2={(bank[2] ? "on" : "off")}";
}

/// <summary>T1000 turnstile, in the message format of TurnStileAPI.T1000.</summary>
class Turnstile : Device
{
    readonly Dictionary<string, string> _properties = new()
    {
        ["FirmwareVersion"] = "T1000 stand-in 1.0", ["LeftPassMode"] = "3", ["RightPassMode"] = "3",
        ["LeftCounterActive"] = "1", ["RightCounterActive"] = "1", ["LeftProgramableCounter"] = "0", ["RightProgramableCounter"] = "0",
        ["StaticCounterLeft"] = "0", ["StaticCounterRight"] = "0", ["LeftPassMessageActive"] = "1", ["RightPassMessageActive"] = "1",
        ["PassTimeout"] = "10", ["AlarmTimeout"] = "5", ["BlockTime"] = "2", ["LCDLine1"] = "Bem-vindo", ["LCDLine2"] = "",
    };
    string _lcd = "", _arm = "up", _open = "";

    public Turnstile(string address) : base("T1000", address, Program.T1000Port) { }

    protected override byte[] Answer(byte[] message)
    {
        string[] f = Encoding.ASCII.GetString(message).Split('|');
        switch (f[0])
        {
            case "GP":
                return Encoding.ASCII.GetBytes("PR|" + string.Join("|", _properties.Select(p => p.Key + "=" + p.Value)));
            case "SP":
                foreach (string kv in f.Skip(1))
                    if (kv.Contains('='))
                        _properties[kv.Substring(0, kv.IndexOf('='))] = kv.Substring(kv.IndexOf('=') + 1);
                Told($"properties set: left mode {_properties["LeftPassMode"]}, right mode {_properties["RightPassMode"]}");
                return Encoding.ASCII.GetBytes("EV|14|");
            case "LP" or "RP" when f.Length > 2:
                _open = (f[0] == "LP" ? "left" : "right") + " x" + f[1];
                _lcd = f[2];
                Told($"{_open} passage open, LCD \"{_lcd.TrimEnd()}\"");
                return null;
            case "LT" when f.Length > 2:
                _lcd = f[2];
                Told($"LCD line {f[1]} \"{_lcd.TrimEnd()}\"");
                return null;
            case "AU" or "AD":
                _arm = f[0] == "AU" ? "up" : "down";
                Told("arm " + _arm);
                return null;
        }
        return null;
    }

    public override void Code(string code, int type)
    {
        Event(type == 0 ? 8 : type, code);
    }

    public void Event(int type, string value)
    {
        lock (this)
        {
            if (type == 12 || type == 13)
            {
                string counter = type == 12 ? "StaticCounterLeft" : "StaticCounterRight";
                _properties[counter] = (int.Parse(_properties[counter]) + 1).ToString();
                _open = "";
            }
            if (type == 10)
                _open = "";
        }
        byte[] message = Encoding.ASCII.GetBytes($"EV|{type}|{value}");
        Udp.Send(message, message.Length, new IPEndPoint(Program.Server, Program.T1000Port));
    }

    public override string State()
    {
        return $"{Address} T1000: left mode {_properties["LeftPassMode"]} right mode {_properties["RightPassMode"]} open \"{_open}\" arm {_arm} LCD \"{_lcd.TrimEnd()}\" passes {_properties["StaticCounterLeft"]}/{_properties["StaticCounterRight"]}";
    }
}

/// <summary>WG3000 (S-IO II) controller, in the format of the stubs/WG3000_COMM library.</summary>
class Controller : Device
{
    static readonly string[] Modes = { "not controlled", "open", "closed", "online" };
    readonly string _sn;
    readonly int[] _control = { 0, 3, 3, 3, 3 }, _delay = { 0, 3, 3, 3, 3 };
    string _time = "", _mac = "00-57-47-30-00-01", _mask = "255.0.0.0", _gateway = "0.0.0.0", _pcIP = "";

    public Controller(string address, string sn) : base("S-IO II", address, 60000)
    {
        _sn = sn;
    }

    public static void StartSearchResponder(List<Controller> controllers)
    {
        var udp = new UdpClient(new IPEndPoint(IPAddress.Parse(Environment.GetEnvironmentVariable("WG3000_SEARCH") ?? "127.0.0.1"), 60000));
        new Thread(() =>
        {
            while (true)
            {
                IPEndPoint from = null;
                byte[] message = udp.Receive(ref from);
                string[] f = Encoding.ASCII.GetString(message).Split('|');
                foreach (Controller c in controllers)
                {
                    byte[] answer = null;
                    lock (c)
                    {
                        if (f.Length > 1 && f[1] == "SEARCH")
                            answer = Encoding.ASCII.GetBytes($"{c._sn}|FOUND|{c.Address}|{c._mask}|{c._gateway}|60000|{c._mac}|{c._pcIP}");
                        else if (f[0] == c._sn)
                            answer = c.Answer(message);
                    }
                    if (answer != null)
                        udp.Send(answer, answer.Length, from);
                }
            }
        }) { IsBackground = true }.Start();
    }

    protected override byte[] Answer(byte[] message)
    {
        string[] f = Encoding.ASCII.GetString(message).Split('|');
        if (f.Length < 2 || f[0] != _sn)
            return null;
        string answer = "OK";
        switch (f[1])
        {
            case "TIME":
                _time = f[2];
                Told("time set to " + _time);
                break;
            case "CONFIG":
                foreach (string door in f.Skip(2))
                {
                    string[] d = door.Split(':');
                    int n = int.Parse(d[0]);
                    if (d[1] != "") _control[n] = int.Parse(d[1]);
                    if (d[2] != "") _delay[n] = int.Parse(d[2]);
                    Told($"door {n} {Modes[_control[n]]}, delay {_delay[n]} s");
                }
                break;
            case "TIMESEG":
                break;
            case "OPEN":
                Told($"door {f[2]} opened remotely");
                break;
            case "GETCONFIG":
                answer = "CONFIG|" + string.Join("|", Enumerable.Range(1, 4).Select(n => $"{n}:{_control[n]}:{_delay[n]}"));
                break;
            case "RUNINFO":
                answer = "RUNINFO|" + string.Concat(Enumerable.Range(1, 4).Select(n => _control[n] == 1 ? "1" : "0"));
                break;
            case "NETCONFIG":
                (_mac, _mask, _gateway, _pcIP) = (f[2], f[4], f[5], f[7]);
                Told($"network settings: ip {f[3]} mask {_mask} gateway {_gateway} port {f[6]} server {_pcIP}");
                break;
            default:
                return null;
        }
        return Encoding.ASCII.GetBytes(_sn + "|" + answer);
    }

    public override void Code(string code, int type)
    {
        byte[] message = Encoding.ASCII.GetBytes($"SWIPE|{_sn}|6|{code}|{(type == 0 ? 1 : type)}");
        Udp.Send(message, message.Length, new IPEndPoint(Program.Server, Program.WatchPort));
    }

    public override string State()
    {
        return $"{Address} S-IO II {_sn}: " + string.Join(", ", Enumerable.Range(1, 2).Select(n => $"door {n} {Modes[_control[n]]}"));
    }
}
