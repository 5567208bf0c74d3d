// Stand-in for the access controller hardware (not served here): a TCP server on a loopback address (127.0.0.1 by default) that answers the app's 48-byte frames from its JSON state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ControllerSubModule.Device;

namespace ControllerDevice
{
    public class DeviceOptions
    {
        /// <summary>0 = a free port.</summary>
        public int Port { get; set; } = 2777;
        /// <summary>The loopback address listened on (a controller has its own IP on the network).</summary>
        public string Address { get; set; } = "127.0.0.1";
        public uint SerialNumber { get; set; } = 100001;
        /// <summary>Null = state kept in memory only.</summary>
        public string StateFile { get; set; }
        /// <summary>A preset AP password (LOGIN then needs it).</summary>
        public string Password { get; set; }
        /// <summary>One line per frame handled; null = quiet.</summary>
        public TextWriter Log { get; set; }
        public TimeSpan CardReadTimeout { get; set; } = TimeSpan.FromSeconds(14);
    }

    /// <summary>001's ControllerEventType values that the device logs.</summary>
    public static class EventTypes
    {
        public const int CardEntryGranted = 1, UserRightExpired = 5, DeniedBySchedule = 6, UnknownKeyId = 7,
            OneEntryByApp = 8, FreeEntryModeByApp = 9, BlockEntryModeByApp = 10, UserSynchronization = 17,
            ScheduleSynchronization = 18, TimeSet = 19, MasterCardCreated = 20, EnableStandardMode = 21,
            EnableProtectedMode = 22;

        public static string Name(int type) => type switch
        {
            1 => "granted", 5 => "expired or blocked", 6 => "denied by schedule", 7 => "unknown key",
            8 => "one entry by app", 9 => "free entry mode", 10 => "blocked entry mode", 17 => "users synced",
            18 => "schedules synced", 19 => "time set", 20 => "master card set", 21 => "standard mode",
            22 => "protected mode", _ => "event " + type,
        };
    }

    public class Device : IDisposable
    {
        const int FrameSize = 48;
        const int MaxUsers = 10000;
        const int MaxEvents = 100000;

        readonly DeviceOptions _options;
        readonly TextWriter _log;
        readonly object _sync = new object();
        readonly List<Connection> _connections = new List<Connection>();
        readonly List<TaskCompletionSource<byte[]>> _cardReads = new List<TaskCompletionSource<byte[]>>();
        DeviceState _state;
        TcpListener _listener;
        CancellationTokenSource _cts;
        int _connectionCount;

        public Device(DeviceOptions options)
        {
            _options = options ?? new DeviceOptions();
            _log = _options.Log == null ? null : TextWriter.Synchronized(_options.Log);
            _state = DeviceState.Load(_options.StateFile);
            if (string.IsNullOrEmpty(_state.ApSsid))
                _state.ApSsid = DefaultApSsid;
            if (!string.IsNullOrEmpty(_options.Password))
                _state.ApPassword = _options.Password;
        }

        public Device(int port, uint serialNumber, string stateFile)
            : this(new DeviceOptions { Port = port, SerialNumber = serialNumber, StateFile = stateFile })
        {
        }

        public uint SerialNumber => _options.SerialNumber;
        public string StateFile => _options.StateFile;
        /// <summary>The port listened on, known after Start.</summary>
        public int Port { get; private set; }
        /// <summary>A copy of the current state.</summary>
        public DeviceState State { get { lock (_sync) return _state.Clone(); } }
        public int OpenStreams { get { lock (_connections) return _connections.Count(c => c.Streaming); } }
        public int WaitingCardReads { get { lock (_cardReads) return _cardReads.Count; } }

        string DefaultApSsid => ("LR-" + SerialNumber).Substring(0, Math.Min(15, ("LR-" + SerialNumber).Length));

        /// <summary>Changes the state (e.g. seeds users in a test) and saves it.</summary>
        public void Update(Action<DeviceState> change)
        {
            lock (_sync)
            {
                change(_state);
                Save();
            }
        }

        public void Start()
        {
            _cts = new CancellationTokenSource();
            _listener = new TcpListener(IPAddress.Parse(_options.Address), _options.Port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            lock (_sync)
            {
                _state.Network.Port = Port;
                Save();
            }
            Log($"controller {SerialNumber} listening on {_options.Address}:{Port}, state {StateFile ?? "(memory)"}, AP {_state.ApSsid}" +
                (string.IsNullOrEmpty(_state.ApPassword) ? " (no password)" : " (password set)"));
            _ = AcceptLoop(_cts.Token);
        }

        public void Stop()
        {
            if (_cts == null)
                return;
            _cts.Cancel();
            _listener.Stop();
            DropConnections();
            _cts = null;
        }

        public void Dispose() => Stop();

        /// <summary>A card number typed at the console: decimal, or hex with 0x.</summary>
        public (int EventType, int UserId) PresentCard(string number)
        {
            number = number.Trim();
            var card = number.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? uint.Parse(number.Substring(2), NumberStyles.HexNumber)
                : uint.Parse(number, CultureInfo.InvariantCulture);
            return PresentCard(card);
        }

        /// <summary>
        /// A card held to the reader: checked against the users' keys, active flag, expiry and schedule,
        /// logged, pushed to open online streams, and handed to a waiting GET_CARD_NUMBER.
        /// </summary>
        public (int EventType, int UserId) PresentCard(uint card)
        {
            var key = Be.CardKey(card);
            var hex = Convert.ToHexString(key);
            int type, userId;
            lock (_sync)
            {
                var user = _state.Users.FirstOrDefault(u => u.Keys.Any(k => string.Equals(k, hex, StringComparison.OrdinalIgnoreCase)));
                userId = user?.Id ?? 0;
                var now = Now;
                if (user == null)
                    type = EventTypes.UnknownKeyId;
                else if (!user.Active || (user.Expiry != 0 && user.Expiry < now))
                    type = EventTypes.UserRightExpired;
                else if (user.ScheduleId != 0 && !(_state.Schedules.FirstOrDefault(s => s.Id == user.ScheduleId)?.Allows(LocalTime) ?? false))
                    type = EventTypes.DeniedBySchedule;
                else
                    type = EventTypes.CardEntryGranted;
                if (user != null)
                    user.LastEvent = (byte)type;
                Log($"card {card} (key {hex}): {EventTypes.Name(type)}, user {userId}" + (WaitingCardReads > 0 ? ", answers the waiting card read" : ""));
                AddEvent(type, userId);
            }

            List<TaskCompletionSource<byte[]>> reads;
            lock (_cardReads)
            {
                reads = _cardReads.ToList();
                _cardReads.Clear();
            }
            foreach (var r in reads)
                r.TrySetResult(key);
            return (type, userId);
        }

        /// <summary>
        /// The clock is the host's UTC clock plus the offset that SET_TIME stores; the NTP host and
        /// interval are only stored and reported, and no NTP sync is made here.
        /// </summary>
        uint Now => (uint)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() + _state.ClockOffsetSeconds);
        DateTime LocalTime => DateTimeOffset.FromUnixTimeSeconds(Now).UtcDateTime.AddHours(_state.Gmt);

        /// <summary>Logs an event (caller holds _sync) and pushes it to every open online stream.</summary>
        void AddEvent(int type, int source)
        {
            var e = new EventRecord { Time = Now, Type = type, Source = source };
            _state.Events.Add(e);
            if (_state.Events.Count > MaxEvents)
                _state.Events.RemoveAt(0);
            Save();
            List<Connection> streams;
            lock (_connections)
                streams = _connections.Where(c => c.Streaming).ToList();
            foreach (var c in streams)
            {
                var data = new byte[32];
                e.Write(data, 0);
                try
                {
                    Write(c, Frame(ControllerCommands.ONLINE_MESSAGE, c.LastSender, 0, 0, data));
                    Log($"#{c.Id} -> ONLINE_MESSAGE push: {EventTypes.Name(type)}, user {source}");
                }
                catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException)
                {
                    c.Streaming = false;
                }
            }
        }

        void Save() => _state.Save(_options.StateFile);

        void Log(string line) => _log?.WriteLine($"{DateTime.Now:HH:mm:ss} {line}");

        async Task AcceptLoop(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync(token);
                }
                catch (Exception)
                {
                    return;
                }
                var c = new Connection { Id = Interlocked.Increment(ref _connectionCount), Client = client, Stream = client.GetStream() };
                lock (_connections)
                    _connections.Add(c);
                _ = Serve(c, token);
            }
        }

        async Task Serve(Connection c, CancellationToken token)
        {
            var frame = new byte[FrameSize];
            try
            {
                while (!token.IsCancellationRequested)
                {
                    await c.Stream.ReadExactlyAsync(frame, token);
                    if (frame[0] != 0x3C || frame[1] != 0x3C || frame[2] != 0x3C || frame[47] != 0x3E)
                    {
                        Log($"#{c.Id} <- bad frame {Convert.ToHexString(frame)}: connection closed");
                        break;
                    }
                    if (!await Handle(c, (byte[])frame.Clone()))
                        break;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException
                                       || ex is OperationCanceledException || ex is EndOfStreamException)
            {
            }
            finally
            {
                lock (_connections)
                    _connections.Remove(c);
                c.Client.Close();
            }
        }

        void DropConnections()
        {
            List<Connection> all;
            lock (_connections)
                all = _connections.ToList();
            foreach (var c in all)
                c.Client.Close();
        }

        byte[] Frame(ControllerCommands command, uint recipient, byte keyIndex, byte status, byte[] data)
        {
            var f = new byte[FrameSize];
            f[0] = f[1] = f[2] = 0x3C;
            Be.Put32(f, 3, SerialNumber);
            Be.Put32(f, 7, recipient);
            Be.Put16(f, 11, (short)command);
            f[13] = keyIndex;
            f[14] = status;
            if (data != null)
                Array.Copy(data, 0, f, 15, Math.Min(32, data.Length));
            f[47] = 0x3E;
            return f;
        }

        static void Write(Connection c, byte[] frame)
        {
            lock (c.WriteLock)
                c.Stream.Write(frame, 0, frame.Length);
        }

        /// <summary>Handles one request frame; false closes the connection.</summary>
        async Task<bool> Handle(Connection c, byte[] f)
        {
            var command = (ControllerCommands)(short)Be.U16(f, 11);
            var sender = Be.U32(f, 3);
            var recipient = Be.U32(f, 7);
            var keyIndex = f[13];
            var d = f.Skip(15).Take(32).ToArray();
            c.LastSender = sender;
            var line = $"#{c.Id} <- {Name(command)} s={sender} r={recipient}" + (recipient != 0 && recipient != SerialNumber ? " (not mine: handled here)" : "");
            var replies = new List<string>();
            var keep = true;

            void Reply(byte status, byte[] data = null, ControllerCommands? as_ = null)
            {
                Write(c, Frame(as_ ?? command, sender, keyIndex, status, data));
                replies.Add($"{Name(as_ ?? command)} st={status}");
            }

            // Bulk writes: after PacketTransfer(N), N WRITE_ALL_* frames and one final ack.
            if (c.BulkExpected > 0)
            {
                if (command == ControllerCommands.WRITE_ALL_USER || command == ControllerCommands.WRITE_ALL_TIME_SCHEDULE)
                {
                    if (c.BulkCommand != null && c.BulkCommand != command)
                    {
                        c.ResetBulk();
                        Reply(1);
                        Log(line + " | mixed bulk records -> " + string.Join(", ", replies));
                        return true;
                    }
                    c.BulkCommand = command;
                    c.BulkRecords.Add(d);
                    if (c.BulkRecords.Count < c.BulkExpected)
                    {
                        Log($"{line} record {c.BulkRecords.Count}/{c.BulkExpected}");
                        return true;
                    }
                    var error = ApplyBulk(command, c.BulkRecords);
                    var n = c.BulkRecords.Count;
                    c.ResetBulk();
                    Reply(error == null ? (byte)0 : (byte)1);
                    Log($"{line} record {n}/{n} -> {replies[0]}" + (error == null ? $" ({n} records stored)" : $" ({error})"));
                    return true;
                }
                if (c.BulkRecords.Count > 0)
                {
                    var bulk = c.BulkCommand.Value;
                    c.ResetBulk();
                    Reply(1, null, bulk);
                    Log(line + " | bulk write cut short -> " + string.Join(", ", replies));
                    return true;
                }
                c.ResetBulk(); // the PacketTransfer prefix of an RS-485 relay: the command is handled here
            }

            var open = command == ControllerCommands.ECHO || command == ControllerCommands.LOGIN
                       || command == ControllerCommands.GET_485 || command == ControllerCommands.RESTORE_PASSWORD;
            if (!open && !c.Auth)
            {
                Reply(1);
                Log(line + " | not logged in -> " + replies[0]);
                return true;
            }

            string note = null;
            switch (command)
            {
                case ControllerCommands.ECHO:
                    Reply(0, SystemInfo(c));
                    break;
                case ControllerCommands.LOGIN:
                    c.Auth = PasswordMatches(d);
                    if (c.Auth)
                        Reply(0, SystemInfo(c));
                    else
                    {
                        Reply(1);
                        note = "wrong password";
                    }
                    break;
                case ControllerCommands.PacketTransfer:
                    var count = Be.U16(d, 0);
                    if (count == 0)
                        Reply(1);
                    else
                    {
                        c.BulkExpected = count;
                        Reply(0);
                        note = $"{count} frames follow";
                    }
                    break;
                case ControllerCommands.RESTART:
                    note = "restarting (no reply)";
                    keep = false;
                    // Only the open connections are dropped: the listener keeps accepting at once
                    // and the state stays as it was.
                    DropConnections();
                    break;
                case ControllerCommands.RESTORE_FACTORY_SETTINGS:
                    lock (_sync)
                    {
                        _state.Users.Clear();
                        _state.Schedules.Clear();
                        _state.Events.Clear();
                        _state.EncryptionKeys.Clear();
                        _state.MasterCard = null;
                        _state.MasterCardProtection = false;
                        if (d[0] == 1)
                        {
                            _state.Network = new NetworkBlock { Port = Port };
                            _state.Rs485 = false;
                            _state.StationSsid = _state.StationPassword = "";
                            _state.ApSsid = DefaultApSsid;
                            _state.ApPassword = "";
                        }
                        Save();
                    }
                    note = (d[0] == 1 ? "factory reset, network and AP too" : "factory reset, network kept") + " (no reply)";
                    keep = false;
                    DropConnections();
                    break;
                case ControllerCommands.RESTORE_PASSWORD:
                    Update(s => s.ApPassword = "");
                    note = "AP password cleared (no reply)";
                    break;
                case ControllerCommands.GET_SETTINGS:
                    lock (_sync)
                        Reply(0, _state.Settings.ToBytes());
                    break;
                case ControllerCommands.SET_SETTINGS:
                    Update(s => s.Settings = SettingsBlock.FromBytes(d));
                    Reply(0);
                    break;
                case ControllerCommands.GET_CIP:
                    lock (_sync)
                        Reply(0, _state.Network.ToBytes());
                    break;
                case ControllerCommands.SET_CIP:
                    var network = NetworkBlock.FromBytes(d);
                    Update(s => s.Network = network);
                    Reply(0);
                    note = (d[18] != 0 ? "restart requested; " : "") +
                           (network.Port != Port ? $"still listening on {Port} (start with --port {network.Port} to move)" : $"port {Port}");
                    break;
                case ControllerCommands.GET_MEM_INFO:
                    Reply(0, MemoryInfo());
                    break;
                case ControllerCommands.GET_485:
                    lock (_sync)
                        Reply(0, new[] { (byte)(_state.Rs485 ? 1 : 0) });
                    break;
                case ControllerCommands.SET_485:
                    Update(s => s.Rs485 = d[0] != 0);
                    Reply(0);
                    break;
                case ControllerCommands.GET_NET_STATE:
                    lock (_sync)
                        Reply(0, new[] { (byte)(!_state.ConnectionEnabled ? 0 : _state.Network.Cloud ? 2 : 1) });
                    break;
                case ControllerCommands.GET_SSID:
                    lock (_sync)
                        Reply(0, Text(_state.StationSsid, 32));
                    break;
                case ControllerCommands.SET_SSID:
                    Update(s => s.StationSsid = ReadText(d));
                    Reply(0);
                    break;
                case ControllerCommands.GET_PASS:
                    lock (_sync)
                        Reply(0, Text(_state.StationPassword, 32));
                    break;
                case ControllerCommands.SET_PASS:
                    Update(s => s.StationPassword = ReadText(d));
                    Reply(0);
                    break;
                case ControllerCommands.SET_AP_NAME:
                    var name = ReadText(d);
                    Update(s => s.ApSsid = name.Length > 15 ? name.Substring(0, 15) : name);
                    Reply(0);
                    break;
                case ControllerCommands.SET_AP_PASSWORD:
                    const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnpqrstuvwxyz23456789";
                    var password = new string(Enumerable.Range(0, 12).Select(_ => chars[RandomNumberGenerator.GetInt32(chars.Length)]).ToArray());
                    Update(s =>
                    {
                        s.ApSsid = DefaultApSsid;
                        s.ApPassword = password;
                    });
                    Reply(0, ApCredentials());
                    note = "new AP password";
                    break;
                case ControllerCommands.GET_AP_SSID_PASSWORD:
                    Reply(0, ApCredentials());
                    break;
                case ControllerCommands.WIFI_SCAN:
                    // No radio scan is made: the list is the state's VisibleNetworks, sent as one
                    // count frame and then one WIFI_LIST frame per network.
                    List<WifiNetworkEntry> networks;
                    lock (_sync)
                        networks = _state.VisibleNetworks.ToList();
                    var countData = new byte[32];
                    Be.Put16(countData, 0, networks.Count);
                    Reply(0, countData, ControllerCommands.WIFI_LIST);
                    foreach (var w in networks)
                    {
                        var data = Text(w.Ssid, 30);
                        Array.Resize(ref data, 32);
                        data[30] = (byte)(w.Secured ? 3 : 7); // raw byte 45: 7 = open
                        data[31] = (byte)(sbyte)w.Rssi;       // raw byte 46: RSSI
                        Reply(0, data, ControllerCommands.WIFI_LIST);
                    }
                    break;
                // Only the stored flag changes here; no radio or link is switched, and
                // ENABLE_CONNECTION below likewise only changes a stored flag.
                case ControllerCommands.WIFI_SWITCH:
                    Update(s => s.StationWifiOn = d[0] != 0);
                    note = $"station Wi-Fi {(d[0] != 0 ? "on" : "off")} (no reply)";
                    break;
                case ControllerCommands.ENABLE_CONNECTION:
                    Update(s => s.ConnectionEnabled = d[0] != 0);
                    note = $"connection {(d[0] != 0 ? "enabled" : "disabled")} (no reply)";
                    break;
                case ControllerCommands.GET_TIME:
                    Reply(0, TimeData());
                    break;
                case ControllerCommands.SET_TIME:
                    lock (_sync)
                    {
                        _state.Gmt = (sbyte)d[0];
                        _state.ClockOffsetSeconds = (int)Be.U32(d, 1) - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                        _state.NtpInterval = d[5];
                        _state.NtpHost = Encoding.UTF8.GetString(d, 6, 25).Split('\0')[0];
                        AddEvent(EventTypes.TimeSet, 0);
                    }
                    Reply(0);
                    break;
                case ControllerCommands.SET_LED_COLORS:
                    Update(s =>
                    {
                        s.Settings.Red = d[0];
                        s.Settings.Green = d[1];
                        s.Settings.Blue = d[2];
                        s.Settings.ColorLevel = d[3];
                        s.Settings.LedForm = d[4];
                    });
                    Reply(0);
                    break;
                case ControllerCommands.SET_APB_TIME:
                    if (d[0] > 3)
                        Reply(1);
                    else
                    {
                        Update(s =>
                        {
                            s.ApbMode = d[0];
                            s.ApbMinutes = Be.U16(d, 1);
                        });
                        Reply(0);
                    }
                    break;
                case ControllerCommands.SET_ENCRYPT_KEY:
                    Update(s => s.EncryptionKeys[keyIndex] = Convert.ToHexString(d));
                    Reply(0);
                    note = $"key {keyIndex} stored";
                    break;
                case ControllerCommands.OTA_UPDATE:
                    // Nothing is fetched from the server: an update only raises the build number
                    // of the stored firmware version (1.2.3 gives 1.2.4, and one that does not
                    // parse gives 1.0.1) and then drops the connections.
                    var server = new IPAddress(d.Take(4).ToArray()).ToString();
                    var interval = (int)Be.U32(d, 4);
                    if (d[8] == 1)
                    {
                        string version = null;
                        Update(s =>
                        {
                            s.OtaServer = server;
                            s.FirmwareVersion = version = NextVersion(s.FirmwareVersion);
                        });
                        note = $"updated from {server} to {version}, restarting (no reply)";
                        keep = false;
                        DropConnections();
                    }
                    else
                    {
                        Update(s =>
                        {
                            s.OtaServer = server;
                            s.OtaIntervalSeconds = interval;
                        });
                        Reply(0);
                        note = $"OTA server {server}, interval {interval} s";
                    }
                    break;
                case ControllerCommands.GET_RELAY_TEST:
                    // Voltage and RSSI are not measured: they are the values kept in the state.
                    lock (_sync)
                    {
                        var data = new byte[32];
                        data[0] = _state.RelayMode;
                        Encoding.ASCII.GetBytes(_state.Voltage ?? "").Take(6).ToArray().CopyTo(data, 1);
                        Be.Put32(data, 7, (uint)_state.Rssi);
                        Reply(0, data);
                    }
                    break;
                case ControllerCommands.RELAY_TEST:
                    if (d[0] > 3)
                    {
                        Reply(1);
                        break;
                    }
                    lock (_sync)
                    {
                        // No relay is switched: modes 0 to 2 are only stored, and mode 3 (opened
                        // once) logs its event but leaves the stored mode as it is.
                        if (d[0] != 3)
                            _state.RelayMode = d[0];
                        if (d[0] != 0)
                            AddEvent(d[0] == 1 ? EventTypes.FreeEntryModeByApp : d[0] == 2 ? EventTypes.BlockEntryModeByApp : EventTypes.OneEntryByApp, 0);
                        Save();
                    }
                    Reply(0);
                    note = new[] { "work mode", "always open", "always locked", "opened once" }[d[0]];
                    break;
                case ControllerCommands.GET_MASTERCARD:
                    lock (_sync)
                    {
                        var data = new byte[32];
                        if (_state.MasterCard != null)
                            Convert.FromHexString(_state.MasterCard).CopyTo(data, 0);
                        data[31] = (byte)(_state.MasterCardProtection ? 1 : 0);
                        Reply(0, data);
                    }
                    break;
                case ControllerCommands.SET_MASTERCARD:
                    lock (_sync)
                    {
                        var card = Be.KeyHex(d, 0);
                        if (card != null && _state.Users.Any(u => u.Keys.Contains(card, StringComparer.OrdinalIgnoreCase)))
                        {
                            Reply(3);
                            note = "card held by a user";
                            break;
                        }
                        if (card != null)
                        {
                            _state.MasterCard = card;
                            AddEvent(EventTypes.MasterCardCreated, 0);
                        }
                        _state.MasterCardProtection = d[31] != 0;
                        AddEvent(_state.MasterCardProtection ? EventTypes.EnableProtectedMode : EventTypes.EnableStandardMode, 0);
                        Save();
                    }
                    Reply(0);
                    break;
                case ControllerCommands.GET_CARD_NUMBER:
                    var read = new TaskCompletionSource<byte[]>(TaskCreationOptions.RunContinuationsAsynchronously);
                    lock (_cardReads)
                        _cardReads.Add(read);
                    // The card comes from a PresentCard call on this object and not from a reader;
                    // a read still waiting after CardReadTimeout is answered with status 1.
                    Log($"#{c.Id} waiting up to {_options.CardReadTimeout.TotalSeconds:0} s for a card (type: card NUMBER)");
                    var done = await Task.WhenAny(read.Task, Task.Delay(_options.CardReadTimeout, _cts?.Token ?? CancellationToken.None));
                    lock (_cardReads)
                        _cardReads.Remove(read);
                    if (done != read.Task)
                    {
                        Reply(1);
                        note = "no card presented";
                    }
                    else
                    {
                        bool master;
                        lock (_sync)
                            master = string.Equals(_state.MasterCard, Convert.ToHexString(read.Task.Result), StringComparison.OrdinalIgnoreCase);
                        Reply(master ? (byte)3 : (byte)0, master ? null : read.Task.Result);
                        note = master ? "the master card" : "card " + Convert.ToHexString(read.Task.Result);
                    }
                    break;
                case ControllerCommands.ADD_USER:
                case ControllerCommands.EDIT_USER:
                    var user = UserRecord.FromBytes(d);
                    if (user.Id < 1 || user.Id > MaxUsers)
                    {
                        Reply(1);
                        break;
                    }
                    Update(s =>
                    {
                        s.Users.RemoveAll(u => u.Id == user.Id);
                        s.Users.Add(user);
                    });
                    Reply(0);
                    note = $"user {user.Id}";
                    break;
                case ControllerCommands.DEL_USER:
                    var delId = Be.U16(d, 0);
                    Update(s => s.Users.RemoveAll(u => u.Id == delId));
                    Reply(0);
                    note = $"user {delId}";
                    break;
                case ControllerCommands.BLOCK_USER:
                case ControllerCommands.USER_EXIST:
                    var id = Be.U16(d, 0);
                    var found = false;
                    Update(s =>
                    {
                        var u = s.Users.FirstOrDefault(x => x.Id == id);
                        found = u != null;
                        if (u != null && command == ControllerCommands.BLOCK_USER)
                            u.Active = d[2] != 0;
                    });
                    Reply(found ? (byte)0 : (byte)1);
                    note = $"user {id}";
                    break;
                case ControllerCommands.DELETE_ALL_USERS:
                    lock (_sync)
                    {
                        _state.Users.Clear();
                        AddEvent(EventTypes.UserSynchronization, 0);
                    }
                    Reply(0);
                    break;
                case ControllerCommands.ADD_TIME_SCHEDULE:
                case ControllerCommands.EDIT_TIME_SCHEDULE:
                    var schedule = ScheduleRecord.FromBytes(d);
                    Update(s =>
                    {
                        s.Schedules.RemoveAll(x => x.Id == schedule.Id);
                        s.Schedules.Add(schedule);
                    });
                    Reply(0);
                    note = $"schedule {schedule.Id}";
                    break;
                case ControllerCommands.DEL_TIME_SCHEDULE:
                    var scheduleId = Be.U16(d, 0);
                    Update(s => s.Schedules.RemoveAll(x => x.Id == scheduleId));
                    Reply(0);
                    note = $"schedule {scheduleId}";
                    break;
                case ControllerCommands.DELETE_ALL_TIME_SCHEDULES:
                    lock (_sync)
                    {
                        _state.Schedules.Clear();
                        AddEvent(EventTypes.ScheduleSynchronization, 0);
                    }
                    Reply(0);
                    break;
                case ControllerCommands.GET_LOGS:
                    uint from = Be.U32(d, 0), to = Be.U32(d, 4);
                    List<EventRecord> events;
                    lock (_sync)
                        events = _state.Events.Where(e => (from == 0 || e.Time >= from) && (to == 0 || e.Time <= to)).ToList();
                    for (var i = 0; i < events.Count; i += 4)
                    {
                        var data = new byte[32];
                        for (var j = 0; j < 4 && i + j < events.Count; j++)
                            events[i + j].Write(data, j * 8);
                        Write(c, Frame(command, sender, keyIndex, 0, data));
                    }
                    Write(c, Frame(command, sender, keyIndex, 0, new byte[32]));
                    replies.Add($"{Name(command)} st=0 x{(events.Count + 3) / 4 + 1} ({events.Count} events, then an all-zero data frame)");
                    break;
                case ControllerCommands.ONLINE_MESSAGE:
                    c.Streaming = d[0] == 1;
                    Reply(0);
                    note = c.Streaming ? "stream open: new events are pushed here" : "stream stopped";
                    break;
                default:
                    Reply(1);
                    note = "not handled by the device";
                    break;
            }

            Log(line + (note != null ? $" | {note}" : "") + (replies.Count > 0 ? " -> " + string.Join(", ", replies) : ""));
            return keep;
        }

        /// <summary>WRITE_ALL_* replaces every record of its kind with the batch (the sync sends all or deletes all).</summary>
        string ApplyBulk(ControllerCommands command, List<byte[]> records)
        {
            lock (_sync)
            {
                if (command == ControllerCommands.WRITE_ALL_USER)
                {
                    var users = records.Select(UserRecord.FromBytes).ToList();
                    var bad = users.FirstOrDefault(u => u.Id < 1 || u.Id > MaxUsers);
                    if (bad != null)
                        return $"user id {bad.Id} out of range 1..{MaxUsers}: batch rejected";
                    _state.Users = users.GroupBy(u => u.Id).Select(g => g.Last()).OrderBy(u => u.Id).ToList();
                    AddEvent(EventTypes.UserSynchronization, 0);
                }
                else
                {
                    _state.Schedules = records.Select(ScheduleRecord.FromBytes).GroupBy(s => s.Id).Select(g => g.Last()).OrderBy(s => s.Id).ToList();
                    AddEvent(EventTypes.ScheduleSynchronization, 0);
                }
                Save();
                return null;
            }
        }

        bool PasswordMatches(byte[] d)
        {
            lock (_sync)
            {
                if (string.IsNullOrEmpty(_state.ApPassword))
                    return true;
                return Encoding.ASCII.GetString(d.TakeWhile(b => b != 0).ToArray()) == _state.ApPassword;
            }
        }

        /// <summary>
        /// ECHO/LOGIN data: [0] cloud, [1] static IP, [2..5] the station address: the one this connection reached,
        /// or 0.0.0.0 while station credentials are set that join none of the visible networks; [6..9] mask, [10..13] gateway.
        /// </summary>
        byte[] SystemInfo(Connection c)
        {
            var d = new byte[32];
            lock (_sync)
            {
                var n = _state.Network;
                d[0] = (byte)(n.Cloud ? 1 : 0);
                d[1] = (byte)(NetworkBlock.Ip4(n.Ip).Any(b => b != 0) ? 1 : 0);
                if (string.IsNullOrEmpty(_state.StationSsid) || _state.VisibleNetworks.Any(w => w.Ssid == _state.StationSsid && (string.IsNullOrEmpty(w.Password) || w.Password == _state.StationPassword)))
                    ((IPEndPoint)c.Client.Client.LocalEndPoint).Address.MapToIPv4().GetAddressBytes().CopyTo(d, 2);
                NetworkBlock.Ip4(n.Mask).CopyTo(d, 6);
                NetworkBlock.Ip4(n.Gate).CopyTo(d, 10);
            }
            return d;
        }

        byte[] MemoryInfo()
        {
            var d = new byte[32];
            lock (_sync)
            {
                // These memory figures come from the record counts (32 bytes per user) and are not
                // read from any hardware.
                Be.Put16(d, 0, _state.Users.Count);
                Be.Put32(d, 2, (uint)_state.Users.Count * 32);
                Be.Put32(d, 6, (uint)_state.Events.Count);
                Be.Put16(d, 10, _state.Schedules.Count);
                Be.Put16(d, 12, _state.EncryptionKeys.Count);
                Be.Put32(d, 14, 4 * 1024 * 1024);
                d[18] = _state.DeviceType;
                Text(_state.FirmwareVersion, 12).CopyTo(d, 19);
            }
            return d;
        }

        /// <summary>[0..14] AP SSID, [16..31] AP password.</summary>
        byte[] ApCredentials()
        {
            var d = new byte[32];
            lock (_sync)
            {
                Text(_state.ApSsid, 15).CopyTo(d, 0);
                Text(_state.ApPassword, 16).CopyTo(d, 16);
            }
            return d;
        }

        /// <summary>[0] GMT, [1..4] Unix time, [5] NTP interval, [6..30] NTP host + NUL.</summary>
        byte[] TimeData()
        {
            var d = new byte[32];
            lock (_sync)
            {
                d[0] = (byte)_state.Gmt;
                Be.Put32(d, 1, Now);
                d[5] = _state.NtpInterval;
                Text(_state.NtpHost, 24).CopyTo(d, 6);
            }
            return d;
        }

        static string Name(ControllerCommands command) => command == ControllerCommands.LOGIN ? "LOGIN" : command.ToString();

        static string NextVersion(string version) =>
            Version.TryParse(version, out var v) ? new Version(v.Major, v.Minor, Math.Max(v.Build, 0) + 1).ToString() : "1.0.1";

        static byte[] Text(string s, int max)
        {
            var b = Encoding.UTF8.GetBytes(s ?? "");
            return b.Length > max ? b.Take(max).ToArray() : b;
        }

        static string ReadText(byte[] d) => Encoding.UTF8.GetString(d).Split('\0')[0];

        class Connection
        {
            public int Id;
            public TcpClient Client;
            public NetworkStream Stream;
            public readonly object WriteLock = new object();
            public bool Auth;
            public uint LastSender;
            public volatile bool Streaming;
            public int BulkExpected;
            public ControllerCommands? BulkCommand;
            public readonly List<byte[]> BulkRecords = new List<byte[]>();

            public void ResetBulk()
            {
                BulkExpected = 0;
                BulkCommand = null;
                BulkRecords.Clear();
            }
        }
    }
}
