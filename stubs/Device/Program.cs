// Stand-in for the headset device: it listens on 127.0.0.1:10000 (the port in BLManager), takes one
// client at a time (and accepts again after it disconnects), prints each command it receives, decoded
// with the project's own BluethParams parser, and sends one device message for each line typed:
// ok, cancel, next, last, point x y z (SyncPoint), gaze x y (KONGZHI_POINT), image n (ChangeImage),
// liti row far (LiTiImage). Tests use the Device class in-process.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

public class Device
{
    public const string Usage = "usage: ok | cancel | next | last | point X Y Z | gaze X Y | image N | liti ROW FAR(0/1)";

    readonly int port;
    readonly TextWriter output;
    readonly object sync = new object();
    readonly List<BluethParams> received = new List<BluethParams>();
    TcpListener listener;
    Thread thread;
    Socket client;
    volatile bool running;

    /// <summary>Raised on the listener's thread for each command decoded from the client.</summary>
    public event Action<BluethParams> OnReceived;

    /// <param name="port">10000, BLManager's port, unless a test picks another.</param>
    /// <param name="output">Where received commands and messages are printed (Console.Out when null).</param>
    public Device(int port = 10000, TextWriter output = null)
    {
        this.port = port;
        this.output = output ?? Console.Out;
    }

    /// <summary>The commands received so far, oldest first (a copy).</summary>
    public List<BluethParams> Received
    {
        get { lock (sync) return new List<BluethParams>(received); }
    }

    /// <summary>True while a client is connected.</summary>
    public bool Connected
    {
        get { lock (sync) return client != null; }
    }

    /// <summary>Starts listening; returns once the port is bound.</summary>
    public void Start()
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        running = true;
        thread = new Thread(Listen) { IsBackground = true, Name = "Device" };
        thread.Start();
        Print("device listening on 127.0.0.1:" + port);
    }

    /// <summary>Closes the client and the listener and waits for the listener's thread.</summary>
    public void Stop()
    {
        running = false;
        if (listener != null) listener.Stop();
        CloseClient();
        if (thread != null) thread.Join(2000);
    }

    /// <summary>Sends the device message a typed line names; an unknown line prints the usage line.</summary>
    /// <returns>True when the line was understood and sent.</returns>
    public bool Send(string line)
    {
        if (line == null || line.Trim() == "") return false;
        BluethParams message = ParseLine(line);
        if (message == null)
        {
            Print(Usage);
            return false;
        }
        return Send(message);
    }

    /// <summary>Sends one message to the connected client.</summary>
    public bool Send(BluethParams message)
    {
        Socket socket;
        lock (sync) socket = client;
        if (socket == null)
        {
            Print("no client connected: " + Describe(message) + " not sent");
            return false;
        }
        try
        {
            socket.Send(message.GenerateBits());
            Print("sent: " + Describe(message));
            return true;
        }
        catch (Exception e)
        {
            Print("send failed: " + e.Message);
            return false;
        }
    }

    /// <summary>The message a typed line stands for, or null when the line is not understood.</summary>
    public static BluethParams ParseLine(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return null;
        float x, y, z;
        int n;
        switch (words[0].ToLowerInvariant())
        {
            case "ok": return words.Length == 1 ? new BluethParamsOK() : null;
            case "cancel": return words.Length == 1 ? new BluethParamsCancel() : null;
            case "next": return words.Length == 1 ? new BluethParamsNext() : null;
            case "last": return words.Length == 1 ? new BluethParamsLast() : null;
            case "point":
                if (words.Length == 4 && Float(words[1], out x) && Float(words[2], out y) && Float(words[3], out z))
                    return new BluethParamsSyncPoint(new Vector3(x, y, z));
                return null;
            case "gaze":
                if (words.Length == 3 && Float(words[1], out x) && Float(words[2], out y))
                    return new BluethParamsSyncPoint(Command.KONGZHI_POINT, new Vector3(x, y, 0));
                return null;
            case "image":
                if (words.Length == 2 && int.TryParse(words[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
                    return new BluethParamsChangeImage(n);
                return null;
            case "liti":
                bool far;
                if (words.Length == 3 && int.TryParse(words[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out n) && Bool(words[2], out far))
                    return new BluethParamsLiTiImage(n, n, n, far);
                return null;
            default:
                return null;
        }
    }

    /// <summary>A command's kind and fields, e.g. "OpenScene sceneId=3".</summary>
    public static string Describe(BluethParams p)
    {
        var open = p as BluethParamsOpenScene;
        if (open != null) return p.Type + " sceneId=" + open.SceneId;
        var image = p as BluethParamsChangeImage;
        if (image != null) return p.Type + " imageId=" + image.ImageId;
        var distance = p as BluethParamsDistance;
        if (distance != null) return p.Type + " distance=" + distance.Distance;
        var point = p as BluethParamsSyncPoint;
        if (point != null) return p.Type + " point=" + Vec(point.Point);
        var rotate = p as BluethParamsSyncRotate;
        if (rotate != null) return p.Type + " rotate=" + Vec(rotate.Rotate);
        var liti = p as BluethParamsLiTiImage;
        if (liti != null)
            return string.Format("{0} left={1} right={2} imageId={3} isFar={4}", p.Type, liti.LeftImageId, liti.RightImageId, liti.ImageId, liti.IsFar);
        var outline = p as BluethParamsSetOutLine;
        if (outline != null)
            return string.Format("{0} level={1} targetId={2} sprites={3},{4},{5},{6}", p.Type, outline.Level, outline.TargetId,
                outline.Item1SpriteId, outline.Item2SpriteId, outline.Item3SpriteId, outline.Item4SpriteId);
        return p.Type.ToString();
    }

    void Listen()
    {
        while (running)
        {
            Socket socket;
            try
            {
                socket = listener.AcceptSocket();
            }
            catch (Exception)
            {
                // Stop() closes the listener, which ends the blocking accept.
                break;
            }
            lock (sync) client = socket;
            Print("client connected: " + socket.RemoteEndPoint);
            Receive(socket);
            CloseClient();
            Print("client disconnected");
        }
    }

    // Reads until the client disconnects; packets may arrive split or several to a read.
    void Receive(Socket socket)
    {
        byte[] buffer = new byte[4096];
        int count = 0;
        while (running)
        {
            int read;
            try
            {
                if (count == buffer.Length) Array.Resize(ref buffer, buffer.Length * 2);
                read = socket.Receive(buffer, count, buffer.Length - count, SocketFlags.None);
            }
            catch (Exception)
            {
                return;
            }
            if (read <= 0) return;
            count += read;

            int offset = 0;
            var text = new List<byte>();
            while (offset < count)
            {
                int used;
                BluethParams p = BluethParams.Parse(buffer, offset, count - offset, out used);
                if (used == 0) break;
                if (p != null)
                {
                    PrintText(text);
                    lock (sync) received.Add(p);
                    Print("received: " + Describe(p));
                    var handler = OnReceived;
                    if (handler != null) handler(p);
                }
                else
                {
                    // Bytes that are no packet (the text Client sends strings) are shown as text.
                    for (int i = 0; i < used; i++) text.Add(buffer[offset + i]);
                }
                offset += used;
            }
            PrintText(text);
            count -= offset;
            Array.Copy(buffer, offset, buffer, 0, count);
        }
    }

    void PrintText(List<byte> text)
    {
        if (text.Count == 0) return;
        Print("received text: " + Encoding.UTF8.GetString(text.ToArray()));
        text.Clear();
    }

    void CloseClient()
    {
        Socket socket;
        lock (sync)
        {
            socket = client;
            client = null;
        }
        if (socket == null) return;
        try { socket.Shutdown(SocketShutdown.Both); } catch (Exception) { }
        socket.Close();
    }

    void Print(string line)
    {
        lock (output) output.WriteLine(line);
    }

    static bool Float(string s, out float value)
    {
        return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    static bool Bool(string s, out bool value)
    {
        switch (s.ToLowerInvariant())
        {
            case "1": case "true": case "far": value = true; return true;
            case "0": case "false": case "near": value = false; return true;
            default: value = false; return false;
        }
    }

    static string Vec(Vector3 v)
    {
        return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", v.x, v.y, v.z);
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        var device = new Device();
        device.Start();
        Console.WriteLine(Device.Usage);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "") continue;
            device.Send(line);
        }
        device.Stop();
    }
}
