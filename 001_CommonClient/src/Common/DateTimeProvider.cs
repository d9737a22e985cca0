using System;

namespace Common
{
    /// <summary>The clock the client reads its current UTC time from.</summary>
    public static class DateTimeProvider
    {
        public static DateTime UtcNow => DateTime.UtcNow;
    }
}
