/*
 * Passive that fades an entity out while it stays beside layer-8 colliders. PassiveValue builds
 * with time near cover; above 0.5 the renderers switch to translucent copies of their materials,
 * and at 0.9 the entity turns invisible, hiding shadows, non-HD renderers and eyes. Any hit dealt
 * or taken, swimming, or leaving cover calls MakeVisible, which restores the base materials and
 * resets the charge. GetCamoMat makes one translucent copy per base material and intensity and
 * keeps it in a static cache shared by all entities.
 */
using Assets.Code.GameLogic.Things.Extensions;
using Assets.Code.Things.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.Rendering;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
    public class Camouflage : Passive
    {
        /// <summary>
        /// Eleven dictionaries, one per intensity 0 to 10, each mapping a base material to its
        /// translucent copy; entries are never removed.
        /// </summary>
        private static List<Dictionary<Material, Material>> _camoMats = new List<Dictionary<Material, Material>>(); 

        public override void Apply(LivingEntity e)
        {
            base.Apply(e);


            e.OnDealDamage += (thing, f) =>
            {
                    MakeVisible(e);
            };

            e.OnTakeDamage += (f, thing) =>
            {
                    MakeVisible(e);
            };

            e.OnFixedUpdate += f =>
            {
                if (e.IsSwimming)
                {
                    MakeVisible(e);
                    return;
                }

                // && binds tighter than ||, so cover means a hit within 1 unit above or below
                // together with one to the right, or a hit to the left on its own.
                var nearCover = (Physics.Raycast(e.Position, e.transform.up, 1f, 1 << 8) ||
                        Physics.Raycast(e.Position, -e.transform.up, 1f, 1 << 8))
                        &&
                        Physics.Raycast(e.Position, e.transform.right, 1f, 1 << 8) ||
                        Physics.Raycast(e.Position, -e.transform.right, 1f, 1 << 8);

                if (nearCover)
                {

                    e.PassiveValue += f/10;

                    if (e.PassiveValue > .5f && !e.Invisible)
                    {
                        var detailRenderers = e.GetDetailRenderers;
                        for (int i = 0; i < detailRenderers.Count; i++)
                        {
                            if (detailRenderers[i].BaseMaterial != null)
                            {
                                // Intensity is (PassiveValue - 0.5) * 20 truncated, so 0.7 gives
                                // 4. This runs every step until Invisible is set, so the material
                                // steps through the levels as the charge grows.
                                detailRenderers[i].Renderer.material = GetCamoMat(detailRenderers[i].BaseMaterial, (int)((e.PassiveValue - .5f) * 20));
                            }
                        }
                    }

                    // At 0.9 both blocks run in the same step, and this one overrides the earlier
                    // intensity of 8 with 10. Once Invisible is true, neither block runs again
                    // until MakeVisible.
                    if (e.PassiveValue >= .9f && !e.Invisible)
                    {
                        e.Invisible = true;

                        var detailRenderers = e.GetDetailRenderers;
                        for (int i = 0; i < detailRenderers.Count; i++)
                        {
                            if (detailRenderers[i].BaseMaterial != null)
                            {
                                detailRenderers[i].Renderer.material = GetCamoMat(detailRenderers[i].BaseMaterial, 10);
                                detailRenderers[i].Renderer.shadowCastingMode = ShadowCastingMode.Off;
                            }

                            if (!detailRenderers[i].HD)
                            {
                                detailRenderers[i].Renderer.enabled = false;
                            }
                        }

                        ReadOnlyCollection<Eye> eyes = e.GetEyes;
                        for (int i = 0; i < eyes.Count; i++)
                        {
                            eyes[i].gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    MakeVisible(e);
                }

            };
        }

        private static void MakeVisible(LivingEntity e)
        {
            // Restores only when something was changed, since materials are swapped from 0.5 up,
            // but always clears the charge, so any hit restarts the build-up from zero.
            if (e.Invisible || e.PassiveValue > .5f)
            {
                e.Invisible = false;

                var detailRenderers = e.GetDetailRenderers;
                for (int i = 0; i < detailRenderers.Count; i++)
                {
                    if (detailRenderers[i].BaseMaterial != null)
                    {
                        detailRenderers[i].Renderer.material = detailRenderers[i].BaseMaterial;
                        detailRenderers[i].Renderer.shadowCastingMode =ShadowCastingMode.On;
                    }

                    if (!detailRenderers[i].HD)
                    {
                        detailRenderers[i].Renderer.enabled = true;
                    }
                }
                var eyes = e.GetEyes;
                for (int i = 0; i < eyes.Count; i++)
                {
                    eyes[i].gameObject.SetActive(true);
                }
            }
            e.PassiveValue = 0;
        }


        private static Material GetCamoMat(Material baseMat, int intensity)
        {

            intensity = Mathf.Clamp(intensity, 0, 10);
            var f = intensity*0.1f;
            // The cache is filled on first use, so indexes 0 to 10 always exist after the clamp.
            if (_camoMats.Count == 0)
            {
                for (int i = 0; i < 11; i++)
                {
                    _camoMats.Add(new Dictionary<Material, Material>());
                }
            }
            Material camoMat;
            if (!_camoMats[intensity].TryGetValue(baseMat, out camoMat))
            {
                // The copy is set up for premultiplied-alpha blending in render queue 3000 so its
                // alpha takes effect. It keeps the base colour and only lowers alpha.
                camoMat = Object.Instantiate(baseMat);

                camoMat.SetInt("_SrcBlend", (int)BlendMode.SrcAlpha);
                camoMat.SetInt("_DstBlend", (int)BlendMode.OneMinusSrcAlpha);
                camoMat.SetInt("_ZWrite", 1);
                camoMat.DisableKeyword("_ALPHATEST_ON");
                camoMat.DisableKeyword("_ALPHABLEND_ON");
                camoMat.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                camoMat.renderQueue = 3000;

                var c = camoMat.GetColor("_Color");
                // Alpha falls from 1 at intensity 0 to 0.5 at intensity 10; intensity 4 gives 0.8.
                c.a = 1-f*0.5f;
                camoMat.SetColor("_Color", c);

                _camoMats[intensity].Add(baseMat, camoMat);
            }
            return camoMat;
        }
    }
}
