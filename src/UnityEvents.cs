/*
 * Concrete, serializable UnityEvent subclasses, one for each argument list, so that events with
 * fixed parameter types can be declared as fields; none of them adds members.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class UnityEventGuid : UnityEvent<Guid>
{
}

[Serializable]
public class UnityEventDamage : UnityEvent<PlayerActionTakeDamage>
{
}

[Serializable]
public class UnityEventEffectModifiers : UnityEvent<EffectModifiers>
{
}

[Serializable]
public class UnityEventGemTag : UnityEvent<GemTag>
{
}

[Serializable]
public class UnityEventAttack : UnityEvent<string, HashSet<BuffTag>>
{
}

/// <summary>
/// AbilityScriptableObject.OnLevelChanged uses this type and passes the new level.
/// </summary>
[Serializable]
public class UnityEventInt : UnityEvent<int>
{
}

[Serializable]
public class UnityEventBool : UnityEvent<bool>
{
}

[Serializable]
public class UnityEventString : UnityEvent<string>
{
}

[Serializable]
public class UnityEventFloat : UnityEvent<float>
{
}
