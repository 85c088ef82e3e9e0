/*
 * A one-dimensional span from Start to End whose Length is End minus Start, negative when End
 * precedes Start.
 */
namespace WallDimensioning
{
    public struct Interval
    {
        public double Start;

        public double End;

        public Interval(double start, double end)
        {
            this.Start = start;
            this.End = end;
        }

        public double Length
        {
            get
            {
                return this.End - this.Start;
            }
        }
    }
}
