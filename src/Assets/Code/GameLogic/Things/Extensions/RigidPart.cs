/*
 * Empty component that runs in edit mode and has no members of its own.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Extensions
{
    [ExecuteInEditMode]
    public class RigidPart : MonoBehaviour
    {
    }
}
