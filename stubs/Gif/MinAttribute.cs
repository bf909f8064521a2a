// Stand-in for MinAttribute (the outside GIF-recorder library that Recorder was taken from; Unity 5
// has none): the inspector's lower bound on a number field. There is no inspector here.
using System;

/// <summary>Inspector lower bound of a number field.</summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class MinAttribute : Attribute
{
    /// <summary>Gives the lower bound.</summary>
    public MinAttribute(float min) { }
}
