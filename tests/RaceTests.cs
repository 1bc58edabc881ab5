using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Objectlibrary;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenroRix.Tests
{
    /// <summary>
    /// The game started, left to load, then raced for fifteen seconds without a key.
    /// </summary>
    public class RaceRun
    {
        internal GameRun run = new GameRun("300\n1 Enter\n900\n");
    }

    public class RaceTests : IClassFixture<RaceRun>
    {
        GameRun run;
        RacingGameView racingView;
        List<Car> cars;

        /// <summary>
        /// xUnit builds the fixture once for the whole class, so every test reads the same finished
        /// game. The radio test changes the shared sound state, but it toggles twice to leave it as
        /// it found it.
        /// </summary>
        public RaceTests(RaceRun fixture)
        {
            run = fixture.run;
            racingView = run.field<RacingGameView>("racingView");
            cars = run.field<List<Car>>("cars");
        }

        [Fact]
        public void StartShowsTheIntroThenTheMainPictureThenTheMenuOnceTheTerrainIsReady()
        {
            int intro = run.output.IndexOf("texture Textures\\TalveVan");
            int main = run.output.IndexOf("texture Textures\\Screen");
            int buttons = run.output.IndexOf("texture Textures\\Menut");
            // Each IndexOf is the first time that texture was drawn, so the three must appear in
            // this order. The message shows the start of the output when they don't.
            Assert.True(intro >= 0 && intro < main && main < buttons, run.output.Substring(0, 300));
            Assert.Contains("text o", run.output.Substring(buttons));
            Assert.True(run.field<MenuView>("menuView").hasLoaded);
        }

        [Fact]
        public void EnterOnBackStartsTheRaceWithItsHudRadioAndSound()
        {
            // Everything from the first Synergy cue on counts as the race, so the HUD and terrain
            // checks can't be met by anything drawn before it.
            string race = run.output.Substring(run.output.IndexOf("cue Synergy"));
            Assert.Contains("text Car: Es'card\\nSpeed: ", race);
            Assert.Contains("text Score: 0", race);
            Assert.Contains("texture Textures\\heightmap3", race);
            // The Default category must take the effects volume somewhere after the menu's buttons
            // were first drawn.
            Assert.Contains("volume Default " + GeneralVariables.effectVolume, run.output.Substring(run.output.IndexOf("texture Textures\\Menut")));
            // Dropped onto the terrain, every car has come to rest on it.
            foreach (Car car in cars)
            {
                // A car within one unit above or below the terrain height at its spot counts as
                // resting on it.
                Assert.InRange(car.position.Y - racingView.terrain.getHeight(car.position), -1f, 1f);
                Assert.True(car.isOnGround);
            }
        }

        [Fact]
        public void EachAICarFollowsTheWaypointsOnTheRoad()
        {
            // cars[0] is the player's car. The rest are cast to AICar, and the cast throws if one
            // is not.
            foreach (AICar car in cars.Skip(1))
            {
                Assert.True(car.positionIndex >= 1, "an AI car is still on its way to the first waypoint");
                Assert.True(mapGreen(car.current.position) >= 16, "an AI car steers for a point off the road");
            }
            // One motor cue is expected per car, the player's included.
            Assert.Equal(cars.Count, System.Text.RegularExpressions.Regex.Matches(run.output, "cue PlayerCarMotor").Count);
        }

        [Fact]
        public void AStarFindsAPathAlongTheRoadToTheNextWaypoint()
        {
            AICar car = new AICar(run.game.Content.Load<Model>("Models\\Cars\\Eskortti2"), "", new Vector3(7875, 0, -17000), 1179, 187, 200f, 1f, 220f,
                run.field<CarPartList>("carParts"), 0, run.game.Content, "Content/waypoints.xml");
            car.addStuff(racingView.terrain);
            car.findPath();

            // The goal of the search must lie within 20 units of the first waypoint.
            Assert.InRange((car.nextTarget.position - car.wayPoints[0]).Length(), 0, 20);
            // Walks back from the goal through the parents to the start. Each node's number is one
            // more than its parent's, and the root is 0, so the goal's number is the path's length
            // minus one.
            for (MapNode node = car.nextTarget; node != null; node = node.parent)
            {
                Assert.True(mapGreen(node.position) >= 8);
                Assert.Equal(node.parent == null ? 0 : node.parent.number + 1, node.number);
            }
            // The step that the car steers for is the first one after where it stands.
            Assert.Equal(1, car.current.number);
        }

        [Fact]
        public void AnAICarSlowsForTheSharpestCurveAheadThoughAGentlerOneLiesFurther()
        {
            AICar car = new AICar(run.game.Content.Load<Model>("Models\\Cars\\Eskortti2"), "", Vector3.Zero, 1179, 187, 200f, 1f, 220f,
                run.field<CarPartList>("carParts"), 0, run.game.Content, "Content/waypoints.xml");
            // 15 degrees off 100 ahead, then 2 degrees off 1000 ahead.
            car.current = new MapNode(null, Vector2.Zero, 0, Vector2.Zero, Vector2.Zero);
            // The 25.9 and 96.6 make a step of about 100, since 25.9² + 96.6² ≈ 10002. It turns
            // about 15 degrees off straight because 25.9 / 96.6 ≈ 0.268 ≈ tan 15°.
            MapNode sharp = new MapNode(car.current, new Vector2(25.9f, -96.6f), 10, Vector2.Zero, Vector2.Zero);
            car.nextTarget = new MapNode(sharp, new Vector2(34.9f, -999.4f), 10, Vector2.Zero, Vector2.Zero);
            car.turnCar();
            // Slowed for the sharper, nearer curve to the cap, 40 / 0.36.
            Assert.InRange(car.targetSpeed, 110, 112);
        }

        [Fact]
        public void TheCameraChasesThePlayerCarFromBehind()
        {
            // The camera position is private to RacingGameView, so it is read by reflection.
            Vector3 camera = (Vector3)typeof(RacingGameView).GetField("cameraPosition", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(racingView);
            // Projects the car-to-camera offset on the car's Backward row. The camera must sit 150
            // to 210 units behind, whatever its height or sideways offset.
            Assert.InRange(Vector3.Dot(camera - cars[0].position, cars[0].orientation.Backward), 150, 210);
        }

        [Fact]
        public void APausedRadioStaysPausedUntilToggledBack()
        {
            SoundManager sounds = run.field<SoundManager>("sounds");
            // Each toggle takes effect on the following Update, which is why Update is called
            // before each check.
            sounds.toggleRadio();
            sounds.Update(new GameTime());
            Assert.True(sounds.Synergy.IsPaused);
            sounds.toggleRadio();
            sounds.Update(new GameTime());
            Assert.True(sounds.Synergy.IsPlaying);
        }

        [Fact]
        public void ABarrelStandsAtEachWaypointAndTheObjectsBarrelsThatACarHitAreGone()
        {
            // One object per waypoint of the first AI car.
            Assert.Equal(((AICar)cars[1]).wayPoints.Length, racingView.objectList.Count);
            // Barrels that were hit are no longer in the active physics list, so only the ones
            // still standing are collected here.
            List<Vector3> barrels = racingView.physics.activePhysicsList.Where(m => m.name == "Barrel.OBJ").Select(m => m.position).ToList();
            // The cars drive through the one before the cliff; the one behind the start is left.
            Assert.DoesNotContain(barrels, p => p.Z == -17300);
            Assert.Contains(barrels, p => p.Z == -16600);
        }

        [Fact]
        public void TheTerrainHasTheHeightsOfHeightmap3AndTheTreesOfTsrMap()
        {
            Terrain terrain = racingView.terrain;
            Assert.Equal(1024, terrain.mapWidth);
            // The start stands on the mesa, 150 above the road beyond the cliff.
            Assert.InRange(terrain.getHeight(new Vector3(7875, 0, -17000)) - terrain.getHeight(new Vector3(7875, 0, -18000)), 100, 200);
            Assert.NotEmpty(terrain.treeQuads);
            foreach (Tree tree in terrain.treeQuads)
                Assert.Equal(1, mapGreen(new Vector2(tree.quad.Origin.X, tree.quad.Origin.Z)));
            // The trees in sight are turned to the camera, their normals with them.
            Assert.Contains(terrain.treeQuads, tree => tree.quad.Vertices[0].Normal != Vector3.Forward);
        }

        [Fact]
        public void TheCarPartsLoadThroughTheirReadersAndThePlayerWearsTheSportsRims()
        {
            CarPartList parts = run.field<CarPartList>("carParts");
            Assert.Equal(10, parts.list.Count);
            // The parts lists are indexed by the carPartType value cast to int.
            Assert.Equal("Sports rims", cars[0].parts[(int)CarPart.carPartType.RIMS].name);
            Assert.Equal(new[] { "Stock engine", "Tuned engine" }, parts.carPartsByType[(int)CarPart.carPartType.ENGINE].Select(p => p.name));
        }

        /// <summary>
        /// Reads the map colour under a map position whose Y is world Z. The column is X /
        /// mapScale, the row is -Y / mapScale, and the index is row × mapWidth + column. Were
        /// mapScale 20, (7875, -17000) would give column 393 and row 850, so index 850 × 1024 +
        /// 393.
        /// </summary>
        int mapGreen(Vector2 position)
        {
            Terrain terrain = racingView.terrain;
            return terrain.mapColors[(int)(position.X / terrain.mapScale) + (int)(-position.Y / terrain.mapScale) * terrain.mapWidth].G;
        }
    }
}
