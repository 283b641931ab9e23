using LitJson;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
public class Same
{
    /// <summary>
    /// A选项 是否为正
    /// </summary>
    public bool valueA;
    /// <summary>
    /// B
    /// </summary>
    public bool valueB;
    /// <summary>
    /// C
    /// </summary>
    public bool valueC;
    /// <summary>
    /// D分数 
    /// </summary>
    public string valueD;
    /// <summary>
    /// E
    /// </summary>
    public string valueE;
    /// <summary>
    /// F
    /// </summary>
    public string valueF;
    /// <summary>
    /// G
    /// </summary>
    public string valueG;
    /// <summary>
    /// 距离 
    /// </summary>
    public string distance;

    /// <summary>
    /// Builds "A;B;C;D;E;F;G;distance" with bools as 1 or 0, e.g. true, false, true, "5" and the
    /// rest null gives "1;0;1;5;;;;". A null string adds nothing, so there are always eight fields.
    /// </summary>
    public string GetString()
    {
        string t = string.Empty;
        t += valueA ? "1" : "0";
        t += ";";

        t += valueB ? "1" : "0";
        t += ";";

        t += valueC ? "1" : "0";
        t += ";";

        t += valueD + ";";
        t += valueE + ";";
        t += valueF + ";";
        t += valueG + ";";
        t += distance;
        return t;
    }
}
public class Hess
{
    /// <summary>
    /// 左边的点
    /// </summary>
    public string left;
    /// <summary>
    /// 右边的点
    /// </summary>
    public string right;

    /// <summary>
    /// 距离 
    /// </summary>
    public string distance;

}
public class Hess_Point
{
    public List<Vector3> leftPoint = new List<Vector3>();
    public List<Vector3> rightPoint = new List<Vector3>();
    /// <summary>
    /// 距离 
    /// </summary>
    public string distance;

    /// <summary>
    /// Each point adds "x,y|" and z is dropped; left (1,2),(3,4), no right points and distance "50"
    /// give "1,2|3,4|;;50".
    /// </summary>
    public string GetString()
    {
        Debug.LogError(leftPoint);
        Debug.LogError(rightPoint);
        string t = string.Empty;
        foreach (var v in leftPoint)
        {
            t += v.x + "," + v.y + "|";
        }
        t += ";";
        foreach (var v in rightPoint)
        {
            t += v.x + "," + v.y + "|";
        }
        t += ";";
        t += distance;
        return t;
    }
}

public class Blend
{
    /// <summary>
    /// 不融合点
    /// </summary>
    public string valueA;
    /// <summary>
    /// 暂定融合点
    /// </summary>
    public string valueB;
    /// <summary>
    /// 距离 
    /// </summary>
    public string distance;


    /// <summary>
    /// Three fields in this order; a null part leaves an empty slot between separators.
    /// </summary>
    public string GetString()
    {
        return valueA + ";" + valueB + ";" + distance;
    }
}
//分数
public class Stereo
{
    /// <summary>
    /// 左边得分
    /// </summary>
    public int valueA;
    /// <summary>
    /// 右边得分
    /// </summary>
    public int valueB;

    /// <summary>
    /// Left score first, e.g. 3 and 5 give "3;5".
    /// </summary>
    public string GetString()
    {
        return valueA + ";" + valueB;
    }
}
public class Contrast
{
    /// <summary>
    /// 左边的值
    /// </summary>
    public int[] valueA = new int[6];
    /// <summary>
    /// 右边的值 俺左右含义都差不多
    /// </summary>
    public int[] valueB = new int[6];

    /// <summary>
    /// 距离 
    /// </summary>
    public string distance;

    /// <summary>
    /// Distance comes first here, unlike the other summaries: distance "40", A {1,2,3,4,5,6} and B
    /// all zero give "40;1,2,3,4,5,6;0,0,0,0,0,0". The last element gets no trailing comma.
    /// </summary>
    public string GetString()
    {
        string t = string.Empty;
        t = t + distance + ";";
        for (int i = 0, length = valueA.Length; i < length; i++)
        {
            t += valueA[i] + (i == length - 1 ? string.Empty : ",");
        }
        t += ";";
        for (int i = 0, length = valueB.Length; i < length; i++)
        {
            t += valueB[i] + (i == length - 1 ? string.Empty : ",");
        }
        return t;
    }
}
public class Contrast4
{
    /// <summary>
    /// curveId
    /// </summary>
    public string valueA;
    /// <summary>
    /// leftResponses
    /// </summary>
    public string valueB;
    /// <summary>
    /// rightResponses
    /// </summary>
    public string valueC;
    public string valueD;
    /// <summary>
    /// 距离 
    /// </summary>
    public string distance;

    /// <summary>
    /// Null fields leave empty slots, so there are always five fields.
    /// </summary>
    public string GetString()
    {
        return valueA + ";" + valueB + ";" + valueC + ";" + valueD + ";" + distance;
    }
}
public class OutLine
{
    public int valueA;
    public string jiaobiao;

    /// <summary>
    /// Grade first, then jiaobiao; Direction and Exquisite use the opposite order.
    /// </summary>
    public string GetString()
    {
        return valueA + ";" + jiaobiao;
    }
}
public class Direction
{
    public string jiaobiao;
    public int valueA;

    /// <summary>
    /// jiaobiao first: "5" and grade 3 give "5;3".
    /// </summary>
    internal string GetString()
    {
        return jiaobiao + ";" + valueA;
    }
}
public class Exquisite
{
    public string jiaobiao;
    public int valueA;

    internal string GetString()
    {
        return jiaobiao + ";" + valueA;
    }
}
public class Colour
{
    public string valueA;

    internal string GetString()
    {
        return valueA;
    }
}
public class CheckInfo : MonoBehaviour
{
    public static CheckInfo Instance = new CheckInfo();
    /// <summary>
    /// 同时视
    /// </summary>
    public Same same;
    /// <summary>
    /// 聂氏4
    /// </summary>
    public Hess hess;
    /// <summary>
    /// 聂氏4
    /// </summary>
    public Hess_Point hessPoint;
    public Blend blend;
    public Stereo stereo;
    public Contrast contrast;
    public Contrast4 contrast4;
    public OutLine outline;
    public Direction direction;
    public Exquisite exquisite;
    public Colour colour;

    /// <summary>
    /// Only -1 makes GetCheckInfoJD return null; the default 0 still builds a report.
    /// </summary>
    public int reportId;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Clears every test result but leaves reportId as it is.
    /// </summary>
    public void InitData()
    {
        same = null;
        hess = null;
        hessPoint = null;
        blend = null;
        stereo = null;
        contrast = null;
        contrast4 = null;
        outline = null;
        direction = null;
        exquisite = null;
        colour = null;
    }


    /// <summary>
    /// Each test that is not null writes two entries: a Chinese-keyed object with the raw fields
    /// and an English-keyed object whose single "value" holds the GetString summary. Tests left
    /// null are skipped, so with none set the result is "{}".
    /// </summary>
    public string GetCheckInfoJD()
    {
        if (reportId == -1)
        {
            return null;
        }
        StringBuilder result = new StringBuilder();
        JsonWriter writer = new JsonWriter(result);
        writer.WriteObjectStart();
        if (same != null)
        {
            writer.WritePropertyName("同时视");
            writer.WriteObjectStart();
            writer.WritePropertyName("valueA");
            writer.Write(same.valueA);
            writer.WritePropertyName("valueB");
            writer.Write(same.valueB);
            writer.WritePropertyName("valueC");
            writer.Write(same.valueC);
            writer.WritePropertyName("valueD");
            writer.Write(same.valueD);
            writer.WritePropertyName("valueE");
            writer.Write(same.valueE);
            writer.WritePropertyName("valueF");
            writer.Write(same.valueF);
            writer.WritePropertyName("valueG");
            writer.Write(same.valueG);
            writer.WritePropertyName("distance");
            writer.Write(same.distance);
            writer.WriteObjectEnd();

            // Same data again as one string, for readers that take the English key.
            writer.WritePropertyName("simultaneous");
            writer.WriteObjectStart();
            writer.WritePropertyName("value");
            writer.Write(same.GetString());
            writer.WriteObjectEnd();
        }
        // Hess writes only the raw object and hessPoint only the English summary; each is written
        // independently of the other.
        if (hess != null)
        {
            writer.WritePropertyName("眼位");
            writer.WriteObjectStart();
            writer.WritePropertyName("left");
            writer.Write(hess.left);
            writer.WritePropertyName("right");
            writer.Write(hess.right);
            writer.WritePropertyName("distance");
            writer.Write(hess.distance);
            writer.WriteObjectEnd();
        }
        if (hessPoint != null)
        {
            writer.WritePropertyName("eyepos");
            writer.WriteObjectStart();
            writer.WritePropertyName("value");
            writer.Write(hessPoint.GetString());
            writer.WriteObjectEnd();
        }
        if (blend != null)
        {
            writer.WritePropertyName("融合");
            writer.WriteObjectStart();
            writer.WritePropertyName("valueA");
            writer.Write(blend.valueA);
            writer.WritePropertyName("valueB");
            writer.Write(blend.valueB);
            writer.WritePropertyName("distance");
            writer.Write(blend.distance);
            writer.WriteObjectEnd();

            writer.WritePropertyName("fusion");
            writer.WriteObjectStart();
            writer.WritePropertyName("value");
            writer.Write(blend.GetString());
            writer.WriteObjectEnd();
        }
        if (stereo != null)
        {
            writer.WritePropertyName("立体视");
            writer.WriteObjectStart();
            writer.WritePropertyName("valueA");
            writer.Write(stereo.valueA);
            writer.WritePropertyName("valueB");
            writer.Write(stereo.valueB);
            writer.WriteObjectEnd();

            writer.WritePropertyName("stereopsis");
            writer.WriteObjectStart();
            writer.WritePropertyName("value");
            writer.Write(stereo.GetString());
            writer.WriteObjectEnd();
        }
        if (contrast != null)
        {
            writer.WritePropertyName("对比敏感度");
            writer.WriteObjectStart();
            writer.WritePropertyName("distance");
            writer.Write(contrast.distance);
            writer.WritePropertyName("valueA");
            // The raw object keeps the ints as JSON arrays; the summary joins them with commas
            // instead.
            writer.WriteArrayStart();
            for (int i = 0; i < contrast.valueA.Length; i++)
            {
                writer.Write(contrast.valueA[i]);
            }
            writer.WriteArrayEnd();
            writer.WritePropertyName("valueB");
            writer.WriteArrayStart();
            for (int i = 0; i < contrast.valueB.Length; i++)
            {
                writer.Write(contrast.valueB[i]);
            }
            writer.WriteArrayEnd();
            writer.WriteObjectEnd();

            writer.WritePropertyName("contrastsensitivity");
            writer.WriteObjectStart();
            writer.WritePropertyName("value");
            writer.Write(contrast.GetString());
            writer.WriteObjectEnd();
        }

        if (outline != null)
        {
            writer.WritePropertyName("视觉轮廓");
            writer.WriteObjectStart();
            writer.WritePropertyName("valueA");
            writer.Write(outline.valueA);
            // jiaobiao is written under the key "distance"; readers of the report must expect
            // that.
            writer.WritePropertyName("distance");
            writer.Write(outline.jiaobiao);
            writer.WriteObjectEnd();

            writer.WritePropertyName("visualoutline");
            writer.WriteObjectStart();
            writer.WritePropertyName("value");
            writer.Write(outline.GetString());
            writer.WriteObjectEnd();
        }
        if (contrast4 != null)
        {
            writer.WritePropertyName("视力");
            writer.WriteObjectStart();
            writer.WritePropertyName("valueA");
            writer.Write(contrast4.valueA);
            writer.WritePropertyName("valueB");
            writer.Write(contrast4.valueB);
            writer.WritePropertyName("valueC");
            writer.Write(contrast4.valueC);
            writer.WritePropertyName("valueD");
            writer.Write(contrast4.valueD);
            writer.WritePropertyName("distance");
            writer.Write(contrast4.distance);
            writer.WriteObjectEnd();

            writer.WritePropertyName("eyesight");
            writer.WriteObjectStart();
            writer.WritePropertyName("value");
            writer.Write(contrast4.GetString());
            writer.WriteObjectEnd();
        }
        if (direction != null)
        {
            writer.WritePropertyName("空间方向");
            writer.WriteObjectStart();
            writer.WritePropertyName("valueA");
            writer.Write(direction.valueA);
            // As with the outline, jiaobiao goes under "distance".
            writer.WritePropertyName("distance");
            writer.Write(direction.jiaobiao);
            writer.WriteObjectEnd();

            writer.WritePropertyName("visualdirection");
            writer.WriteObjectStart();
            writer.WritePropertyName("value");
            writer.Write(direction.GetString());
            writer.WriteObjectEnd();
        }
        if (exquisite != null)
        {
            writer.WritePropertyName("视觉精细");
            writer.WriteObjectStart();
            writer.WritePropertyName("valueA");
            writer.Write(exquisite.valueA);
            // jiaobiao again goes under "distance".
            writer.WritePropertyName("distance");
            writer.Write(exquisite.jiaobiao);
            writer.WriteObjectEnd();

            writer.WritePropertyName("Visualfine");
            writer.WriteObjectStart();
            writer.WritePropertyName("value");
            writer.Write(exquisite.GetString());
            writer.WriteObjectEnd();
        }
        if (colour != null)
        {
            writer.WritePropertyName("色觉");
            writer.WriteObjectStart();
            writer.WritePropertyName("valueA");
            writer.Write(colour.valueA);
            writer.WriteObjectEnd();

            writer.WritePropertyName("colourvision");
            writer.WriteObjectStart();
            writer.WritePropertyName("value");
            writer.Write(colour.GetString());
            writer.WriteObjectEnd();
        }
        // Closes the root object; every block above opens and closes its own objects, so skipping
        // a test keeps the JSON balanced.
        writer.WriteObjectEnd();
        return result.ToString();

    }
}
public class CheckType
{
    /// <summary>
    /// id
    /// </summary>
    public string name;
    public string id;
    /// <summary>
    /// 1客户端，2主机，3都有
    /// </summary>
    public string scene;
    public bool highLevel;
    /// <summary>
    /// 是否可用
    /// </summary>
    public bool CanCheck;
}
