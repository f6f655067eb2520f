/*
 * Tests SocketWrapper's SocketServer and SocketClient over loopback, plus the day-file pruning of
 * LogRunConsole. Handlers push events into BlockingCollections so the test thread can wait for
 * each one with a 5 s timeout. try/finally disposes the client and server even when an assertion
 * fails, so their ports and receive threads do not carry over into later tests. The first test
 * disposes its client twice: once to cause the disconnect and again in finally.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DataHelper;
using SocketWrapper;
using Xunit;

namespace Tests
{
    public class SocketWrapperTests
    {
        [Fact]
        public void ServerAndClientExchangeDataAndReportDisconnect()
        {
            int port = SocketHelperTests.FreePort();
            var server = new SocketServer();
            var connected = new BlockingCollection<string>();
            var disconnected = new BlockingCollection<string>();
            var serverGot = new BlockingCollection<SocketInfo>();
            server.ClientConnected += (s, e) => connected.Add(e.IpAddress);
            server.ClientDisconnected += (s, e) => disconnected.Add(e.IpAddress);
            server.DataReceived += (s, e) => serverGot.Add(e);
            server.Init(new SocketInfo { Port = port });
            var client = new SocketClient();
            var clientGot = new BlockingCollection<byte[]>();
            client.DataReceived += (s, e) => clientGot.Add(e.Datas);
            try
            {
                client.Init(new SocketInfo { IpAddress = "127.0.0.1", Port = port });
                Assert.True(client.Connected);
                Assert.True(connected.TryTake(out string ip, 5000));
                Assert.Equal("127.0.0.1", ip);

                // The tests require these exact return codes: 1 from client.Send, 2 from
                // server.Send to a connected address, and -1 when there is no connection.
                Assert.Equal(1, client.Send(Encoding.ASCII.GetBytes("P000GA55A")));
                Assert.True(serverGot.TryTake(out SocketInfo got, 5000));
                // The server identifies the sender only by its IP string, and server.Send
                // addresses a client the same way.
                Assert.Equal("127.0.0.1", got.IpAddress);
                Assert.Equal("P000GA55A", Encoding.ASCII.GetString(got.Datas));

                Assert.Equal(2, server.Send("127.0.0.1", Encoding.ASCII.GetBytes("OK")));
                Assert.True(clientGot.TryTake(out byte[] reply, 5000));
                Assert.Equal("OK", Encoding.ASCII.GetString(reply));
                // Besides raising the event, the client sets ReciveEvent and exposes the payload
                // in ReadComm. WaitOne(0) checks the signal without blocking.
                Assert.True(client.ReciveEvent.WaitOne(0));
                Assert.Equal("OK", Encoding.ASCII.GetString(client.ReadComm));

                // Disposing the client must make the server raise ClientDisconnected with its IP.
                // After that, sending to that IP gives -1.
                client.Dispose();
                Assert.True(disconnected.TryTake(out string gone, 5000));
                Assert.Equal("127.0.0.1", gone);
                Assert.Equal(-1, server.Send("127.0.0.1", Encoding.ASCII.GetBytes("OK")));
            }
            finally
            {
                client.Dispose();
                server.Dispose();
            }
        }

        [Fact]
        public void ClientReportsPeerReset()
        {
            int port = SocketHelperTests.FreePort();
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            var client = new SocketClient();
            var disconnected = new BlockingCollection<bool>();
            var onBackgroundThread = new BlockingCollection<bool>();
            client.ClientDisconnected += (s, e) => disconnected.Add(true);
            // Recording IsBackground checks that DataReceived is raised on a background thread and
            // not on the test thread.
            client.DataReceived += (s, e) => onBackgroundThread.Add(Thread.CurrentThread.IsBackground);
            try
            {
                client.Init(new SocketInfo { IpAddress = "127.0.0.1", Port = port });
                Socket peer = SocketHelperTests.Accept(listener, 1000);
                // One byte is enough to make the client raise DataReceived.
                peer.Send(new byte[] { 1 });
                Assert.True(onBackgroundThread.TryTake(out bool background, 5000));
                Assert.True(background);

                // A zero linger makes Close send RST. The client must still raise
                // ClientDisconnected and report Connected as false.
                peer.LingerState = new LingerOption(true, 0);
                peer.Close();
                Assert.True(disconnected.TryTake(out _, 5000));
                Assert.False(client.Connected);
            }
            finally
            {
                client.Dispose();
            }
        }

        [Fact]
        public void SendWithoutConnectionReturnsMinusOne()
        {
            var server = new SocketServer();
            server.Init(new SocketInfo { Port = SocketHelperTests.FreePort() });
            try
            {
                Assert.Equal(-1, server.Send("127.0.0.2", new byte[] { 1 }));
                Assert.Equal(-1, new SocketClient().Send(new byte[] { 1 }));
            }
            finally
            {
                server.Dispose();
            }
        }

        [Fact]
        public void LogRemovesOnlyFilesOlderThanTheKeptDays()
        {
            // The relative path resolves against the current directory, the same base
            // LogRunConsole uses, so the constructor finds these files.
            string dir = Path.Combine("Log", "retention-test");
            Directory.CreateDirectory(dir);
            // For days 60 the cut-off is today-60. The file dated today-61 falls before it and
            // must go, while today-60 equals it and must stay.
            string old = Path.Combine(dir, DateTime.Today.AddDays(-61).ToString("yyyy-MM-dd") + ".log");
            string recent = Path.Combine(dir, DateTime.Today.AddDays(-60).ToString("yyyy-MM-dd") + ".log");
            File.WriteAllText(old, "");
            File.WriteAllText(recent, "");

            // Building the object is enough, because pruning runs in the constructor and not on
            // writes.
            new LogRunConsole("retention-test", 60);

            Assert.False(File.Exists(old));
            Assert.True(File.Exists(recent));
        }
    }
}
