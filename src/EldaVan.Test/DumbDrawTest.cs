using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using EldaVan.FDTD;
using EldaVan.Material;
using Cudafy.Host;
using Cudafy;

namespace EldaVan.Test
{
    /// <summary>
    ///This is a test class for DumbDrawTest and is intended
    ///to contain all DumbDrawTest Unit Tests
    ///</summary>
    [TestClass()]
    public class DumbDrawTest
    {
        /// <summary>
        ///Gets or sets the test context which provides
        ///information about and functionality for the current test run.
        ///</summary>
        public TestContext TestContext {get;set;}

        /// <summary>
        ///A test for Launch
        ///</summary>
        [TestMethod()]
        public void LaunchTest()
        {
            GPGPU gpu = null;
            // The emulator device lets the test run without a CUDA card. An unknown CUDA error is
            // rethrown as a plain exception, and any other CUDA error is rethrown unchanged.
            try { gpu = CudafyHost.GetDevice(eGPUType.Emulator); }
            catch (GASS.CUDA.CUDAException e)
            { if (e.CUDAError == GASS.CUDA.CUResult.ErrorUnknown) throw new System.Exception("WTF..."); throw; }

            Extent extent = new Extent(5, 5, 5);

            // The source and the microphone both use -1 for every coordinate, while the extent
            // indexes 0..4 on each axis.
            Source[] sources = new Source[] { new Source(-1, -1, -1, 0, 0, -1, 0) };

            Microphone[] microphones = new Microphone[] { new Microphone(-1, -1, -1) };
            
            GridSettings grids = new GridSettings();
            grids.Setup(fdtdStep: 0.01f);

            // The same emulated device is passed both to the simulation space and to the drawer.
            DumbDraw target = new DumbDraw(new CSimulationSpace( extent.KindE, gpu, sources, microphones, grids ), new DisplaySettings(extent), gpu);

            target.Launch();

            byte[,,] imageData = target.DestinationImage;

            // After a single Launch, this byte of the destination image must read 127.
            byte valueExpected = 127;
            Assert.AreEqual(valueExpected, imageData[1,3,0]);
        }
    }
}
