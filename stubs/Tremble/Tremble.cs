// Stand-in for TinyGoose.Tremble (the map-entity import tool): only the attribute the game marks its prefabs with.
using System;

namespace TinyGoose.Tremble
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PrefabEntityAttribute : Attribute
    {
    }
}
