/*
 * Loads every ThingAction prefab under Resources/ThingActions once, the first time the class is
 * used, keyed by its _Type; Spawn returns a fresh copy. Two prefabs with the same type make Add
 * throw.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Actions
{
	public static class ThingActions
	{
		private static Dictionary<ThingAction.Type, ThingAction> dic;

		static ThingActions()
		{
			dic = new Dictionary<ThingAction.Type, ThingAction>();
			foreach (ThingAction thingAction in Resources.LoadAll<ThingAction>("ThingActions"))
			{
				dic.Add(thingAction._Type, thingAction);
			}
		}

		/// <summary>
		/// A type with no loaded prefab throws KeyNotFoundException.
		/// </summary>
		public static ThingAction Spawn(ThingAction.Type t)
		{
			return Object.Instantiate(dic[t].gameObject).GetComponent<ThingAction>();
		}
	}
}
