/*
 * Runs a localhost echo demo. A SocketServer on the port given in args[0] sends every received
 * packet back to its sender. The remaining arguments are sent as ASCII commands, first through a
 * SocketHelper and then through a SocketClient, and each echo is printed.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using SocketWrapper;

namespace Example
{
    /// <summary>
    /// 示例：SocketServer 把收到的每个包原样发回；先由 SocketHelper、再由 SocketClient 连接并发送命令
    /// 用法：mono Example.exe 端口 命令...
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // args[0] must be an integer port, and a missing or non-numeric value throws before
            // any socket is created.
            int port = int.Parse(args[0]);
            string[] commands = args.Skip(1).ToArray();

            var server = new SocketServer();
            server.DataReceived += (s, e) =>
            {
                Console.WriteLine($"server got from {e.IpAddress}: {Encoding.ASCII.GetString(e.Datas)}");
                server.Send(e.IpAddress, e.Datas);
            };
            server.Init(new SocketInfo { Port = port });

            var helper = new LORNEREX.SocketHelper.SocketHelper();
            helper.State += (s, up) => Console.WriteLine($"SocketHelper connected: {up}");
            helper.DataRecive += (s, data) => Console.WriteLine($"SocketHelper echo: {Encoding.ASCII.GetString(data)}");
            helper.Init("127.0.0.1", port);
            foreach (string command in commands)
            {
                // Send's task is waited on synchronously so the commands go out in order. The 300
                // ms pause gives the echo time to print before the next command or the disconnect.
                helper.Send(command).Wait();
                Thread.Sleep(300);
            }
            // The helper disconnects before the SocketClient connects, so the server sees the two
            // connections one after the other.
            helper.DisConnect();

            var client = new SocketClient();
            client.DataReceived += (s, e) => Console.WriteLine($"SocketClient echo: {Encoding.ASCII.GetString(e.Datas)}");
            client.Init(new SocketInfo { IpAddress = "127.0.0.1", Port = port });
            foreach (string command in commands)
            {
                client.Send(Encoding.ASCII.GetBytes(command));
                Thread.Sleep(300);
            }
            // The client is disposed before the server, so its connection is closed while the
            // server is still running.
            client.Dispose();
            server.Dispose();
        }
    }
}
