/*
 * Base for active abilities: Apply makes the entity's ActiveCooldown fall by each fixed-update
 * step and shows the MyActive panel for the player's entity; Activate restarts the countdown from
 * Cooldown.
 */
using Steamworks;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Abilities
{
    public abstract class Active : MonoBehaviour
    {
        public Texture2D Icon;

        public abstract float Cooldown
        {
            get;
        }

        [Multiline(3)]
        public string Description = "missing active description";

        public virtual void Apply(LivingEntity e)
        {
            // Each Apply call adds one more handler, so applying twice doubles the countdown rate.
            e.OnFixedUpdate += f =>
            {
                e.ActiveCooldown -= f;
            };

            if (PlayerController.Instance != null && e == PlayerController.Instance.CurrentLivingEntity)
            {
                MyActive.Instance.gameObject.SetActive(true);
            }
        }

        public virtual void Activate(LivingEntity e)
        {
            e.ActiveCooldown = Cooldown;
        }
    }
}
