/*
 * Holds the list of LivingEntity owners of a nest and draws a one-unit gizmo line along its up
 * axis.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.GameLogic.Things
{
	public class Nest : ActiveThing
	{
		public List<LivingEntity> Owners = new List<LivingEntity>();

		private void OnDrawGizmos()
		{
			Gizmos.DrawLine(transform.position, transform.position + transform.up);
		}
	}
}
