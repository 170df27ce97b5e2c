/*
 * Draws one slice of the sound field as an RGBA image on the device. Launch sizes a device image
 * by the settings' ImageExtent and runs the kernel that Kernel names, with the arguments that
 * KernelArguments builds, one thread per pixel. It then copies the image back into
 * DestinationImage and frees the device copy. Subclasses override those two members to use this
 * same path.
 */
using System.Reflection;
using Cudafy;
using Cudafy.Host;

namespace EldaVan.FDTD
{
    /// <summary>
    /// Draws the displayed slice of the sound field in plain grey on the device: zero pressure is mid-grey.
    /// </summary>
    public class DumbDraw
    {
        protected readonly CSimulationSpace space;
        protected readonly DisplaySettings settings;
        protected readonly GPGPU gpu;

        public DumbDraw(CSimulationSpace space, DisplaySettings settings, GPGPU gpu)
        {
            this.space = space;
            this.settings = settings;
            this.gpu = gpu;
        }

        /// <summary>width × height × (R, G, B, A)</summary>
        public byte[,,] DestinationImage { get; private set; }

        public void Launch()
        {
            KindExtent imageExtent = settings.ImageExtent;
            DestinationImage = new byte[imageExtent.X, imageExtent.Y, 4];
            byte[,,] devImage = gpu.Allocate(DestinationImage);
            // GridSize covers the image's X and Y with 16×16 blocks, so the kernel returns early
            // for threads past the edge.
            gpu.Launch(SimpleCalc.GridSize(imageExtent), SimpleCalc.BlockSize, Kernel, KernelArguments(devImage));
            gpu.CopyFromDevice(devImage, DestinationImage);
            gpu.Free(devImage);
        }

        protected virtual MethodInfo Kernel
        {
            get { return typeof(DumbDraw).GetMethod("DumbDrawKernel"); }
        }

        protected virtual object[] KernelArguments(byte[,,] image)
        {
            // The order must match DumbDrawKernel's parameters after GThread.
            return new object[] { space.TheSoundField.Previous, image, settings.ScaleBoth, settings.Slice, settings.Axis, settings.ImageExtent };
        }

        public static void DumbDrawKernel(GThread thread, float[,,] pressure, byte[,,] image, float scale, int slice, int axis, KindExtent imageExtent)
        {
            int u = thread.blockIdx.x * thread.blockDim.x + thread.threadIdx.x;
            int v = thread.blockIdx.y * thread.blockDim.y + thread.threadIdx.y;
            if (u >= imageExtent.X || v >= imageExtent.Y) return;
            int x, y, z;
            DisplaySettings.CellOf(u, v, slice, axis, out x, out y, out z);
            // Grey is (p·scale + 1) / 2, clipped. For example, p = 0 gives 0.5, which the byte
            // cast truncates to 127, and p = ±1 at scale 1 gives 255 or 0.
            float grey = (pressure[x, y, z] * scale + 1f) / 2f;
            FDTDDrawMachine.Clip(ref grey);
            image[u, v, 0] = image[u, v, 1] = image[u, v, 2] = (byte)(grey * 255f);
            image[u, v, 3] = 255;
        }
    }
}
