/*
 * Runs the garage script once, shared by both tests through the class fixture. The first test
 * checks the game's printed text and tap cues for the garage panels and part changes. The second
 * reads Game1's own car list to check that the race starts with the car on the track and the tuned
 * engine fitted.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Objectlibrary;
using Xunit;

namespace FenroRix.Tests
{
    /// <summary>
    /// F2 from the menu into the garage; the engine changed three times on row 1, the next car on
    /// row 0; Escape back to the menu, and Enter into the race.
    /// </summary>
    public class GarageRun
    {
        internal GameRun run = new GameRun("300\n1 F2\n30\n1 Down\n30\n1 Right\n30\n1 Right\n30\n1 Right\n30\n1 Up\n30\n1 Right\n30\n1 Escape\n30\n1 Enter\n120\n");
    }

    public class GarageTests : IClassFixture<GarageRun>
    {
        GameRun run;

        public GarageTests(GarageRun fixture)
        {
            run = fixture.run;
        }

        [Fact]
        public void TheGarageShowsTheCarAndChangesItsPartsAndCars()
        {
            Assert.Contains("text Es'card", run.output);
            Assert.Contains("text Power: 127hp\\nMass: 1164kg\\nBraking efficiency: 200\\nHandling rate: 1.1\\nMax speed: 160km/h\\n", run.output);
            Assert.Contains("text INSTALLED PARTS:\\n\\nENGINE - Stock engine\\nGEARBOX - Stock gearbox\\nBRAKES - Stock brakes\\nTIRES - Stock tyres\\nRIMS - Sports rims\\n", run.output);
            // Right went to the last engine, then round to the first, then to the last again.
            List<string> engines = new List<string>();
            // Only the text printed before the second car's name is searched, so the engine
            // changes made on the first car are counted alone.
            string firstCar = run.output.Substring(0, run.output.IndexOf("text Another AI-Driver"));
            foreach (Match m in Regex.Matches(firstCar, @"ENGINE - ([^\\]*)"))
                if (engines.Count == 0 || engines[engines.Count - 1] != m.Groups[1].Value)
                    engines.Add(m.Groups[1].Value);
            Assert.Equal(new[] { "Stock engine", "Tuned engine", "Stock engine", "Tuned engine" }, engines);
            // The tuned engine shows as 40 hp more and 20 kg heavier than the stock figures: 127
            // to 167 hp, and 1164 to 1184 kg.
            Assert.Contains("text Power: 167hp\\nMass: 1184kg", run.output);
            Assert.Contains("text Another AI-Driver", run.output);
            // Six taps, one for each move the script makes in the garage: Down, three Rights, Up
            // and the last Right.
            Assert.Equal(6, Regex.Matches(run.output, "cue tap").Count);
        }

        [Fact]
        public void AfterTheGarageTheRaceRunsWithTheCarsOnTheTrackAndThePartChosen()
        {
            List<Car> cars = run.field<List<Car>>("cars");
            Assert.Contains("text Car: Es'card", run.output);
            // The car must lie within 100 units of X 7875 and Z -17000.
            Assert.InRange(cars[0].position.X, 7775, 7975);
            Assert.InRange(cars[0].position.Z, -17100, -16900);
            Assert.Equal(Matrix.Identity, cars[0].modelMatrix);
            Assert.Equal("Tuned engine", cars[0].parts[(int)CarPart.carPartType.ENGINE].name);
            Assert.Equal(167, cars[0].power);
        }
    }
}
