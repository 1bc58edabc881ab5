using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Objectlibrary;
using Xunit;

namespace FenroRix.Tests
{
    /// <summary>
    /// Into the race, then gas over the cliff, a left turn and a drift; F5, F1, Escape to the
    /// menu, Enter back, and Left Ctrl+Escape to quit.
    /// </summary>
    public class DrivingRun
    {
        internal GameRun run = new GameRun("300\n1 Enter\n330 Up\n40 Up Left\n90 Up Space\n1 F5\n1\n1 F1\n1\n1 Escape\n60\n1 Enter\n60\n1 LeftControl Escape\n300\n");
    }

    public class DrivingTests : IClassFixture<DrivingRun>
    {
        GameRun run;
        List<Car> cars;

        public DrivingTests(DrivingRun fixture)
        {
            run = fixture.run;
            cars = run.field<List<Car>>("cars");
        }

        [Fact]
        public void TheArrowsDriveAndSteerTheCarSpaceDriftsAndTheJumpScoresBig()
        {
            List<int> speeds = Regex.Matches(run.output, @"Speed: (-?\d+) km/h").Select(m => int.Parse(m.Groups[1].Value)).ToList();
            Assert.True(speeds.Max() > 100, "the car never went faster than " + speeds.Max());
            Assert.Matches(@"text Score: [1-9]", run.output);
            // The air time off the cliff is a gain big enough for the "+N" animation.
            Assert.Matches(@"text \+[1-9]\d*\n", run.output);
            // Left turned the car's heading to the left.
            Assert.True(cars[0].facingDirection.Y > 0.1f);
            Assert.Contains("cue BrakeOnDirt", run.output);
        }

        [Fact]
        public void ACarWithAWheelPastTheTerrainsEdgeStandsOnTheEdge()
        {
            Terrain terrain = run.field<RacingGameView>("racingView").terrain;
            // Past the far edge, and behind the near one, where Z is above nothing.
            foreach (float z in new[] { -1023 * terrain.mapScale + 5, 30 })
            {
                Car car = new Car(run.game.Content.Load<Model>("Models\\Cars\\Eskortti2"), new Vector3(7875, 0, z), 1179, 187, 200f, 1f, 220f,
                    run.field<CarPartList>("carParts"), 0, run.game.Content);
                car.position.Y = terrain.getHeight(car.position);
                car.orientation = Matrix.Identity;
                Physics physics = new Physics();
                physics.add(terrain);
                physics.add(car);
                physics.moveCar(car, 1 / 60f);
                Assert.True(car.isOnGround);
            }
        }

        [Fact]
        public void F5F1EscapeEnterAndCtrlEscapeActInTheRace()
        {
            // The first track, the next one after F5, and that one again on leaving the menu.
            Assert.Equal(3, Regex.Matches(run.output, "cue Synergy").Count);
            Assert.True(run.field<RacingGameView>("racingView").watchingComputer);
            // Escape opened the menu, whose buttons are now those of a race under way.
            int menu = run.output.IndexOf("texture Textures\\Menut_Back");
            Assert.True(menu > 0);
            Assert.Contains("text Car: Es'card", run.output.Substring(menu));
            Assert.Equal("300\n", run.inputLeft);
        }
    }
}
