/*
 * A serializable subclass of Element that adds no members of its own.
 */
using System;

[Serializable]
public class TabElement : Element
{
}
