/*
 * Rectangle in a plane of distance along a line by Z, as GetSpansAlongLine produces. Area is width
 * times height and turns negative if End precedes Start.
 */
namespace WallDimensioning
{
    public struct SpanBounds
    {
        public double Start;
        public double End;
        public double BottomZ;
        public double TopZ;

        public SpanBounds(double start, double end, double bottomZ, double topZ)
        {
            Start = start;
            End = end;
            BottomZ = bottomZ;
            TopZ = topZ;
        }

        public double Area() => (End - Start) * (TopZ - BottomZ);
    }
}
