using System;

namespace IOTClient.Utils
{
    public class DoubleUtil
    {
        private const double MachineEpsilon = 2.2204460492503131e-16;

        /// <summary>
        /// True when the two values differ by no more than rounding error at their size.
        /// </summary>
        public static bool AreClose(double value1, double value2)
        {
            if (value1 == value2)
                return true;
            double tolerance = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * MachineEpsilon;
            return Math.Abs(value1 - value2) < tolerance;
        }

        public static bool IsNaN(double value)
        {
            return double.IsNaN(value);
        }
    }
}
