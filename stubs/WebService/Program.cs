// Stand-in for the hospital's web service (the real one can't be had here): starts WebServer on
// http://127.0.0.1:PORT/ with the accounts of seed.json and serves until the process is killed.
using System;
using System.IO;
using System.Threading;

static class Program
{
    static int Main(string[] args)
    {
        int port;
        if (args.Length < 1 || !int.TryParse(args[0], out port))
        {
            Console.Error.WriteLine("用法: WebService.exe PORT");
            return 2;
        }
        var server = new WebServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json"));
        try
        {
            server.Start(port);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("无法监听端口 " + port + ": " + e.Message);
            return 1;
        }
        Console.WriteLine("Web服务已启动: http://127.0.0.1:" + port + "/");
        // 没有标准输入也能一直运行，直到进程被结束
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }
}
