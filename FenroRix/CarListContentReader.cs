/*
 * Reads a count, then that many Car objects, each through ReadObject, which dispatches to the
 * reader registered for Car, into a new CarList.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Objectlibrary;
namespace FenroRix
{
    public class CarListContentReader : ContentTypeReader<CarList>
    {

        protected override CarList Read(ContentReader input, CarList existingInstance)
        {
            CarList carList = new CarList();
            int numOfCars = input.ReadObject<int>();
            // A count of zero yields an empty list.
            for (int i = 0; i < numOfCars; i++)
            {
                carList.list.Add(input.ReadObject<Car>());
            }
            return carList;

        }
    }
}
