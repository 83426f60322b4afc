// Stand-in for the engine's SerializeField attribute: the field is copied when its object is cloned.
using System;

namespace UnityEngine
{
    [AttributeUsage (AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
