/*
 * Tests LORNEREX's SocketHelper against a real TcpListener on a loopback port: connecting,
 * sending, receiving, State events for up and down, and reconnecting after a drop or when the
 * listener starts late. Event handlers push into BlockingCollections, so each assertion waits up
 * to a timeout for the helper's threads instead of racing them. Accept stops the listener after
 * the first connection, so later reconnect attempts fail and each test deals with one peer.
 * Parallel runs are disabled assembly-wide because other tests change the process-wide current
 * directory, which LogRunConsole relies on.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LORNEREX.SocketHelper;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class SocketHelperTests
    {
        /// <summary>
        /// Binding port 0 lets the OS choose an unused port. The probe is then stopped, so the port
        /// is free at that moment but not reserved.
        /// </summary>
        internal static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// 等待一个连接（最多 milliseconds 毫秒），随后停止监听，使断开后的重连落空
        /// </summary>
        internal static Socket Accept(TcpListener listener, int milliseconds)
        {
            Task<Socket> accept = listener.AcceptSocketAsync();
            Assert.True(accept.Wait(milliseconds), "no connection");
            listener.Stop();
            // With a 5 s receive timeout, a blocking peer.Receive fails instead of hanging the
            // test when the helper sends nothing.
            accept.Result.ReceiveTimeout = 5000;
            return accept.Result;
        }

        [Fact]
        public async Task ConnectsSendsReceivesAndReportsPeerClose()
        {
            int port = FreePort();
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            var helper = new SocketHelper();
            var states = new BlockingCollection<bool>();
            var received = new BlockingCollection<byte[]>();
            helper.State += (s, up) => states.Add(up);
            helper.DataRecive += (s, data) => received.Add(data);

            Assert.True(helper.Init("127.0.0.1", port));
            Socket peer = Accept(listener, 1000);
            // The first State event must be true. TryTake waits up to 5 s for it.
            Assert.True(states.TryTake(out bool up, 5000) && up);
            Assert.True(helper.ConnectStatus);

            // The peer must read exactly the sent text, which shows Send adds no framing or
            // terminator.
            Assert.True(await helper.Send("{\"type\":\"1003\"}"));
            var buffer = new byte[64];
            int count = peer.Receive(buffer);
            Assert.Equal("{\"type\":\"1003\"}", Encoding.ASCII.GetString(buffer, 0, count));

            peer.Send(Encoding.ASCII.GetBytes("OK"));
            Assert.True(received.TryTake(out byte[] reply, 5000));
            Assert.Equal("OK", Encoding.ASCII.GetString(reply));

            // A graceful close by the peer must give a State false event and leave ConnectStatus
            // false. The listener is already stopped, so a reconnect cannot turn it back to true.
            peer.Close();
            Assert.True(states.TryTake(out bool down, 5000));
            Assert.False(down);
            Assert.False(helper.ConnectStatus);
        }

        [Fact]
        public async Task DisConnectAndPeerResetAreReportedThenReconnected()
        {
            int port = FreePort();
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            var helper = new SocketHelper();
            var states = new BlockingCollection<bool>();
            var onBackgroundThread = new BlockingCollection<bool>();
            helper.State += (s, up) => states.Add(up);
            helper.DataRecive += (s, data) => onBackgroundThread.Add(Thread.CurrentThread.IsBackground);

            helper.Init("127.0.0.1", port);
            // Unlike Accept, AcceptSocket leaves the listener running, so the helper's reconnect
            // after DisConnect can succeed later.
            listener.AcceptSocket();
            Assert.True(states.TryTake(out bool up, 5000) && up);

            // After DisConnect a State false event must arrive, and Send must return false rather
            // than throw.
            helper.DisConnect();
            Assert.True(states.TryTake(out bool down, 5000));
            Assert.False(down);
            Assert.False(await helper.Send("{\"type\":\"001E\"}"));

            // 重连后的新接收线程照常收数据；对端复位也报告断开
            Socket peer = Accept(listener, 8000);
            // A new State true shows the helper reconnected by itself after DisConnect, with no
            // second Init call.
            Assert.True(states.TryTake(out up, 5000) && up);
            peer.Send(Encoding.ASCII.GetBytes("OK"));
            // The handler records IsBackground, which checks that the new receive thread is a
            // background thread that cannot keep the process alive.
            Assert.True(onBackgroundThread.TryTake(out bool background, 5000));
            Assert.True(background);
            // Linger enabled with a zero timeout makes Close reset the connection with RST instead
            // of FIN. This covers the abort path, while the first test covers the graceful close.
            peer.LingerState = new LingerOption(true, 0);
            peer.Close();
            Assert.True(states.TryTake(out down, 5000));
            Assert.False(down);
        }

        [Fact]
        public void RetriesUntilTheDeviceListens()
        {
            int port = FreePort();
            var helper = new SocketHelper();

            // Init returns true even though nothing listens yet, so it reports that connecting has
            // started, not that a connection exists.
            Assert.True(helper.Init("127.0.0.1", port));
            Assert.False(helper.ConnectStatus);
            // 让首轮立即重试也落空，连接须等下一轮（5 秒后）
            Thread.Sleep(1000);

            // The listener starts only after the first retry has failed. Accept's 8 s window is
            // wide enough for the next retry round, and SpinUntil then gives ConnectStatus up to 1
            // s to catch up with the accepted socket.
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Socket peer = Accept(listener, 8000);
            SpinWait.SpinUntil(() => helper.ConnectStatus, 1000);
            Assert.True(helper.ConnectStatus);
            peer.Close();
        }
    }
}
