/// <summary>
/// Impact strengths the game asks Native.HapticFeedback for: light for a death or a finish,
/// medium for a landing, rigid for a fruit hit.
/// </summary>
public enum HapticType
{
    ESHapticTypeLight,
    ESHapticTypeMedium,
    ESHapticTypeRigid
}
