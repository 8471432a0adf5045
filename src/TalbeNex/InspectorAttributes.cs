using UnityEngine;

namespace TalbeNex
{
    /// <summary>
    /// Inspector hint: the field is shown only in the inspector's debug mode.
    /// </summary>
    public class HideInInspectorIfNotDebug : PropertyAttribute
    {
    }

    /// <summary>
    /// Inspector hint: the field is read-only unless the object is a persistent asset.
    /// </summary>
    public class ReadOnlyIfNotPersistent : PropertyAttribute
    {
    }
}
