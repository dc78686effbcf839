/*
 * Blue fish that carries a public Gold amount, 10 by default.
 */
using Assets.Code.Things.SpecialFishes;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Goldfish : Blue
    {
        public int Gold = 10;
    }
}
