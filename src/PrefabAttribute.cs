using System;

/// <summary>
/// Names the prefab in Resources that GameEngineSingleton instantiates for a singleton class;
/// [Prefab] alone uses the class name.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class PrefabAttribute : Attribute
{
	public string name;

	public PrefabAttribute()
	{
	}

	public PrefabAttribute(string name)
	{
		this.name = name;
	}
}
