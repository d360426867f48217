/*
 * Unity PropertyAttribute markers for serialized fields, carrying data a PropertyDrawer can read:
 * IdAttribute and its ConfigIdAttribute subtype hold a System.Type, and AssetAttribute holds an
 * asset path.
 */
using UnityEngine;
using System;

namespace EvviDor.Shared.Type
{
    public class IdAttribute : PropertyAttribute
    {
        public System.Type type;
        public IdAttribute(System.Type type)
        {
            this.type = type;
        }
    }

    public class ConfigIdAttribute : IdAttribute
    {
        public ConfigIdAttribute(System.Type type) : base(type) { }
    }

    public class AssetAttribute : PropertyAttribute
    {
        public string path;
        public AssetAttribute(string path)
        {
            this.path = path;
        }
    }
}
