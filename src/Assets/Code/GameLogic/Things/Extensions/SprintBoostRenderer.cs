/*
 * Bubble-burst effect for sprinting. Emit turns the particle emission on for a given number of
 * seconds, then a coroutine turns it off. Emission also starts off each time the object is
 * enabled.
 */
using System.Collections;
using Assets.Code.GameLogic.Things.Extensions;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Extensions
{
    public class SprintBoostRenderer : DetailRenderer
    {
        public ParticleSystem PS;

        /// <summary>
        /// Declared with new, so the base Awake is hidden by this empty one.
        /// </summary>
        private new void Awake()
        {

        }

        void OnEnable()
        {
            var emit = PS.emission;
            emit.enabled= false;
        }

        public void Emit(float time)
        {
            var emit = PS.emission;
            emit.enabled = true;
            // Stopping earlier coroutines restarts the timer. Emit(1) followed by Emit(2) half a
            // second later stops emitting at 2.5 seconds.
            StopAllCoroutines();
            StartCoroutine(DisableEmission(time));
        }

        IEnumerator DisableEmission(float time)
        {
            yield return new WaitForSeconds(time);
            var emit = PS.emission;
            emit.enabled = false;
        }
    }
}
