/*
 * Adds a Clamp extension that limits a double to a range.
 */
using System;

namespace MiviLio.Utilities
{
    public static class DoubleExtensions
    {
        public static double Clamp(this double self, double min, double max)
        {
            // For example, 5.Clamp(0, 3) gives Max(5, 0) = 5, then Min(3, 5) = 3. If min exceeds
            // max, max wins.
            return Math.Min(max, Math.Max(self, min));
        }
    }
}
