/*
 * Static helpers for Unity hierarchies and UI coordinates. The find methods search down the tree
 * by name, or up it by name or component type, and return null when nothing matches. The two
 * coordinate methods convert screen positions into a RectTransform's local space.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UnityHelper
{

    public UnityHelper()
    {

    }

    /// <summary>
    /// 查找对象下指定子节点对象(UnityHelper)
    /// </summary>
    /// <param name="tran">父窗体变换组件</param>
    /// <param name="childName">子节点对象名称</param>
    /// <returns>返回对象</returns>
    public static Transform FindChildNode(Transform tran, string childName)
    {
        // Transform.Find looks at direct children first, so a direct match wins over deeper ones.
        Transform result = tran.Find(childName);
        if (result == null)
        {
            int childCount = tran.childCount;
            // Otherwise each child's subtree is searched depth first, in child order. With
            // children B and C, a match anywhere under B is returned before anything under C.
            for (int i = 0; i < childCount; ++i)
            {
                Transform child = tran.GetChild(i);
                result = FindChildNode(child, childName);
                if (result != null)
                    return result;
            }
        }
        return result;
    }

    /// <summary>
    /// 查找指定物体下的子节点中的组件（包括子节点）(UnityHelper)
    /// </summary>
    /// <typeparam name="T">组件类型</typeparam>
    /// <param name="parent">父物体</param>
    /// <param name="childName">子物体名字</param>
    /// <returns></returns>
    public static T FindComponentFromChildNode<T>(Transform parent, string childName) where T : Component
    {
        Transform child = FindChildNode(parent, childName);
        // Returns null when the node is missing or has no component of type T.
        if (child != null && child.GetComponent<T>() != null)
            return child.GetComponent<T>();
        return null;
    }

    /// <summary>
    /// 向前查找父对象(UnityHelper)
    /// </summary>
    /// <param name="child">子对象名称</param>
    /// <param name="parentName">父对象名称</param>
    /// <returns>指定对象</returns>
    public static Transform FindParentNode(Transform child, string parentName)
    {
        // Starts at the parent, so the child itself never matches even when its name equals
        // parentName.
        Transform parent = child.parent;
        while (parent != null)
        {
            if (parent.name == parentName)
            {
                return parent;
            }
            else
            {
                parent = parent.parent;
            }
        }
        return null;
    }

    /// <summary>
    /// 查找指定物体父节点（以及祖先节点）上的组件(UnityHelper)
    /// </summary>
    /// <typeparam name="T">组件类型</typeparam>
    /// <param name="child">子物体</param>
    /// <returns></returns>
    public static T FindComponentFromParentNode<T>(Transform child) where T : Component
    {
        // Starts at the parent, so a component on the child itself is skipped and the nearest
        // ancestor that has one is returned.
        Transform parent = child.parent;
        while (parent != null)
        {
            if (parent.GetComponent<T>() != null)
            {
                return parent.GetComponent<T>();
            }
            else
            {
                parent = parent.parent;
            }
        }
        return null;
    }

    /// <summary>
    /// 将屏幕坐标转换为UGUI坐标
    /// </summary>
    /// <param name="rect">RectTransform</param>
    /// <param name="eventData">EventSystem.CurrentInputModule</param>
    /// <returns>UGUI坐标</returns>
    public static Vector2 ScreenPointToUguiPoint(RectTransform rect, PointerEventData eventData)
    {
        Vector2 uiPos;
        // Uses the camera that received the press; the success flag is ignored, and the out value
        // is returned as it stands.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, eventData.position, eventData.pressEventCamera, out uiPos);
        return uiPos;
    }

    /// <summary>
    ///  世界大小转UGUI大小
    /// </summary>
    /// <param name="rect"></param>
    /// <param name="worldSize"></param>
    /// <param name="canvas"></param>
    /// <returns></returns>
    public static float WorldSizeToUguiSize(RectTransform rect, float worldSize, Canvas canvas)
    {
        Vector2 r1, r2;
        // Projects screen points (0,0) and (0,worldSize) through the canvas camera and returns
        // their distance in the rect's local units. If one local unit spans 2 pixels, worldSize
        // 100 gives 50.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, Vector2.zero, canvas.worldCamera, out r1);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, new Vector2(0, worldSize), canvas.worldCamera, out r2);
        return (r2 - r1).magnitude;
    }
}
