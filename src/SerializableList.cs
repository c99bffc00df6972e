/*
 * Wraps a generic list in a serializable class with a single public field.
 */
using System.Collections.Generic;

namespace ZENTETRA
{
    [System.Serializable]
    public class SerializableList<T>
    {
        public List<T> List = new List<T>();
    }
}
