// The battle's part of the player's prefab table: the prefabs that the battle spawns by prefab id, with their
// NetBehaviour component ids (the numbers stubs/BattleServer/PrefabTable.cs holds on the server's side), and the mode
// scene's prefab references (DeathMatchController's ship, star and tutorial).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Krowten;
using DragonBones;
using EvviDor.Client;
using EvviDor.Shared.Config;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;
using EvviDor.Shared.Component;
using EvviDor.UI;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityPlayer
{
    static class BattlePrefabs
    {
        // Component ids on a player character prefab (stubs/BattleServer/PrefabTable.cs).
        const int PlayerId = 1, StaminaId = 2, ItemId = 3, EmojiId = 4, BuffId = 5, BullshitId = 6, TalentId = 7, AttackId = 8, Skill1Id = 10, Skill2Id = 11;

        /// Prefab ids from here up are not player characters (PrefabTable.OtherPrefabsFrom).
        const int OtherPrefabsFrom = 1000;

        /// The character prefab of every role (ClientObject.prefabId = Player._playerId = the role's PlayerConfig id),
        /// for BattleClient.registeredObjects.
        public static List<ClientObject> Characters()
        {
            Resources.prefabType = Indicator;
            // Every skin's body (named by its file, blank art), which Player.OnSkinChange puts in place of the first.
            foreach (var skin in ConfigObject<SkinConfig>.configs)
            {
                skin.prefab = new GameObject(skin.file);
                Host.MarkPrefab(skin.prefab);
                skin.prefab.AddComponent<UnityArmatureComponent>();
            }
            return ConfigObject<PlayerConfig>.configs.Select(role => Character(role)).ToList();
        }

        /// The aim indicators under UI/Indicator, Indicator_<SkillTargetType>: Lock turns round the player, Direct
        /// points an arrow, Range places a circle.
        static System.Type Indicator(string path)
        {
            switch (path)
            {
                case "UI/Indicator/Indicator_1": return typeof(RotationIndicator);
                case "UI/Indicator/Indicator_2": return typeof(ArrowIndicator);
                case "UI/Indicator/Indicator_3": return typeof(CircleIndicator);
                default: return null;
            }
        }

        static ClientObject Character(PlayerConfig role)
        {
            var root = new GameObject("Player" + role.configId);
            Host.MarkPrefab(root);
            var identity = root.AddComponent<ClientObject>();
            identity.prefabId = role.configId;
            identity.localAuthority = true;
            // On the Player layer, whose colliders the lock-on search looks for (PlayerBehaviour.SearchNearPlayer).
            root.layer = Layer.player;
            root.AddComponent<CircleCollider2D>();
            // A body (moved by the game, not by physics), so that the triggers it meets (the tower) tell of it.
            root.AddComponent<Rigidbody2D>();
            // The body: the armature under an anchor that ChangeSkin puts new bodies under.
            var anchor = Child(root.transform, "body");
            Child(anchor.transform, "armature").AddComponent<UnityArmatureComponent>();
            var visualizer = anchor.AddComponent<Visualizer>();
            Resources.Fill(visualizer);
            // Its effects, by their files under Main/Vfx: here one placeholder effect that ends itself (a Destroyer).
            foreach (var (field, file) in new[] { ("_levelUpVfx", nameof(Destroyer)), ("_deathDirt", nameof(Destroyer)), ("_deathLight", nameof(Destroyer)) })
            {
                var vfx = new MainAssetVfx();
                Set(vfx, "_fileName", file);
                Set(visualizer, field, vfx);
            }
            var player = Net<Player>(root, PlayerId);
            Set(player, "_playerId", role.configId);
            var skin = ConfigObject<SkinConfig>.configs.FirstOrDefault(s => s.owner == role.configId && s.isDefault);
            if (skin != null) Set(player, "_skinId", skin.configId);
            Resources.Fill(root.AddComponent<EvviDor.Client.MoveBehaviour>());
            // The two item slots (ids 0 and 1, as the item stick of each).
            Net<ItemComponent>(root, ItemId, items => items.slots = new[] { new ItemSlot { slotId = 0 }, new ItemSlot { slotId = 1 } });
            Net<EmojiComponent>(root, EmojiId, emoji => Set(emoji, "_gushSfx", new AudioAsset("gushSfx")));
            Net<SyncStamina>(root, StaminaId).watch = Krowten.Core.WatchType.Public;
            Net<BullshitComponent>(root, BullshitId);
            Net<BuffComponent>(Child(root.transform, "buff"), BuffId);
            // On the root, where TalentBar looks for it (Player.local.GetComponent).
            Net<TalentMonitor>(root, TalentId);
            // The sounds of its attacks, skills, items and emoji play on the character (Player.sound).
            root.AddComponent<AudioSource>();
            // The role's attack: close range fights hand to hand, the others shoot.
            var attack = Child(root.transform, "attack");
            // Both aim a direction (an arrow indicator on the attack stick).
            if (role.attackRange <= 2) Net<AttackMelee>(attack, AttackId, Sounds).type = SkillTargetType.Direct;
            else Net<AttackShooter>(attack, AttackId, shooter => { Set(shooter, "_prefab", Bullet()); Sounds(shooter); }).type = SkillTargetType.Direct;
            // The role's two skills (skill1Id, skill2Id) on children of their own, indexed 0 and 1 for the pad's sticks.
            var behaviour = root.AddComponent<PlayerBehaviour>();
            behaviour.skills = new[]
            {
                new SkillInfo { index = 0, behaviour = Skill(root, "skill1", Skill1Id, role.skill1Id) },
                new SkillInfo { index = 1, behaviour = Skill(root, "skill2", Skill2Id, role.skill2Id) },
            }.Where(info => info.behaviour).ToArray();
            // The death: its sound, played on the character's audio source.
            Set(behaviour, "_deadSound", new AudioAsset("sfx_dead"));
            Resources.Fill(behaviour);
            // The head-up bar: spawned at once under its canvas, and handed to the player.
            var hud = Child(root.transform, "hud");
            hud.AddComponent<Canvas>();
            hud.AddComponent<CanvasGroup>();
            var spawner = hud.AddComponent<PrefabSpawner>();
            spawner.auto = true;
            spawner.setParent = true;
            spawner.anchor = hud.transform;
            spawner.prefab = Hud();
            spawner.onSpawn = new PrefabSpawner.SpawnEvent();
            spawner.onSpawn.AddPersistentListener(player, "OnHudSpawn");
            return identity;
        }

        /// The component that plays each skill (SkillConfig id), with what its prefab holds: a sound source, bullets,
        /// its effects by their files under Main/Vfx.
        static SkillBehaviour Skill(GameObject root, string name, int id, int skillId)
        {
            System.Action<SkillBehaviour> prefab = skill =>
            {
                skill.skillId = skillId;
                Sounds(skill);
                if (skill is SkillShooter shooter) shooter.proj = Bullet();
                if (skill is SkillBladeStorm) Set(skill, "_circleVfx", Vfx());
                if (skill is SkillSonicWave) Set(skill, "_waveMuzzle", Vfx());
            };
            var at = Child(root.transform, name);
            switch (skillId)
            {
                case 1: at.AddComponent<AudioSource>(); return Net<SkillBladeStorm>(at, id, prefab);
                case 2: return Net<SkillBlastShield>(at, id, prefab);
                case 3: return Net<SkillShooter>(at, id, prefab);
                case 4: return Net<SkillSonicWave>(at, id, prefab);
                default: Object.DestroyImmediate(at); return null;
            }
        }

        /// A placeholder effect under Main/Vfx that ends itself (a Destroyer).
        static MainAssetVfx Vfx()
        {
            var vfx = new MainAssetVfx();
            Set(vfx, "_fileName", nameof(Destroyer));
            return vfx;
        }

        static Projectile _bullet;

        /// The shooters' bullet prefab (a prefab of its own, not a child of the character): its collider, sprite, sound,
        /// mover and life, and the shadow it casts.
        static Projectile Bullet()
        {
            if (_bullet) return _bullet;
            var root = new GameObject("Bullet");
            Host.MarkPrefab(root);
            root.AddComponent<CircleCollider2D>().isTrigger = true;
            root.AddComponent<SpriteRenderer>();
            root.AddComponent<AudioSource>();
            // It flies on a line (BulletConfig 1's speed and life) and goes back to its pool when its life ends.
            root.AddComponent<Rigidbody2D>();
            root.AddComponent<LineMover>();
            root.AddComponent<Destroyer>().type = LifeType.Pool;
            _bullet = root.AddComponent<Projectile>();
            Set(_bullet, "_config", 1);
            Sounds(_bullet);
            Resources.Fill(_bullet);
            foreach (var shadow in root.GetComponentsInChildren<LandShadow>(true))
                if (!shadow.GetComponent<SpriteRenderer>()) shadow.gameObject.AddComponent<SpriteRenderer>();
            return _bullet;
        }

        /// The doodle slots a player paints from, as many as the master server keeps.
        const int EmojiSlots = 4;

        static GameObject _hud;

        /// The PlayerHud prefab: hit points, stamina, name and team icon, and the buff status rows.
        static GameObject Hud()
        {
            if (_hud) return _hud;
            _hud = new GameObject("PlayerHud");
            Host.MarkPrefab(_hud);
            Resources.Fill(_hud.AddComponent<PlayerHud>());
            return _hud;
        }

        /// Dresses the DeathMatch scene's controller: its config, and the ship, star and tutorial prefabs it pools.
        public static void DeathMatch(DeathMatchController controller)
        {
            Set(controller, "_configId", 1);
            Set(controller, "itemShip", Spawnable<ItemShip>("ItemShip", OtherPrefabsFrom));
            Set(controller, "shootingStar", Spawnable<ShootingStar>("ShootingStar", OtherPrefabsFrom + 1));
            var tutorial = new GameObject("BattleTutorial");
            Host.MarkPrefab(tutorial);
            var tips = tutorial.AddComponent<BattleTutorial>();
            Resources.Fill(tips);
            // Shown once: its PlayerPrefs key; the tips show a second after the pad opens, hidden until then, and are
            // tapped away.
            tips.key = "BattleTutorial";
            tips.delay = 1;
            foreach (var tip in new[] { tips.moveTip, tips.attackTip, tips.targetTip, tips.itemTip, tips.doodleTip })
            {
                tip.gameObject.SetActive(false);
                Prefabs.Tip(tips, tip);
            }
            Set(controller, "tutorial", tutorial.GetComponent<BattleTutorial>());
        }

        /// The DeathMatch scene's damage numbers: JumpTextManager on its own canvas, pooling a jump text (a label that
        /// plays its "jump" animation).
        public static void JumpTexts(GameObject root)
        {
            root.AddComponent<Canvas>();
            root.AddComponent<RectTransform>();
            var text = new GameObject("JumpText");
            Host.MarkPrefab(text);
            text.AddComponent<Text>();
            text.AddComponent<Animator>();
            root.AddComponent<JumpTextManager>().jumpPrefab = text.AddComponent<JumpText>();
        }

        /// The DeathMatch scene's world (root: a root object of the scene by name): the screen effects, the map, its beans
        /// and bushes, the doodles' painter, the chat barrage, the tower, and the GM panel (GoldenFinger) with its input,
        /// the grid of command buttons, and the button template with its label.
        public static void World(System.Func<string, GameObject> root)
        {
            var effects = root("ScreenEffect").AddComponent<ScreenEffect>();
            Resources.Fill(effects);
            foreach (var image in new[] { effects.eraserVfx.image, effects.blinkVfx.image, effects.soapVfx.image, effects.mosaicsVfx.image }) image.gameObject.SetActive(false);
            // The map (its config: its size), then the beans on it, plain and panda, with their icons.
            root("Map").AddComponent<MapController>().mapConfigId = 1;
            var beans = root("BeansManager").AddComponent<BeansManager>();
            beans.beanPrefab = Bean("Bean");
            beans.pandaBeanPrefab = Bean("PandaBean");
            beans.beanIcons = new[] { "bean_0", "bean_1" }.Select(name => { var icon = (Sprite)System.Activator.CreateInstance(typeof(Sprite), true); icon.name = name; return icon; }).ToArray();
            // A bush of 4 by 4 round (2, 6), in its group.
            var bushes = root("BushManager");
            var group = Child(bushes.transform, "group");
            group.transform.position = new Vector3(2, 6, 0);
            // Triggers: players walk into bushes and onto the tower.
            var groupArea = group.AddComponent<BoxCollider2D>();
            groupArea.size = new Vector2(4, 4);
            groupArea.isTrigger = true;
            var bushArea = Child(group.transform, "bush").AddComponent<BoxCollider2D>();
            bushArea.size = new Vector2(4, 4);
            bushArea.isTrigger = true;
            group.transform.Find("bush").gameObject.AddComponent<Bush>();
            var bushGroup = new BushManager.BushGroup();
            Set(bushGroup, "group", group.GetComponent<BoxCollider2D>());
            Set(bushes.AddComponent<BushManager>(), "_bushGroups", new[] { bushGroup });
            // The doodles painted on the map: a pool of decals, each a sprite under one mask.
            var painter = root("GraffitiPainter").AddComponent<GraffitiPainter>();
            var decal = new GameObject("Graffiti");
            Host.MarkPrefab(decal);
            var graffiti = decal.AddComponent<Graffiti>();
            Resources.Fill(graffiti);
            Set(painter, "_prefab", graffiti);
            Set(painter, "_masks", new[] { new GraffitiPainter.Mask { texture = (Texture2D)System.Activator.CreateInstance(typeof(Texture2D), true), border = 1 } });
            // The chat barrage: its lines, spawned by the battle.
            root("BullshitManager").AddComponent<BullshitManager>().bullshit = Spawnable<Bullshit>("Bullshit", OtherPrefabsFrom + 10);
            // The tower (scene id 1) at (2, 1): held inside its trigger circle of 1.5.
            var tower = root("Tower");
            tower.transform.position = new Vector3(2, 1, 0);
            var towerIdentity = tower.AddComponent<SceneObject>();
            towerIdentity.sceneId = 1;
            tower.AddComponent<SpriteRenderer>();
            var circle = tower.AddComponent<CircleCollider2D>();
            circle.radius = 1.5f;
            circle.isTrigger = true;
            var towerBehaviour = tower.AddComponent<Tower>();
            Set(towerBehaviour, "_identity", towerIdentity);
            Resources.Fill(towerBehaviour);
            var finger = root("GoldenFinger").AddComponent<GoldenFinger>();
            Resources.Fill(finger);
            Child(finger.button.transform, "label").AddComponent<Text>();
        }

        /// A bean prefab: its sprite, and the plain and panda looks.
        static EvviDor.Client.Bean Bean(string name)
        {
            var root = new GameObject(name);
            Host.MarkPrefab(root);
            root.AddComponent<SpriteRenderer>();
            var bean = root.AddComponent<EvviDor.Client.Bean>();
            Resources.Fill(bean);
            return bean;
        }

        /// The DeathMatch scene's camera: the main camera that follows the player within the map's corners.
        public static void Camera(GameObject root)
        {
            var camera = root.AddComponent<Camera>();
            camera.orthographicSize = 5;
            var behaviour = root.AddComponent<CameraBehaviour>();
            Resources.Fill(behaviour);
            Set(behaviour, "_leftTop", new Vector2(-20, 20));
            Set(behaviour, "_rightBottom", new Vector2(20, -20));
        }

        /// Dresses the battle HUD's placeholder prefabs (Prefabs.Dress): what the screens find on their own objects.
        public static void Dress(GameObject root, System.Type type)
        {
            if (type == typeof(PadUiew))
            {
                // The paint pallete: its board (hidden until opened) with one selector per doodle slot in a row over the
                // pallete, each an icon, a mask and the polygon it is hit in (a square of 80).
                var pallete = root.GetComponent<PadUiew>().paintPallete;
                pallete.paintBoard.SetActive(false);
                pallete.selectors = new EmojiPallete.Selector[EmojiSlots];
                for (int i = 0; i < EmojiSlots; i++)
                {
                    var slot = Child(pallete.paintBoard.transform, "selector" + i);
                    slot.transform.localPosition = new Vector3(i * 100 - 150, 100, 0);
                    pallete.selectors[i] = new EmojiPallete.Selector
                    {
                        index = i,
                        icon = slot.AddComponent<UnityEngine.UI.Image>(),
                        polygon = Child(slot.transform, "polygon").AddComponent<PolygonCollider2D>(),
                        mask = Child(slot.transform, "mask").AddComponent<UnityEngine.UI.Image>(),
                    };
                    pallete.selectors[i].polygon.points = new[] { new Vector2(-40, -40), new Vector2(40, -40), new Vector2(40, 40), new Vector2(-40, 40) };
                    pallete.selectors[i].polygon.gameObject.SetActive(false);
                }
                // The paint button paints with the selected doodle; held or dragged it opens the board, and let go over
                // one of its doodles it picks and paints that one (its EventTrigger). The chat barrage's send button
                // sends the input's line.
                var paint = Child(pallete.transform, "paintButton");
                paint.AddComponent<Button>().onClick.AddPersistentListener(pallete, "OnPaintButtonClick");
                var trigger = paint.AddComponent<EventTrigger>();
                foreach (var (id, method) in new[] { (EventTriggerType.PointerDown, "OnPaintButtonDown"), (EventTriggerType.BeginDrag, "OnPaintButtonBeginDrag"),
                    (EventTriggerType.Drag, "OnPalleteDrag"), (EventTriggerType.EndDrag, "OnPalleteEndDrag") })
                {
                    var entry = new EventTrigger.Entry { eventID = id };
                    entry.callback.AddPersistentListener(pallete, method);
                    trigger.triggers.Add(entry);
                }
                Child(root.transform, "sendBullshit").AddComponent<Button>().onClick.AddPersistentListener(root.GetComponent<PadUiew>(), "SendBullshit");
                // The talent bar: its grid of three talent buttons in a row, each an icon and a text.
                var bar = Child(root.transform, "TalentBar");
                bar.AddComponent<RectTransform>();
                var grid = Child(bar.transform, "TalentGrid").AddComponent<RectTransform>();
                var talents = new RectTransform[3];
                for (int i = 0; i < talents.Length; i++)
                {
                    talents[i] = Child(grid.transform, "talent" + i).AddComponent<RectTransform>();
                    talents[i].localPosition = new Vector3(i * 100, 0, 0);
                    var icon = Child(talents[i].transform, "icon");
                    icon.AddComponent<RectTransform>();
                    icon.AddComponent<UnityEngine.UI.Image>();
                    Child(talents[i].transform, "text").AddComponent<Text>();
                }
                var talentBar = bar.AddComponent<TalentBar>();
                talentBar.TalentBtnRectTransforms = talents;
                talentBar.TalentGrid = grid;
                // The sticks are one group on the pad: pressing one cancels another held.
                var group = Child(root.transform, "JoystickGroup");
                group.AddComponent<RectTransform>();
                var joystickGroup = group.AddComponent<JoystickGroup>();
                foreach (var stick in root.GetComponentsInChildren<BaseJoystick>(true))
                {
                    if (stick.Group) Object.DestroyImmediate(stick.Group.gameObject);
                    stick.Group = joystickGroup;
                    // A stick is its pad's and thumb's images; the move stick's arrow shows an image too.
                    WithImage(stick.Pad);
                    WithImage(stick.Thumb);
                    if (stick is MoveJoystick move) WithImage(Child(move.Arrow, "image").transform);
                    // The switch stick shoots with its button.
                    if (stick is SwitchJoystick target)
                    {
                        var button = Child((Transform)target.Pad, "ShotButton");
                        button.AddComponent<RectTransform>();
                        button.AddComponent<ShotButton>().SwitchJoystick = target;
                    }
                }
                // The targeting buttons: the lock button (shown at first, with the attack stick) turns to lock-on shots
                // with the switch stick, the free button back.
                var pad = root.GetComponent<PadUiew>();
                pad.lockAttackButton.AddComponent<Button>().onClick.AddPersistentListener(pad, "OnLockTargeting", true);
                pad.freeAttackButton.AddComponent<Button>().onClick.AddPersistentListener(pad, "OnFreeTargeting", true);
                pad.freeAttackButton.SetActive(false);
            }
            // An indicator is a UI object; the arrow shows an image, red while the stick is over its cancel button.
            if (type.IsSubclassOf(typeof(BaseIndicator)))
                root.AddComponent<RectTransform>();
            if (type == typeof(ArrowIndicator))
                WithImage(root.GetComponent<ArrowIndicator>().Arrow);
            if (type == typeof(BattleInfoUiew))
            {
                // A rank slot shows the rank, score, name and avatar.
                var rank = root.GetComponent<BattleInfoUiew>().rankSlotPrefab;
                foreach (var label in new[] { "Rank", "Score", "Name" }) Child(rank, label).AddComponent<Text>();
                Child(Child(rank, "Avatar").transform, "Avatar").AddComponent<UnityEngine.UI.Image>();
                root.AddComponent<RectTransform>();
                // The battle clock shows its time on a label.
                var clock = root.GetComponent<BattleInfoUiew>().battleTime;
                var view = Child(clock.transform, "timeView");
                view.AddComponent<Text>();
                Set(clock, "timeView", view);
            }
            if (type == typeof(MiniMapUiew))
            {
                // The map's extents round its centre (left, right, top, bottom of the 40 by 30 map), the icons' sprites,
                // and the player icon and the crate's blast (shown 3 s, then back to its pool) as prefabs of their own.
                var map = root.GetComponent<MiniMapUiew>();
                Set(map, "_mapRect", new Vector4(20, 20, 15, 15));
                map.LocalSprite = Blank<Sprite>("minimap_local");
                map.EnimySprite = Blank<Sprite>("minimap_enemy");
                map.TeammateSprite = Blank<Sprite>("minimap_teammate");
                map.iconPrefab = Prefabs.Detach(map.iconPrefab);
                map.iconPrefab.name = "playerIcon";
                map.itemBlast = Prefabs.Detach(map.itemBlast);
                map.itemBlast.name = "itemBlast";
                map.itemBlast.gameObject.AddComponent<UnityEngine.UI.Image>();
                var blast = map.itemBlast.gameObject.AddComponent<Destroyer>();
                blast.type = LifeType.Pool;
                blast.lifeTime = 3;
            }
            if (type == typeof(BattleReportUiew))
            {
                // The kill banner plays on an animator of its own and a sound on the screen.
                root.AddComponent<AudioSource>();
                Child(root.transform, "banner").AddComponent<Animator>();
            }
            if (type == typeof(DeathUiew))
            {
                // The role board: the role slot template (hidden; its clones show the role's name, icon and in-use
                // mark, and their clicks call the screen with the slot), the confirm and cancel buttons; the time
                // board's button that turns to the role board.
                var death = root.GetComponent<DeathUiew>();
                death.roleSlot.transform.SetParent(death.roleBoard.transform, false);
                Child(death.roleSlot.transform, "role_name").AddComponent<Text>();
                var mask = Child(death.roleSlot.transform, "role_mask");
                Child(mask.transform, "role_icon").AddComponent<UnityEngine.UI.Image>();
                Child(mask.transform, "using_mark");
                death.roleSlot.isOn = false;
                death.roleSlot.onValueChanged.AddPersistentListener(death, "OnClickRoleSlot", death.roleSlot);
                death.roleSlot.gameObject.SetActive(false);
                Child(death.timeBoard.transform, "changeRole").AddComponent<Button>().onClick.AddPersistentListener(death, "OnClickChangeRole");
                Child(death.roleBoard.transform, "confirm").AddComponent<Button>().onClick.AddPersistentListener(death, "OnClickConfirmChange");
                Child(death.roleBoard.transform, "cancel").AddComponent<Button>().onClick.AddPersistentListener(death, "OnClickCancelChange");
            }
            if (type == typeof(BattleEndUiew))
            {
                // The result's two head sprites (top three, the rest), one member slot, the continue button and the sound.
                var end = root.GetComponent<BattleEndUiew>();
                end.resultSprites = new[] { Blank<Sprite>("result_top"), Blank<Sprite>("result_other") };
                var slot = Child(root.transform, "playerSlot");
                end.playerSlots = new[] { new BattleEndUiew.PlayerSlot { portrait = Child(slot.transform, "portrait").AddComponent<UnityEngine.UI.Image>(), name = Child(slot.transform, "name").AddComponent<Text>() } };
                end.continueButton.AddComponent<Button>().onClick.AddPersistentListener(end, "OnClickContinue");
                end.spawnSound = new AudioAsset("sfx_battle_end");
            }
            if (type == typeof(BattleTotalRecall))
            {
                // The friend cells' avatar, rank and name; the return and again buttons.
                var recall = root.GetComponent<BattleTotalRecall>();
                foreach (var cell in new[] { recall.friendCell1, recall.friendCell2, recall.friendCell3 })
                {
                    Child(Child(cell, "AvatarMask").transform, "Avatar").AddComponent<UnityEngine.UI.Image>();
                    foreach (var label in new[] { "Rank", "Name" }) Child(cell, label).AddComponent<Text>();
                }
                // The player cell is a prefab of its own, cloned into the cell layout.
                var row = new GameObject("TotalRecallPlayerSlot");
                Host.MarkPrefab(row);
                var made = row.AddComponent<TotalRecallPlayerSlot>();
                Resources.Fill(made);
                Object.DestroyImmediate(recall.cellPrefab.gameObject);
                recall.cellPrefab = made;
                // A player cell's avatar opens that player's profile.
                foreach (var cell in new[] { recall.leaderCell, made })
                    cell.avatar.gameObject.AddComponent<Button>().onClick.AddPersistentListener(cell, "OnClickPlayerInfo");
                Child(root.transform, "OnClickReturn").AddComponent<Button>().onClick.AddPersistentListener(recall, "OnClickReturn");
                Child(root.transform, "OnClickAgain").AddComponent<Button>().onClick.AddPersistentListener(recall, "OnClickAgain");
            }
            if (type == typeof(ItemObject))
            {
                // An item (Main/Item/<its config's name>): a net object of its own, and the item's skill, the class
                // Item<name> with the skill config 100 + the item's id.
                var config = ConfigObject<ItemConfig>.configs.FirstOrDefault(c => c.Name == root.name);
                var skillType = typeof(ItemObject).Assembly.GetType("EvviDor.Client.Item" + root.name);
                var identity = root.AddComponent<ClientObject>();
                identity.localAuthority = true;
                var item = root.GetComponent<ItemObject>();
                var blank = root.transform.Find("_identity");
                if (blank) Object.DestroyImmediate(blank.gameObject);
                Set(item, "_identity", identity);
                if (config != null && skillType != null)
                {
                    item.itemId = config.configId;
                    var skillObject = Child(root.transform, "skill");
                    skillObject.AddComponent<AudioSource>();
                    var skill = (SkillBehaviour)skillObject.AddComponent(skillType);
                    Set(skill, "skillId", 100 + config.configId);
                    Set(skill, "_identity", identity);
                    // The cat lover throws a cat.
                    if (skill is ItemCatLover cat) cat.proj = Cat();
                    Resources.Fill(skill);
                    Sounds(skill);
                    // The vibrator's range circle and the shadow maker's light show a sprite; the light plays on an animator.
                    if (skill is ItemVibrator)
                    {
                        Object.DestroyImmediate(skillObject.transform.Find("_ranger").gameObject);
                        Set(skill, "_ranger", Ranger());
                    }
                    if (skill is ItemShadowMaker shadow)
                    {
                        shadow.dyingLight.gameObject.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Main/Misc/light");
                        shadow.dyingLight.gameObject.AddComponent<Animator>();
                    }
                    // The soap draws its trail with a line, and pops bubbles now and then.
                    if (skill is ItemSoap)
                    {
                        skillObject.AddComponent<LineRenderer>();
                        Set(skill, "_popcd", new EvviDor.Shared.Type.Cooldown { length = 0.3f });
                    }
                    // The hook shows its sprite on the hook's head.
                    if (skill is ItemCaptainHook) skillObject.transform.Find("hook").gameObject.AddComponent<SpriteRenderer>();
                    // The heal effect follows the player and ends itself.
                    if (skill is ItemHealHerb herb)
                    {
                        herb.healVfx.AddComponent<Destroyer>().lifeTime = 1;
                        herb.healVfx.AddComponent<Follower>();
                    }
                }
            }
            if (type == typeof(Destroyer))
            {
                // An effect: gone a second after it shows.
                var destroyer = root.GetComponent<Destroyer>();
                destroyer.type = LifeType.Destroy;
                destroyer.lifeTime = 1;
            }
            if (type == typeof(BattleStartCdUiew))
            {
                // One sprite per number counted down.
                var numbers = new Sprite[10];
                for (int i = 0; i < numbers.Length; i++) { numbers[i] = (Sprite)System.Activator.CreateInstance(typeof(Sprite), true); numbers[i].name = "number_" + i; }
                root.GetComponent<BattleStartCdUiew>().numbers = numbers;
                root.AddComponent<Animator>();
            }
        }

        static TexasRanger _ranger;

        /// A range circle, a prefab of its own (it hides itself when it wakes).
        static TexasRanger Ranger()
        {
            if (_ranger) return _ranger;
            var ranger = new GameObject("TexasRanger");
            Host.MarkPrefab(ranger);
            ranger.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Main/Misc/ranger");
            return _ranger = ranger.AddComponent<TexasRanger>();
        }

        static Pussy _cat;

        /// The cat lover's cat (a prefab of its own): thrown along the aim as far as its bullet's flight (BulletConfig 2,
        /// at its speed), it lands with its dirt, its spread and its range circle, links the hostile players within its
        /// range to it by a line each, and goes when its life ends.
        static Pussy Cat()
        {
            if (_cat) return _cat;
            var root = new GameObject("Pussy");
            Host.MarkPrefab(root);
            root.AddComponent<CircleCollider2D>().isTrigger = true;
            root.AddComponent<SpriteRenderer>();
            root.AddComponent<AudioSource>();
            root.AddComponent<Rigidbody2D>();
            root.AddComponent<LandMover>().moveBy = MoveBy.Speed;
            root.AddComponent<CollisionTester>().layer = 1 << Layer.player;
            root.AddComponent<Destroyer>().type = LifeType.Destroy;
            _cat = root.AddComponent<Pussy>();
            Set(_cat, "_config", 2);
            Set(_cat, "_multiplyDistance", true);
            Set(_cat, "_ranger", Ranger());
            _cat.layer = 1 << Layer.player;
            Sounds(_cat);
            Resources.Fill(_cat);
            // Its line to a linked player, a prefab of its own, gone when its life ends.
            var link = Prefabs.Detach(root.transform.Find("_link").GetComponent<LineRenderer>());
            link.name = "link";
            link.gameObject.AddComponent<Destroyer>().type = LifeType.Destroy;
            Set(_cat, "_link", link);
            // Its shadow on the ground grows to the landing point and hides when the flight ends.
            var landShadow = root.GetComponentInChildren<LandShadow>(true).gameObject;
            landShadow.AddComponent<SpriteRenderer>();
            landShadow.AddComponent<Destroyer>().type = LifeType.Pool;
            return _cat;
        }

        /// A component's sounds: each AudioAsset field names its file under the sound folder (a placeholder clip).
        static void Sounds(Component component)
        {
            for (var type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    if (field.FieldType == typeof(AudioAsset)) field.SetValue(component, new AudioAsset(field.Name.TrimStart('_')));
        }

        static T Blank<T>(string name) where T : Object
        {
            var blank = (T)System.Activator.CreateInstance(typeof(T), true);
            blank.name = name;
            return blank;
        }

        static void WithImage(Transform at)
        {
            if (!at.GetComponent<UnityEngine.UI.Image>()) at.gameObject.AddComponent<UnityEngine.UI.Image>();
        }

        static T Spawnable<T>(string name, int prefabId) where T : NetBehaviour
        {
            var root = new GameObject(name);
            Host.MarkPrefab(root);
            var identity = root.AddComponent<ClientObject>();
            identity.prefabId = prefabId;
            var made = root.AddComponent<T>();
            // Its identity is the root's ClientObject (the placeholder would make one of its own).
            Set(made, "_identity", identity);
            Resources.Fill(made);
            return made;
        }

        static T Net<T>(GameObject go, int id, System.Action<T> prefabs = null) where T : Krowten.NetBehaviour
        {
            var made = go.AddComponent<T>();
            Set(made, "_id", id);
            // Its identity is the character's ClientObject (the placeholder would make one of its own).
            Set(made, "_identity", go.transform.root.GetComponent<ClientObject>());
            prefabs?.Invoke(made);
            Resources.Fill(made);
            return made;
        }

        static GameObject Child(RectTransform parent, string name) => Child((Transform)parent, name);

        static GameObject Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        static void Set(object target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var f = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, value); return; }
            }
            throw new System.MissingFieldException(target.GetType().Name, field);
        }
    }
}
