/*
 * Builds and parses the little-endian packets exchanged with the headset. Each subclass fixes a
 * Command and passes its values to the base constructor, which checks them against DataCount, and
 * GenerateBits lays them out behind the header. On receipt, Parse is called over a byte buffer: it
 * drops bytes up to the next 0xAA, waits while a packet is incomplete, and hands complete ones to
 * Create to pick the subclass. Floats travel as their raw 32-bit pattern inside the int slots.
 */
using System;
using UnityEngine;

/// <summary>
/// 功能：
/// 与头显之间的指令数据包
/// 格式（小端）：
///   0-1  包头标记 0xAA 0x55
///   2-3  包总长度（包头加数据，ushort）
///   4-5  指令号 Command（ushort）
///   6-   数据，每项 4 字节：int 或 float
/// 包自带长度，一次读取中可以有多个包，也可以只有一个包的一部分
/// </summary>
public abstract class BluethParams
{
    /// <summary>
    /// 包头长度
    /// </summary>
    public const int HeaderLength = 6;

    private const byte Mark0 = 0xAA;
    private const byte Mark1 = 0x55;

    /// <summary>
    /// 指令类型
    /// </summary>
    public Command Type { get; private set; }

    /// <summary>
    /// 数据，每项 4 字节
    /// </summary>
    protected int[] Data { get; private set; }

    /// <summary>
    /// Rejects a data array whose length differs from DataCount(type), so every instance has a
    /// packet length Parse will accept; commands without data get an empty params array.
    /// </summary>
    protected BluethParams(Command type, params int[] data)
    {
        if (data.Length != DataCount(type))
        {
            throw new ArgumentException(string.Format("指令 {0} 的数据应为 {1} 项，实际 {2} 项", type, DataCount(type), data.Length));
        }
        Type = type;
        Data = data;
    }

    /// <summary>
    /// 生成发送的数据包
    /// </summary>
    /// <returns></returns>
    public byte[] GenerateBits()
    {
        // Example: BluethParamsDistance(300) gives length 6 + 1*4 = 10 and Type 13, so the packet
        // is AA 55 0A 00 0D 00 2C 01 00 00, with 300 = 0x012C written low byte first.
        int length = HeaderLength + Data.Length * 4;
        byte[] bits = new byte[length];
        bits[0] = Mark0;
        bits[1] = Mark1;
        bits[2] = (byte)(length & 0xFF);
        bits[3] = (byte)((length >> 8) & 0xFF);
        bits[4] = (byte)((int)Type & 0xFF);
        bits[5] = (byte)(((int)Type >> 8) & 0xFF);
        for (int i = 0; i < Data.Length; i++)
        {
            int value = Data[i];
            int index = HeaderLength + i * 4;
            bits[index] = (byte)(value & 0xFF);
            bits[index + 1] = (byte)((value >> 8) & 0xFF);
            bits[index + 2] = (byte)((value >> 16) & 0xFF);
            bits[index + 3] = (byte)((value >> 24) & 0xFF);
        }
        return bits;
    }

    /// <summary>
    /// 从 buf[offset] 起的 count 个字节中解析一个数据包。
    /// 返回解析出的包，used 为它的长度；
    /// 包还不完整时返回 null，used 为 0，等后面的数据到了再解析；
    /// 开头不是有效的包时返回 null，used 为要丢弃的字节数（跳到下一个包头标记）。
    /// </summary>
    /// <param name="buf"></param>
    /// <param name="offset"></param>
    /// <param name="count"></param>
    /// <param name="used"></param>
    /// <returns></returns>
    public static BluethParams Parse(byte[] buf, int offset, int count, out int used)
    {
        used = 0;
        // A lone 0xAA at the end of the buffer passes the marker test below and then waits for
        // more bytes with used left at 0.
        if (count <= 0)
            return null;

        // 开头不是包头标记：丢弃到下一个 0xAA 为止
        if (buf[offset] != Mark0 || (count > 1 && buf[offset + 1] != Mark1))
        {
            used = SkipToMark(buf, offset, count);
            return null;
        }
        if (count < HeaderLength)
            return null;

        // Both header fields are read low byte first, matching GenerateBits; a length that
        // disagrees with the command's expected size is treated as a bad header rather than waited
        // on.
        int length = buf[offset + 2] | (buf[offset + 3] << 8);
        int kind = buf[offset + 4] | (buf[offset + 5] << 8);
        // 未知指令或长度与指令不符：不是有效的包
        if (!Enum.IsDefined(typeof(Command), kind) || length != HeaderLength + DataCount((Command)kind) * 4)
        {
            used = SkipToMark(buf, offset, count);
            return null;
        }
        // Only with a valid header is a short buffer a partial packet: returning with used 0 lets
        // the caller keep the bytes. A SyncPoint packet, for instance, needs 18 bytes.
        if (count < length)
            return null;

        int[] data = new int[(length - HeaderLength) / 4];
        for (int i = 0; i < data.Length; i++)
        {
            int index = offset + HeaderLength + i * 4;
            data[i] = buf[index] | (buf[index + 1] << 8) | (buf[index + 2] << 16) | (buf[index + 3] << 24);
        }
        used = length;
        return Create((Command)kind, data);
    }

    /// <summary>
    /// 跳过开头一个字节，直到下一个包头标记
    /// </summary>
    private static int SkipToMark(byte[] buf, int offset, int count)
    {
        // Starts at 1 so the current byte is always consumed, even when it is 0xAA followed by a
        // wrong second byte; with no later 0xAA the whole count is skipped.
        int skip = 1;
        while (skip < count && buf[offset + skip] != Mark0)
        {
            skip++;
        }
        return skip;
    }

    /// <summary>
    /// 每种指令的数据项数
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private static int DataCount(Command type)
    {
        // These counts fix each command's packet size at 6 + 4 * count bytes; commands not listed
        // carry no data and give 6-byte packets.
        switch (type)
        {
            case Command.OpenScene:
            case Command.ChangeImage:
            case Command.Distance:
                return 1;
            case Command.SyncPoint:
            case Command.SyncRotate:
            case Command.KONGZHI_POINT:
                return 3;
            case Command.SetLitiImage:
                return 4;
            case Command.SetOutLine:
                return 6;
            default:
                return 0;
        }
    }

    /// <summary>
    /// 按指令类型生成对应的参数
    /// </summary>
    private static BluethParams Create(Command type, int[] data)
    {
        // Every defined Command has a case here, so after Parse's Enum.IsDefined check the default
        // throw is not reached.
        switch (type)
        {
            case Command.Heart:
                return new BluethParamsHeart();
            case Command.OK:
                return new BluethParamsOK();
            case Command.Cancel:
                return new BluethParamsCancel();
            case Command.Next:
                return new BluethParamsNext();
            case Command.Last:
                return new BluethParamsLast();
            case Command.Close:
                return new BluethParamsClose();
            case Command.Add:
                return new BluethParamsAdd();
            case Command.Reduce:
                return new BluethParamsReduce();
            case Command.ChangeEye_CL:
                return new BluethParamsChangeEye_CL();
            case Command.NotSee_CL:
                return new BluethParamsNotSee_CL();
            case Command.OpenScene:
                return new BluethParamsOpenScene(data[0]);
            case Command.ChangeImage:
                return new BluethParamsChangeImage(data[0]);
            case Command.Distance:
                return new BluethParamsDistance(data[0]);
            case Command.SyncPoint:
            case Command.KONGZHI_POINT:
                return new BluethParamsSyncPoint(type, ToVector3(data));
            case Command.SyncRotate:
                return new BluethParamsSyncRotate(ToVector3(data));
            case Command.SetLitiImage:
                // Any nonzero fourth value reads as true and is stored again as 1.
                return new BluethParamsLiTiImage(data[0], data[1], data[2], data[3] != 0);
            case Command.SetOutLine:
                return new BluethParamsSetOutLine(data[0], data[1], data[2], data[3], data[4], data[5]);
            default:
                throw new ArgumentException("未知指令：" + type);
        }
    }

    /// <summary>
    /// float 按 4 字节存入 int
    /// </summary>
    protected static int FloatToBits(float value)
    {
        // Both conversions use the same machine byte order, so only the 32-bit pattern is carried;
        // wire byte order is set by GenerateBits and Parse.
        return BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
    }

    /// <summary>
    /// int 中的 4 字节还原为 float
    /// </summary>
    protected static float BitsToFloat(int bits)
    {
        return BitConverter.ToSingle(BitConverter.GetBytes(bits), 0);
    }

    protected static int[] FromVector3(Vector3 v)
    {
        return new int[] { FloatToBits(v.x), FloatToBits(v.y), FloatToBits(v.z) };
    }

    protected static Vector3 ToVector3(int[] data)
    {
        return new Vector3(BitsToFloat(data[0]), BitsToFloat(data[1]), BitsToFloat(data[2]));
    }
}
