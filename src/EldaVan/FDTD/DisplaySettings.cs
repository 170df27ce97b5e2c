using System;

namespace EldaVan.FDTD
{
    /// <summary>
    /// What an image of the sound field shows: a slice across an axis, and the weights (dB) of pressure and material.
    /// </summary>
    public class DisplaySettings
    {
        private readonly Extent extent;

        public DisplaySettings(Extent extent)
        {
            this.extent = extent;
            Axis = 0;
            // By default the slice runs across X through its middle: X = 5 gives slice 2, and X =
            // 3 gives slice 1.
            Slice = extent.X / 2;
        }

        public float WeightPressureInDecibels { get; set; }
        public float WeightBothInDecibels { get; set; }
        /// <summary>
        /// This converts decibels to an amplitude factor: 0 dB gives 1, 20 dB gives 10, and -20 dB
        /// gives 0.1.
        /// </summary>
        public float ScalePressure { get { return (float)Math.Pow(10.0, WeightPressureInDecibels / 20.0); } }
        public float ScaleBoth { get { return (float)Math.Pow(10.0, WeightBothInDecibels / 20.0); } }

        public int Slice { get; set; }
        /// <summary>0, 1 or 2: the slice is across X, Y or Z</summary>
        public int Axis { get; set; }

        /// <summary>The image's width (X) and height (Y) in pixels</summary>
        public KindExtent ImageExtent
        {
            get
            {
                KindExtent e = extent.KindE;
                // The image sides are the two axes the slice leaves: Y by Z across X, X by Z
                // across Y, and X by Y across Z. This must agree with CellOf.
                return new KindExtent() { X = Axis == 0 ? e.Y : e.X, Y = Axis == 2 ? e.Y : e.Z, Z = 1 };
            }
        }

        /// <summary>The cell that pixel (u, v) shows</summary>
        public static void CellOf(int u, int v, int slice, int axis, out int x, out int y, out int z)
        {
            // Example: axis 0 with slice 1 maps pixel (0, 2) to cell (1, 0, 2).
            x = axis == 0 ? slice : u;
            y = axis == 0 ? u : axis == 1 ? slice : v;
            z = axis == 2 ? slice : v;
        }
    }
}
