/*
 * Extends University's end of construction by also swapping the second sprite's material after the
 * base behaviour runs.
 */
using UnityEngine;

public class TunnelLvl22 : University {
    public Material sprite2Material;
    public GameObject SpriteObj2;
    protected override void EndConstruction()
    {
        base.EndConstruction();
        SpriteObj2.renderer.material = sprite2Material;
    }
}
