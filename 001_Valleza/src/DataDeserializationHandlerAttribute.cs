using System;

/// <summary>
/// Marks a static method that builds a manager from the text of its data file.
/// </summary>
[AttributeUsage (AttributeTargets.Method)]
public class DataDeserializationHandlerAttribute : Attribute
{
}
