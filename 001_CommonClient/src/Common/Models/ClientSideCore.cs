namespace Common.Models
{
    public class ClientSideCore
    {
        private static readonly string[] sizeUnits = { "B", "KB", "MB", "GB", "TB", "PB", "EB" };

        /// <summary>A size in bytes as a short human-readable text, e.g. "1.5 MB".</summary>
        public string GetSizeString(long size)
        {
            double value = size;
            int unit = 0;
            while (System.Math.Abs(value) >= 1024 && unit < sizeUnits.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            return value.ToString(unit == 0 ? "0" : "0.#", System.Globalization.CultureInfo.InvariantCulture) + " " + sizeUnits[unit];
        }
    }
}
