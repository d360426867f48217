using UnityEngine;

namespace EvviDor.Client
{
    public partial class BeansManager : MonoBehaviour
    {
        public partial struct BeanData
        {
            /// <summary>
            /// Struct constructor must assign every field before it returns.
            /// </summary>
            public BeanData(int id, Vector2 pos, int score)
            {
                this.id = id;
                this.pos = pos;
                this.score = score;
            }

            /// <summary>
            /// The hash uses only id, so equal ids must mean equal beans for hashed lookups to stay
            /// correct.
            /// </summary>
            public override int GetHashCode()
            {
                return id;
            }
        }
    }
}
