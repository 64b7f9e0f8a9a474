using System;

[AttributeUsage(AttributeTargets.Class)]
public class SaveData : Attribute
{
}
