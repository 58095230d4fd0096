using System;
using System.Collections.Generic;

/// <summary>
/// Serializable wrapper around a dictionary, so tables can be edited as assets.
/// </summary>
[Serializable]
public class ScriptableDictionary<TKey, TValue>
{
    public Dictionary<TKey, TValue> Dic { get; } = new Dictionary<TKey, TValue>();
}
