/*
 * Base classes for passives and ultimates. Passive.Apply does nothing, so subclasses call it and
 * then hook the entity's events. Ultimate.Apply shows the MyUltimate panel for the player's entity
 * and leaves Activate and Deactivate empty.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Abilities
{
    public abstract class Passive : MonoBehaviour
    {
        public Texture2D Icon;

        [Multiline(3)]
        public string Description = "missing passive description";

        public virtual void Apply(LivingEntity e)
        {
        }
    }

    public abstract class Ultimate : MonoBehaviour
    {
        public Texture2D Icon;

        [Multiline(3)]
        public string Description = "missing active description";
        
        public virtual void Apply(LivingEntity e)
        {
            if (e == PlayerController.Instance?.CurrentLivingEntity)
            {
                MyUltimate.Instance.gameObject.SetActive(true);
            }
        }

        public virtual void Activate(LivingEntity e)
        {
        }
        public virtual void Deactivate(LivingEntity e)
        {
        }
    }
}
