/*
 * Runs the FDTD pieces end to end on the device that CudafyModes.Target picks: a pressure peak
 * beside a wall, a source heard by a microphone along a line of cells, a colour slice drawn by
 * FDTDDrawMachine, and Program.Main on a small XML room. Each GPU test builds its own
 * CSimulationSpace through MakeSpace. It writes host arrays to the device before launching, reads
 * the results back afterwards and ends with FreeAll. The two Main tests share the temporary room
 * file that WriteRoom writes.
 */
using System;
using System.Drawing;
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Cudafy;
using Cudafy.Host;
using EldaVan.FDTD;

namespace EldaVan.Test
{
    /// <summary>
    /// A room as the program runs it: a space run by SimpleCalc, drawn by FDTDDrawMachine, and EldaVan.exe's start.
    /// </summary>
    [TestClass()]
    public class SimulationRunTest
    {
        private static CSimulationSpace MakeSpace(GPGPU gpu, KindExtent extent, Source[] sources, Microphone[] microphones)
        {
            GridSettings grid = new GridSettings();
            // A 0.01 m grid gives a time step of 0.01 / (343·√3) s, about 16.8 µs, and a Laplacian
            // factor of 1/3.
            grid.Setup(0.01f);
            return new CSimulationSpace(extent, gpu, sources, microphones, grid);
        }

        [TestMethod()]
        public void SimpleCalc_PeakReachesNeighboursButNotWalls()
        {
            GPGPU gpu = CudafyHost.GetDevice(CudafyModes.Target);
            CSimulationSpace space = MakeSpace(gpu, new KindExtent() { X = 5, Y = 5, Z = 5 }, new Source[0], new Microphone[0]);
            // The wall is set on the host, so it must be copied before the launch; the kernel
            // reads only the device array.
            space.TheWalls.Host[1, 2, 2] = 1;
            space.TheWalls.CopyToDevice();
            float[,,] peak = new float[5, 5, 5];
            peak[2, 2, 2] = 1f;
            // The peak goes into Current, which the first of the launch's two steps treats as the
            // present field, with Previous still all zero.
            gpu.CopyToDevice(peak, space.TheSoundField.Current);

            // One launch is two time steps and then Swap, so afterwards Current holds the field
            // after step two. Traced: (3,2,2) is 1/3 after step one and 1/9 after step two, and
            // the wall cell is set to 0 at every step.
            new SimpleCalc(space, gpu).Launch(1);

            float[,,] field = new float[5, 5, 5];
            gpu.CopyFromDevice(space.TheSoundField.Current, field);
            Assert.AreNotEqual(0f, field[3, 2, 2], "the peak did not reach its neighbour");
            Assert.AreEqual(0f, field[1, 2, 2], "pressure entered a wall");
            // (4,4,4) is six cells away through the 7-point stencil, and each step spreads
            // pressure by only one cell.
            Assert.AreEqual(0f, field[4, 4, 4], "the peak went further than two cells in two steps");
            gpu.FreeAll();
        }

        [TestMethod()]
        public void SimpleCalc_SourceReachesMicrophoneOnlyAfterTravelling()
        {
            GPGPU gpu = CudafyHost.GetDevice(CudafyModes.Target);
            // A 6×1×1 line with a 1000 Hz source at x = 0 that sounds from step 0 for ever, and a
            // microphone at x = 5.
            CSimulationSpace space = MakeSpace(gpu, new KindExtent() { X = 6, Y = 1, Z = 1 },
                new Source[] { new Source(0, 0, 0, 1000f, 1f, -1, 0) }, new Microphone[] { new Microphone(5, 0, 0) });

            // recordings[0, k] is the pressure after time step 2k + 2. Column 0 is therefore too
            // early for sound to cross five cells, while column 9 comes after twenty steps.
            float[,] recordings = new SimpleCalc(space, gpu).Launch(10);

            Assert.AreEqual(0f, recordings[0, 0], "the microphone heard the source before the sound could travel to it");
            Assert.AreNotEqual(0f, recordings[0, 9], "the source's signal never reached the microphone");
            gpu.FreeAll();
        }

        [TestMethod()]
        public void FDTDDrawMachine_ShowsPeakWallSourceAndMicrophone()
        {
            GPGPU gpu = CudafyHost.GetDevice(CudafyModes.Target);
            // With Axis 0 and Slice 3 / 2 = 1, pixel (u, v) shows cell (1, u, v). Both weights are
            // 0 dB, so both scales are 1.
            Extent extent = new Extent(3, 3, 3);
            CSimulationSpace space = MakeSpace(gpu, extent.KindE,
                new Source[] { new Source(1, 1, 1, 100f, 1f, -1, 0) }, new Microphone[] { new Microphone(1, 2, 2) });
            // This stays on the host only, because the drawing machine builds its material grid
            // from the host copy of the walls.
            space.TheWalls.Host[1, 0, 0] = 1;
            float[,,] peak = new float[3, 3, 3];
            peak[1, 0, 2] = 1f;
            // The colour kernel draws Previous, not Current.
            gpu.CopyToDevice(peak, space.TheSoundField.Previous);

            FDTDDrawMachine target = new FDTDDrawMachine(space, new DisplaySettings(extent), gpu);
            target.Launch();
            Bitmap image = FDTDDrawMachine_Accessor.ComputeBitmap(target.DestinationImage, 3, 3);

            // Cell (1,0,2) has pressure 1 in air: hue 0, saturation 1 and value 0.5, so red is
            // 127.5, which rounds to 128.
            Assert.AreEqual(Color.FromArgb(128, 0, 0).ToArgb(), image.GetPixel(0, 2).ToArgb(), "peak");
            // Cell (1,0,0) has no pressure and material 1: saturation 0 and value 0.5.
            Assert.AreEqual(Color.FromArgb(128, 128, 128).ToArgb(), image.GetPixel(0, 0).ToArgb(), "wall");
            Assert.AreEqual(Color.White.ToArgb(), image.GetPixel(1, 1).ToArgb(), "source");
            Assert.AreEqual(Color.Magenta.ToArgb(), image.GetPixel(2, 2).ToArgb(), "microphone");
            Assert.AreEqual(Color.Black.ToArgb(), image.GetPixel(2, 0).ToArgb(), "silent air");
            gpu.FreeAll();
        }

        private static string WriteRoom()
        {
            string room = Path.GetTempFileName();
            // The smallest step between distinct coordinates is 0.1 m, on x. MaterialModel
            // therefore makes cells (0,0,0), (4,3,2) and (1,0,0) and an extent of 5 × 4 × 3.
            File.WriteAllText(room, "<voxel_data>"
                + "<position><object>Corner</object><material>Concrete</material><x>0</x><y>0</y><z>0</z></position>"
                + "<position><object>Corner</object><material>Concrete</material><x>0.4</x><y>0.3</y><z>0.2</z></position>"
                + "<position><object>Chair</object><material>Wood</material><x>0.1</x><y>0</y><z>0</z></position>"
                + "</voxel_data>");
            return room;
        }

        [TestMethod()]
        public void Main_RunsRoomToLevelsAndImage()
        {
            string room = WriteRoom();
            string image = Path.ChangeExtension(room, ".png");
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // The finally block restores the console even if Main throws, so later tests keep
            // their output.
            Console.SetOut(output);
            int exitCode;
            try { exitCode = Program.Main(new[] { room, "4", "1,1,1,500,94", "3,2,1", image }); }
            finally { Console.SetOut(console); }

            Assert.AreEqual(0, exitCode);
            string[] levels = output.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            // Four non-empty lines, matching the "4" argument; the last must parse as a positive
            // number.
            Assert.AreEqual(4, levels.Length);
            Assert.IsTrue(float.Parse(levels[3], System.Globalization.CultureInfo.InvariantCulture) > 0f, "the microphone recorded no sound");
            using (Bitmap bitmap = new Bitmap(image))
            {
                // 4 × 3 is the Y × Z of the 5 × 4 × 3 extent, which is the size DisplaySettings
                // gives a slice across X.
                Assert.AreEqual(4, bitmap.Width);
                Assert.AreEqual(3, bitmap.Height);
            }
        }

        [TestMethod()]
        public void Main_RefusesMissingFileAndMalformedArguments()
        {
            string room = WriteRoom();
            string image = Path.ChangeExtension(room, ".png");
            // Exit code 1 for a missing file, a source of four numbers instead of five, a count
            // that is not a number, and too few arguments.
            Assert.AreEqual(1, Program.Main(new[] { room + ".missing", "4", "1,1,1,500,94", "3,2,1", image }));
            Assert.AreEqual(1, Program.Main(new[] { room, "4", "1,1,500,94", "3,2,1", image }));
            Assert.AreEqual(1, Program.Main(new[] { room, "four", "1,1,1,500,94", "3,2,1", image }));
            Assert.AreEqual(1, Program.Main(new[] { room }));
        }
    }
}
