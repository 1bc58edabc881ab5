/*
 * Reads a part count, then that many CarPart objects, appending them in stream order to a new
 * CarPartList.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Objectlibrary;
namespace FenroRix
{
    public class CarPartListContentReader : ContentTypeReader<CarPartList>
    {

        protected override CarPartList Read(ContentReader input, CarPartList existingInstance)
        {
            CarPartList partList = new CarPartList();
            int numOfParts = input.ReadObject<int>();
            // The count comes first in the stream, and zero or a negative count leaves the list
            // empty.
            for (int i = 0; i < numOfParts; i++)
            {
                partList.list.Add(input.ReadObject<CarPart>());
            }
            return partList;

        }
    }
}
