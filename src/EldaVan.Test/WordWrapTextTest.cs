/*
 * Tests the static WordWrapText.WrapTextDefault by comparing its output line by line with
 * hand-written expected lists. The cases cover a long reference note, a short text with an unusual
 * break position, an empty string, and a string with no spaces. Each test casts the result to
 * List<string>, so it also requires that the returned object really is a List<string>; any other
 * type makes the cast throw InvalidCastException.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace EldaVan.Test
{
    /// <summary>
    ///This is a test class for WordWrapTextTest and is intended
    ///to contain all WordWrapTextTest Unit Tests
    ///</summary>
    [TestClass()]
    public class WordWrapTextTest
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
        ///A test for WrapTextDefault
        ///</summary>
        [TestMethod()]
        public void WrapTextDefaultTest()
        {
            // Each expected line ends where the input has a space, and that space is dropped; the
            // longest line here is 31 characters.
            System.Collections.Generic.List<string> expected = new System.Collections.Generic.List<string>();
            expected.Add("Fiberglass boards and blankets,");
            expected.Add("5.1 cm fiberglass, panels with");
            expected.Add("plastic sheet wrapping and");
            expected.Add("perforated metal facing, as");
            expected.Add("installed Ref. Harris:Handbook");
            expected.Add("of Acoustical Measurements");
            expected.Add("and Noise Control, McGraw");
            expected.Add("Hill 1991");

            System.Collections.Generic.List<string> actual = (System.Collections.Generic.List<string>)EldaVan.WordWrapText.WrapTextDefault
                ("Fiberglass boards and blankets, 5.1 cm fiberglass, panels with plastic sheet wrapping and perforated metal facing, as installed Ref. Harris:Handbook of Acoustical Measurements and Noise Control, McGraw Hill 1991");
            // Comparing the counts first keeps the loop below from indexing past the end of a
            // shorter actual list and gives a clearer failure.
            Assert.AreEqual(expected.Count, actual.Count);
            for (int i = 0; i < expected.Count; i++)
            {
                Assert.AreEqual(expected[i], actual[i]);
            }
        }

        /// <summary>
        ///A test for WrapTextDefault
        ///</summary>
        [TestMethod()]
        public void WrapTextDefaultTestFunnyCase()
        {
            // The break falls after "chairs," even though adding " 2" would give only 28
            // characters, shorter than the 31-character first line of the previous test, so these
            // two cases together pin break choices that a fixed character count alone would not
            // produce.
            System.Collections.Generic.List<string> expected = new System.Collections.Generic.List<string>();
            expected.Add("Audience on wooden chairs,");
            expected.Add("2 per sq. m. (Ref. 20)");

            System.Collections.Generic.List<string> actual = (System.Collections.Generic.List<string>)EldaVan.WordWrapText.WrapTextDefault("Audience on wooden chairs, 2 per sq. m. (Ref. 20)");
            Assert.AreEqual(expected.Count, actual.Count);
            for (int i = 0; i < expected.Count; i++)
            {
                Assert.AreEqual(expected[i], actual[i]);
            }
        }

        /// <summary>
        ///A test for WrapTextDefault
        ///</summary>
        [TestMethod()]
        public void WrapTextDefaultTestBorderEmptyString()
        {
            // Empty input must yield one empty line, not an empty list.
            System.Collections.Generic.List<string> expected = new System.Collections.Generic.List<string>();
            expected.Add("");

            System.Collections.Generic.List<string> actual = (System.Collections.Generic.List<string>)EldaVan.WordWrapText.WrapTextDefault("");
            Assert.AreEqual(expected.Count, actual.Count);
            for (int i = 0; i < expected.Count; i++)
            {
                Assert.AreEqual(expected[i], actual[i]);
            }
        }

        /// <summary>
        ///A test for WrapTextDefault
        ///</summary>
        [TestMethod()]
        public void WrapTextDefaultTestBorderNoSpaces()
        {
            // A word with no spaces is kept whole on a single line rather than split, however long
            // it is.
            System.Collections.Generic.List<string> expected = new System.Collections.Generic.List<string>();
            expected.Add("detteeren-kjempelang-streng-uten-noen-mellomrom-s[detsa!");

            System.Collections.Generic.List<string> actual =
                (System.Collections.Generic.List<string>)EldaVan.WordWrapText.WrapTextDefault("detteeren-kjempelang-streng-uten-noen-mellomrom-s[detsa!");
            // Only one line is expected, so the count is checked directly instead of looping.
            Assert.AreEqual(1, actual.Count);
            Assert.AreEqual(expected[0], actual[0]);
        }


    }
}
