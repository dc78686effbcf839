/*
 * An empty Unity component type, referenced by a group's Formation property.
 */
using Assets.Code.GameLogic.Things.Group;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Group {
    public class Formation : MonoBehaviour {}
}
