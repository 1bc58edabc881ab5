/*
 * Writes a two-car list as plain text to a fresh temporary folder, loads it through a
 * ContentManager rooted there, and checks the names and the second car's base values. It deletes
 * the folder afterwards, whether or not the checks pass.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Objectlibrary;
using Xunit;

namespace FenroRix.Tests
{
    public class ContentTests
    {
        [Fact]
        public void ACarListAssetLoadsThroughCarListContentReaderAndCarContentReader()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // The first line is the car count, then each car gives its name and five numbers. The
            // assertion below reads them as mass, power, brakes, handling and maximum speed.
            File.WriteAllText(Path.Combine(folder, "cars.txt"), "2\nEs'card\n1179\n127\n200\n1\n160\nVan\n1500.5\n90\n150\n0.8\n120\n");
            try
            {
                // The readers are looked for in the loaded assemblies: in the game, its own is one.
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(CarListContentReader).TypeHandle);
                CarList cars = new ContentManager(null) { RootDirectory = folder }.Load<CarList>("cars");

                Assert.Equal(new[] { "Es'card", "Van" }, cars.list.Select(c => c.name));
                Car van = cars.list[1];
                Assert.Equal(new[] { 1500.5f, 90, 150, 0.8f, 120 }, new[] { van.massBase, van.powerBase, van.brakesBase, van.handlingBase, van.maxSpeedBase });
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
