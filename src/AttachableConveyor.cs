/*
 * Moves attached objects along the segment from the red point to the green point, which are
 * offsets from this object's position at Start. When an object reaches an end, it is handed to the
 * attachable after that end. Start works out the direction and the world-space endpoints, picks
 * the base renderers used for sorting, and attaches any load already assigned. Update then calls
 * Move each frame while automatic is set. While moving, an object's sorting order is raised above
 * the base renderers it overlaps, and conveyors take turns doing this on different frames.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniatureTools;
using UnityEngine.Rendering;
using UnityEngine.Serialization;

public class AttachableConveyor : Attachable
{
    public Vector2 greenPoint;
    public Vector2 redPoint;

    public Attachable attachableAfterGreen;
    public Attachable attachableAfterRed;

    public bool automatic = true;
    public float speed = 0.3f;
    private float multiplier = 1;

    public List<Transform> load = new List<Transform>();
    private Dictionary<Transform, SortableLoad> sortableLoad = new Dictionary<Transform, SortableLoad>();

    /// <summary>
    /// Caches the renderer and sorting group used to sort one load object, so Move does not look
    /// them up each frame.
    /// </summary>
    class SortableLoad
    {
        public SpriteRenderer spriteRenderer;
        public SortingGroup sortingGroup;

        public SortableLoad(Transform obj, bool requireSortGroup)
        {
            spriteRenderer = obj.GetComponentInChildren<SpriteRenderer>(true);
            sortingGroup = obj.GetComponent<SortingGroup>();

            // A sorting group is added only to objects with children, since a lone renderer can be
            // sorted directly.
            if(requireSortGroup && sortingGroup == null && obj.childCount > 0)
            {
                sortingGroup = obj.gameObject.AddComponent<SortingGroup>();
            }
        }
    }

    public bool autoSort = true;
    [HideWhenFalse("autoSort")]
    public bool autoSortGroups = false;
    [FormerlySerializedAs("autoSortForBelts")]
    public SpriteRenderer[] autoSortBaseRenderers;

    private Vector3 dir;
    private Vector2 greenPointWorldSpace;
    private Vector2 redPointWorldSpace;
    private SpriteRenderer[] sortBaseRenderers;
    private int sortFrame;
    private const int sortEveryFrame = 3;
    private static int nextSortFrame = 0;

    void Start()
    {
        if(!attachableAfterGreen && !attachableAfterRed)
        {
            Debug.LogWarning("Missing attachable after green and red!", gameObject);
        }

        // Points from red to green, so a positive step moves toward green. The endpoints are fixed
        // here, so moving the conveyor later does not shift them.
        dir = (greenPoint - redPoint).normalized;
        greenPointWorldSpace = greenPoint + (Vector2)transform.position;
        redPointWorldSpace = redPoint + (Vector2)transform.position;

        if(autoSort && autoSortBaseRenderers.Length == 0)
        {
            List<SpriteRenderer> atAttachable = new List<SpriteRenderer>();

            var thisSpriteRenderer = GetComponent<SpriteRenderer>();
            if (thisSpriteRenderer != null)
                atAttachable.Add(thisSpriteRenderer);

            if(attachableAfterGreen != null)
            {
                var spriteRenderer = attachableAfterGreen.GetComponent<SpriteRenderer>();
                if(spriteRenderer != null)
                    atAttachable.Add(spriteRenderer);
            }
            if(attachableAfterRed != null)
            {
                var spriteRenderer = attachableAfterRed.GetComponent<SpriteRenderer>();
                if(spriteRenderer != null)
                    atAttachable.Add(spriteRenderer);
            }

            autoSortBaseRenderers = atAttachable.ToArray();
        }
        // A scratch buffer that the overlap query fills by ref. It is the same length as the base
        // renderer list.
        sortBaseRenderers = new SpriteRenderer[autoSortBaseRenderers.Length];

        // Runs backwards so that RemoveAt does not skip the next entry. Attach does not add a
        // second copy to load.
        for (int i = load.Count - 1; i >= 0; i--)
        {
            if (load[i] == null)
            {
                load.RemoveAt(i);
            }
            else
            {
                Attach(load[i]);
            }
        }

        // Spreads conveyors over the three frame slots: the first started gets slot 0, then 1,
        // then 2, then 0 again.
        sortFrame = nextSortFrame;
        nextSortFrame = (nextSortFrame + 1) % sortEveryFrame;
    }

    void Update()
    {
        if (automatic)
            Move(1);
    }

    /// <summary>
    /// Moves the objects that are on this converyor.
    /// </summary>
    /// <param name="direction">Positive value moves it towards the green point, negative value towards the red point.</param>
    public void Move(float direction)
    {
        if (load.Count == 0)
        {
            return;
        }

        // Runs backwards because reaching an end detaches the object and removes it from load
        // during the loop. Inactive objects are left in place.
        for (int i = load.Count - 1; i >= 0; i--)
        {
            if (load[i].gameObject.activeSelf)
            {
                // For example, with speed 0.3, multiplier 1, direction 1 and a 0.02 s frame, the
                // object moves 0.006 units toward green.
                Vector3 nextPosition = load[i].position + dir * (direction * speed * multiplier * Time.deltaTime);
                // The sign of direction times speed chooses which end to check. If that product is
                // zero, neither branch matches and the object does not move.
                if (((direction * speed > 0 && (!CheckObjectAtEnd(load[i], nextPosition, greenPointWorldSpace, attachableAfterGreen)))) ||
                    ((direction * speed < 0 && (!CheckObjectAtEnd(load[i], nextPosition, redPointWorldSpace, attachableAfterRed)))))
                {
                    load[i].position = nextPosition;

                    // Only objects that are visible are re-sorted, and only on this conveyor's
                    // frame slot.
                    if (autoSort && Time.frameCount % sortEveryFrame == sortFrame)
                    {
                        if (sortableLoad[load[i]].spriteRenderer.isVisible)
                        {
                            Sort(load[i]);
                        }
                    }
                }
            }
        }
    }

    private bool CheckObjectAtEnd(Transform obj, Vector3 nextPosition, Vector3 end, Attachable nextAttachable)
    {
        // Projects the next position onto the segment. Once that position is at or past an end,
        // the clamped point equals the end under Unity's approximate Vector2 equality. The object
        // is handed over from its current position and is not snapped to the end.
        Vector2 closestPoint = MathVector.ClosestPointOnLineSegment(redPointWorldSpace, greenPointWorldSpace, nextPosition);

        if(closestPoint == (Vector2)end)
        {
            Detach(obj, nextAttachable);
            return true;
        }

        return false;
    }

    public override void Attach(Transform obj)
    {
        if (!load.Contains(obj))
        {
            load.Add(obj);
        }

        // A SortableLoad is created and an initial sort is run only the first time the object is
        // seen.
        if (!sortableLoad.ContainsKey(obj))
        {
            sortableLoad.Add(obj, new SortableLoad(obj, autoSortGroups));

            if (autoSort)
            {
                Sort(obj);
            }
        }
    }

    /// <summary>
    /// Puts the object above all overlapping base renderers, or above all overlapping sorting groups if autoSortGroups is true
    /// </summary>
    /// <param name="obj">Object to sort</param>
    private void Sort(Transform obj)
    {
        // For example, overlapping orders 2 and 5 give the object order 6. If nothing overlaps,
        // the object's order is left as it is.
        int maxSortingOrder = int.MinValue + 1;
        int count = 0;

        // Refills the buffer from the base renderer list before each query, because the query
        // writes its results into the same array.
        ResetBaseRenderers();

        count = LevelTools.GetOverlappingSpritesNonAlloc(sortableLoad[obj].spriteRenderer, ref sortBaseRenderers);

        if (count == 0)
        {
            return;
        }

        for (int i = 0; i < count; i++)
        {
            if (sortBaseRenderers[i].sortingOrder > maxSortingOrder)
            {
                maxSortingOrder = sortBaseRenderers[i].sortingOrder;
            }
        }

        if (autoSortGroups && sortableLoad[obj].sortingGroup != null)
        {
            sortableLoad[obj].sortingGroup.sortingOrder = maxSortingOrder + 1;
        }
        else
        {
            sortableLoad[obj].spriteRenderer.sortingOrder = maxSortingOrder + 1;
        }
    }

    public void Detach(Transform obj, Attachable nextAttachable)
    {
        // Sorts at the final position before the object leaves. If nextAttachable is null, the
        // object stops where it is.
        if (autoSort)
        {
            Sort(obj);
        }

        load.Remove(obj);
        sortableLoad.Remove(obj);

        if (nextAttachable != null)
        {
            nextAttachable.Attach(obj);
        }
    }


    public void ToggleSpeed()
    {
        // Reverses the travel direction, because Move uses the sign of direction times speed.
        speed = -speed;
    }

    public void SetMultiplier(float mult)
    {
        multiplier = mult;
    }

    private void ResetBaseRenderers()
    {
        for (int i = 0; i < autoSortBaseRenderers.Length; i++)
        {
            sortBaseRenderers[i] = autoSortBaseRenderers[i];
        }
    }
}
