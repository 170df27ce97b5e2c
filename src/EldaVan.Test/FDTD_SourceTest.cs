using Microsoft.VisualStudio.TestTools.UnitTesting;

using Cudafy;
using Cudafy.Host;
using EldaVan.FDTD;

namespace EldaVan.Test
{
    /// <summary>
    ///This is a test class for Source Test and is intended
    ///to contain all Source Test Unit Tests
    ///</summary>
    [TestClass()]
    public class SourceTest
    {
        /// <summary>
        ///A test for Mutate
        ///</summary>
        [TestMethod()]
        public void MutateTest()
        {
            // Arrange
            Source[] theSource = new Source[]
            {
                new Source(1,1,1,1,1, 0, 0),
                new Source(2,2,2,2,2, 0, 0)
            };

            // Act
            theSource[0].Mutate(-1, 33, -1, float.NaN, float.NaN, -1);
            // The expected values below show that -1 and NaN leave a field as constructed: only
            // the second value becomes 33 and the fifth 444.
            theSource[1].Mutate(-1, -1, -1, float.NaN, 444f, -1);

            // Assert
            Source s1 = new Source(1, 33, 1, 1, 1.0f, 0, 0);
            Source s2 = new Source(2, 2, 2, 2, 444f, 0, 0);
            Assert.AreEqual(s1, theSource[0]);
            Assert.AreEqual(s2, theSource[1]);
        }

        [TestMethod()]
        public void SourceConstructorTest()
        {
            
        }
    }
}
