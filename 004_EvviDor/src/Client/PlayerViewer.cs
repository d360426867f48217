/*
 * Presents player visuals. On death it spawns a light effect at once and a dirt effect at the
 * skeleton's bottom after deathDirtTime, and it can set the alpha of every assigned sprite
 * renderer. BigGay finds three accessory transforms under the head and body, and shows, hides and
 * orients them together.
 */
using UnityEngine;
using DragonBones;
using EvviDor.Shared;

namespace EvviDor.Client
{
    public class PlayerViewer : MonoBehaviour
    {
        public class BigGay
        {
            public Transform glasses;
            public Transform necklace;
            public Transform cigarette;
            public bool isGay;

            /// <summary>
            /// Logs an error if any of the three parts is not found by name.
            /// </summary>
            public BigGay(Transform head, Transform body)
            {
                glasses = head.FindOfName("Glasses");
                necklace = body.FindOfName("Necklace");
                cigarette = head.FindOfName("Cigarette");

                if (!glasses || !necklace || !cigarette)
                {
                    Debug.LogError("missing gay part");
                }
            }

            /// <summary>
            /// Acts only when the value changes, so repeated calls leave the objects untouched.
            /// </summary>
            public void StartBigGay(bool value)
            {
                if (isGay != value)
                {
                    isGay = value;
                    glasses.gameObject.SetActive(value);
                    necklace.gameObject.SetActive(value);
                    cigarette.gameObject.SetActive(value);
                }
            }

            public void FacingGay(float facce)
            {
                Facing(glasses, facce);
                Facing(necklace, facce);
                Facing(cigarette, facce);
            }

            /// <summary>
            /// Keeps the part's depth magnitude and takes its sign from face: face 1 gives −|z|,
            /// face −1 gives +|z|.
            /// </summary>
            void Facing(Transform part, float face)
            {
                Vector3 lpos = part.localPosition;
                part.localPosition = new Vector3(lpos.x, lpos.y, -face * Mathf.Abs(lpos.z));
            }
        }

        [SerializeField]
        float deathDirtTime;
        [SerializeField]
        MainAssetMisc _tombVfx;
        [SerializeField]
        MainAssetMisc _blindVfx;
        bool _isBattle;

        public Skeleton skeleton;

        [System.NonSerialized]
        public Player player;

        [System.NonSerialized]
        public Color LowHpColor;

        [System.NonSerialized]
        public SpriteRenderer[] spriters;

        BigGay _bigay;

        [SerializeField]
        MainAssetVfx _deathDirt;
        [SerializeField]
        MainAssetVfx _deathLight;
        
        string _teamName;

        void Awake()
        {
            player = GetComponent<Player>();
            // Binds the skeleton to this transform on wake.
            skeleton.Init(transform);
        }

        void Start()
        {

        }

        public void OnPlayerRise(Vector2 pos)
        {

        }

        public void OnPlayerDead()
        {
            // The dirt effect is delayed through a name-based Invoke, so DeathDirt must keep that
            // exact name.
            Invoke("DeathDirt", deathDirtTime);
            _deathLight.Spawn(transform.position);
        }

        public void OnPlayerKill(Player victim)
        {

        }

        public void DeathDirt()
        {
            _deathDirt.Spawn(skeleton.bottom.position);
        }

        void ChangeDirection(Vector2 dir)
        {
        }

        /// <summary>
        /// Null or destroyed renderers are skipped; only the alpha channel changes.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            foreach (var spt in spriters)
            {
                if (spt)
                {
                    var col = spt.color;
                    col.a = alpha;
                    spt.color = col;
                }
            }
        }
    }
}
