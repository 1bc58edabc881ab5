/*
 * Tests pin down game rules by their results: overlap of turned boxes, collision response against
 * a barrel and a wall, how car part amounts and modifiers combine, path node cost bookkeeping, and
 * volume stepping. Each test builds its own objects, except the volume test. That test changes
 * static settings and puts them back afterwards. The box helper gives every box test the same 2 by
 * 2 by 10 shape, turned only about the vertical axis.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Objectlibrary;
using Xunit;

namespace FenroRix.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Local bounds run from -1 to 1 across, 0 to 2 up and -5 to 5 along. Unturned, the box
        /// lies long in z; a quarter turn lays it long in x.
        /// </summary>
        static OoBoundingBox box(Vector3 position, float turn)
        {
            return new OoBoundingBox(position, new Vector3(-1, 0, -5), new Vector3(1, 2, 5), Matrix.CreateRotationY(turn));
        }

        [Fact]
        public void TurnedBoxesMeetOnlyWhereTheyReallyOverlap()
        {
            // Side by side and parallel, 3 apart: apart; turned across each other: they meet.
            Assert.False(box(Vector3.Zero, 0).intersects(box(new Vector3(3, 0, 0), 0)));
            // A quarter turn stretches the second box across x from -2 to 8, so it crosses the
            // first box's span of -1 to 1.
            Assert.True(box(Vector3.Zero, 0).intersects(box(new Vector3(3, 0, 0), MathHelper.PiOver4 * 2)));
            // Turned by 45 degrees the long box reaches past x = 3, though not where the other is.
            Assert.False(box(Vector3.Zero, MathHelper.PiOver4).intersects(box(new Vector3(4, 0, -4.5f), MathHelper.PiOver4)));
            // Touching counts; a box of no size is a point inside or outside.
            Assert.True(box(Vector3.Zero, 0).intersects(box(new Vector3(2, 0, 0), 0)));
            OoBoundingBox point = new OoBoundingBox(new Vector3(0.5f, 1, 4), Vector3.Zero, Vector3.Zero, Matrix.Identity);
            Assert.True(box(Vector3.Zero, 0).intersects(point));
            // Turned a quarter, the box spans z only from -1 to 1, so the point at z 4 falls
            // outside.
            Assert.False(box(Vector3.Zero, MathHelper.PiOver4 * 2).intersects(point));
        }

        [Fact]
        public void AHitBarrelBoostsTheMoveAndIsRemovedWhileOtherModelsStopIt()
        {
            Physics physics = new Physics();
            GameModel barrel = new GameModel(new Model(), "Barrel.OBJ", new Vector3(0, 1, -6), 10f);
            GameModel wall = new GameModel(new Model(), "Wall", new Vector3(20, 1, 0), 10f);
            physics.add(barrel);
            physics.add(wall);
            OoBoundingBox car = box(Vector3.Zero, 0);

            // A step of -2 into the barrel comes back tripled as -6. The barrel then leaves the
            // active list, so the same step taken again returns unchanged.
            Assert.Equal(new Vector3(0, 0, -6), physics.checkCollision(car, new Vector3(0, 0, -2)));
            Assert.DoesNotContain(barrel, physics.activePhysicsList);
            Assert.Equal(new Vector3(0, 0, -2), physics.checkCollision(car, new Vector3(0, 0, -2)));

            // Backed off in tenths until the box stays clear of the wall at x = 20.
            Vector3 move = physics.checkCollision(car, new Vector3(20, 0, 0));
            Assert.InRange(move.X, 18, 19);
            // Unlike the barrel, the wall stays in the active list, so it goes on stopping later
            // moves.
            Assert.Contains(wall, physics.activePhysicsList);
        }

        [Fact]
        public void PartsAddTheirAmountsBeforeAnyModifierScales()
        {
            // Modifiers left at 1 keep the other attributes unchanged. Power is 100 plus 20, then
            // times 1.5, giving 180; scaling before adding would give 170.
            CarPart tuned = new CarPart { type = CarPart.carPartType.ENGINE, powerAmount = 20, powerModifier = 1.5f, massModifier = 1, brakesModifier = 1, handlingModifier = 1, maxSpeedModifier = 1 };
            // The rims lower mass by 15, from 1000 to 985, and scale handling from 1 to 1.1.
            CarPart stock = new CarPart { type = CarPart.carPartType.RIMS, massAmount = -15, powerModifier = 1, massModifier = 1, brakesModifier = 1, handlingModifier = 1.1f, maxSpeedModifier = 1 };
            Car car = new Car { powerBase = 100, massBase = 1000, handlingBase = 1, parts = new[] { tuned, stock } };
            car.updateAttributes();
            Assert.Equal(180, car.power);
            Assert.Equal(985, car.mass);
            Assert.Equal(1.1f, car.handling);

            CarPartList list = new CarPartList();
            list.list.AddRange(new[] { stock, tuned, new CarPart { type = CarPart.carPartType.RIMS } });
            list.initialize();
            // Parts are grouped by type in list order. The third part sets only its type, yet it
            // is still grouped with the rims.
            Assert.Equal(new[] { stock, list.list[2] }, list.carPartsByType[(int)CarPart.carPartType.RIMS]);
            // A type with no parts gives an empty group rather than a missing one.
            Assert.Empty(list.carPartsByType[(int)CarPart.carPartType.BRAKES]);
        }

        [Fact]
        public void AMapNodeCountsItsCostAndStepsFromTheRootAndRelinks()
        {
            Vector2 target = new Vector2(100, 0);
            MapNode root = new MapNode(null, Vector2.Zero, 0, target, Vector2.Zero);
            MapNode far = new MapNode(root, new Vector2(20, 0), 150, target, Vector2.Zero);
            MapNode node = new MapNode(far, new Vector2(40, 0), 10, target, Vector2.Zero);
            // The root has G 0, and its F equals its distance of 100 to the target.
            Assert.Equal(new[] { 0, 100f }, new[] { root.G, root.F });
            // G sums the step costs, 150 plus 10. F adds the 60 still needed to reach x 100,
            // giving 220, and number counts two steps from the root.
            Assert.Equal(new[] { 2, 160, 220f }, new[] { node.number, node.G, node.F });

            node.setParent(root, 10);
            Assert.Same(root, node.parent);
            // Relinked straight to the root at cost 10, the node drops to one step, with G 10 and
            // F 10 plus 60, or 70.
            Assert.Equal(new[] { 1, 10, 70f }, new[] { node.number, node.G, node.F });
        }

        [Fact]
        public void VolumesStepByATenthAndStayWithinNothingAndFull()
        {
            try
            {
                GeneralVariables.radioVolume = 0.1f;
                GeneralVariables.lowerRadioVolume();
                GeneralVariables.lowerRadioVolume();
                // Lowering past zero holds at zero.
                Assert.Equal(0f, GeneralVariables.radioVolume);
                GeneralVariables.effectVolume = 0.5f;
                GeneralVariables.raiseEffectVolume();
                GeneralVariables.raiseEffectVolume();
                // The check compares text, so float rounding left from the two steps does not fail
                // it.
                Assert.Equal("0.7", "" + GeneralVariables.effectVolume);
                for (int i = 0; i < 5; i++)
                    GeneralVariables.raiseEffectVolume();
                // Five more raises would pass 1.2, but the value stops at 1.
                Assert.Equal(1f, GeneralVariables.effectVolume);
            }
            finally
            {
                // The volumes are static and shared by every test, so they are reset even when an
                // assertion throws.
                GeneralVariables.radioVolume = GeneralVariables.effectVolume = 0.5f;
            }
        }
    }
}
