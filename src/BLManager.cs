using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

/// <summary>
/// 功能：
/// 管理蓝牙连接
/// </summary>
public class BLManager : MonoBehaviour
{
    public static BLManager Instance = null;
    [SerializeField] private GameObject panel;
    public GameObject manager;

    public bool deviceConnected=false;
    private bool deviceStart=false;

    private string _ip = "192.168.30.18";  //本机IP
    private int _port = 10000;  //端口,任意定义，最好避免冲突端口

    private Socket _client; //客户端监听的socket
    private Thread _acceptServerMsg;    //接收服务器端消息的线程

    private Queue<KeyValuePair<byte[],Action>> msgNeedSendQueue = new Queue<KeyValuePair<byte[],Action>>();//等待发送的消息队列
    private System.Threading.Timer m_HeartBitTimer;
    private int DIS_CONNECT_TIME = 5; //设置5秒为超时连接，可以根据实情进行改动

    private double m_TimeStamp = 0;  //心跳描述的时间戳
    private float heartTime = 0;
    private float sendCmdTimer = 0;//发送间隔
    private bool canSendNext = true;//可以发送下一个

    void Awake()
    {
        Instance = this;
    }
    /// <summary>
    /// 检查是否已连接
    /// </summary>
    /// <returns></returns>
    public bool CheckBle()
    {
        if (!deviceConnected)
        {   
            panel.gameObject.SetActive(true);
            return false;
        }
        return true;
    }
    /// <summary>
    /// 显示
    /// </summary>
    public void Show()
    {
        panel.gameObject.SetActive(true);
    }
    /// <summary>
    /// 关闭连接界面
    /// </summary>
    public void Hide()
    {
        panel.gameObject.SetActive(false);
        if (manager != null)
            manager.GetComponent<MainManager>().loading.Close();
    }
    /// <summary>
    /// 断开蓝牙连接
    /// </summary>
    public void BreakConnect(Action onfinished = null)
    {
        if (deviceConnected)
        {
            Close();
        }

        if (onfinished != null)
            onfinished();
    }

    /// <summary>
    /// 断开连接后，需要开启服务
    /// </summary>
    public void Init()
    {
        if (!deviceStart)
            StartUp();
    }

    #region  指令发送

    void Update()
    {
        // Commands are drained at most one per 0.125 s tick, so a burst of N queued commands takes
        // about N × 0.125 s to go out; two sends queued back to back leave roughly 125 ms apart.
        if(Time.time-sendCmdTimer>0.125f)
        {
            sendCmdTimer = Time.time;
            // While disconnected nothing is dequeued, so queued commands wait and are sent in
            // order once the link comes back, unless ClearCmd runs first.
            if (msgNeedSendQueue.Count> 0 && deviceConnected)
            {
                KeyValuePair<byte[], Action> pair;
                lock (msgNeedSendQueue) { pair = msgNeedSendQueue.Dequeue(); }
                SendCommandNow(pair.Key, pair.Value);
            }
        }
        
    }

    /// <summary>
    /// 解析指令
    /// </summary>
    /// <param name="bytes"></param>
    protected void ParseCommand(byte[] bytes)
    {
        MessageHandler.Instance.PushData(bytes);
    }

    /// <summary>
    /// 使用客户端发送数据
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public bool SendCommandNow(byte[] bytes,Action callback=null)
    {
        try
        {
            // The callback runs only after Send returns without throwing; on any exception it is
            // skipped and the command is not queued again. When the link has dropped, it is closed
            // and the service restarted, so that Connect can link again.
            _client.Send(bytes);
            if (callback != null)
                callback();
            return true;
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
            if (!_client.Connected)
            {
                Close();
                Init();
            }
            return false;
        }
    }
    /// <summary>
    /// 延时发送数据
    /// </summary>
    /// <param name="bytes"></param>
    public void SendCommand(byte[] bytes,Action callback=null)
    {
        // Only enqueues; the actual send happens later on the main thread in Update, so callbacks
        // that load scenes or touch UI run on the main thread. The heartbeat timer enqueues from
        // another thread, so the queue is locked.
        lock (msgNeedSendQueue) { msgNeedSendQueue.Enqueue(new KeyValuePair<byte[],Action>(bytes,callback)); }
        
    }

    /// <summary>
    /// 清空指令队列
    /// </summary>
    public void ClearCmd()
    {
        lock (msgNeedSendQueue) { msgNeedSendQueue.Clear(); }
    }

    /// <summary>
    /// 断开连接
    /// </summary>
    public void DisConnected()
    {
        //开启UI
        manager.GetComponent<MainManager>().BackOnClick();
      
    }

    #endregion

    #region   连接相关
    /// <summary>
    /// 开启服务
    /// </summary>
    public void StartUp()
    {
        try
        {
            //获取本机IP
            _ip = Network.player.ipAddress;

            //客户端监听
            _client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            deviceStart = true;

            Debug.Log("已开启："+_ip);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }
    }


    /// <summary>
    /// 客户端连接服务器
    /// </summary>
    public void Connect(string  ip)
    {
        try
        {
            if (!deviceConnected)
            {
                // Connect blocks the calling thread until the socket connects or fails; on failure
                // deviceConnected stays false and the receive thread and heartbeat timer are never
                // started.
                _client.Connect(ip, _port);    //连接服务器

                _acceptServerMsg = new Thread(AcceptServerMsg);
                _acceptServerMsg.Start();

                // The timer fires right away and then every 5000 ms on a thread-pool thread, not
                // on the Unity main thread.
                m_HeartBitTimer = new Timer(HeartBit, 0, 0, 5000);  //每隔5秒检测一次连接状态
                deviceConnected = true;

                PlayerSettingMannager.Instance.SetData(PlayerSettingMannager.Instance.connectToDevice, ip);
                Debug.Log("已连接：" + ip);
                panel.SetActive(false);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }
    }

    /// <summary>
    /// 客户端接受服务器端的信息
    /// </summary>
    public void AcceptServerMsg()
    {
        byte[] buffer = new byte[65536];

        while (true)
        {
            try
            {
                // Receive blocks this thread; the loop ends when the device closes the link (0 bytes
                // read), on a socket error, or through Abort in Close.
                int iReadCount = _client.Receive(buffer);

                if (iReadCount > 0)
                {
                    byte[] data = new byte[iReadCount];
                    Array.Copy(buffer, data, iReadCount);
                    ParseCommand(data);
                }
                else
                {
                    break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                break;
            }
        }
    }
    //客户端向服务器传输数据
    public void Send(string str)
    {
        try
        {
            //数据转换为字节码
            byte[] msg = System.Text.Encoding.UTF8.GetBytes(str);

            _client.Send(msg);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }
    }

    /// <summary>
    /// 关闭连接
    /// </summary>
    public void Close()
    {
        // Close acts only when StartUp has run and Connect succeeded, also when the device has
        // already dropped the link; otherwise the flags are left as they are.
        if (deviceStart && deviceConnected)
        {
            // 先结束接收线程，再关闭连接
            _acceptServerMsg.Abort();
            m_HeartBitTimer.Dispose();
            _client.Close();
            deviceConnected = false;
            deviceStart = false;
            Debug.Log("已关闭：Click");
        }
    }

    //心跳检测

    private void HeartBit(object state)
    {
        TimeSpan ts = DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0);

        // The first tick only records the time; a heartbeat goes out on a later tick once more
        // than DIS_CONNECT_TIME seconds have passed.
        if (m_TimeStamp == 0)
        {
            m_TimeStamp = ts.TotalSeconds;
        }

        if ((ts.TotalSeconds - m_TimeStamp) > DIS_CONNECT_TIME)  //如果时间大于5秒，就发送一条无效的数据给服务器端，试探服务器连接是否正常
        {
            m_TimeStamp = ts.TotalSeconds;
          
            BluethParamsHeart bluethParamsHeart = new BluethParamsHeart();
            byte[] sendData = bluethParamsHeart.GenerateBits();

            // Called from the timer thread, this only adds to the queue, and Update drains it on
            // the main thread.
            SendCommand(sendData, () => {});
        }
    }




    void OnDestroy()
    {
        Close();
    }
    #endregion
}
