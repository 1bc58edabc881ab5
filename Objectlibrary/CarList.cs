#region Using Statements
using System.Collections.Generic;
#endregion

namespace Objectlibrary
{
    /// <summary>
    /// A list of cars, as a car-list asset holds them.
    /// </summary>
    public class CarList
    {
        public List<Car> list = new List<Car>();
    }
}
