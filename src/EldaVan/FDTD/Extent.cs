namespace EldaVan.FDTD
{
    /// <summary>
    /// An extent (or a cell position) in cells, in the form the kernels take.
    /// </summary>
    public struct KindExtent
    {
        public int X, Y, Z;
    }

    public class Extent
    {
        public Extent(int x, int y, int z)
        {
            // KindE is a struct, so every getter hands out a copy, and changing its fields never
            // changes this Extent.
            KindE = new KindExtent() { X = x, Y = y, Z = z };
        }

        public KindExtent KindE { get; private set; }
        public int X { get { return KindE.X; } }
        public int Y { get { return KindE.Y; } }
        public int Z { get { return KindE.Z; } }
    }
}
