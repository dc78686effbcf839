/*
 * Empty MonoBehaviour that serves as the type of the Octopus.Face field.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Octopuses
{
	public class OctopusFace : MonoBehaviour
	{

	}
}
