/*
 * Action data that pairs an Id with a player script ID.
 */
using JetBrains.Annotations;

public class PlayerActionUpdatePlayerScript : PlayerAction
{
    public string Id;
    public string PlayerScriptId;
}
