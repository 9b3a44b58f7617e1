/*
 * Scales a width and height so the longer side equals the matching side of maxSize while keeping
 * the aspect ratio. Equal sides take maxSize unchanged.
 */
using System;
using PeldaRen.Entities.Shared;

namespace PeldaRen.Utilities.Shared
{
    public static class ProportionUtility
    {
        #region Methods

        public static Proportion GetRelativeProportion(Proportion currentProportion, Proportion maxSize)
        {
            if (currentProportion.Width > currentProportion.Height)
            {
                // For example, 4000×3000 with a 1200 maximum width gives 1200 / 4000 × 3000 = 900,
                // so the result is 1200×900.
                int newHeight = Convert.ToInt32(((Convert.ToDouble(maxSize.Width) / Convert.ToDouble(currentProportion.Width)) * Convert.ToDouble(currentProportion.Height)));
                return new Proportion(maxSize.Width, newHeight);
            }

            if (currentProportion.Height > currentProportion.Width)
            {
                return new Proportion(Convert.ToInt32(((Convert.ToDouble(maxSize.Height) / Convert.ToDouble(currentProportion.Height)) * Convert.ToDouble(currentProportion.Width))), 
                    maxSize.Height);
            }

            // A square input, including 0×0, returns maxSize as is, even if maxSize is not square.
            return new Proportion(maxSize.Width, maxSize.Height);
        }

        #endregion
    }
}
