/*
 * Holds a rectangle as a center position and a size, converted from a corner position plus width
 * and height.
 */
using UnityEngine;
public class MyRectData
{
    public Vector2 v2Pos;
    public Vector2 v2Size;

    public MyRectData(float fPosX, float fPosY, float fWidth, float fHeight)
    {
        v2Pos = Vector2.zero;
        v2Size = Vector2.zero;

        v2Pos.x = fPosX + fWidth / 2;
        v2Pos.y = fPosY + fHeight / 2;
        v2Size.x = fWidth;
        v2Size.y = fHeight;
    }
}
