// Stand-in for DragonBones' Armature: the skeleton of a UnityArmatureComponent; its slots are the component's
// child objects (one slot per child, named after it), there is no armature data.
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones
{
    public class Armature
    {
        readonly List<Slot> slots = new List<Slot>();

        public bool flipX { get; set; }
        internal readonly Animation animation = new Animation();

        internal Armature(Transform display)
        {
            for (int i = 0; i < display.childCount; i++)
            {
                var child = display.GetChild(i).gameObject;
                var renderer = child.GetComponent<MeshRenderer>() ?? child.AddComponent<MeshRenderer>();
                slots.Add(new UnitySlot { name = child.name, renderDisplay = child, meshRenderer = renderer });
            }
        }

        public Slot GetSlot(string name) => slots.Find(s => s.name == name);
        public List<Slot> GetSlots() => slots;
    }
}
