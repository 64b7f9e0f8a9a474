/*
 * Marker attribute with no members, applicable to classes and fields.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
public class SaveData : Attribute
{
}
