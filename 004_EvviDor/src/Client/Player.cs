/*
 * Client-side player unit that turns server state into local gameplay, visuals and HUD updates.
 * Awake resolves configs and caches sibling components. After that, network readers feed either a
 * full initial snapshot or dirty-bit deltas, and RPC handlers either forward movement, attack,
 * skill and item messages to PlayerBehaviour or apply death, rebirth, damage and speed.
 * Transparency is a keyed ScaleValue whose changes reach bones, visualizer and HUD canvas, while
 * stamina and hit flashes recolor the body. The static local player is the viewer whose team
 * relations decide bush visibility. hud comes from OnHudSpawn and is used every frame, so it must
 * be assigned before Update runs.
 */
using Krowten;
using Krowten.Core;
using DragonBones;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using EvviDor.Shared.Component;
using EvviDor.Shared.Config;
using EvviDor.Shared.Interface;
using EvviDor.Shared.Type;
using EvviDor.Shared.Tool;
using EvviDor.UI;

namespace EvviDor.Client
{
  /// <summary>
  /// Payload of onFormChange, carrying the size value received in a form update.
  /// </summary>
  public struct BodyFormData
  {
    public float size;

    public BodyFormData(float size)
    {
      this.size = size;
    }
  }

  public class Player : Unit, IStamina, ITeam, IBushit, IIdentifier
  {
    [NonSerialized]
    public int uid;
    [NonSerialized]
    public string nickName;
    [NonSerialized]
    public string avatar;
    public sbyte teamId { get; set; }
    [NonSerialized]
    public int defense;
    [NonSerialized]
    public TeamConfig teamConfig;
    [NonSerialized]
    public PlayerConfig playerConfig;
    [NonSerialized]
    public SkinConfig skinConfig;
    [NonSerialized]
    public PlayerBehaviour behaviour;
    /// <summary>
    /// Kill, death and support counts, overwritten as a set by OnKillingShred.
    /// </summary>
    public KillShred killing = new KillShred();
    [NonSerialized]
    public float moveSpeed;
    /// <summary>
    /// Resolved to playerConfig in Awake; its moveSpeed is the speed until the server sends
    /// another.
    /// </summary>
    [SerializeField, ConfigId(typeof(PlayerConfig))]
    int _playerId;
    /// <summary>
    /// Resolved in Awake; OnSkinChange compares incoming ids with this config's id so the current
    /// skin is not spawned again.
    /// </summary>
    [ConfigId(typeof(SkinConfig))]
    [SerializeField]
    int _skinId;
    float _wooden;
    [NonSerialized]
    public Collider2D collider;
    [NonSerialized]
    public PlayerHud hud;
    [NonSerialized]
    public Canvas canvas;
    [NonSerialized]
    public MoveBehaviour mover;
    [NonSerialized]
    public Visualizer visualizer;
    [NonSerialized]
    public AudioSource sound;
    [NonSerialized]
    public BuffComponent buffer;
    [NonSerialized]
    public EmojiComponent emoji;
    [NonSerialized]
    public BullshitComponent bullshit;
    [NonSerialized]
    public SyncStamina syncStamina;
    /// <summary>
    /// Target scale set by OnExhaleForm and kept at 1 or above; _currentForm below is the shown
    /// scale that UpdateTransform moves toward it.
    /// </summary>
    [NonSerialized]
    public float form = 1;
    float _currentForm = 1;
    [NonSerialized]
    public bool visible = true;
    /// <summary>
    /// Alpha layered by keys such as "bush"; each change runs OnBodyAlphaChange.
    /// </summary>
    public ScaleValue bodyAlpha = new ScaleValue(1);
    [NonSerialized]
    public Color bodyColor = Color.white;
    /// <summary>
    /// One wait object reused for every half-blink of HitColorChange.
    /// </summary>
    WaitForSeconds _bodyColorInterval = new WaitForSeconds(.1f);
    public event Action<BodyFormData> onFormChange;
    public event Action<IHitpoint> onHitpointChange;

    /// <summary>
    /// Player this client has authority over: set in OnAuthority, cleared in OnNetDestroy; while
    /// null the bush handlers apply no hiding.
    /// </summary>
    public static Player local;
    public float stamina
    {
      get => syncStamina.value;
      set => syncStamina.SetValue(value);
    }
    public float maxStamina
    {
      get => syncStamina.maxValue;
      set => syncStamina.SetMaxValue(value);
    }
    public float wooden
    {
      get => _wooden;
      set => _wooden = value;
    }
    public float staminaSpeed
    {
      get => syncStamina.speed;
      set { }
    }
    public Vector2 position => mover.position;
    public override bool dead => behaviour.state == PlayerState.Dead;

    /// <summary>
    /// Every component lookup and both subscriptions happen here, so Update and the network
    /// handlers depend on these components being on the object or its children.
    /// </summary>
    void Awake()
    {
      playerConfig = ConfigObject<PlayerConfig>.Find(_playerId);
      skinConfig = ConfigObject<SkinConfig>.Find(_skinId);
      moveSpeed = playerConfig.moveSpeed;
      behaviour = GetComponent<PlayerBehaviour>();
      collider = GetComponent<Collider2D>();
      mover = GetComponent<MoveBehaviour>();
      emoji = GetComponent<EmojiComponent>();
      canvas = GetComponentInChildren<Canvas>();
      syncStamina = GetComponent<SyncStamina>();
      sound = GetComponentInChildren<AudioSource>();
      buffer = GetComponentInChildren<BuffComponent>();
      visualizer = GetComponentInChildren<Visualizer>();
      bullshit = GetComponent<BullshitComponent>();
      bodyAlpha.onValueChange += OnBodyAlphaChange;
      syncStamina.onValueChange += OnStaminaChange;
    }

    /// <summary>
    /// End does what Start does to behaviours and also disables the collider.
    /// </summary>
    public void OnGameState(bool init, GameState gameState)
    {
      switch (gameState)
      {
        case GameState.Start:
          hud.AddPlayer(this);
          SwitchBehaviour(false);
          break;
        case GameState.Battle:
          // On the initial sync, Battle leaves behaviours as they are; they are enabled only on a
          // live transition into Battle.
          if (!init) SwitchBehaviour(true);
          break;
        case GameState.End:
          SwitchBehaviour(false);
          collider.enabled = false;
          break;
      }
    }

    /// <summary>
    /// Reads a third dirty mask, then only flagged fields in bit order: wooden (bit 1) and form
    /// (bit 2), each sent as a 16-bit int and converted by Util.ToFloat, whereas RpcSyncVar carries
    /// the same fields as full floats.
    /// </summary>
    void ReadCustomVars(NetworkReader reader)
    {
      dirtyBits3 = Shared.Tool.Util.ReadPackedInt32(reader);
      if (IsDirty3(1)) OnWoodenChange(Shared.Tool.Util.ToFloat(reader.ReadInt16()));
      if (IsDirty3(2)) OnExhaleForm(Shared.Tool.Util.ToFloat(reader.ReadInt16()));
    }

    /// <summary>
    /// On init the snapshot is read in a fixed order (uid, nickname, state, team, skin, custom
    /// vars), and each read must follow the writer's order or all later fields are misread. Later
    /// updates read only fields whose dirty1 bit is set. The avatar is picked at random locally and
    /// is not part of the stream.
    /// </summary>
    protected override void OnPubVars(NetworkReader reader, bool init)
    {
      if (init)
      {
        uid = reader.ReadInt32();
        BattleClient.instance.AddPlayer(this);
        name = nickName = reader.ReadString();
        avatar = Krowten.Core.Extension.Random(new string[] {
            "Avatar_001",
            "Avatar_002",
            "Avatar_003",
            "Avatar_004",
            "Avatar_005",
            "Avatar_006",
            "Avatar_007",
            "Avatar_008",
            });
        OnStateStart(reader.ReadByte());
        OnTeamChange(reader.ReadSByte());
        OnSkinChange(reader.ReadInt32());
        ReadCustomVars(reader);
      }
      else
      {
        if (IsDirty1(1)) OnHitpointChange(Shared.Tool.Util.ReadPackedInt32(reader));
        if (IsDirty1(2)) OnMaxHitpointChange(Shared.Tool.Util.ReadPackedInt32(reader));
        if (IsDirty1(3)) OnStateChange(reader.ReadByte());
        if (IsDirty1(7)) OnDefenseChange(reader.ReadInt16());
        // C# evaluates arguments left to right, so the three bytes are read as kill, death,
        // support.
        if (IsDirty1(9)) OnKillingShred(reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
      }
    }

    /// <summary>
    /// On init hitpoint and speed are both read whatever the dirty bits; afterwards only bits 1 and
    /// 4 trigger reads.
    /// </summary>
    protected override void OnPriVars(NetworkReader reader, bool init)
    {
      if (init || IsDirty2(1)) OnHitpointChange(Shared.Tool.Util.ReadPackedInt32(reader));
      if (init || IsDirty2(4)) OnSpeedChange(reader.ReadSingle());
    }

    /// <summary>
    /// The packed id selects the field: 1 is wooden, 2 is form; other ids are ignored and their
    /// payload stays unread.
    /// </summary>
    [RpcAttribute(RpcCode.SyncVar)]
    void RpcSyncVar(NetworkMessage netMsg)
    {
      NetworkReader reader = netMsg.reader;
      switch (reader.ReadPackedUInt32())
      {
        case 1:
          OnWoodenChange(reader.ReadSingle());
          break;
        case 2:
          OnExhaleForm(reader.ReadSingle());
          break;
      }
    }

    [RpcAttribute(RpcCode.Attack)]
    void RpcAttack(NetworkMessage netMsg)
    {
      behaviour.OnRpcAttack(netMsg.reader);
    }

    [RpcAttribute(RpcCode.Position)]
    void RpcPosition(NetworkMessage msg)
    {
      behaviour.OnRpcPosition(msg.reader.ReadVector2());
    }

    [RpcAttribute(RpcCode.Skill)]
    void RpcSkill(NetworkMessage netMsg)
    {
      behaviour.OnRpcSkill(netMsg.reader);
    }

    [RpcAttribute(RpcCode.Item)]
    void RpcItem(NetworkMessage netMsg)
    {
      behaviour.OnRpcItem(netMsg.reader);
    }

    [RpcAttribute(RpcCode.PushPosition)]
    void RpcPushPosition(NetworkMessage netMsg)
    {
      behaviour.OnRpcPushPosition(netMsg.reader);
    }

    [RpcAttribute(RpcCode.PlayerKill)]
    void RpcPlayerKill(NetworkMessage netMsg)
    {
    }

    /// <summary>
    /// A player is never hostile to itself; for others the team configs decide.
    /// </summary>
    public bool IsHostile(Player other)
    {
      if (other == this) return false;
      return teamConfig.IsHostile(other.teamConfig);
    }

    /// <summary>
    /// A player always counts as its own ally.
    /// </summary>
    public bool IsAlly(Player other)
    {
      if (other == this) return true;
      return teamConfig.IsAlly(other.teamConfig);
    }

    /// <summary>
    /// Input is muted under "forcemove" and the player is marked moving for the same time the mover
    /// drives it to the target, so all three end together.
    /// </summary>
    public void ForceMove(Vector2 to, float time,IMoveDriver driver = null)
    {
      behaviour.inputMuter.global.AddTime("forcemove", time);
      mover.ForceFixedDriverMove(to, time, driver);
      behaviour.MarkMoving(time);
    }

    /// <summary>
    /// The driver is stopped and the global mute entry under hash is removed.
    /// </summary>
    public void CancelForceMove(int hash,IMoveDriver driver = null)
    {
      mover.TryStopDriver(driver);
      behaviour.inputMuter.global.Remove(hash);
    }

    /// <summary>
    /// Besides the HUD, visuals and outline, it registers with battle controller, bush manager and
    /// minimap, the last two only when they exist.
    /// </summary>
    public override void OnNetSpawn()
    {
      hud.AddPlayer(this);
      visualizer.OnPlayerRebirth();
      // Ten blinks of 0.1 s yellow plus 0.1 s white, two seconds in total.
      PlayHitEffect(Color.yellow, 10);
      behaviour.EnabledOutline(true);
      BattleController.instance.OnPlayerSpawn(this);
      BushManager.Instance?.AddBushit(this);
      MiniMapUiew.current?.AddPlayer(this);
    }

    public override void OnAuthority()
    {
      local = this;
      hud.StartAuthorityMode();
      behaviour.StartAuthority();
      CameraBehaviour.instance.SetTarget(this);
      BattleController.instance.OnPlayerAuthority(this);
      PadUiew.current.SwitchJoystick.RegisterPlayer(this);
      // Its spawn came before its authority: the minimap lists it now as the local player.
      MiniMapUiew.current?.AddPlayer(this);
    }

    public void OnHudSpawn(GameObject obj)
    {
      hud = obj.GetComponent<PlayerHud>();
    }

    /// <summary>
    /// teamId is stored even when no config matches; BattleController is told only when one does.
    /// </summary>
    void OnTeamChange(sbyte value)
    {
      teamId = value;
      teamConfig = ConfigObject<TeamConfig>.Find(value);
      if (teamConfig == null) return;
      BattleController.instance.OnPlayerTeam(this);
    }

    /// <summary>
    /// Unknown ids or the current id keep the skin. Otherwise the new prefab's armature goes to the
    /// behaviour, and the visualizer searches again for renderers.
    /// </summary>
    void OnSkinChange(int skinId)
    {
      SkinConfig config = ConfigObject<SkinConfig>.Find(skinId);
      if (config && config.id != skinConfig.id)
      {
        skinConfig = config;
        GameObject spawn = Instantiate(config.prefab);
        behaviour.ChangeSkin(spawn.GetComponent<UnityArmatureComponent>());
        visualizer.SearchRenderer();
      }
    }

    void OnSpeedChange(float value)
    {
      moveSpeed = value;
    }

    void OnDefenseChange(short value)
    {
      defense = value;
    }

    /// <summary>
    /// For the authority player the new hitpoint value is also passed to the score display.
    /// </summary>
    void OnHitpointChange(int hp)
    {
      hitpoint = hp;
      if (authority) BattleController.instance.UpdateScore(hp);
      onHitpointChange?.Invoke(this);
    }

    /// <summary>
    /// The HUD is refreshed with the current hitpoint so the bar reflects the new maximum.
    /// </summary>
    void OnMaxHitpointChange(int maxHp)
    {
      maxHitpoint = maxHp;
      hud.UpdateHitpoint(hitpoint);
      onHitpointChange?.Invoke(this);
    }

    void OnWoodenChange(float value)
    {
      wooden = value;
    }

    /// <summary>
    /// Values roughly equal to the current form are ignored. Form is kept at least 1, so 0.5 sets
    /// form to 1, while listeners receive the value as received.
    /// </summary>
    void OnExhaleForm(float value)
    {
      if (Mathf.Approximately(form, value)) return;
      form = Mathf.Max(1, value);
      onFormChange?.Invoke(new BodyFormData { size = value });
    }

    /// <summary>
    /// Only Idle and Dead change anything on the initial state; other values leave the player as it
    /// is.
    /// </summary>
    void OnStateStart(byte value)
    {
      switch (value)
      {
        case PlayerState.Idle:
          LiveState();
          break;
        case PlayerState.Dead:
          DeathState();
          break;
      }
    }

    void OnStateChange(byte value)
    {
      switch (value)
      {
        case PlayerState.Dead:
          break;
        case PlayerState.Idle:
          break;
      }
    }

    /// <summary>
    /// Only the authority player reports its record to BattleController.
    /// </summary>
    void OnKillingShred(byte kill, byte death, byte support)
    {
      killing.kill = kill;
      killing.death = death;
      killing.support = support;
      if (authority)
      {
        BattleController.Instance.OnBattleRecord(killing);
      }
    }

    /// <summary>
    /// The ratio stamina / maxStamina drives both the HUD bar and the tint, e.g. 30 of 60 gives
    /// 0.5, a color halfway between white and red.
    /// </summary>
    void OnStaminaChange()
    {
      float value = stamina;
      behaviour.OnStaminaValue(value);
      hud.UpdateStamina(value / maxStamina);
      SetBodyColor(Color.Lerp(Color.white, Color.red, value / maxStamina));
    }

    public bool CostStamina(int value)
    {
      return syncStamina.CostValue(value);
    }

    /// <summary>
    /// Forces the stamina speed entry "combat" to 0.
    /// </summary>
    public void Combating()
    {
      syncStamina.speed.Force("combat", 0);
    }

    public override bool TakeDamage(Damage damage)
    {
      return dead;
    }

    /// <summary>
    /// The behaviour's footsteps and next position are reset before the mover is placed.
    /// </summary>
    public void DrivePosition(Vector2 pos)
    {
      behaviour.CleanFootstep();
      behaviour.ResetNextPosition(pos);
      mover.DrivePosition(pos);
    }

    /// <summary>
    /// The fall state is entered before the position is driven.
    /// </summary>
    public void Falling(Vector2 pos,float time)
    {
      behaviour.FallState(time);
      DrivePosition(pos);
    }

    [RpcAttribute(RpcCode.PlayerRebirth)]
    void RpcPlayerRebirth(NetworkMessage msg)
    {
      OnPlayerRise(Shared.Tool.Util.ReadShortVector2(msg.reader));
    }

    [RpcAttribute(RpcCode.PlayerDeath)]
    void RpcPlayerDeath(NetworkMessage msg)
    {
      OnPlayerDead();
    }

    /// <summary>
    /// Damage of zero or less shows nothing. For the authority player the camera shakes when damage
    /// exceeds 30% of max hitpoint, e.g. more than 300 with 1000 max.
    /// </summary>
    [RpcAttribute(RpcCode.TakeDamage)]
    void RpcTakeDamage(NetworkMessage msg)
    {
      short damage = msg.reader.ReadInt16();
      if (damage <= 0f) return;
      JumpTextManager.instance.SpawnText(position, damage);
      if (authority)
      {
        if (Mathf.Abs(damage) > maxHitpoint * 0.3f)
          CameraBehaviour.instance.ShakeCamera();
      }
    }

    /// <summary>
    /// The speed is always applied; when the mover is driving, the position and time that follow
    /// are left unread and the behaviour is not told.
    /// </summary>
    [RpcAttribute(RpcCode.MoveSpeed)]
    void RpcMoveSpeed(NetworkMessage msg)
    {
      var reader = msg.reader;
      moveSpeed = reader.ReadSingle();
      if (mover.IsDriving()) return;
      Vector2 pos = reader.ReadVector2();
      float time = reader.ReadSingle();
      behaviour.OnMoveSpeed(time, pos);
    }

    public void BecomeSolid()
    {
      collider.enabled = true;
    }

    public void BecomeSolid(float time)
    {
      StartCoroutine(WaitForInvincible(time));
    }

    IEnumerator WaitForInvincible(float time)
    {
      yield return new WaitForSeconds(time);
    }

    /// <summary>
    /// Clearing bodyAlpha drops every alpha layer, bush included. UpdateTransform(float.MaxValue)
    /// makes the MoveTowards step unbounded, so the scale jumps to form in one call.
    /// </summary>
    public void OnPlayerRise(Vector2 pos)
    {
      LiveState();
      bodyAlpha.Clear();
      behaviour.OnRpcPosition(pos);
      visualizer.OnPlayerRebirth();
      UpdateTransform(float.MaxValue);
      BattleController.instance.OnPlayerRebirth(this);
    }

    /// <summary>
    /// The collider is enabled before behaviours are switched on and the behaviour enters its
    /// living state.
    /// </summary>
    void LiveState()
    {
      BecomeSolid();
      SwitchBehaviour(true);
      behaviour.LivingState();
    }

    void DeathState()
    {
      behaviour.DeadState();
      SwitchBehaviour(false);
      collider.enabled = false;
    }

    /// <summary>
    /// Besides the dead state it clears all buffs, then informs visualizer and BattleController.
    /// </summary>
    public void OnPlayerDead()
    {
      DeathState();
      buffer.Clear();
      visualizer.OnPlayerDead();
      BattleController.Instance.OnPlayerDeath(this);
    }

    /// <summary>
    /// GetComponentsInChildren skips inactive objects, so behaviours on inactive children keep
    /// their state.
    /// </summary>
    public void SwitchBehaviour(bool enable)
    {
      var bes = GetComponentsInChildren<IBehaviour>();
      foreach (var be in bes)
      {
        if (enable) be.Enable();
        else be.Disable();
      }
    }

    public void BreakBehaviour()
    {
      var bes = GetComponentsInChildren<IBehaviour>();
      foreach (var be in bes)
      {
        be.Break();
      }
    }

    /// <summary>
    /// Example: from 1 toward form 2 with deltaTime 0.02 each frame moves 0.03, reaching 2 after
    /// about 0.67 s.
    /// </summary>
    void UpdateTransform(float scale = 1)
    {
      if (_currentForm != form)
      {
        // The rate is 1.5 units per second times scale.
        _currentForm = Mathf.MoveTowards(_currentForm, form, Time.deltaTime * 1.5f * scale);
        transform.localScale = new Vector3(_currentForm, _currentForm, 1);
      }
    }

    /// <summary>
    /// HUD and scale update every frame, even while dead; buffs, stamina recovery and alpha time
    /// scales update only while alive.
    /// </summary>
    void Update()
    {
      hud.OnUpdate();
      UpdateTransform();
      if (dead == false)
      {
        buffer.BuffUpdate();
        syncStamina.Recovering();
        bodyAlpha.TimeScalesUpdate();
      }
    }

    public event Action<Player> onPlayerDestroy;

    /// <summary>
    /// local is cleared only when this is the authority player, so destroying other players keeps
    /// it.
    /// </summary>
    public override void OnNetDestroy()
    {
      if (authority) local = null;
      onPlayerDestroy?.Invoke(this);
      BattleController.instance.OnPlayerDestroy(this);
    }

    /// <summary>
    /// visible is true for any alpha above 0, so the half alpha of a bush keeps the player visible
    /// and 0 hides it.
    /// </summary>
    void OnBodyAlphaChange(float alpha)
    {
      bodyColor.a = alpha;
      visible = alpha > 0f;
      visualizer.SetAlpha(alpha);
      behaviour.SetBonesColor(bodyColor);
      canvas.GetComponent<CanvasGroup>().alpha = alpha;
    }

    Coroutine _coloring;

    /// <summary>
    /// A running flash is stopped first, so two flashes never mix colors.
    /// </summary>
    public void PlayHitEffect(Color color, int times)
    {
      if (_coloring != null) StopCoroutine(_coloring);
      _coloring = StartCoroutine(HitColorChange(color, times));
    }

    /// <summary>
    /// Each blink starts with a wait and ends on white, and _coloring is reset so the next call has
    /// nothing to stop.
    /// </summary>
    IEnumerator HitColorChange(Color color, int times)
    {
      for (int i = 0; i < times; ++i)
      {
        yield return _bodyColorInterval;
        SetBodyColor(color);
        yield return _bodyColorInterval;
        SetBodyColor(Color.white);
      }
      _coloring = null;
    }

    /// <summary>
    /// Alpha is taken from bodyAlpha, not from color, so tints never undo bush or fade
    /// transparency.
    /// </summary>
    public void SetBodyColor(Color color)
    {
      bodyColor = color;
      bodyColor.a = bodyAlpha.value;
      behaviour.SetBonesColor(bodyColor);
    }

    /// <summary>
    /// null stops the effect; a value starts it with that time.
    /// </summary>
    public void MuzzikVisualize(float? time)
    {
      if (time == null) visualizer.StopMuzzik();
      else visualizer.StartMuzzik(time.Value);
    }

    /// <summary>
    /// null stops the effect; a value starts it with that alpha.
    /// </summary>
    public void EraserVisualize(float? alpha)
    {
      if (alpha == null) visualizer.StopEraser();
      else visualizer.StartErasing(alpha.Value);
    }

    /// <summary>
    /// Refuses every buff while the player is dead.
    /// </summary>
    public bool BuffFilter(IBuff buff)
    {
      if (dead) return false;
      return true;
    }

    public void OnBuffed(BuffOp op, int index, IBuff buff)
    {
      hud.UpdateStatus(op, index, buff);
      behaviour.stater.OnBuffChange(buff);
    }

    /// <summary>
    /// Returns true when there is no local viewer or the viewer is itself or an ally, shown at half
    /// alpha. A hostile viewer sees it hidden, returning false; a viewer neither hostile nor allied
    /// changes nothing and also gets false.
    /// </summary>
    public bool OnEnterBush()
    {
      //enter bush,only allies and self can see this player
      if(local == null) return true;
      if (local == this || local.IsAlly(this))
      {
        OnBushState(true);
        return true;
      }
      else if (local.IsHostile(this))
      {
        OnBushState(false);
      }
      return false;
    }

    /// <summary>
    /// A hostile player is shown at half alpha when the local viewer or an ally of it enters the
    /// bush.
    /// </summary>
    public void OnEnteredBush(IBushit other)
    {
      if (local == null) return;
      if (local == this) return;
      //self or its ally who enter bush sees this player
      if (local.IsHostile(this) && (local == other || TeamConfig.IsAlly(local.teamId,other.teamId)))
      {
        OnBushState(true);
      }
    }

    /// <summary>
    /// Only the "bush" layer is removed; other alpha layers still apply.
    /// </summary>
    public void OnExitBush()
    {
      //exit bush, should see this player
      bodyAlpha.Remove("bush");
    }

    public void OnExitedBush(IBushit bushit)
    {
      // Hidden again from a local viewer it is hostile to, when that viewer or its ally leaves the bush.
      if (local != null && local.IsHostile(this) && (local == bushit || TeamConfig.IsAlly(local.teamId, bushit.teamId)))
      {
        OnBushState(false);
      }
    }

    /// <summary>
    /// Unlike OnEnteredBush there is no hostility check.
    /// </summary>
    public void OnEnterBush(IBushit other)
    {
      //enter ally bush
      if (local == null) return;
      if (local == other || TeamConfig.IsAlly(local.teamId, other.teamId))
      {
        OnBushState(true);
      }
    }

    /// <summary>
    /// true forces the "bush" layer to 0.5, false to 0.
    /// </summary>
    public void OnBushState(bool value)
    {
      bodyAlpha.Force("bush", value ? .5f : 0f);
    }

    public void RecoverStamina()
    {

    }
  }
}
