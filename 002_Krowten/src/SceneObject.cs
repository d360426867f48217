/*
 * Scene-placed client object that registers itself by sceneId when it wakes.
 */
using UnityEngine;

namespace Krowten
{
    public class SceneObject : ClientObject
    {
        public int sceneId;

        private void Awake()
        {
            ClientSimple.RegisterSceneObject(this);
        }
    }

}
