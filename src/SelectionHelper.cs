/*
 * Empty component. Its SelectionBase attribute makes a click on a child in the scene view select
 * the object that carries it.
 */
using UnityEngine;

[SelectionBase]
public class SelectionHelper: MonoBehaviour
{

}
