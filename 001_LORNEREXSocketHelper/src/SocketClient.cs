/*
 * Keeps one TCP connection to a server and reads it on a background thread. Init closes any
 * earlier socket, opens a new one with keep-alive, connects, raises the connected event and starts
 * Receive. Receive copies each chunk into the shared SocketInfo and raises the data event. Send
 * writes on the caller's thread. A zero-length read, a read failing on a dropped link, a failed
 * send or Dispose raises the disconnected event, and the raisers also set the Connected flag that
 * gates Receive and Send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LORNEREX.CommonHelper;

namespace LORNEREX.SocketHelper
{
    /// <summary>
    /// Handlers get the client as sender and the same SocketInfo object every time, so its Datas is
    /// overwritten by each read.
    /// </summary>
    delegate void SocketEventHandler(object sender, SocketInfo e);
    class SocketClient : IDisposable
    {
        public string ServerIpAddress { get; set; }
        public int Index { get; set; }
        public Boolean Connected { get; set; }
        internal event SocketEventHandler ClientConnected;
        internal event SocketEventHandler ClientDisconnected;
        internal event SocketEventHandler DataReceived;
        private Socket socketSend = null;
        private Thread _receiveTd = null;
        private bool isReceiving = true;
        private int RecvBufferSize = 1024;
        private byte[] _readBuffer;
        private SocketInfo ConnectInfo = null;
        private LogWriter logManger = null;
        /// <summary>
        /// Holds the latest read, trimmed to its real length, and is null before the first read.
        /// </summary>
        public byte[] ReadComm
        {

            get { return _readBuffer; }
        }
        /// <summary>
        ///   初始化
        /// </summary>
        /// <param name="_ConnectInfo">连接信息</param>
        /// <param name="isFirst">是否首次初始化</param>
        internal void Init(SocketInfo _ConnectInfo, bool isFirst = true)
        {
            try
            {
                // Clearing the reference makes an earlier receive loop fail its thread check and
                // exit on its next pass; closing the old socket below ends a read it is blocked
                // in.
                if (_receiveTd != null)
                {
                    _receiveTd = null;
                    Thread.Sleep(1000);
                }
                ConnectInfo = _ConnectInfo;
                ServerIpAddress = ConnectInfo.ServerIpAddress;
                logManger = new LogWriter($"{ConnectInfo.ServerIpAddress}_{ConnectInfo.Port}");
                if (isFirst)
                    logManger.RecordLog($"**********INIT**************");
                else
                    logManger.RecordLog($"**********RINIT**************");
                socketSend?.Close();
                socketSend = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                #region 设置KeepAlive
                // Builds the Windows keep-alive structure of three unsigned 32-bit fields: on/off
                // (1 = on), the idle time before the first probe and the interval between probes,
                // both 1000 ms here.
                byte[] inOptionValues = new byte[12];
                BitConverter.GetBytes((uint)1).CopyTo(inOptionValues, 0);
                BitConverter.GetBytes((uint)1000).CopyTo(inOptionValues, 4);     //监测时间  
                BitConverter.GetBytes((uint)1000).CopyTo(inOptionValues, 8);     //检测时间间隔  
                socketSend.IOControl(IOControlCode.KeepAliveValues, inOptionValues, null);
                #endregion

                IPAddress ip = IPAddress.Parse(ConnectInfo.ServerIpAddress);
                IPEndPoint ep = new IPEndPoint(ip, ConnectInfo.Port);
                // If Connect throws, the connected event and the thread start are skipped and the
                // catch only logs, leaving Connected as it was.
                socketSend.Connect(ep);
                logManger.RecordLog($"Conn----网口:[{ConnectInfo.ServerIpAddress}]-{ConnectInfo.Port}   Connect");
                //连接成功
                OnClientConnected(this, ConnectInfo);
                isReceiving = true;
                _receiveTd = new Thread(Receive);
                _receiveTd.IsBackground = true;
                _receiveTd.Start();
            }
            catch (Exception e)
            {

                logManger.RecordError(e);
            }

        }
        #region Receive
        private void Receive(object o)
        {

            // Once Init stores another thread in _receiveTd, this loop exits on its next pass, so
            // only the newest loop keeps reading.
            while (isReceiving && _receiveTd == Thread.CurrentThread)//可以控制是否接收数据
            {
                try
                {
                    if (Connected)
                    {
                        byte[] recv = new byte[RecvBufferSize];
                        // Reads at most 1024 bytes per call, so a longer message can reach
                        // handlers split over several DataReceived events.
                        int result = socketSend.Receive(recv);
                        if (result == 0)
                        {
                            logManger.RecordLog($"Conn----网口:[{ConnectInfo.ServerIpAddress}]   DisConnect");
                            logManger.RecordLog($"*********************DisConnect*********************");
                            //掉线
                            OnClientDisconnected(this, ConnectInfo);
                            return;
                        }
                        // For example, 37 bytes read into the 1024-byte buffer give a 37-element
                        // array; the clone is what both ReadComm and Datas expose.
                        recv = recv.ToList().Take(result).ToArray();
                        _readBuffer = (byte[])recv.Clone();

                        ConnectInfo.Datas = _readBuffer;
                        logManger.RecordLog($"RECV---->网口:[{ConnectInfo.ServerIpAddress}]  LENGTH:[{recv.Length}]  DATA:[{Encoding.UTF8.GetString(recv)}]");
                        OnDataReceived(this, ConnectInfo);
                    }
                    else
                    {
                        Thread.Sleep(5000);
                    }


                }
                catch (Exception E)
                {
                    logManger.RecordError(E);
                    // A read that fails because the peer reset the link ends the thread with a
                    // disconnect event, so the owner's loop reconnects; other errors are retried
                    // after five seconds.
                    if (_receiveTd == Thread.CurrentThread && isReceiving && !socketSend.Connected)
                    {
                        OnClientDisconnected(this, ConnectInfo);
                        return;
                    }
                    Thread.Sleep(5000);
                }
            }
        }
        #endregion

        #region Send
        internal int Send(byte[] data)
        {
            try
            {
                // Returns -1 without touching the socket when not connected, which also covers the
                // socket nulled by Dispose.
                if (!Connected)
                    return -1;

                if (data.Length < 1000)
                    logManger.RecordLog($"SEND---->网口:[{ConnectInfo.ServerIpAddress}]  LENGTH:[{data.Length}]  DATA:[{Encoding.UTF8.GetString(data)}]");
                else
                    //数据过长，只记录长度
                    logManger.RecordLog($"SEND---->网口:[{ConnectInfo.ServerIpAddress}]  LENGTH:[{data.Length}]");
                socketSend.Send(data);
                return 1;
            }
            catch (Exception e)
            {
                logManger.RecordError(e);
                logManger.RecordLog($"Conn----网口:[{ConnectInfo.ServerIpAddress}]   DisConnect");
                logManger.RecordLog($"*********************DisConnect*********************");
                // A failed send is treated as a dropped link and reported through the disconnected
                // event.
                OnClientDisconnected(this, ConnectInfo);
                return (-1);
            }
        }
        #endregion

        #region Dispose
        public void Dispose()
        {
            // Stops the receive loop after its current read; closing the socket makes a blocked
            // Receive throw. The disconnect event lets the owner's loop reconnect.
            isReceiving = false;
            if (socketSend != null)
            {
                socketSend.Close();
                // Nulling the field lets the next Init skip the close through its null-conditional
                // call.
                socketSend = null;
            }
            OnClientDisconnected(this, ConnectInfo);
        }
        #endregion

        #region OnEvent
        /// <summary>
        /// Each raiser sets Connected before invoking, so handlers see the new state; copying the
        /// delegate to a local keeps an unsubscribe on another thread from nulling it between the
        /// check and the call.
        /// </summary>
        private void OnClientConnected(object sender, SocketInfo e)
        {
            Connected = true;
            SocketEventHandler handler = ClientConnected;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        private void OnClientDisconnected(object sender, SocketInfo e)
        {
            Connected = false;
            SocketEventHandler handler = ClientDisconnected;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        private void OnDataReceived(object sender, SocketInfo e)
        {
            // A successful read also marks the client connected.
            Connected = true;
            SocketEventHandler handler = DataReceived;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        #endregion
    }
}
