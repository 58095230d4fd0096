/*
 * Concrete serializable ScriptableDictionary types for common key and value pairs, plus a
 * MonoBehaviour whose on-screen buttons add a zero vector under a fresh GUID key or clear the
 * vector table.
 */
using System;
using UnityEngine;

public class NewBehaviourScript : MonoBehaviour
{

  public StringVector3Table table;

  private void OnGUI()
  {
    if (GUILayout.Button("Add", GUILayout.Width(150)))
    {
      // A new GUID each click gives each added entry a distinct key.
      table.Dic.Add(Guid.NewGuid().ToString(), Vector3.zero);
    }

    if (GUILayout.Button("Clear", GUILayout.Width(150)))
    {
      table.Dic.Clear();
    }
  }
}

[Serializable]
public class StringVector3Table : ScriptableDictionary<string, Vector3>
{
}

[Serializable]
public class StringPairTable : ScriptableDictionary<string, string>
{
}

[Serializable]
public class StringObjectTable : ScriptableDictionary<string, UnityEngine.Object>
{
}

[Serializable]
public class StringGameObjectTable : ScriptableDictionary<string, GameObject>
{
}

[Serializable]
public class ObjectPairTable : ScriptableDictionary<UnityEngine.Object, UnityEngine.Object>
{
}
