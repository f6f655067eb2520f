/*
 * Maintains one outgoing TCP connection to a device given by IP and port, with a background thread
 * that reads whatever bytes arrive and raises events for them. Init copies the endpoint, opens a
 * log, sets TCP keep-alive, connects and raises ClientConnected, which sets Connected. Only then
 * does it start the reader, which reads only while Connected is true. Each read replaces
 * ConnectInfo.Datas and the ReadComm buffer, signals ReciveEvent and raises DataReceived. Send
 * writes straight to the socket and returns 1 or -1; a failed send or a closed connection raises
 * ClientDisconnected and clears Connected.
 */
using DataHelper;
using System;
using System.Net.Sockets;
using System.Text;
using System.Linq;
using System.Net;
using System.Threading;
using System.Collections.Concurrent;

namespace SocketWrapper
{
    public class SocketClient : IDisposable
    {
        #region 字段
        /// <summary>
        /// Own copy of the endpoint passed to Init; every received chunk overwrites its Datas, and
        /// this same instance is passed to every event.
        /// </summary>
        private SocketInfo ConnectInfo = null;//连接设备信息
        /// <summary>
        /// Set true by the connect and data events and false by the disconnect event; the reader
        /// and Send check it before touching the socket.
        /// </summary>
        public bool Connected { get; set; } = false;//连接状态
        private Socket socketSend = null;//连接对象
        private Thread _receiveTd; //接收数据线程
        /// <summary>
        /// Cleared by Dispose and never set back to true by Init, so a reader started after Dispose
        /// leaves its loop at once.
        /// </summary>
        private bool isReceiving = true;//监听线程标志
        /// <summary>
        /// Size of the array allocated for each read, so one read returns at most this many bytes;
        /// no framing is applied, so a device message may arrive split over reads or joined with
        /// the next.
        /// </summary>
        public int RecvBufferSize = 1024 * 1024 * 10;//接收数据大小
        private int sendTimeOut = 1000;//发送超时时间
        /// <summary>
        /// Set after each received chunk and never reset in this class, so a caller waiting on it
        /// must reset it before waiting for the next reply.
        /// </summary>
        public ManualResetEvent ReciveEvent = new ManualResetEvent(false);
        /// <summary>
        /// Copy of the last received chunk, exposed through ReadComm.
        /// </summary>
        private byte[] _readBuffer;//接收数据
        private LogRunConsole logManger = null;//日志对象
        private object socketLock = new object();
        #endregion

        /// <summary>
        /// 连接
        /// </summary>
        /// <param name="_ConnectInfo">连接对象</param>
        public void Init(SocketInfo _ConnectInfo)
        {
            try
            {
                // A reader left by an earlier Init is stopped and given a second to end before the
                // socket it reads is replaced.
                if (_receiveTd != null)
                {
                    _receiveTd.Abort();
                    Thread.Sleep(1000);
                }

                #region 初始化连接设备对象

                // Fields are copied rather than the caller's object kept, so the reader's later
                // writes to Datas go to this copy only.
                ConnectInfo = new SocketInfo();
                ConnectInfo.Datas = _ConnectInfo.Datas;
                ConnectInfo.Index = _ConnectInfo.Index;
                ConnectInfo.IpAddress = _ConnectInfo.IpAddress;
                ConnectInfo.Port = _ConnectInfo.Port;

                #endregion

                #region 初始化日志
                // The log is named after the IP and port joined by an underscore; 60 is passed
                // through to LogRunConsole as given.
                logManger = new LogRunConsole(ConnectInfo.IpAddress + "_" + ConnectInfo.Port.ToString(), 60);
                logManger.ConsoleMessage("**********INIT**************");
                #endregion

                #region 连接
                // Closes a socket left by an earlier Init before a new one is created.
                socketSend?.Close();
                socketSend = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                //设置长连检测时间 调试时间超时也会导致挂掉,非正常状态下验证该设置
                byte[] keep = new byte[12];
                // Windows keep-alive layout of three 32-bit values: on flag 1, 600 ms idle before
                // the first probe, then 200 ms between probes.
                BitConverter.GetBytes((uint)1).CopyTo(keep, 0);
                BitConverter.GetBytes((uint)600).CopyTo(keep, 4);
                BitConverter.GetBytes((uint)200).CopyTo(keep, 8);
                socketSend.IOControl(IOControlCode.KeepAliveValues, keep, null);

                // A malformed address or a refused connection throws here, so no connect event is
                // raised and no reader thread is started.
                IPAddress address = IPAddress.Parse(ConnectInfo.IpAddress);
                IPEndPoint point = new IPEndPoint(address, ConnectInfo.Port);
                socketSend.Connect(point);

                logManger.ConsoleMessage($"Conn----网口:[{ConnectInfo.IpAddress}]   Connect");
                // The event helper sets Connected before the reader starts; a handler that throws
                // is caught below and the socket is closed.
                OnClientConnected(this, ConnectInfo);

                #endregion

                #region 开启监听线程
                // Background thread, so it does not keep the process alive.
                _receiveTd = new Thread(Receive);
                _receiveTd.IsBackground = true;
                _receiveTd.Start();
                #endregion

            }
            catch (Exception ex)
            {
                // The failure is only logged; the caller gets no exception and must check
                // Connected.
                logManger.ConsoleMessageError(ex);
                socketSend?.Close();
                return;
            }

        }
        /// <summary>
        /// 纯文本类型 PLC 数据接受 数据格式如下
        /// P000GA55A0000000MC^VU@
        ///P001GA5580000000MC^VX@
        ///P002GA55D0000000MC^VT@
        /// </summary>
        /// <param name="o"></param>
        private void Receive(object o)
        {
            // Loops until Dispose clears isReceiving; a zero-byte read or a reset by the peer ends
            // the thread with a disconnect event instead.
            while (isReceiving)
            {
                try
                {
                    // A fresh array of RecvBufferSize bytes is allocated on every pass.
                    byte[] _buffer = new byte[RecvBufferSize];
                    if (Connected)
                    {
                        // Blocks until bytes arrive; a zero return means the peer closed the
                        // connection in order.
                        int num = socketSend.Receive(_buffer);
                        if (num == 0)
                        {
                            logManger.ConsoleMessage($"Conn----网口:[{ConnectInfo.IpAddress}]   DisConnect");
                            logManger.ConsoleMessage("*********************DisConnect*********************");
                            OnClientDisconnected(this, ConnectInfo);
                            return;
                        }

                        // Trims to the bytes actually read, e.g. num 22 leaves a 22-byte array.
                        _buffer = _buffer.ToList().Take(num).ToArray();
                        // ReadComm and ConnectInfo.Datas both get this clone.
                        _readBuffer = (byte[])_buffer.Clone();
                        ConnectInfo.Datas = _readBuffer;
                        // Signalled before DataReceived runs, so a waiting thread may wake while
                        // handlers are still running.
                        ReciveEvent.Set();
                        OnDataReceived(this, ConnectInfo);
                        // Encoding.Default is used only to make the log text readable.
                        logManger.ConsoleMessage($"RECV---->网口:[{ConnectInfo.IpAddress}]  LENGTH:[{_buffer.Length}]  DATA:[{Encoding.Default.GetString(_buffer)}]");
                    }
                    else
                    {
                        // While not connected, the thread polls every five seconds instead of
                        // reading.
                        Thread.Sleep(5000);
                    }
                }
                catch (Exception ex)
                {
                    // A reset by the peer raises the disconnect and ends the thread; other errors are
                    // retried after five seconds.
                    logManger.ConsoleMessageError(ex);
                    // Testing isReceiving first means the socket that Dispose set to null is never
                    // read here.
                    if (isReceiving && !socketSend.Connected)
                    {
                        OnClientDisconnected(this, ConnectInfo);
                        return;
                    }
                    Thread.Sleep(5000);
                }
            }
        }
        /// <summary>发送数据
        /// </summary>
        /// <param name="data">发送指令+data</param>
        /// <returns></returns>
        public int Send(byte[] data)
        {
            try
            {
                // Returns -1 without logging when not connected.
                if (!Connected) return -1;
                // Payloads under 1000 bytes are logged as ASCII text, longer ones by length only.
                if (data.Length < 1000)
                    logManger.ConsoleMessage($"SEND---->网口:[{ConnectInfo.IpAddress}]  LENGTH:[{data.Length}]  DATA:[{Encoding.ASCII.GetString(data)}]");
                else
                    logManger.ConsoleMessage($"SEND---->网口:[{ConnectInfo.IpAddress}]  LENGTH:[{data.Length}]");

                // The byte count from Socket.Send is dropped and success is reported as 1.
                socketSend.Send(data);
                return 1;
            }
            catch (Exception ex)
            {
                logManger.ConsoleMessageError(ex);
                logManger.ConsoleMessage($"Conn----网口:[{ConnectInfo.IpAddress}]   DisConnect");
                logManger.ConsoleMessage("*********************DisConnect*********************");
                // Any send failure is treated as a lost connection and clears Connected.
                OnClientDisconnected(this, ConnectInfo);
                return -1;
            }
        }


        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            // The reader sees this on its next pass; closing the socket makes a blocked Receive
            // throw, and the reader leaves its loop after the five-second pause in its catch.
            isReceiving = false;
            if (socketSend != null)
            {
                socketSend.Close();
                socketSend = null;
            }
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
            // Connected is also set in OnDataReceived, so every received chunk marks the link as
            // up as well.
            Connected = true;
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
            Connected = false;
            SocketEventHandler handler = this.ClientDisconnected;
            if (handler != null)
            {
                handler(sender, e);
            }
        }


        /// <summary>
        /// 触发数据接收事件。
        /// </summary>
        /// <param name="e">事件相关参数。</param>
        private void OnDataReceived(object sender, SocketInfo e)
        {
            Connected = true;
            SocketEventHandler handler = this.DataReceived;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        #endregion

        /// <summary>
        /// Last received chunk, or null before any data has arrived.
        /// </summary>
        public byte[] ReadComm { get { return _readBuffer; } }
    }


    /// <summary>
    /// Socket事件处理程序。
    /// </summary>
    /// <param name="sender">事件源</param>
    /// <param name="e">事件参数</param>
    public delegate void SocketEventHandler(object sender, SocketInfo e);

    /// <summary>
    /// Socket事件参数
    /// </summary>
    public class SocketInfo : EventArgs
    {
        /// <summary>
        /// 索引
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 端口号
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// IP地址
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public byte[] Datas { get; set; }
    }
}
