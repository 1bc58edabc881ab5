/*
 * Rebuilds a Car from compiled content: a name, then five base stats, each read as a double and
 * narrowed to float, always into a new instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Objectlibrary;
namespace FenroRix
{
    public class CarContentReader : ContentTypeReader<Car>
    {

        protected override Car Read(ContentReader input, Car existingInstance)
        {
            Car car = new Car();
            // The reads must follow the order in which the values were serialized.
            car.name = input.ReadObject<string>();
            car.massBase = (float)input.ReadObject<double>();
            car.powerBase = (float)input.ReadObject<double>();
            car.brakesBase = (float)input.ReadObject<double>();
            car.handlingBase = (float)input.ReadObject<double>();
            car.maxSpeedBase = (float)input.ReadObject<double>();
            return car; 

        }
    }
}
