/*
 * TCP client that opens one socket, connects it and reads text replies on a separate thread.
 * StartUp must run first, since it creates the socket that Connect, Send and Close use. Connect
 * then starts the receiving thread, which prints each UTF-8 chunk to the console until the server
 * closes the connection or an error occurs. Send encodes a string as UTF-8 and writes it on the
 * same socket.
 */
using UnityEngine;
using System;   
using System.Net.Sockets;
using System.Threading;
using System.Text;
using System.IO;

public class Client : MonoBehaviour{

    private Socket _client;
    //监听senver发送过来消息的线程
    private Thread _acceptServerMsg;
    private string _ip = "192.168.30.18";
    private int _port = 10000;

    void Start()
    {

    }

    void Update()
    {


    }

    //创建socket对象，初始化socket参数
    public void StartUp()
    {
        try
        {
            // Overwrites _ip with this device's address; Connect uses its own ip argument, so this
            // field plays no part in the connection.
            _ip = Network.player.ipAddress;
            //创建socket对象
            _client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }
    }

    //连接服务器的方法
    public bool Connect(string ip)
    {
        try
        {
            _client.Connect(ip, _port);
            //线程1，接受服务器端发过来的消息
            _acceptServerMsg = new Thread(AcceptServerMsg);
            _acceptServerMsg.Start();
            return true;
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
            return false;
        }
    }

    //接受服务器传过来的消息
    public void AcceptServerMsg()
    {
        // 64 KB buffer; a longer message, or one split by TCP, arrives over several Receive calls
        // and is printed in pieces.
        byte[] buffer = new byte[1024 * 64];
        while (true)
        {
            try
            {
                //把接受到的消息写进缓存中
                int length = _client.Receive(buffer);
                //服务器已断开，结束接收
                if (length == 0)
                    break;
                string str = Encoding.UTF8.GetString(buffer, 0, length);
                Console.WriteLine("Reveive Msg Form Server:{0}", str);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                break;
            }
        }
    }

    //给服务端发送消息的方法
    public void Send(string str)
    {
        try
        {
            //发送信息
            byte[] data = Encoding.UTF8.GetBytes(str);
            _client.Send(data);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }
    }

    public void Close()
    {

        // 先结束接收线程，再关闭连接；连接失败或已断开时也关闭
        if (_acceptServerMsg != null)
            _acceptServerMsg.Abort();
        _client.Close();
    }
}
