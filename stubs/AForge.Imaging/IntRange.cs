// Stand-in for AForge.IntRange (from the AForge core library): an inclusive range of integers.
namespace AForge
{
    /// <summary>Inclusive integer range [Min, Max].</summary>
    public struct IntRange
    {
        public IntRange(int min, int max)
        {
            Min = min;
            Max = max;
        }

        public int Min { get; set; }
        public int Max { get; set; }

        /// <summary>Max - Min.</summary>
        public int Length => Max - Min;

        public bool IsInside(int x) => x >= Min && x <= Max;

        public override string ToString() => "[" + Min + ", " + Max + "]";
    }
}
