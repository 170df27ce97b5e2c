/*
 * Checks how a microphone's DevRecordings field interacts with Cudafy device memory: it starts
 * null and not on the GPU, becomes known to the device after Allocate, and after Free the device
 * no longer reports it, while both GetGPUData and VerifyOnGPU throw CudafyHostException. A plain
 * host array is also checked to be rejected by VerifyOnGPU.
 */
using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;

using Cudafy;
using Cudafy.Host;
using EldaVan.FDTD;

namespace EldaVan.Test
{
    /// <summary>
    ///This is a test class for MicrophoneTest and is intended
    ///to contain all MicrophoneTest Unit Tests
    ///</summary>
    [TestClass()]
    public class MicrophoneTest
    {
        private TestContext testContextInstance;

        /// <summary>
        ///Gets or sets the test context which provides
        ///information about and functionality for the current test run.
        ///</summary>
        public TestContext TestContext
        {
            get { return testContextInstance; }
            set { testContextInstance = value; }
        }


        /// <summary>
        ///A test for ~Microphone
        ///</summary>
        [TestMethod()]
        public void MicrophoneConstructorTest()
        {
            try
            {
                GPGPU gpu = CudafyHost.GetDevice(CudafyModes.Target, 0);
                Microphone[] mics = new Microphone[] { new Microphone(1, 2, 3) };
                // A newly constructed microphone has no device buffer until one is assigned.
                Assert.IsNull(mics[0].DevRecordings);
                Assert.IsFalse(gpu.IsOnGPU(mics[0].DevRecordings));
                var Host = new float[40];
                mics[0].DevRecordings = gpu.Allocate<float>(40);
                Assert.AreEqual(0, mics[0].DevRecordings.Length);
                Assert.IsTrue(gpu.IsOnGPU(mics[0].DevRecordings));

                object dataOnGPU = gpu.GetGPUData(mics[0].DevRecordings);
                Assert.IsNotNull(dataOnGPU, "Could not get GPU data, even when it was allocated.");
                Assert.IsTrue(gpu.IsOnGPU(mics[0].DevRecordings), "Data reported to NOT be on GPU, even when it was allocated.");

                // Negative tests - try to fetch the wrong data...
                try
                {
                    // Host is an ordinary managed array never handed to the device, so
                    // verification must throw; reaching Assert.Fail means the check accepted host
                    // memory.
                    gpu.VerifyOnGPU(Host);
                    Assert.Fail("Memory on host verified as if it were memory on the GPU.");
                }
                catch (CudafyHostException) { }


                gpu.Free(mics[0].DevRecordings);
                Assert.IsFalse(gpu.IsOnGPU(mics[0].DevRecordings));

                try
                {
                    gpu.GetGPUData(mics[0].DevRecordings);
                    Assert.Fail("Should not be able to get GPU data which has been freed.");
                }
                catch (CudafyHostException x)
                {
                    // Pins the exact message text Cudafy gives for data it no longer tracks.
                    Assert.AreEqual("Data is not on the device.", x.Message);
                }
                try
                {
                    gpu.VerifyOnGPU(mics[0].DevRecordings);
                    Assert.Fail("Already *freed* memory (on device) verified as if it were OK!");
                }
                catch (CudafyHostException) { }



                // Releases anything else still allocated on the device during the test.
                gpu.FreeAll();

            }
            catch (GASS.CUDA.CUDAException we)
            {
                // Only out-of-memory fails the test; other CUDA errors leave it passing.
                if (we.CUDAError == GASS.CUDA.CUResult.ErrorOutOfMemory) throw;
                // NO-OP
            }
        }
    }
}
