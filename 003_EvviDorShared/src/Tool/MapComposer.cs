/*
 * Holds the map's size, loaded from a MapConfig in OnAwake, and tests whether a point lies outside
 * it or picks a random point inside its rectangle. The map is centred on the origin. The shape
 * field chooses the edge test: the circle radius or the rectangle bounds. The static OutOfMap
 * reads the singleton's instance field directly, so this component's Awake must have run first.
 */
using System;
using Krowten.Core;
using UnityEngine;
using EvviDor.Shared.Config;
using EvviDor.Shared.Type;

namespace EvviDor.Shared.Tool
{

public class MapComposer : Singleton<MapComposer>
{
    /// post editor setting & use
    public enum MapShape
    {
        Circle,
        Triangle,
        Rectangle
    }

    public MapShape shape;
    [NonSerialized] public Bounds mapBounds;
    [NonSerialized] public Vector2 mapVector;
    [NonSerialized] public float radius;

    [ConfigId(typeof(MapConfig))]public int mapConfigId;
    [NonSerialized] public MapConfig mapConfig;

    protected override void OnAwake()
    {
        mapConfig = ConfigObject<MapConfig>.Find(mapConfigId);
        mapVector = new Vector2(mapConfig.width, mapConfig.height);
        // The radius is half the larger dimension; a 40x20 map gives a radius of 20.
        radius = (mapConfig.width > mapConfig.height ? mapConfig.width : mapConfig.height) / 2;
        mapBounds = new Bounds(Vector3.zero, mapVector);
    }

    public Vector2 RandomPoint()
    {
        // Uniform over the whole rectangle centred on the origin, even for a circle shape: a 40x20
        // map gives x in -20..20 and y in -10..10.
        return new Vector2(UnityEngine.Random.Range(-mapVector.x / 2, mapVector.x / 2),
            UnityEngine.Random.Range(-mapVector.y / 2, mapVector.y / 2));
    }

    public bool OutOfMapInternal(Vector2 pos)
    {
        switch (shape)
        {
            case MapShape.Circle:
                // The distance is measured from the origin, which is the map's centre.
                return pos.magnitude > radius;
            case MapShape.Rectangle:
                return !mapBounds.Contains(pos);
            
            case MapShape.Triangle:
                break;
        }
        
        return true;
    }
        
    public static bool OutOfMap(Vector2 pos)
    {
        return instance.OutOfMapInternal(pos);
    }
}
}
