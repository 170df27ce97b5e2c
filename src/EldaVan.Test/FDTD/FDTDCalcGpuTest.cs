using Microsoft.VisualStudio.TestTools.UnitTesting;
using EldaVan.Material;
using EldaVan.FDTD;
using Cudafy;
using Cudafy.Host;
using GASS.CUDA;

namespace EldaVan.Test
{
    /// <summary>
    ///This is a test class for FDTDCalcGpuTest and is intended
    ///to contain all FDTDCalcGpuTest Unit Tests
    ///</summary>
    [TestClass()]
    public class FDTDCalcGpuTest
    {
        /// <summary>
        ///Gets or sets the test context which provides
        ///information about and functionality for the current test run.
        ///</summary>
        public TestContext TestContext {get;set;}
    }
}
