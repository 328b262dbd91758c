/*
 * Passes objects forward, but every objCountToBranch-th object goes to the next branch in turn.
 * For example, with 4 and two branches, objects 4, 8 and 12 go to branches 0, 1 and 0.
 */
using UnityEngine;

public class AttachableDistributer : Attachable
{
    public Attachable forwardAttachable;
    public Attachable[] branches;

    public int objCountToBranch = 4;
    private int objCount;
    private int lastBranch = -1;

    public override void Attach(Transform obj)
    {
        objCount++;
        if (objCount >= objCountToBranch)
        {
            objCount = 0;
            lastBranch = (lastBranch + 1) % branches.Length;
            branches[lastBranch].Attach(obj);
        }
        else
        {
            forwardAttachable.Attach(obj);
        }
    }
}
