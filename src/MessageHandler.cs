/*
 * Collects raw byte chunks from a receiving thread and turns them into BluethParams messages on
 * Unity's main thread. PushData copies each chunk into a locked list. Update swaps that list out
 * and appends the chunks to a growable buffer. It then parses as many whole packets as
 * BluethParams.Parse allows, keeps any trailing partial packet for the next frame, and raises
 * OnMsg once per message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 功能：
/// 处理头显发来的数据：接收线程中存入数据，主线程中解析完整的数据包并派发
/// 与 BLManager 挂在同一个常驻物体 "BL" 上
/// </summary>
public class MessageHandler : MonoBehaviour
{
    /// <summary>
    /// 当前实例（Awake 时设置，销毁时清空）
    /// </summary>
    public static MessageHandler Instance { get; private set; }

    /// <summary>
    /// 收到一条完整指令时在主线程中调用
    /// </summary>
    public event Action<BluethParams> OnMsg;

    //接收线程存入、主线程取出的数据
    private readonly object lockObj = new object();
    private List<byte[]> receivedData = new List<byte[]>();

    //等待解析的数据（可能含有不完整的包）
    private byte[] buffer = new byte[1024];
    private int bufferCount = 0;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// 存入收到的数据，可在接收线程中调用
    /// </summary>
    /// <param name="bytes"></param>
    public void PushData(byte[] bytes)
    {
        if (bytes == null || bytes.Length == 0)
            return;
        // 复制一份，接收线程会继续使用自己的缓冲区
        byte[] copy = new byte[bytes.Length];
        Array.Copy(bytes, copy, bytes.Length);
        lock (lockObj)
        {
            receivedData.Add(copy);
        }
    }

    void Update()
    {
        List<byte[]> datas = null;
        lock (lockObj)
        {
            if (receivedData.Count > 0)
            {
                // The list is swapped rather than iterated under the lock, so the receiving thread
                // waits only for the swap.
                datas = receivedData;
                receivedData = new List<byte[]>();
            }
        }
        if (datas == null)
            return;

        foreach (var data in datas)
        {
            Append(data);
        }

        // 先取出所有完整的包，不完整的部分留到下次
        List<BluethParams> messages = new List<BluethParams>();
        int offset = 0;
        int skipped = 0;
        while (offset < bufferCount)
        {
            int used;
            BluethParams p = BluethParams.Parse(buffer, offset, bufferCount - offset, out used);
            // When Parse consumes zero bytes, the loop stops and the rest waits for more data. A
            // null result with bytes consumed counts those bytes as discarded.
            if (used == 0)
                break;
            if (p != null)
                messages.Add(p);
            else
                skipped += used;
            offset += used;
        }
        bufferCount -= offset;
        // Unparsed bytes move to the front: with 30 buffered and 20 consumed, bytes 20–29 become
        // 0–9 and bufferCount is 10.
        Array.Copy(buffer, offset, buffer, 0, bufferCount);

        if (skipped > 0)
        {
            Debug.LogWarning("丢弃无效数据：" + skipped + " 字节");
        }

        foreach (var p in messages)
        {
            if (OnMsg == null)
                continue;
            // Each handler call is wrapped, so an exception from one message is logged and later
            // messages are still dispatched.
            try
            {
                OnMsg(p);
            }
            catch (Exception e)
            {
                Debug.LogError("处理指令出错：" + p.Type + "\n" + e);
            }
        }
    }

    /// <summary>
    /// 追加到待解析数据后面
    /// </summary>
    /// <param name="data"></param>
    private void Append(byte[] data)
    {
        if (bufferCount + data.Length > buffer.Length)
        {
            // Growth at least doubles: a 1024 buffer holding 1000 bytes plus 100 new gives
            // max(2048, 1100) = 2048.
            byte[] newBuffer = new byte[Math.Max(buffer.Length * 2, bufferCount + data.Length)];
            Array.Copy(buffer, newBuffer, bufferCount);
            buffer = newBuffer;
        }
        Array.Copy(data, 0, buffer, bufferCount, data.Length);
        bufferCount += data.Length;
    }
}
