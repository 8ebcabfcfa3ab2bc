using UnityEngine;

/// <summary>
/// Sits on an effect's object; EffectManager destroys the effect through it.
/// </summary>
public class EffectController : MonoBehaviour
{
}
