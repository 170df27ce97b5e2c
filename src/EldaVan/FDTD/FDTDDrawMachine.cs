/*
 * Draws one slice of the sound field in colour through DumbDraw's launch path, overriding only the
 * kernel and its arguments. The constructor turns the walls into a 0/1 material grid once, so wall
 * changes made afterwards do not show. Each pixel's colour comes from Previous pressure and
 * material through an HSV mapping, and sources and then microphones paint over it. The kernel also
 * writes a per-cell alpha into the transparency grid.
 */
using System;
using System.Drawing;
using System.Reflection;
using Cudafy;
using Cudafy.Host;

namespace EldaVan.FDTD
{
    /// <summary>
    /// Draws the displayed slice of the sound field in colour, with walls, sources (white) and microphones (magenta).
    /// </summary>
    public class FDTDDrawMachine : DumbDraw
    {
        private readonly Wall<float> material;
        private readonly Wall<byte> transparency;

        public FDTDDrawMachine(CSimulationSpace space, DisplaySettings settings, GPGPU gpu)
            : base(space, settings, gpu)
        {
            KindExtent extent = space.TheSoundField.KindExtent;
            material = new Wall<float>(extent, gpu, 0f);
            // Built from the host copy of the walls: any non-zero material index becomes 1, and
            // air becomes 0.
            for (int x = 0; x < extent.X; x++)
                for (int y = 0; y < extent.Y; y++)
                    for (int z = 0; z < extent.Z; z++)
                        material.Host[x, y, z] = space.TheWalls.Host[x, y, z] == 0 ? 0f : 1f;
            material.CopyToDevice();
            transparency = new Wall<byte>(extent, gpu, 0);
        }

        protected override MethodInfo Kernel
        {
            get { return typeof(FDTDDrawMachine).GetMethod("FDTDDrawKernel"); }
        }

        protected override object[] KernelArguments(byte[,,] image)
        {
            SoundField field = space.TheSoundField;
            // The order must match FDTDDrawKernel's parameters after GThread.
            return new object[] { field.Previous, field.Current, field.Next, material.DevData, image, transparency.DevData,
                settings.ScalePressure, settings.ScaleBoth, space.DevSources, space.DevMicrophones, settings.Slice, settings.Axis, settings.ImageExtent };
        }

        /// <summary>
        /// One thread per pixel (u, v) of the image extent; channels R, G, B, A.
        /// Hue runs from red to green as the pressure falls, with red and blue swapped for negative pressure;
        /// material takes the saturation away and lightens the pixel.
        /// </summary>
        public static void FDTDDrawKernel(GThread thread, float[,,] previous, float[,,] current, float[,,] next,
            float[,,] material, byte[,,] image, byte[,,] transparency, float scalePressure, float scaleBoth,
            Source[] sources, MicrophoneStruct[] microphones, int slice, int axis, KindExtent imageExtent)
        {
            int u = thread.blockIdx.x * thread.blockDim.x + thread.threadIdx.x;
            int v = thread.blockIdx.y * thread.blockDim.y + thread.threadIdx.y;
            if (u >= imageExtent.X || v >= imageExtent.Y) return;
            int x, y, z;
            DisplaySettings.CellOf(u, v, slice, axis, out x, out y, out z);

            float p = previous[x, y, z];
            float a = Math.Abs(p) * scaleBoth;
            float m = material[x, y, z];
            Clip(ref a);
            Clip(ref m);
            byte r, g, b;
            // Hue runs from 0.25 in silence to 0 at full pressure, saturation is zero on a wall,
            // and value is (a + m) / 2. For example, a = 1 and m = 0 give (128, 0, 0), and a = 0
            // and m = 1 give a 128 grey.
            SetHSV((1f - a) / 4f, a * (1f - m), (a + m) / 2f, out r, out g, out b);
            // For example, p = −1 draws (0, 0, 128).
            if (p < 0) { byte swap = r; r = b; b = swap; }
            for (int s = 0; s < sources.Length; s++)
                if (sources[s].X == x && sources[s].Y == y && sources[s].Z == z) r = g = b = 255;
            // Microphones are checked after sources, so a cell holding both draws magenta.
            for (int i = 0; i < microphones.Length; i++)
                if (microphones[i].X == x && microphones[i].Y == y && microphones[i].Z == z) { r = b = 255; g = 0; }
            image[u, v, 0] = r;
            image[u, v, 1] = g;
            image[u, v, 2] = b;
            image[u, v, 3] = 255;

            // Alpha is 255 on any wall and 0 in silent air. It is stored per cell, not per pixel.
            float alpha = m + Math.Abs(p) * scalePressure;
            Clip(ref alpha);
            transparency[x, y, z] = (byte)(alpha * 255f);
        }

        /// <summary>HSV (each 0..1) to RGB by the six sectors of the hue, each channel rounded to the nearest byte.</summary>
        public static void SetHSV(float h, float s, float v, out byte r, out byte g, out byte b)
        {
            // h − floor(h) wraps the hue into [0, 1), so sector lies in [0, 6) and i in 0..5, with
            // default covering 5.
            float sector = (h - (float)Math.Floor(h)) * 6f;
            int i = (int)sector;
            float f = sector - i;
            float p = v * (1f - s), q = v * (1f - s * f), t = v * (1f - s * (1f - f));
            float red, green, blue;
            switch (i)
            {
                case 0: red = v; green = t; blue = p; break;
                case 1: red = q; green = v; blue = p; break;
                case 2: red = p; green = v; blue = t; break;
                case 3: red = p; green = q; blue = v; break;
                case 4: red = t; green = p; blue = v; break;
                default: red = v; green = p; blue = q; break;
            }
            // Math.Round rounds halves to even, so 127.5 becomes 128.
            r = (byte)Math.Round(red * 255f);
            g = (byte)Math.Round(green * 255f);
            b = (byte)Math.Round(blue * 255f);
        }

        /// <summary>
        /// NaN passes through unchanged, since both comparisons are false for it.
        /// </summary>
        public static void Clip(ref float intensity)
        {
            if (intensity < 0f) intensity = 0f;
            if (intensity > 1f) intensity = 1f;
        }

        /// <summary>Pixel (x, y) gets R = data[x, y, 0], G = [1], B = [2], A = [3].</summary>
        internal static Bitmap ComputeBitmap(byte[,,] data, int width, int height)
        {
            Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    bitmap.SetPixel(x, y, Color.FromArgb(data[x, y, 3], data[x, y, 0], data[x, y, 1], data[x, y, 2]));
            return bitmap;
        }
    }
}
