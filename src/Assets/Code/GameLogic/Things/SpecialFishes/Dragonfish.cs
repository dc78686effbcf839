/*
 * Predator subclass that adds no members and keeps every inherited behaviour.
 */
using System;
using Random = UnityEngine.Random;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Dragonfish : Predator
    {
    }
}
