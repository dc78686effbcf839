/*
 * Predator subclass that adds no members and keeps every inherited behaviour.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Klej : Predator
    {
    }
}
