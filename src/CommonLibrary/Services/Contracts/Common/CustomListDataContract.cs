/*
 * Wraps a List<T> created in the constructor, so Add works at once. Items can be replaced, and Add
 * throws if it has been set to null.
 */
using System.Collections.Generic;

namespace Fenlalio.CommonLibrary.Services.Contracts.Common
{
    public class CustomListDataContract<T>
    {
        public CustomListDataContract()
        {
            Items = new List<T>();
        }

        public List<T> Items { get; set; }

        public void Add(T item)
        {
            Items.Add(item);
        }
    }
}
