/*
 * An editor button that lays out the children in rows of nofCols, stepping by offset.
 */
using Sirenix.OdinInspector;


using UnityEngine;

public class GridHelper : MonoBehaviour
{
    public int nofCols = 8;
    public Vector2 offset = new Vector2(10, 10);

    [Button]
    void Reposition()
    {
        var startPos = transform.position;
        Vector3 pos = startPos;
        for (int i = 0; i < transform.childCount; ++i)
        {
            // Every nofCols children start a new row. With 8 columns, child 8 returns to the
            // starting x and shifts y by offset.y.
            if (i > 0 && i % nofCols == 0)
            {
                pos.x = startPos.x;
                pos.y += offset.y;
            }
            transform.GetChild(i).position = pos; 
            pos.x += offset.x;
        }
    }
}
