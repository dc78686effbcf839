/*
 * Unity component that stores a path string, defaulting to "none".
 */
using Assets.Code.GameLogic.Things.Foods;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Referencing
{
    public class ResourceReference : MonoBehaviour
    {
        public string path = "none";
    }
}
