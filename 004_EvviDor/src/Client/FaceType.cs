/*
 * Defines a serializable face-animation record (id, name, layer, length) and integer ids for seven
 * face states, numbered 0 to 6.
 */
namespace EvviDor.Client
{
    [System.Serializable]
    public struct FaceAnim
    {
        public int id;
        public string name;
        public int layer;
        public float length;
    }

    public static class FaceType
    {
        public const int FaceDead = 0;
        public const int FaceDying = 1;
        public const int FaceFall = 2;
        public const int FaceVibra = 3;
        public const int FaceZxy = 4;
        public const int FaceBoxer = 5;
        public const int FacePhi = 6;
    }
}
