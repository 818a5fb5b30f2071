/*
 * Holds one value of any type and sends each assignment through the inherited UpdateProperty.
 */
using BELTEZA.Game.Shared.Models;

namespace BELTEZA.Game.RPG.Importer.Models;

public class ValueContainer<T> : Observable
{
    private T data;
    public T Data { get => data; set => UpdateProperty(ref data, value); }
    public ValueContainer()
    {

    }
    public ValueContainer(T value)
    {
        // Sets through the property, not the field, so the initial value also goes through
        // UpdateProperty.
        Data = value;
    }
}
