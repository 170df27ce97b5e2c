using System.Data;
using Cudafy.Host;

namespace EldaVan.FDTD
{
    /// <summary>
    /// The pressure arrays of the FDTD step on the device: one launch computes Next and NextStep
    /// from Current and Previous, then Swap makes the two newest the base of the next launch.
    /// </summary>
    public class SoundField
    {
        public SoundField(KindExtent extent, GPGPU gpu)
        {
            KindExtent = extent;
            Previous = new Wall<float>(extent, gpu, 0f).DevData;
            Current = new Wall<float>(extent, gpu, 0f).DevData;
            Next = new Wall<float>(extent, gpu, 0f).DevData;
            NextStep = new Wall<float>(extent, gpu, 0f).DevData;
        }

        public KindExtent KindExtent { get; private set; }
        public float[,,] Previous { get; private set; }
        public float[,,] Current { get; private set; }
        public float[,,] Next { get; private set; }
        public float[,,] NextStep { get; private set; }

        public void Swap()
        {
            // The two newest arrays become the base of the next launch. The two oldest are reused
            // as Next and NextStep to be overwritten, so no array is allocated per launch and all
            // four stay distinct.
            float[,,] previous = Previous, current = Current;
            Previous = Next;
            Current = NextStep;
            Next = previous;
            NextStep = current;
        }
    }

    /// <summary>
    /// A room's simulation on the device: its sound field, walls, sources, microphones and grid settings.
    /// </summary>
    public class CSimulationSpace
    {
        private readonly GPGPU gpu;
        private readonly Microphone[] microphones;
        private Source[] sources;

        public CSimulationSpace(KindExtent extent, GPGPU gpu, Source[] sources, Microphone[] microphones, GridSettings gridSettings)
        {
            // A zero or negative side would give empty device arrays, so it is refused before
            // anything is allocated.
            if (extent.X <= 0 || extent.Y <= 0 || extent.Z <= 0)
                throw new ConstraintException("The extent of a simulation space must be positive on every side.");
            this.gpu = gpu;
            this.microphones = microphones;
            TheSoundField = new SoundField(extent, gpu);
            TheWalls = new Wall<byte>(extent, gpu, 0);
            FirstArrivals = new Wall<byte>(extent, gpu, 0);
            // The TheSources setter uses gpu and frees DevSources when it is set, so gpu must be
            // assigned first. On this first call DevSources is still null and nothing is freed.
            TheSources = sources;
            DevMicrophones = ToDevice(Microphone.ProduceInnerMicrophonesArray(microphones));
            DevGridSettings = ToDevice(new GridSettings[] { gridSettings });
            // This holds one float per microphone, all 0 at the start.
            DevInvalidTime = ToDevice(new float[microphones.Length]);
        }

        public SoundField TheSoundField { get; private set; }
        /// <summary>Material indices, 0 for air</summary>
        public Wall<byte> TheWalls { get; private set; }
        /// <summary>Cells the sound has reached: 1 once the pressure there was not 0</summary>
        public Wall<byte> FirstArrivals { get; private set; }
        public Source[] DevSources { get; private set; }
        public MicrophoneStruct[] DevMicrophones { get; private set; }
        public GridSettings[] DevGridSettings { get; private set; }
        /// <summary>Per microphone, the time until which the sound had not reached it</summary>
        public float[] DevInvalidTime { get; private set; }
        public int MicrophoneCount { get { return microphones.Length; } }

        public Source[] TheSources
        {
            get { return sources; }
            set
            {
                sources = value;
                // The old device array is freed before the replacement is allocated, so repeated
                // assignment does not pile up device memory.
                if (DevSources != null) gpu.Free(DevSources);
                DevSources = ToDevice(value);
            }
        }

        /// <summary>The source as it stands on the device</summary>
        public Source GetSource(int i)
        {
            // Each call copies the whole device array back to the host. The index i must be below
            // the number of sources.
            Source[] host = new Source[sources.Length];
            gpu.CopyFromDevice(DevSources, host);
            return host[i];
        }

        public Microphone GetMicrophone(int i)
        {
            return microphones[i];
        }

        private T[] ToDevice<T>(T[] host)
        {
            T[] dev = gpu.Allocate(host);
            gpu.CopyToDevice(host, dev);
            return dev;
        }
    }
}
