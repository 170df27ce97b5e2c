/*
 * Tests RindelImpedanceEstimation, which is built from six absorption coefficients plus a second
 * float value and exposes EstimatedResistanceTerm, EstimateM, EstimateD and the static
 * GuessAbsorberType. Each test feeds a tabulated coefficient set for a membrane, porous or
 * resonator absorber and compares the result with a fixed expected value within a tolerance. The
 * resistance tests build two estimators from the same coefficients with different second arguments
 * and check the expected value against their average, so the spread between the two runs widens
 * the allowed band.
 */
using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace EldaVan.Test
{
    /// <summary>
    ///This is a test class for RindelImpedanceEstimationTest and is intended
    ///to contain all RindelImpedanceEstimationTest Unit Tests
    ///</summary>
    [TestClass()]
    public class RindelImpedanceEstimationTest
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

        #region EstimateResistanceTerm

        /// <summary>
        ///A test for REsistance (Rmd) term
        ///</summary>
        [TestMethod()]
        public void EstimateResistanceTermTest_ForMembraneAbsorber()
        {
            // Use raw tabulated values for Absorber fitting 1st attempt
            float[] theAbsorberSoundAbsorptionCoefficientsDt =
                new float[] { 0.00f, 0.50f, 0.30f, 0.10f, 0.05f, 0.05f };

            // The two estimators differ only in the second constructor argument; the expected
            // value must lie within half their difference of the average, e.g. results 2500 and
            // 2530 give average 2515 and tolerance 15, which accepts 2513.
            float theExpectedResult = 2513f;

            float influenceOfARandomTemperatureTest32C = 409.4f;
            float influenceOfARandomTemperatureTestm18C = 424.3f;
            float actualRmd32C = new RindelImpedanceEstimation(theAbsorberSoundAbsorptionCoefficientsDt,
                influenceOfARandomTemperatureTest32C).EstimatedResistanceTerm;
            float actualRmdm18C = new RindelImpedanceEstimation(theAbsorberSoundAbsorptionCoefficientsDt,
                influenceOfARandomTemperatureTestm18C).EstimatedResistanceTerm;

            float diff = Math.Abs(actualRmd32C - actualRmdm18C);
            float avg = (actualRmd32C + actualRmdm18C) / 2.0f;
            float delta = diff / 2.0f;

            Assert.AreEqual(theExpectedResult, avg, delta);
        }


        /// <summary>
        ///A test for REsistance (Rmd) term
        ///</summary>
        [TestMethod()]
        public void EstimateResistanceTermTest_ForPorousAbsorber()
        {
            // Use raw tabulated values for Absorber fitting 1st attempt
            float[] theAbsorberSoundAbsorptionCoefficientsDt =
                new float[] { 0.00f, 0.102f, 0.24f, 0.58f, 0.66f, 0.70f };

            // Unlike the membrane test, the tolerance here adds a fixed 20 to half the spread, so
            // with two identical results an average anywhere from 179 to 219 passes.
            float theExpectedResult = 199f;

            float influenceOfARandomTemperatureTest32C = 409.4f;
            float influenceOfARandomTemperatureTestm18C = 424.3f;
            float actualRmd32C = new RindelImpedanceEstimation(theAbsorberSoundAbsorptionCoefficientsDt,
                influenceOfARandomTemperatureTest32C).EstimatedResistanceTerm;
            float actualRmdm18C = new RindelImpedanceEstimation(theAbsorberSoundAbsorptionCoefficientsDt,
                influenceOfARandomTemperatureTestm18C).EstimatedResistanceTerm;

            float diff = Math.Abs(actualRmd32C - actualRmdm18C);
            float avg = (actualRmd32C + actualRmdm18C) / 2.0f;
            // Allow a range of +-20 around the expected value
            float delta = diff / 2.0f + 20f;

            Assert.AreEqual(theExpectedResult, avg, delta);
        }

        /// <summary>
        ///A test for REsistance (Rmd) term
        ///</summary>
        [TestMethod()]
        public void EstimateResistanceTermTest_ForResonatorAbsorber()
        {
            // Use raw tabulated values for Absorber fitting 1st attempt
            float[] theAbsorberSoundAbsorptionCoefficientsDt =
                new float[] { 0.00f, 0.70f, 0.86f, 0.77f, 0.54f, 0.22f };

            float theExpectedResult = 258;

            float influenceOfARandomTemperatureTest32C = 409.4f;
            float influenceOfARandomTemperatureTestm18C = 424.3f;
            float actualRmd32C = new RindelImpedanceEstimation(theAbsorberSoundAbsorptionCoefficientsDt,
                influenceOfARandomTemperatureTest32C).EstimatedResistanceTerm;
            float actualRmdm18C = new RindelImpedanceEstimation(theAbsorberSoundAbsorptionCoefficientsDt,
                influenceOfARandomTemperatureTestm18C).EstimatedResistanceTerm;

            float diff = Math.Abs(actualRmd32C - actualRmdm18C);
            float avg = (actualRmd32C + actualRmdm18C) / 2.0f;
            // Same widened tolerance as the porous test: with equal results the average may fall
            // between 238 and 278.
            float delta = diff / 2.0f + 20f;

            Assert.AreEqual(theExpectedResult, avg, delta);
        }
        #endregion


        #region EstimateD

        /// <summary>
        ///A test for Estimate D for porous
        ///</summary>
        [TestMethod()]
        public void EstimateDTest_Porous()
        {
            float[] theAbsorberSoundAbsorptionCoefficientsDt =
                new float[] { 0.00f, 0.102f, 0.24f, 0.58f, 0.66f, 0.70f };

            // EstimateD takes a single float, 340 here; the result must be within 0.005 of 0.094,
            // that is between 0.089 and 0.099.
            float actualRindelImpedanceEstimation =
                    new RindelImpedanceEstimation(theAbsorberSoundAbsorptionCoefficientsDt, 413.3f)
                    .EstimateD(340);

            Assert.AreEqual(0.094f, actualRindelImpedanceEstimation, 0.005);
        }

        /// <summary>
        ///A test for Estimate D for Membrane
        ///</summary>
        [TestMethod()]
        public void EstimateDTest_Membrane()
        {
            float[] theAbsorberSoundAbsorptionCoefficientsDt = 
                new float[]{0.00f,0.50f,0.30f,0.10f,0.05f,0.05f};

            RindelImpedanceEstimation impedanceEstimator =
                    new RindelImpedanceEstimation(theAbsorberSoundAbsorptionCoefficientsDt, 413.3f);
            float speedOfSound = 340f;
            // For the membrane coefficients EstimateD must return positive infinity; AreEqual
            // without a delta accepts only exactly float.PositiveInfinity, not NaN or a large
            // finite number.
            float expectedResult = float.PositiveInfinity;

            float actualRindelImpedanceEstimation = impedanceEstimator.EstimateD(speedOfSound);

            Assert.AreEqual(expectedResult, actualRindelImpedanceEstimation);
        }
        #endregion


        #region EstimateM

        /// <summary>
        ///A test for Estimate M for Membrane
        ///</summary>
        [TestMethod()]
        public void EstimateMTest_Membrane()
        {
            float[] theAbsorberSoundAbsorptionCoefficientsDt =
                new float[] { 0.00f, 0.50f, 0.30f, 0.10f, 0.05f, 0.05f };

            float actualRindelImpedanceEstimation =
                    new RindelImpedanceEstimation(theAbsorberSoundAbsorptionCoefficientsDt, 413.3f)
                    .EstimateM();

            // The tolerance is 1% of the expected value, so results from about 2.118 to 2.160
            // pass.
            double delta = 0.02139f;
            Assert.AreEqual(2.139f, actualRindelImpedanceEstimation, delta);
        }

        /// <summary>
        ///A test for Estimate M for porous
        ///</summary>
        [TestMethod()]
        public void EstimateMTest_Porous()
        {
            float[] theAbsorberSoundAbsorptionCoefficientsDt =
                new float[] { 0.00f, 0.102f, 0.24f, 0.58f, 0.66f, 0.70f };

            float actualRindelImpedanceEstimation =
                    new RindelImpedanceEstimation(theAbsorberSoundAbsorptionCoefficientsDt, 413.3f)
                    .EstimateM();

            // A zero delta demands exactly 0 from EstimateM for the porous coefficients.
            Assert.AreEqual(0.0, actualRindelImpedanceEstimation, 0.0);
        }

        /// <summary>
        ///A test for Estimate M for Resonator
        ///</summary>
        [TestMethod()]
        public void EstimateMTest_ResonatorM()
        {
            float[] theAbsorberSoundAbsorptionCoefficientsDt =
                new float[] { 0.00f, 0.70f, 0.86f, 0.77f, 0.54f, 0.22f };

            float actualRindelImpedanceEstimation =
                    new RindelImpedanceEstimation(theAbsorberSoundAbsorptionCoefficientsDt, 414.52002f)
                    .EstimateM();

            // Again a 1% tolerance: results from 0.11088 to 0.11312 pass.
            double delta = 0.00112f;
            Assert.AreEqual(0.112f, actualRindelImpedanceEstimation, delta);
        }
        #endregion

        /// <summary>
        ///A test for Estimate D for Resonator
        ///</summary>
        [TestMethod()]
        public void EstimateDTest_ResonatorD()
        {
            float[] theAbsorberSoundAbsorptionCoefficientsDt =
                new float[] { 0.00f, 0.70f, 0.86f, 0.77f, 0.54f, 0.22f };

            float actualRindelImpedanceEstimation =
                    new RindelImpedanceEstimation(theAbsorberSoundAbsorptionCoefficientsDt, 414.52002f)
                    .EstimateD(344);

            // 1% of 0.372, so 0.36828 to 0.37572 pass; this estimator uses 414.52002 and EstimateD
            // gets 344, unlike the porous and membrane D tests.
            double delta = 0.00372f;
            Assert.AreEqual(0.372f, actualRindelImpedanceEstimation, delta);
        }




        #region ALL Rmd M and D 
        /// <summary>
        ///A test for Estimate Rmd M and D 
        ///</summary>
        [TestMethod()]
        public void EstimateRmd()
        {
            float[] theAbsorberSoundAbsorptionCoefficientsDt =
                new float[] { 0.00f, 0.12f, 0.50f, 0.68f, 0.40f, 0.26f };

            // One estimator serves all three queries, so the resistance term, M and D are all read
            // from the same instance.
            RindelImpedanceEstimation impedanceEstimator = new RindelImpedanceEstimation(
                     theAbsorberSoundAbsorptionCoefficientsDt,
                     414.52002f);

            float actualRindelImpedanceEstimationRmd = impedanceEstimator.EstimatedResistanceTerm;

            float actualRindelImpedanceEstimationM = impedanceEstimator.EstimateM();

            float actualRindelImpedanceEstimationd = impedanceEstimator.EstimateD(344);

            // GuessAbsorberType is static and classifies the coefficient array directly, without
            // an estimator; the test expects this set, which peaks in its middle entries, to be
            // judged a resonator.
            RindelImpedanceEstimation.AbsorberType testAbs = RindelImpedanceEstimation.GuessAbsorberType(theAbsorberSoundAbsorptionCoefficientsDt);

            
            // Each tolerance below is 1% of its expected value, for example 176 ± 1.76.
            Assert.AreEqual(176, actualRindelImpedanceEstimationRmd,1.760);
            Assert.AreEqual(0.140f, actualRindelImpedanceEstimationM, (double)0.0014f);
            Assert.AreEqual(0.115f, actualRindelImpedanceEstimationd, (double)0.00115f);

            Assert.AreEqual(RindelImpedanceEstimation.AbsorberType.ResonatorAbsorber, testAbs);
            
        }
        #endregion


    }
}
