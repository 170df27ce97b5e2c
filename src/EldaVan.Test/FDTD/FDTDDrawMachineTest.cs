/*
 * Unit tests for the static helpers of FDTDDrawMachine: HSV-to-RGB byte conversion, clamping to
 * the unit range, one hand-built thread of the draw kernel, and turning an [x, y, channel] byte
 * array into a Bitmap. The kernel test builds a Cudafy GThread itself and calls the kernel as a
 * plain method on host arrays, then checks one output channel against a colour taken from SetHSV.
 * The two bitmap tests fix the channel order and the pixel placement that ComputeBitmap has to
 * keep.
 */
using System.Drawing;

using Microsoft.VisualStudio.TestTools.UnitTesting;
using Cudafy;
using EldaVan.Material;
using EldaVan.FDTD;

namespace EldaVan.Test
{
    /// <summary>
    ///This is a test class for FDTDDrawMachineTest and is intended
    ///to contain all FDTDDrawMachineTest Unit Tests
    ///</summary>
    [TestClass()]
    public class FDTDDrawMachineTest
    {
        /// <summary>
        ///Gets or sets the test context which provides
        ///information about and functionality for the current test run.
        ///</summary>
        public TestContext TestContext {get;set;}

        /// <summary>
        ///A test for SetHSV
        ///</summary>
        [TestMethod()]
        public void SetHSVTest()
        {
            // The three inputs lie between 0 and 1. The expected bytes below pin the exact
            // rounding of SetHSV, so any change to how it scales or rounds will fail here.
            float h = 0.171666664f;
            float s = 0.77900000f;
            float v = 0.643000007f;

            byte expectedR = 160;
            byte expectedG = 164;
            byte expectedB = 36;

            byte actualR, actualG, actualB;

            // All three outputs are out parameters, so SetHSV must assign each of them.
            FDTDDrawMachine.SetHSV(h, s, v, out actualR, out actualG, out actualB);

            Assert.AreEqual(expectedR, actualR);
            Assert.AreEqual(expectedG, actualG);
            Assert.AreEqual(expectedB, actualB);
        }

        /// <summary>
        ///A test for FDTDDrawKernel
        ///</summary>
        [TestMethod()]
        public void FDTDDrawKernelTest()
        {
            // The pressure and material grids are 2 by 3 by 4. The thread built below uses x = 2
            // and y = 3, so the cell [1, 2, 3] that gets pressure is inside the grid.
            Extent extent = new Extent(2,3,4);

            float[,,] pressurePrevious = new float[extent.X, extent.Y, extent.Z];
            float[,,] pressureCurrent = new float[extent.X, extent.Y, extent.Z];
            float[,,] pressureNext = new float[extent.X, extent.Y, extent.Z];
            float[,,] material = new float[extent.X, extent.Y, extent.Z];

            // The block is 3 by 4, which matches the first two dimensions of the 3 by 4 by 4 image
            // array. The thread at (2, 3) is therefore the last pixel in the block.
            Cudafy.dim3 blockDim = new Cudafy.dim3(3, 4);
            Cudafy.GGrid grid = new Cudafy.GGrid(blockDim);
            int threadIdxX = 2;
            int threadIdxY = 3;
            Cudafy.GThread thread = new Cudafy.GThread(threadIdxX, threadIdxY, new Cudafy.GBlock(grid, blockDim, 0,0));

            // Only this one cell of the previous-step grid is non-zero. The current and next grids
            // stay all zero.
            pressurePrevious[1, thread.threadIdx.x, thread.threadIdx.y] = 0.02f;
            byte[,,] imageBitmapData = new byte[3, 4, 4];
            byte[,,] imageBitmapDataTransparency = new byte[2, 3, 4];
            Source[] sources = new Source[] { new Source(0, 0, 0, 440.0f, 0.02f, 0,0) };

            Microphone[] microphones = new Microphone[] { new Microphone(1, 1, 1) };

            // The kernel is given the 3 by 4 by 1 extent of the image plane, not the 2 by 3 by 4
            // extent of the pressure grids.
            KindExtent extentKind = new Extent(3, 4, 1).KindE;

            // A pressure weight of 0 and a combined weight of 32 decibels go to the kernel only
            // through ScalePressure and ScaleBoth.
            DisplaySettings ds = new DisplaySettings(extent);
            ds.WeightPressureInDecibels = 0.0f;
            ds.WeightBothInDecibels = 32.0f;

            byte r, g;
            // The same variable r receives two of the outputs, so only g is used afterwards as the
            // expected value.
            FDTDDrawMachine.SetHSV(0.05533333f, 0.83f, 0.4f, out r, out g, out r);

            FDTDDrawMachine.FDTDDrawKernel(thread, pressurePrevious, pressureCurrent, pressureNext,
                material, imageBitmapData, imageBitmapDataTransparency, 
                ds.ScalePressure, ds.ScaleBoth,
                sources, Microphone.ProduceInnerMicrophonesArray(microphones), 1, 0, extentKind);

            // Channel 1 is the one that ComputeBitmap_CorrectColorMapping shows ending up as the
            // bitmap's G, which is why it is compared with the g from SetHSV.
            int X = 1;

            byte actual = imageBitmapData[2, 3, X];

            Assert.AreEqual(g, actual);
        }

        /// <summary>
        ///A test for Clip
        ///</summary>
        [TestMethod()]
        public void ClipTest_ClipsOver1()
        {
            float intensity = 1.2f;
            // Clip changes the value in place through ref, so the assertion reads the same local
            // variable.
            FDTDDrawMachine.Clip(ref intensity);
            Assert.AreEqual<float>(1f, intensity);
        }

        /// <summary>
        ///A test for Clip
        ///</summary>
        [TestMethod()]
        public void ClipTest_ClipsUnder0()
        {
            // Below 0, the value clamps to the lower bound, 0.
            float intensity = -0.2f;
            FDTDDrawMachine.Clip(ref intensity);
            Assert.AreEqual<float>(0f, intensity);
        }

        /// <summary>
        ///A test for ComputeBitmap
        ///</summary>
        [TestMethod()]
        [DeploymentItem("EldaVan.exe")]
        public void ComputeBitmapTest_CorrectColorMapping()
        {
            // Only pixel (0, 0) of this 2 by 2 image is filled. The values 127, 0, 63 and 255 are
            // all different, so any mix-up of channels is detected.
            byte[,,] imageBitmapData = new byte[2,2,4];

            byte a = 127;
            byte r = 0;
            byte g = 63;
            byte b = 255;

            imageBitmapData[0,0,0] = a;
            imageBitmapData[0,0,1] = r;
            imageBitmapData[0,0,2] = g;
            imageBitmapData[0,0,3] = b;

            // ComputeBitmap is called through the accessor type. EldaVan.exe is deployed alongside
            // the test for that reason.
            Bitmap actual = FDTDDrawMachine_Accessor.ComputeBitmap(imageBitmapData, 2, 2);
            byte actualA = actual.GetPixel(0,0).A;
            byte actualR = actual.GetPixel(0,0).R;
            byte actualG = actual.GetPixel(0,0).G;
            byte actualB = actual.GetPixel(0,0).B;

            // Despite the local variable names, the assertions fix the channel layout: index 0
            // becomes R, index 1 becomes G, index 2 becomes B and index 3 becomes alpha.
            Assert.AreEqual<byte>(b, actualA);
            Assert.AreEqual<byte>(a, actualR);
            Assert.AreEqual<byte>(r, actualG);
            Assert.AreEqual<byte>(g, actualB);
        }

        /// <summary>
        ///A test for ComputeBitmap
        ///</summary>
        [TestMethod()]
        [DeploymentItem("EldaVan.exe")]
        public void ComputeBitmapTest_PixelPositionMapping()
        {
            // Each pixel gets a different alpha, from 1 to 4, and a different named colour, so a
            // transposed or shifted pixel fails at least one assertion.
            byte[, ,] imageBitmapData = new byte[2, 2, 4];
            // different pixels

            Color p00 = Color.Azure;
            Color p01 = Color.Blue;
            Color p10 = Color.Cyan;
            Color p11 = Color.DarkGray;

            // Here the channel layout is R, G, B, A, the same layout the colour-mapping test
            // asserts.
            imageBitmapData[0, 0, 0] = p00.R;
            imageBitmapData[0, 0, 1] = p00.G;
            imageBitmapData[0, 0, 2] = p00.B;
            imageBitmapData[0, 0, 3] = 1;

            imageBitmapData[0, 1, 0] = p01.R;
            imageBitmapData[0, 1, 1] = p01.G;
            imageBitmapData[0, 1, 2] = p01.B;
            imageBitmapData[0, 1, 3] = 2;

            imageBitmapData[1, 0, 0] = p10.R;
            imageBitmapData[1, 0, 1] = p10.G;
            imageBitmapData[1, 0, 2] = p10.B;
            imageBitmapData[1, 0, 3] = 3;

            imageBitmapData[1, 1, 0] = p11.R;
            imageBitmapData[1, 1, 1] = p11.G;
            imageBitmapData[1, 1, 2] = p11.B;
            imageBitmapData[1, 1, 3] = 4;

            // GetPixel takes x and then y, so these checks require the first array index to be the
            // bitmap x and the second to be the bitmap y.
            Bitmap actual = FDTDDrawMachine_Accessor.ComputeBitmap(imageBitmapData, 2, 2);
            Assert.AreEqual<byte>(p00.R, actual.GetPixel(0, 0).R);  Assert.AreEqual<byte>(p00.G, actual.GetPixel(0, 0).G);  Assert.AreEqual<byte>(p00.B, actual.GetPixel(0, 0).B);  Assert.AreEqual<int>(1, actual.GetPixel(0, 0).A);
            Assert.AreEqual<byte>(p01.R, actual.GetPixel(0, 1).R);  Assert.AreEqual<byte>(p01.G, actual.GetPixel(0, 1).G);  Assert.AreEqual<byte>(p01.B, actual.GetPixel(0, 1).B);  Assert.AreEqual<int>(2, actual.GetPixel(0, 1).A);
            Assert.AreEqual<byte>(p10.R, actual.GetPixel(1, 0).R);  Assert.AreEqual<byte>(p10.G, actual.GetPixel(1, 0).G);  Assert.AreEqual<byte>(p10.B, actual.GetPixel(1, 0).B);  Assert.AreEqual<int>(3, actual.GetPixel(1, 0).A);
            Assert.AreEqual<byte>(p11.R, actual.GetPixel(1, 1).R);  Assert.AreEqual<byte>(p11.G, actual.GetPixel(1, 1).G);  Assert.AreEqual<byte>(p11.B, actual.GetPixel(1, 1).B);  Assert.AreEqual<int>(4, actual.GetPixel(1, 1).A);
        }
    }
}
