using System.Globalization;

namespace Assets.Scripts.Framework
{
    public static class ParseFloat
    {
        /// <summary>
        /// Reads a number written with a dot or a comma as decimal separator, whatever the
        /// current culture; 0 when it is not a number.
        /// </summary>
        public static float Compute(string value)
        {
            float result;
            if (string.IsNullOrWhiteSpace(value))
            {
                return 0f;
            }

            float.TryParse(value.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
            return result;
        }
    }
}
