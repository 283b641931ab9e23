using System;

/// <summary>
/// 日期时间格式化
/// </summary>
public static class DateTimeHelper
{
    /// <summary>
    /// 短日期：yyyy-MM-dd
    /// </summary>
    /// <param name="dateTime"></param>
    /// <returns></returns>
    public static string ToShortDateString(DateTime dateTime)
    {
        return dateTime.ToString("yyyy-MM-dd");
    }
}
