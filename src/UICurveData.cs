/*
 * Holds the points, colour and thickness of one curve; points are added in order, either as a
 * Vector2 or as x and y.
 */
using System.Collections.Generic;
using UnityEngine;

public class UICurveData
{
    public List<Vector2 > pos = new List<Vector2>();
    public Color color;
    public float thickness = 1;

    /// <summary>
    /// 增加点
    /// </summary>
    /// <param name="v"></param>
    public void AddPos(Vector2 v)
    {
        pos.Add(v);
    }

    public void AddPos(float x,float y)
    {
        AddPos(new Vector2(x, y));
    }

}
