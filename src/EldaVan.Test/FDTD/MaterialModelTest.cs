/*
 * Tests for how MaterialModel reads voxel XML, where each position element has an object, a
 * material and x, y, z coordinates that are multiples of one third. GuessExtent and
 * GetMaterialNames are static and reached through the accessor type. LoadAndProcessDoc is checked
 * through the Cells that the MaterialModel constructor produces. Together, the expected values
 * show coordinates being mapped to grid indices counted from each axis's smallest coordinate.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Xml.Linq;
using EldaVan.Material;
using EldaVan.FDTD;

namespace EldaVan.Test
{
    /// <summary>
    ///This is a test class for MaterialModelTest and is intended
    ///to contain all MaterialModelTest Unit Tests
    ///</summary>
    [TestClass()]
    public class MaterialModelTest
    {
        /// <summary>
        ///Gets or sets the test context which provides
        ///information about and functionality for the current test run.
        ///</summary>
        public TestContext TestContext {get;set;}

        /// <summary>
        ///A test for GuessExtent
        ///</summary>
        [TestMethod()]
        [DeploymentItem("EldaVan.exe")]
        public void GuessExtentTest()
        {
            // The coordinates come in steps of one third. X runs from 1/3 to 1, which is 3 steps.
            // Y runs from 4/3 to 5/3, which is 2 steps. Z runs from 2/3 to 4/3, which is 3 steps.
            XContainer document = XDocument.Parse(@"<?xml version=""1.0"" encoding=""utf-8""?>
<voxel_data>				  
  <position>				  
  <object>Sofa</object>	  
  <material>Cotton</material>
  <x>0.333333</x>			  
  <y>1.666666</y>	     	  
  <z>1.000000</z>			  
 </position>				  
 <position>				  
  <object>Window</object>	  
  <material>Glass</material> 
  <x>0.666666</x>	     	  
  <y>1.666666</y>	     	  
  <z>0.666666</z>			  
 </position>				  
 <position>				  
  <object>Table</object>	  
  <material>Wood</material>  
  <x>1.0000000</x>		      
  <y>1.3333333</y>		      
  <z>1.3333333</z>			  
 </position>				  
 </voxel_data>				  
");

            Extent_Accessor expected = new Extent_Accessor(3,2,3);

            Extent_Accessor actual = MaterialModel_Accessor.GuessExtent(document);

            // Only KindE is compared, not the Extent objects themselves.
            Assert.AreEqual(expected.KindE, actual.KindE);
        }

        /// <summary>
        ///A test for GetMaterialNames
        ///</summary>
        [TestMethod()]
        [DeploymentItem("EldaVan.exe")]
        public void GetMaterialNamesTest()
        {
            // This document repeats the Wood material in a fourth position, to check that
            // duplicates collapse.
            XContainer document = XDocument.Parse(@"<?xml version=""1.0"" encoding=""utf-8""?>
<voxel_data>				  
  <position>				  
  <object>Sofa</object>	  
  <material>Cotton</material>
  <x>0.333333</x>			  
  <y>1.666666</y>	     	  
  <z>1.000000</z>			  
 </position>				  
 <position>				  
  <object>Window</object>	  
  <material>Glass</material> 
  <x>0.666666</x>	     	  
  <y>1.666666</y>	     	  
  <z>0.666666</z>			  
 </position>				  
 <position>				  
  <object>Table</object>	  
  <material>Wood</material>  
  <x>1.0000000</x>		      
  <y>1.3333333</y>		      
  <z>1.3333333</z>			  
 </position>				  
 <position>				  
  <object>Table</object>	  
  <material>Wood</material>  
  <x>1.0000000</x>		      
  <y>1.6666666</y>		      
  <z>1.3333333</z>			  
 </position>				  
 </voxel_data>				  
");
            string[] actual;
            actual = MaterialModel_Accessor.GetMaterialNames(document);

            // A length of 3 from four positions means that each material name appears only once.
            Assert.IsTrue(actual.Length == 3);

            HashSet<string> expected = new HashSet<string>( );
            expected.Add("Cotton");
            expected.Add("Glass");
            expected.Add("Wood");

            // The set comparison accepts the names in any order.
            Assert.IsTrue(expected.SetEquals( new HashSet<string>(actual) ));
        }

        /// <summary>
        ///A test for LoadAndProcessDoc
        ///</summary>
        [TestMethod()]
        [DeploymentItem("EldaVan.exe")]
        public void LoadAndProcessDocTest()
        {
            XContainer document = XDocument.Parse(@"<?xml version=""1.0"" encoding=""utf-8""?>
<voxel_data>				  
  <position>				  
  <object>Sofa</object>	  
  <material>Cotton</material>
  <x>0.333333</x>			  
  <y>1.666666</y>	     	  
  <z>1.000000</z>			  
 </position>				  
 <position>				  
  <object>Window</object>	  
  <material>Glass</material> 
  <x>0.666666</x>	     	  
  <y>1.666666</y>	     	  
  <z>0.666666</z>			  
 </position>				  
 <position>				  
  <object>Table</object>	  
  <material>Wood</material>  
  <x>1.0000000</x>		      
  <y>1.3333333</y>		      
  <z>1.3333333</z>			  
 </position>				  
 </voxel_data>				  
");
            // The constructor takes the XDocument itself, so the XContainer is converted back with
            // .Document.
            MaterialModel target = new MaterialModel(document.Document);

            Dictionary<string, int> materials = new Dictionary<string, int>();
            // Cotton, Glass and Wood are in both document order and alphabetical order, so this
            // test cannot tell which order assigns the indices.
            materials["Cotton"] = 0;
            materials["Glass"] = 1;
            materials["Wood"] = 2;

            // The indices follow from the coordinates minus each axis's minimum, in thirds. For
            // example, the Sofa at (1/3, 5/3, 1) minus the minimum (1/3, 4/3, 2/3) gives (0, 1,
            // 1).
            Cell[] expected = new Cell[]
            {
                new Cell (0, 1, 1, materials["Cotton"]),
                new Cell (1, 1, 0, materials["Glass"]),
                new Cell (2, 0, 2, materials["Wood"]),
            };
            Cell[] actual;
            actual = target.Cells;

            // Only the positions both arrays share are compared, and the cell count itself is not
            // asserted.
            for (int i = 0; i < actual.Length && i < expected.Length; i++)
            {   Assert.AreEqual(expected[i].Position, actual[i].Position);
                Assert.AreEqual(expected[i].MaterialIndex, actual[i].MaterialIndex);
            }
        }
    }
}
