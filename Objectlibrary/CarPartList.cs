#region Using Statements
using System.Collections.Generic;
#endregion

namespace Objectlibrary
{
    /// <summary>
    /// All the parts there are, and after initialize the same parts a type, in the list's order.
    /// </summary>
    public class CarPartList
    {
        public List<CarPart> list = new List<CarPart>();
        public LinkedList<CarPart>[] carPartsByType;

        public void initialize()
        {
            carPartsByType = new LinkedList<CarPart>[CarPart.carPartCount];
            for (int i = 0; i < CarPart.carPartCount; i++)
            {
                carPartsByType[i] = new LinkedList<CarPart>();
            }
            foreach (CarPart part in list)
            {
                carPartsByType[(int)part.type].AddLast(part);
            }
        }
    }
}
