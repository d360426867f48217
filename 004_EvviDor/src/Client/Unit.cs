/*
 * Abstract base for networked units: it stores hitpoint and max hitpoint for IHitpoint and leaves
 * death state and damage handling to subclasses.
 */
using UnityEngine;
using UnityEngine.Networking;
using Krowten;
using EvviDor.Shared.Type;
using EvviDor.Shared.Interface;
using EvviDor.Shared.Config;
using EvviDor.Shared.Tool;
using EvviDor.UI;

namespace EvviDor.Client
{
  public abstract class Unit : NetBehaviour,IHitpoint
  {
    public abstract bool dead { get; }
    public int hitpoint { get; set; }
    public int maxHitpoint { get; set; }

    public abstract bool TakeDamage(Damage dmg);
  }
}
