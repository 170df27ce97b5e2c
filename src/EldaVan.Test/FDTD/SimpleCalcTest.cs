/*
 * Checks SimpleCalc on the Cudafy emulator device by running ManualLaunch on device buffers and,
 * separately, calling SimpleCalcKernel for each thread on the matching host arrays, then comparing
 * the two pressure grids. The setup starts from a single pressure impulse, one default source, one
 * default microphone and all-zero material and FIR buffers. Each host array is given to
 * gpu.Allocate to make a device buffer of the same shape. Only some of them are then copied with
 * CopyToDevice. FreeAll in the finally block releases every device allocation, even when an
 * assertion fails.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Cudafy.Host;
using EldaVan.FDTD;
using EldaVan.Material;
using Cudafy;

namespace EldaVan.Test
{
    /// <summary>
    ///This is a test class for SimpleCalcTest and is intended
    ///to contain all SimpleCalcTest Unit Tests
    ///</summary>
    [TestClass()]
    public class SimpleCalcTest
    {
        /// <summary>
        ///Gets or sets the test context which provides
        ///information about and functionality for the current test run.
        ///</summary>
        public TestContext TestContext {get;set;}

        /// <summary>
        ///A test for ManualLaunch on a velocityPressure coefficient variant
        ///</summary>
        [TestMethod()]
        public void ManualLaunchTest()
        {
            // The grid is 3 by 3 by 2, which gives 18 cells.
            Extent extent = new Extent(3,3,2);
            KindExtent extentKind = extent.KindE;

            // The device is requested before the try block, so if this call throws, FreeAll is not
            // reached.
            GPGPU gpu = CudafyHost.GetDevice(eGPUType.Emulator);
            
            try
            {

            GridSettings grids = new GridSettings();
            grids.Setup(0.01f);

            float[, ,] pressurePreviousArray = new float[extent.X, extent.Y, extent.Z];
            // Only [1, 1, 1] is non-zero. The zeros on the next lines restate what a new float
            // array already holds.
            pressurePreviousArray[1,1,1] = 10.0f;
            pressurePreviousArray[2,1,1] = 0.0f;
            pressurePreviousArray[1,2,1] = 0.0f;
            pressurePreviousArray[2,2,1] = 0.0f;

            // Allocate only sizes the device buffer from the host array, and CopyToDevice then
            // uploads the contents. The IsOnGPU assertions check that the returned array is a
            // device handle both before and after the copy.
            float[, ,] pressurePrevious = gpu.Allocate(pressurePreviousArray);

            Assert.IsTrue(gpu.IsOnGPU(pressurePrevious)); // on GPU
            gpu.CopyToDevice(pressurePreviousArray, pressurePrevious);
            Assert.IsTrue(gpu.IsOnGPU(pressurePrevious)); // on GPU

            float[, ,] pressureCurrentArray = new float[extent.X, extent.Y, extent.Z];
            float[, ,] pressureCurrent = gpu.Allocate(pressureCurrentArray);
            float[, ,] pressureNextArray = new float[extent.X, extent.Y, extent.Z];
            float[, ,] pressureNext = gpu.Allocate(pressureNextArray);
            float[, ,] pressureNextStepArray = new float[extent.X, extent.Y, extent.Z];
            float[, ,] pressureNextStep = gpu.Allocate(pressureNextStepArray);
            float[, ,] pressureCheckArray = new float[extent.X, extent.Y, extent.Z];
            // The device-to-host round trip must bring back the 10 at [1, 1, 1] before the kernel
            // runs.
            gpu.CopyFromDevice(pressurePrevious, pressureCheckArray);
            Assert.AreEqual<float>(pressurePreviousArray[1, 1, 1], pressureCheckArray[1, 1, 1]);
            Assert.AreEqual<float>(10.0f, pressureCheckArray[1, 1, 1]);

            Source[] sources = new Source[] { default(Source) };
            Source[] sourceStructs = gpu.Allocate(sources);
            gpu.CopyToDevice(sources, sourceStructs);

            MicrophoneStruct[] microphones = new MicrophoneStruct[] { default(MicrophoneStruct) };
            MicrophoneStruct[] microphoneStructs = gpu.Allocate(microphones);
            gpu.CopyToDevice(microphones, microphoneStructs);

            // There is one gauge row per microphone, so this array is 1 by 1.
            float[,] outputMicGauge = new float[microphones.Length, 1];
            float[,] pressureImpactMicGauge = gpu.Allocate(outputMicGauge);

            // GridSettings is wrapped in a one-element array so that it can be allocated and
            // copied like the other struct buffers.
            GridSettings[] gridSettings = new GridSettings[] { grids };
            GridSettings[] gridSettingStructs = gpu.Allocate(gridSettings);
            gpu.CopyToDevice(gridSettings, gridSettingStructs);
            Assert.IsTrue(gpu.IsOnGPU(gridSettingStructs)); // on GPU

            byte[,,] material = new byte[extent.X, extent.Y, extent.Z];
            byte[,,] firMic = new byte[extent.X, extent.Y, extent.Z];

            byte[,,] materialStructs = gpu.Allocate(material);
            byte[,,] firMicStructs = gpu.Allocate(firMic);

            float[] invalidTimeArray = new float[1];
            float[] invalidTimeArrayStructs = gpu.Allocate(invalidTimeArray);

            // The simulation space is a default value. ManualLaunch receives every buffer
            // explicitly.
            SimpleCalc target = new SimpleCalc(default(CSimulationSpace), gpu);

            // One 16 by 16 block covers the 3 by 3 plane with threads to spare.
            target.ManualLaunch(new Cudafy.dim3(1, 1), new Cudafy.dim3(16, 16),
                pressurePrevious, pressureCurrent, pressureNext, pressureNextStep,
                extentKind, gridSettingStructs,
                sourceStructs, microphoneStructs, pressureImpactMicGauge,
                materialStructs, firMicStructs, invalidTimeArrayStructs, 0);

            float[,,] actual = new float[extent.X, extent.Y, extent.Z];
            gpu.CopyFromDevice(pressurePrevious, actual);

            // For the host version, the grid is 3 by 3 with a single block whose dimension is the
            // grid's own. Each (tX, tY) pair stands for one column of the plane. Time steps 1 and
            // 2 both run over the same host arrays.
            dim3 gridDim = new dim3(extent.X, extent.Y);
            GGrid grid = new GGrid(gridDim);
            GBlock block = new GBlock(grid, grid.Dim, 0, 0);
            for (byte t = 1; t <= 2; t++)
                for (int tY = 0; tY < gridDim.y; tY++)
                    for (int tX = 0; tX < gridDim.x; tX++)
                    {
                        GThread thread = new GThread(tX, tY, block);

                        SimpleCalc.SimpleCalcKernel ( thread,
                            pressurePreviousArray, pressureCurrentArray, pressureNextArray, pressureNextStepArray,
                            extentKind, gridSettings, t,
                            sources, microphones, outputMicGauge,
                            material, firMic, invalidTimeArray, 0);
                    }

            // This value is read after the host loop, so it is the host result at the impulse
            // cell, not the initial 10.
            float expectedCenter = pressurePreviousArray[1, 1, 1];

            // Both arrays hold 18 elements. Each cell must then match within 0.00001.
            Assert.AreEqual<int>(pressurePreviousArray.Length, actual.Length);
            for (int z = 0; z < extentKind.Z; z++)
                for (int y = 0; y < extentKind.Y; y++)
                    for (int x = 0; x < extentKind.X; x++)
                    Assert.AreEqual(pressurePreviousArray[x, y, z], actual[x, y, z], 0.00001f);
                
            Assert.AreEqual(expectedCenter, actual[1, 1, 1], 0.00001f);
            }
            finally
            {
                gpu.FreeAll();
            }
        }
    }
}
