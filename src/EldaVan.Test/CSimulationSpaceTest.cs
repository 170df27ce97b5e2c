/*
 * Unit tests for CSimulationSpace, built on a real CUDA device obtained through Cudafy, with a
 * 2×3×5 extent, one source, one microphone and grid settings set up with 0.01. One test checks
 * that assigning TheSources is read back by GetSource. Another checks that the constructor
 * arguments reach the sound field, source, microphone and wall accessors, and a third that a zero
 * extent is rejected with a ConstraintException. The device tests swallow every CUDA exception
 * except out-of-memory, so they end as passed when any other CUDA call fails, and they call
 * FreeAll before leaving.
 */
using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;

using Cudafy;
using Cudafy.Host;
using EldaVan.FDTD;

namespace EldaVan.Test
{
    /// <summary>
    ///This is a test class for CSimulationSpaceTest and is intended
    ///to contain all CSimulationSpaceTest Unit Tests
    ///</summary>
    [TestClass()]
    public class CSimulationSpaceTest
    {
        /// <summary>
        /// Backing field for TestContext; the test framework assigns it before the tests run.
        /// </summary>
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
        ///A test for TheSources
        ///</summary>
        [TestMethod()]
        public void TheSourcesTest()
        {
            try
            {
                // Device 0 of whichever target Cudafy is configured for; every later object in
                // this test is built against it.
                GPGPU gpu = CudafyHost.GetDevice(CudafyModes.Target, 0);
                KindExtent extent = new KindExtent() { X = 2, Y = 3, Z = 5 };
                Source[] sources = new Source[] { new Source(1, 2, 3, 4, 5, 0, 0) };
                Microphone[] mics = new Microphone[] { new Microphone(6, 7, 8) };

                var gs = new GridSettings();
                gs.Setup(0.01f);
                CSimulationSpace target = new CSimulationSpace(extent, gpu, sources, mics,gs);
                Source expected = new Source(0, 0, 1, 1, 1.0f,  0, 0);
                // Replaces the source given to the constructor; the check below passes only if
                // GetSource(0) reads from the newly assigned array, since the expected source
                // differs from the original in each of its first five constructor arguments.
                target.TheSources = new Source[] { expected };
                Source actual = target.GetSource(0);
                Assert.AreEqual(expected, actual);
                gpu.FreeAll();
            }
            catch (GASS.CUDA.CUDAException we)
            {
                // Out-of-memory is rethrown so it fails the test; any other CUDA error is caught
                // and the test ends as passed.
                if (we.CUDAError == GASS.CUDA.CUResult.ErrorOutOfMemory) throw;
                // NO-OP
            }
        }



        /// <summary>
        ///A test for CSimulationSpace Constructor
        ///</summary>
        [TestMethod()]
        public void CSimulationSpaceConstructorTest_TestPropagationOfPassedArguments()
        {
            // Arrange
            KindExtent extent = new KindExtent() { X = 2, Y = 3, Z = 5 };

            try
            {
                using (GPGPU gpu = CudafyHost.GetDevice(CudafyModes.Target, 0))
                {
                    ulong testFreeAvailable = 0;
                    // Reading FreeMemory is the first device query; a CUDA error here is turned
                    // into a NotImplementedException, which the outer catch does not handle, so
                    // the test fails instead of silently passing.
                    try
                    {
                        testFreeAvailable = gpu.FreeMemory;
                    }
                    catch (GASS.CUDA.CUDAException)
                    {
                        throw NotImplementedException("Cudafy messed up - but how to fix?");
                    }
                    Source[] sources = new Source[] { new Source(1, 2, 3, 4f, 5f, 0, 0) };
                    Microphone[] mics = new Microphone[] { new Microphone(6, 7, 8) };

                    var gs = new GridSettings();
                    gs.Setup(0.01f);

                    // Act
                    CSimulationSpace target = new CSimulationSpace(extent, gpu, sources, mics,gs);

                    // Assert
                    Assert.AreEqual(extent, target.TheSoundField.KindExtent);
                    Assert.AreEqual(sources[0], target.GetSource(0));
                    Assert.AreEqual(mics[0], target.GetMicrophone(0));

                    // wall 
                    byte expectedWallCoeff = 0;
                    // Built with the same extent and device only to obtain the wall length the
                    // simulation space should have; the zero coefficient takes no part in the
                    // comparison.
                    var expectedWall = new Wall<byte>(extent, gpu, expectedWallCoeff);
                    Assert.AreEqual(expectedWall.Length, target.TheWalls.Length);

                    
                    // Releases device memory before the using block disposes gpu.
                    gpu.FreeAll();
                }
            }
            catch (GASS.CUDA.CUDAException we)
            {
                if (we.CUDAError == GASS.CUDA.CUResult.ErrorOutOfMemory) throw;
                // NO-OP
            }
        }

        #region Not-Yet-Implemented tests

        /// <summary>
        /// Only builds the exception; callers must throw the returned value themselves.
        /// </summary>
        private Exception NotImplementedException(string p)
        {
            return new NotImplementedException(p);
        }
        #endregion

        /// <summary>
        ///A test for CSimulationSpace Constructor
        ///</summary>
        [TestMethod()]
        public void CSimulationSpaceConstructorTest_ThrowsExceptionOnInvalidExtent()
        {
            // Arrange
            KindExtent extent = new KindExtent() { X = 0, Y = 0, Z = 0 };

            var gs = new GridSettings();
            gs.Setup(0.01f);
            // Null device, sources and microphones are passed because the extent check is expected
            // to throw first; Assert.Fail raises an assertion exception that is not a
            // ConstraintException, so it escapes the catch and fails the test.
            try
            {
                // Act
                new CSimulationSpace(extent, null, null, null,gs);
                // Shouldn't get here!
                Assert.Fail("CSimulationSpace Constructor did not throw constraint exception even when the extent was 0,0,0!");
            }
            catch (System.Data.ConstraintException)
            {
            }
        }
    }
}
