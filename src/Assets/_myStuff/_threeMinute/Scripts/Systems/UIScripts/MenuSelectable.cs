/*
 * Base for menu entries: a selectable flag and hover, unhover and select callbacks.
 */
using UnityEngine;

[System.Serializable]
public abstract class MenuSelectable : MonoBehaviour {
    public bool IsButtonSelectable = true;
    public abstract void OnHover();
    public abstract void OnHoverEnd();
    public abstract void OnSelected();
}
