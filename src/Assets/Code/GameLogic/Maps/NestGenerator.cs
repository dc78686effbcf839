/*
 * Edit-mode component that only holds settings: a Nest prefab, a build flag, a list of nests and
 * an amount that defaults to 100.
 */
using System.Collections.Generic;
using Assets.Code.GameLogic.Things;
using UnityEngine;

namespace Assets.Code.GameLogic.Maps
{
    [ExecuteInEditMode]
    public class NestGenerator : MonoBehaviour
    {
        public Nest Prefab;

        public bool build;

        public List<Nest> nests;

        public int Amount = 100;
    }
}
