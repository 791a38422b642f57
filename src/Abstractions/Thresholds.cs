/*
 * Groups five optional numeric limits, each null when unset, and tells through HasAnyValue whether
 * any of them is set.
 */
namespace Abstractions
{
    internal class Thresholds
    {
        public double? LowerBound { get; set; }
        public double? UpperBound { get; set; }
        public double? WarningLevel { get; set; }
        public double? CriticalLevel { get; set; }
        public double? Tolerance { get; set; }

        public bool HasAnyValue
        {
            get
            {
                // Zero counts as set; only all five being null gives false.
                return LowerBound.HasValue
                    || UpperBound.HasValue
                    || WarningLevel.HasValue
                    || CriticalLevel.HasValue
                    || Tolerance.HasValue;
            }
        }
    }
}
