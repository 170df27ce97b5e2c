using Microsoft.VisualStudio.TestTools.UnitTesting;
using EldaVan.FDTD;

namespace EldaVan.Test
{
    /// <summary>
    ///This is a test class for FDTD_ToolboxTest and is intended
    ///to contain all FDTD_ToolboxTest Unit Tests
    ///</summary>
    [TestClass()]
    public class ToolboxTest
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

        #region dB, ref SPL, ref 0 db - SPL tests
        /// <summary>
        ///A 60 dB ref SPL Test verified with co-worker code
        ///</summary>
        [TestMethod()]
        public void dBrefSPL0ToPressureTest_60dB()
        {
            // Example: 20e-6 × 10^(60/20) = 20e-6 × 1000 = 20e-3.
            float dbIn = 60.0f; // Sound pressure level in dB ref SPL 0 dB
            float expected = 20e-3f;
            float actual = Toolbox.DecibelsRefSPL0ToPressure(dbIn);
            double delta = 1e-7;
            Assert.AreEqual(expected, actual, delta);
        }
        #endregion


        #region PressureTodBref
        /// <summary>
        ///A 0 db ref SPL Test verified with co-worker code
        ///</summary>
        [TestMethod()]
        public void dBrefSPL0ToPressureTest_0dB()
        {
            // At 0 dB the pressure is the reference 20e-6 itself, so the tolerance is set far
            // below it.
            float dbIn = 0.0f; // Sound pressure level in dB ref SPL 0 dB
            float expected = 20e-6f;
            float actual = Toolbox.DecibelsRefSPL0ToPressure(dbIn);
            double delta = 1e-12;
            Assert.AreEqual(expected, actual, delta);
        }
        /// <summary>
        /// Round trip test for random values
        /// </summary>
        [TestMethod()]
        public void PressureTodBrefSPL0Test()
        {
            float dbIn = Toolbox.PressureTodBrefSPL0(14.35f); // random...
            // The 2e-3 tolerance absorbs float rounding through the logarithm and back.
            Assert.AreEqual(14.35f, Toolbox.DecibelsRefSPL0ToPressure(dbIn),2e-3);
        }
        #endregion

        
    }
}
