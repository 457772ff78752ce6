/*
 * One dated data point of an indicator, with a period label, a numeric value and a date string
 * whose first four characters GetYear reads as the year.
 */
using System;

namespace MivoRia.Data
{
    [Serializable]
    public class IndicatorDetail
    {
        public string period;
        public double value;
        public string date;

        public int GetYear()
        {
            if (string.IsNullOrEmpty(date))
            {
                throw new Exception("Invalid date");
            }

            // The first four characters must be digits or Convert throws, and a date shorter than
            // four characters makes Substring throw.
            return Convert.ToInt32(date.Substring(0, 4));
        }

        public string ToString()
        {
            return date + ", " + period + ", " + value;
        }
    }
}
