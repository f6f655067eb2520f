/*
 * Wraps one SocketClient behind the public State and DataRecive events and keeps it connected.
 * Init wires the client's events to private handlers, makes a first connection attempt and starts
 * a background loop that retries the connection every five seconds whenever ConnectStatus is
 * false. The connected and disconnected handlers set ConnectStatus and raise State with it.
 * DataReceived forwards each received byte array, and Send encodes text as ASCII and passes it to
 * the client.
 */
using System;
using System.Buffers.Binary;
using System.Data;
using System.Dynamic;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using LORNEREX.CommonHelper;

namespace LORNEREX.SocketHelper
{
    public class SocketHelper
    {
        private LogWriter socketlog = new LogWriter("SocketError");
        /// <summary>
        /// 连接状态
        /// </summary>
        public bool ConnectStatus { get; set; } = false;
        public string ipAddress;
        public int ipPort;
        /// <summary>
        /// ip连接状态改变
        /// </summary>
        private event EventHandler<bool> _State;
        /// <summary>
        /// ip数据接收
        /// </summary>
        private event EventHandler<byte[]> _DataRecive;

        public event EventHandler<Boolean> State
        {
            add => _State += value;
            remove => _State -= value;
        }
        public event EventHandler<byte[]> DataRecive
        {
            add => _DataRecive += value;
            remove => _DataRecive -= value;
        }
        #region 资源释放
        /// <summary>
        /// Each Init call replaces this client, and the retry loop reads the field, so it
        /// reconnects whichever client was created last.
        /// </summary>
        private SocketClient socketClient = new SocketClient();
        private int timeOut = 3000;
        public bool Init(string _ipAddress, int _ipPort, int _timeOut = 3000, int _index = 0)
        {
            try
            {
                ipAddress = _ipAddress;
                ipPort = _ipPort;
                timeOut = _timeOut;
                socketClient = new SocketClient();
                socketClient.ClientConnected += new SocketEventHandler(ClientConnected);
                socketClient.ClientDisconnected += new SocketEventHandler(ClientDisconnected);
                socketClient.DataReceived += new SocketEventHandler(DataReceived);
                // SocketClient.Init logs connection failures instead of throwing them, so this
                // Init returns true even if the first attempt fails and leaves the retry loop to
                // connect.
                socketClient.Init(new SocketInfo() { Port = ipPort, ServerIpAddress = ipAddress }, true);
                ReInit();
                return true;
            }
            catch (Exception e)
            {
                socketlog.RecordError(e);
                return false;
            }

        }
        private void ReInit()
        {
            // The loop has no exit, so it runs for the life of the process; each retry's client
            // Init replaces the previous socket and receive thread.
            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    if (!ConnectStatus)
                    {
                        try
                        {
                            socketClient.Init(new SocketInfo() { Port = ipPort, ServerIpAddress = ipAddress }, true);
                        }
                        catch (Exception e)
                        {
                            socketlog.RecordError(e);
                        }
                    }
                    Thread.Sleep(5000);
                }
            });
        }

        /// <summary>
        /// 读写离线
        /// </summary>
        public void DisConnect()
        {
            if (ConnectStatus)
            {
                // Disposing raises the client's disconnected event, which sets ConnectStatus
                // false, so the ReInit loop opens a new connection on a later pass.
                socketClient.Dispose();
            }
        }
        #endregion
        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public async Task<bool> Send(string str)
        {
            try
            {

                // ASCII encoding turns each character outside 0–127 into '?'.
                byte[] byteArray = Encoding.ASCII.GetBytes(str);

                // The client returns -1 when disconnected or when the send fails.
                if (socketClient.Send(byteArray) == -1)
                    return false;
            }
            catch (Exception e)
            {

                return false;
            }

            return true;
        }

        private void DataReceived(object sender, SocketInfo e)
        {
            byte[] data = e.Datas;
            // Handlers get the same array the client exposes as ReadComm, and the next read
            // replaces it.
            _DataRecive?.Invoke(this, data);
        }
        private void ClientDisconnected(object sender, SocketInfo e)
        {
            ConnectStatus = false;
            _State?.Invoke(this, ConnectStatus);
        }
        private void ClientConnected(object sender, SocketInfo e)
        {
            ConnectStatus = true;
            _State?.Invoke(this, ConnectStatus);
        }
    }
}
