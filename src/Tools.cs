/*
 * Static helpers for form input and display: masking text, normalizing and comparing date strings,
 * mapping sex to server codes, validating input, and holding dialog messages. The angle functions
 * relate visual angle, viewing distance and on-screen size through size = 2·distance·tan(angle/2).
 * They convert centimetres to pixels at a fixed 96 dpi, and each one inverts the others.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// 功能：
/// 常用工具：字符串、日期、性别转换，视角与尺寸换算，提示文字
/// </summary>
public static class Tools
{
    /// <summary>
    /// 屏幕每厘米的像素数（按 96 dpi 计算）
    /// </summary>
    private const float PixelsPerCentimeter = 96f / 2.54f;

    /// <summary>
    /// 每个字符换成一个星号
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string StrToStar(string str)
    {
        if (string.IsNullOrEmpty(str))
            return string.Empty;
        // One star per character, so "abc" becomes "***"; only the length shows.
        return new string('*', str.Length);
    }

    /// <summary>
    /// 日期字符串转成 yyyy-MM-dd，无法识别时原样返回
    /// </summary>
    /// <param name="date"></param>
    /// <returns></returns>
    public static string DateChange(string date)
    {
        DateTime dateTime;
        if (TryParseDate(date, out dateTime))
        {
            // A value in yyyy/M/d form comes back as yyyy-MM-dd. Text that parses in none of the
            // formats is returned unchanged.
            return dateTime.ToString("yyyy-MM-dd");
        }
        return date;
    }

    /// <summary>
    /// 开始日期不晚于结束日期时返回 true
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <returns></returns>
    public static bool DateCompare(string start, string end)
    {
        DateTime startTime;
        DateTime endTime;
        if (!TryParseDate(start, out startTime) || !TryParseDate(end, out endTime))
        {
            Debug.Log("日期格式错误：" + start + " " + end);
            return false;
        }
        // Equal dates count as in order. If either side fails to parse, the result is false, the
        // same as for a reversed range.
        return startTime <= endTime;
    }

    private static bool TryParseDate(string date, out DateTime dateTime)
    {
        dateTime = DateTime.MinValue;
        if (string.IsNullOrEmpty(date))
            return false;
        string[] formats = { "yyyy-MM-dd", "yyyy-M-d", "yyyy/MM/dd", "yyyy/M/d", "yyyy-MM-dd HH:mm:ss", "yyyy/M/d H:mm:ss", "yyyyMMdd" };
        // The listed exact formats are tried first, then a general invariant-culture parse, with
        // the input trimmed for both. Null or empty input fails with MinValue.
        if (DateTime.TryParseExact(date.Trim(), formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
            return true;
        return DateTime.TryParse(date.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime);
    }

    /// <summary>
    /// 性别转成服务器的编号：男 1，女 2
    /// </summary>
    /// <param name="sex"></param>
    /// <returns></returns>
    public static string GetSexIntStr(string sex)
    {
        if (sex == "男")
            return "1";
        if (sex == "女")
            return "2";
        // Any other value, including null, maps to "0".
        return "0";
    }

    /// <summary>
    /// 在该距离上张开该视角的图片尺寸，单位与距离相同
    /// </summary>
    /// <param name="distance">距离</param>
    /// <param name="angle">视角（度）</param>
    /// <returns></returns>
    public static float GetImageSizeByDistanceAndAngle(float distance, float angle)
    {
        // Angle 90 at distance 50 gives 2·50·tan(45°) = 100 in the distance's unit.
        return 2f * distance * Mathf.Tan(angle * Mathf.Deg2Rad / 2f);
    }

    /// <summary>
    /// 在该距离（厘米）上张开该视角的图片像素数
    /// </summary>
    /// <param name="distance">距离（厘米）</param>
    /// <param name="angle">视角（度）</param>
    /// <returns></returns>
    public static float GetPixelByDistanceAndAngle(float distance, float angle)
    {
        return GetImageSizeByDistanceAndAngle(distance, angle) * PixelsPerCentimeter;
    }

    /// <summary>
    /// 该像素数的图片张开该视角时的距离（厘米）
    /// </summary>
    /// <param name="angle">视角（度）</param>
    /// <param name="pixel">像素数</param>
    /// <returns></returns>
    public static float GetDistanceByAngleAndPixel(float angle, float pixel)
    {
        // At 96 dpi, 100 px is about 2.646 cm, so at angle 90 this gives 2.646 / 2 ≈ 1.32 cm.
        float size = pixel / PixelsPerCentimeter;
        return size / (2f * Mathf.Tan(angle * Mathf.Deg2Rad / 2f));
    }

    /// <summary>
    /// 该像素数的图片在该距离（厘米）上张开的视角（度）
    /// </summary>
    /// <param name="distance">距离（厘米）</param>
    /// <param name="pixel">像素数</param>
    /// <returns></returns>
    public static float GetAngleByDistanceAndPixel(float distance, float pixel)
    {
        float size = pixel / PixelsPerCentimeter;
        // Inverse of GetPixelByDistanceAndAngle: 100 px at distance 1.32 cm gives about 90°.
        return 2f * Mathf.Atan(size / (2f * distance)) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// 输入规则
    /// </summary>
    public static class Rule
    {
        /// <summary>
        /// 输入为空时返回 true
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsNaN(string str)
        {
            // Whitespace-only input also counts as empty.
            return string.IsNullOrEmpty(str) || str.Trim().Length == 0;
        }

        /// <summary>
        /// 性别只能是男或女
        /// </summary>
        /// <param name="sex"></param>
        /// <returns></returns>
        public static bool JudgeSex(string sex)
        {
            // Only the exact strings 男 or 女 pass; surrounding spaces make the check fail.
            return sex == "男" || sex == "女";
        }
    }

    /// <summary>
    /// 提示框文字
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Message texts shown through Dialog.CreateDialog, such as NetFailed after a failed
        /// user-list request.
        /// </summary>
        public const string notFillUserInfo = "请填写完整的用户信息";
        public const string sexError = "请选择正确的性别";
        public const string NetFailed = "网络连接失败，请检查网络";
        public const string RegisterFailed = "保存失败，请重试";
        public const string IsChnagePass = "确定要修改密码吗？";
        public const string PassDifferent = "两次输入的新密码不一致";
        public const string OldPassFailed = "原密码错误";
        public const string logFailed = "登录失败";
        public const string BalanceInsufficient = "余额不足";
        public const string EndDateFailed = "结束日期不能早于开始日期";
        public const string DateIsNaN = "请选择开始日期和结束日期";
    }
}
