/*
 * Singleton that turns the cursor's viewport position into world queries: a camera ray of up to
 * 300 units picks either a cursor target or a drag point.
 */
using UnityEngine;
using System.Linq;

public class WorldCursorManager : MonoBehaviour
{
    public static WorldCursorManager Instance;

    [SerializeField] Camera _cam;
    [SerializeField] CursorScript _cursor;
    [SerializeField] LayerMask _layer;
    [SerializeField] LayerMask _dragLayer;

    void Awake()
    {
        Instance = this;
    }

    internal CursorTarget GetTargetAtMousePos()
    {
        RaycastHit[] hits = Physics.RaycastAll(_cam.ViewportPointToRay(_cursor.GetViewPortPosition()), 300f, _layer);
        if(hits != null && hits.Length > 0)
        {
            // Hits without a CursorObject give null entries; choosing among the hits is left to
            // GetFirstValidTarget.
            return MicrogameController.GetFirstValidTarget(hits.Select(x => x.collider.gameObject.GetComponent<CursorObject>()).ToArray());
        }

        return null;
    }

    internal bool TryGetDragPos(out Vector3 pos)
    {
        // Uses the nearest hit on the drag layer; on a miss, pos is zero and the method returns
        // false.
        if(Physics.Raycast(_cam.ViewportPointToRay(_cursor.GetViewPortPosition()), out RaycastHit hit, 300f, _dragLayer))
        {
            pos = hit.point;
            return true;
        }

        pos = Vector3.zero;
        return false;
    }     
}
