/*
 * Listens for TCP clients on the given port on all IPv4 interfaces and serves each client from its
 * own receive thread. Init binds the listening socket and starts Listen on a separate thread.
 * Listen accepts each client, stores its socket and a log under the client's IP address, raises
 * ClientConnected and starts Receive for that socket. Receive raises DataReceived with a fresh
 * SocketInfo for each chunk, and raises ClientDisconnected when the peer closes or the socket
 * fails. Send finds the socket by IP, so two clients from one address share one entry and the
 * later one wins.
 */
using DataHelper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SocketWrapper
{
    public class SocketServer : IDisposable
    {
        #region 字段
        /// <summary>
        /// 连接设备的信息
        /// </summary>
        private SocketInfo ConnectInfo = null;
        private Socket socketWatch = null;//监听对象
        /// <summary>
        /// Most recently accepted client; each receive thread works on the socket it was started
        /// with, and Send goes through dicSocket.
        /// </summary>
        private Socket socketSend = null;//通信对象
        /// <summary>
        /// 用户查找连接是否超时的集合
        /// </summary>
        private ConcurrentDictionary<string, Socket> dicSocket = new ConcurrentDictionary<string, Socket>(); //查找连接人的集合
        //监听线程及接收线程标志
        private bool isListening = true;
        /// <summary>
        /// Read by every receive thread; cleared only by Dispose.
        /// </summary>
        private bool isReceiving = true;
        /// <summary>
        /// Each read allocates this many bytes for each client.
        /// </summary>
        private int bufferSize = 1024 * 1024 * 10;//接收数据缓存大小
        /// <summary>
        /// Set in Init as the send timeout of the listening socket.
        /// </summary>
        private int sendTimeout = 1000;//发送超时时间
        /// <summary>
        /// One log per client IP, created on accept and replaced when the same IP connects again.
        /// </summary>
        private ConcurrentDictionary<string, LogRunConsole> logManger = null;//日志对象
        #endregion  

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="_ConnectInfo"></param>
        public void Init(SocketInfo _ConnectInfo)
        {
            try
            {
                #region 初始化设备信息
                ConnectInfo = new SocketInfo();
                ConnectInfo.Datas = _ConnectInfo.Datas;
                ConnectInfo.Index = _ConnectInfo.Index;
                ConnectInfo.IpAddress = _ConnectInfo.IpAddress;
                ConnectInfo.Port = _ConnectInfo.Port;
                #endregion
                #region 初始化日志
                // Replaces any logs left by an earlier Init.
                logManger = new ConcurrentDictionary<string, LogRunConsole>();
                #endregion

                #region 修改发送超时时间
                socketWatch = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                socketWatch.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, sendTimeout);
                #endregion
                #region 绑定
                // IPAddress.Any accepts on every local IPv4 interface; ConnectInfo.IpAddress is
                // not used for binding.
                IPAddress address = IPAddress.Any;
                IPEndPoint point = new IPEndPoint(address, ConnectInfo.Port);
                socketWatch.Bind(point);
                // Up to 10 pending connections can wait for Accept.
                socketWatch.Listen(10);
                #endregion
                #region 启动监听线程
                //循环监听线程
                Thread thread = new Thread(Listen);
                // This is a foreground thread; it ends only after Dispose clears isListening and
                // closing socketWatch breaks its Accept.
                thread.Start(socketWatch);
                #endregion
            }
            catch (Exception ex)
            {
                // Errors such as a port already in use reach the caller.
                throw ex;
            }
        }
        /// <summary>
        /// 监听 有连接时开启通信线程 然后继续监听
        /// </summary>
        private void Listen(object o)
        {
            // Uses the socket passed at start, which hides the field of the same name.
            Socket socketWatch = o as Socket;
            while (isListening)
            {
                try
                {
                    // Blocks until a client connects; after Dispose closes the listener this
                    // throws, the empty catch swallows it and the loop then sees isListening
                    // false.
                    socketSend = socketWatch.Accept();
                    // The key is the address alone, without the port.
                    string ipAdd = ((IPEndPoint)socketSend.RemoteEndPoint).Address.ToString();

                    #region 开启设备日志记录
                    var log = new LogRunConsole(ipAdd, 60);
                    // A reconnect from the same IP replaces the earlier log.
                    logManger.AddOrUpdate(ipAdd, log, (key, oldvalue) => log);
                    #endregion


                    // A socket from the same IP replaces the earlier one in the map; the older
                    // socket keeps its receive thread but can no longer be reached through Send.
                    dicSocket.AddOrUpdate(ipAdd, socketSend, (key, oldvalue) => socketSend);
                    logManger[ipAdd].ConsoleMessage($"Conn----网口:[{ipAdd}]   Connect");
                    // Handlers get a new SocketInfo with only the IP set.
                    OnClientConnected(this, new SocketInfo { IpAddress = ipAdd});

                    #region 开启接收线程
                    Thread receiveThread = new Thread(Receive);
                    receiveThread.IsBackground = true;//后台线程 所有前台线程结束才会关闭
                    receiveThread.Start(socketSend);
                    #endregion
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 接收
        /// </summary>
        private void Receive(object o)
        {
            // Uses the socket it was started with; the field may already point at a later client.
            Socket socketSend = o as Socket;
            // RemoteEndPoint is read once, while the socket is still open.
            string ipAdd = ((IPEndPoint)socketSend.RemoteEndPoint).Address.ToString();
            while (isReceiving)
            {
                try
                {
                    #region 读取报文
                    byte[] buffer = new byte[bufferSize];
                    // Each chunk is whatever one read returns; no framing is applied.
                    int num = socketSend.Receive(buffer);
                    if (num == 0)
                    {
                        logManger[ipAdd].ConsoleMessage($"Conn----网口:[{ipAdd}]   DisConnect");
                        logManger[ipAdd].ConsoleMessage("*********************DisConnect*********************");
                        // Drops the closed socket, unless the same IP has already connected again.
                        socketSend.Close();
                        ((ICollection<KeyValuePair<string, Socket>>)dicSocket).Remove(new KeyValuePair<string, Socket>(ipAdd, socketSend));
                        OnClientDisconnected(this, new SocketInfo { IpAddress = ipAdd});
                        return;
                    }
                    // Copies only the bytes read, e.g. num 22 gives a 22-byte array.
                    byte[] data = new byte[num];
                    Array.Copy(buffer, data, num);
                    logManger[ipAdd].ConsoleMessage($"RECV---->网口:[{ipAdd}]  LENGTH:[{data.Length}]  DATA:[{Encoding.Default.GetString(data)}]");
                    #endregion

                    #region 接收到数据触发通用事件
                    // Each chunk gets its own SocketInfo and array, so handlers on different
                    // client threads do not share data.
                    OnDataReceived(this, new SocketInfo { IpAddress = ipAdd, Datas = data });
                    #endregion
                }
                catch (Exception ex)
                {
                   // A read error on a socket that still reports connected is logged and the read
                   // is retried at once, with no pause.
                   logManger[ipAdd].ConsoleMessageError(ex);
                   if (!socketSend.Connected)
                   {
                       OnClientDisconnected(this, new SocketInfo { IpAddress = ipAdd });
                       return;
                   }
                }
            }
        }

        
       /// <summary>
       /// 发送
       /// </summary>
       /// <param name="ipAdd"></param>
       /// <param name="data"></param>
       /// <returns></returns>
        public int Send(string ipAdd, byte[] data)
        {
            // An unknown IP returns -1 and nothing is logged.
            if (dicSocket.ContainsKey(ipAdd))
            {
                if (data.Length < 1000)
                    logManger[ipAdd].ConsoleMessage($"SEND---->网口:[{ipAdd}]  LENGTH:[{data.Length}]  DATA:[{Encoding.ASCII.GetString(data)}]");
                else
                    logManger[ipAdd].ConsoleMessage($"SEND---->网口:[{ipAdd}]  LENGTH:[{data.Length}]");

                // Returns the byte count from Socket.Send; socket errors are not caught here and
                // reach the caller.
                return dicSocket[ipAdd].Send(data);
            }
            return -1;
        }
        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            // Both flags are cleared before the sockets close, so loops woken by the resulting
            // errors exit instead of retrying.
            isListening = false;
            isReceiving = false;
            if (socketWatch != null)
            {
                socketWatch.Close();
                socketWatch = null;
            }
            // Closing each client socket ends its receive thread through a failed read. A socket
            // that failed a read stays in dicSocket, so this may also close sockets that are
            // already closed.
            foreach (var item in dicSocket)
            {
                item.Value.Close();
            }
            dicSocket.Clear();
        }

        #region 事件

        /// <summary>
        /// 客户端连接事件
        /// </summary>
        public event SocketEventHandler ClientConnected;

        /// <summary>
        /// 客户端断开时发生。
        /// </summary>
        public event SocketEventHandler ClientDisconnected;

        /// <summary>
        /// 接收到数据时发生。
        /// </summary>
        public event SocketEventHandler DataReceived;

        ///<summary>
        /// 触发连接事件。
        ///</summary>
        ///<param name="e">事件相关参数。</param>
        private void OnClientConnected(object sender, SocketInfo e)
        {
            // The server keeps no connected flag; these helpers only raise the events.
            SocketEventHandler handler = this.ClientConnected;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        ///<summary>
        ///触发断开事件。
        ///</summary>
        ///<param name="e">事件相关参数。</param>
        private void OnClientDisconnected(object sender, SocketInfo e)
        {
            SocketEventHandler handler = this.ClientDisconnected;
            if (handler != null)
            {
                handler(sender, e);
            }
        }


        ///<summary>
        ///触发数据接收事件。
        ///</summary>
        ///<param name="e">事件相关参数。</param>
        private void OnDataReceived(object sender, SocketInfo e)
        {
            SocketEventHandler handler = this.DataReceived;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        #endregion
    }
}
