/*
 * Traits action data holding current and base trait lists, both of which start empty.
 */
using System.Collections.Generic;

using JetBrains.Annotations;

public class PlayerActionUpdateTraits : PlayerAction
{
    public string Id;
    public List<Trait> Traits = new List<Trait>();
    public List<Trait> BaseTraits = new List<Trait>();
}
