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
            Net<ItemComponent>(root, ItemId);
            Net<EmojiComponent>(root, EmojiId);
            Net<SyncStamina>(root, StaminaId).watch = Krowten.Core.WatchType.Public;
            Net<BullshitComponent>(root, BullshitId);
            Net<BuffComponent>(Child(root.transform, "buff"), BuffId);
            Net<TalentMonitor>(Child(root.transform, "talent"), TalentId);
            // The sounds of its attacks and skills play on the character (Player.sound).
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
            root.AddComponent<CircleCollider2D>();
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
            // Shown once: its PlayerPrefs key; the tips show a second after the pad opens, hidden until then.
            tips.key = "BattleTutorial";
            tips.delay = 1;
            foreach (var tip in new[] { tips.moveTip, tips.attackTip, tips.targetTip, tips.itemTip, tips.doodleTip }) tip.gameObject.SetActive(false);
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
                // The paint pallete: one selector per doodle slot, each an icon, a mask and the polygon it is hit in.
                var pallete = root.GetComponent<PadUiew>().paintPallete;
                pallete.selectors = new EmojiPallete.Selector[EmojiSlots];
                for (int i = 0; i < EmojiSlots; i++)
                {
                    var slot = Child(pallete.transform, "selector" + i);
                    pallete.selectors[i] = new EmojiPallete.Selector
                    {
                        index = i,
                        icon = slot.AddComponent<UnityEngine.UI.Image>(),
                        polygon = Child(slot.transform, "polygon").AddComponent<PolygonCollider2D>(),
                        mask = Child(slot.transform, "mask").AddComponent<UnityEngine.UI.Image>(),
                    };
                    pallete.selectors[i].polygon.gameObject.SetActive(false);
                }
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
            if (type == typeof(BattleReportUiew))
            {
                // The kill banner plays on an animator of its own and a sound on the screen.
                root.AddComponent<AudioSource>();
                Child(root.transform, "banner").AddComponent<Animator>();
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

        /// A component's sounds: each AudioAsset field names its file under the sound folder (a placeholder clip).
        static void Sounds(Component component)
        {
            for (var type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    if (field.FieldType == typeof(AudioAsset)) field.SetValue(component, new AudioAsset(field.Name.TrimStart('_')));
        }

        static void WithImage(Transform at)
        {
            if (!at.GetComponent<UnityEngine.UI.Image>()) at.gameObject.AddComponent<UnityEngine.UI.Image>();
        }

        static T Spawnable<T>(string name, int prefabId) where T : NetBehaviour
        {
            var root = new GameObject(name);
            Host.MarkPrefab(root);
            root.AddComponent<ClientObject>().prefabId = prefabId;
            var made = root.AddComponent<T>();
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
