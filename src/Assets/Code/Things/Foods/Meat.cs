/*
 * Food subtype with no behaviour of its own; Shrimp builds on it.
 */
using System;
using Assets.Code.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Assets.Code.Things.Foods
{
	public class Meat : Food
	{

	}
}
