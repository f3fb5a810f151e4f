using UnityEngine;

[System.Serializable]
[AddComponentMenu("Hero/Knockback generator")]
public class KnockbackGenerator : MonoBehaviour {
	
    /// <summary>
    /// Numero de pulsos por segundo
    /// </summary>
	[DoNotSerialize]
	 public float objectsPerSecond = 1;
    /// <summary>
    /// Ignora la distancia con la camara (altamente no recomendado en el juego)
    /// </summary>
	[DoNotSerialize]
     public bool updateAtAnyCost;
    /// <summary>
    /// Si todos los operadores desaparecen, se destruye el objeto completo en lugar de solo este componente. Utilizado para operator_knockback0
    /// </summary>
	[DoNotSerialize]
	public bool destroyOnDeactivation;
	
    /// <summary>
    /// Datos generales del knockback
    /// </summary>
	[DoNotSerialize]
	 public C_Knockback knockback;
    /// <summary>
    /// Intervalo de recarga de los knockback
    /// </summary>
	[DoNotSerialize]
	 public float interval = 3;
    /// <summary>
    /// Retraso a la hora de iniciarse
    /// </summary>
	[DoNotSerialize]
	 public float startDelay;
	
    /// <summary>
    /// Posiciones del objeto padre, si no se utiliza dejar vacío
    /// Este campo es utilizado internamente por el operador/campo knockback
    /// Cuando todos estos objetos son nulos, el campo desaparecerá
    /// Se utiliza para operator_knockback0
    /// </summary>
	[DoNotSerialize]
	 public GameObject[] operators;
	
	private float timer;
    /// <summary>
    /// Si se encuentran uno o varios operadores
    /// </summary>
	private bool destroyable;
	
	 public void Start() {
		// The first pulse waits for the start delay plus one full interval, e.g. delay 1 and
		// interval 3 fire at 4 seconds.
		timer = startDelay + interval;
		// With no operators the generator never removes itself; with any, it removes itself once
		// all of them are destroyed.
		destroyable = operators.Length > 0;
	}
	
	 public void Update() {
		timer -= Time.deltaTime;
		if(timer <= 0){
			
			// The owner check runs only when a pulse is due, so removal can lag by up to one
			// interval.
			if(destroyable){
				var allNull = true;
				foreach (GameObject ctr in operators)
					if (ctr != null){
					   allNull = false;
				       break;
				   }
				if(allNull){
				   if(destroyOnDeactivation)
					   Destroy(gameObject);
				   else
				       Destroy(this);
				   return;
				}
			}
			// Adding the interval instead of resetting keeps the pulse rate steady when a frame
			// overshoots zero.
			timer += interval;
			
		    var main = Camera.main;
		    if(!updateAtAnyCost){
			    var distx = Mathf.Abs(transform.position.x - main.transform.position.x);
			    // Pulses out of range of the camera are skipped but still consume their interval.
			    if(distx - main.orthographicSize/4 > knockback.radius*2) return;
			
			    if(distx - main.orthographicSize/2 > knockback.radius*2) return;
		    }
		    GenerateObject();
		}
	}
	
	public void GenerateObject() {
		// The prefab must carry a Knockback component; the cast result is used without a null
		// check.
		var knockbackObject = (GameObject)Instantiate(knockback.prefab, transform.position, transform.rotation);
		var kb = (Knockback)knockbackObject.GetComponent(typeof(Knockback));
		kb.SetMaxRadius(knockback.radius);
		kb.SetStrength(knockback.strength);
	}
}
