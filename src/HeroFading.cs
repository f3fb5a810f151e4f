/*
 * Fades the hero's renderers, including its separate cell objects, toward an alpha equal to its
 * health fraction times maxHealthAlpha. References are gathered on the first Update, so
 * HeroController's cells must exist by then.
 */
using System;
using UnityEngine;

[Serializable]
public class HeroFading : MonoBehaviour
{
	public float maxHealthAlpha;

	HealthController healthController;
	private Renderer[] allRenderers;
	private Renderer[] cellRenderers;

	public HeroFading()
    {
		maxHealthAlpha = 1;
	}
	
	public virtual void Update()
	{
		if (healthController == null)
		{
			healthController = (HealthController)GetComponent(typeof(HealthController));
			allRenderers = GetComponentsInChildren<Renderer>();
            for (var i = 0; i < allRenderers.Length; ++i)
                if (!allRenderers[i].sharedMaterial.HasProperty("_Color")) allRenderers[i] = null;

			var heroController = (HeroController)GetComponent(typeof(HeroController));
			cellRenderers = new Renderer[heroController.allCells.Length];
			for (var i = 0; i < heroController.allCells.Length; ++i) {
				cellRenderers[i] = heroController.allCells[i].renderer;
                if (!cellRenderers[i].sharedMaterial.HasProperty("_Color")) cellRenderers[i] = null;
            }
		}

        // For example, health 5 of 10 with maxHealthAlpha 0.75 gives a target alpha of 0.375.
        var relation = healthController.actualHealth / healthController.maxHealth * maxHealthAlpha;
        
        foreach (var rend in allRenderers)
        {
            if (rend == null) continue;

            // Each frame closes 5% of the gap to the target. Reading material gives each renderer
            // its own material instance.
            var newAlpha = Mathf.Lerp(rend.material.color.a, relation, 0.05f);
            var color = rend.material.color;
            color.a = newAlpha;
            rend.material.color = color;
        }
        foreach (var rend in cellRenderers)
        {
            if (rend == null) continue;

            var newAlpha = Mathf.Lerp(rend.material.color.a, relation, 0.05f);
            var color = rend.material.color;
            color.a = newAlpha;
            rend.material.color = color;
        }
	}
}
