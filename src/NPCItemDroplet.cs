using UnityEngine;

///<summary>
/// droplet thrown out on NPC death which pops when it lands (or after a timeout), spawning
/// shatter FX through the drop manager and the item it carries.
///</summary>
public class NPCItemDroplet : MonoBehaviour 
{
	GameObject itemToDrop;
	[HideInInspector]
	public Rigidbody rb;

	[HideInInspector]
	public Transform tr;

	[HideInInspector]
	public GameObject go;

	float lifeTime;

	bool on;

	const float maxTime = 6;

	void Awake()
	{
		rb = GetComponent<Rigidbody> ();
		tr = transform;
		go = gameObject;
	}

	void OnEnable()
	{
		// Pooled droplets reset timer and pop flag each time they are re-enabled.
		lifeTime = maxTime;
		on = true;
		rb.WakeUp ();
	}

	void OnDisable()
	{
		rb.Sleep ();
	}

	public void Init(GameObject toDrop, Vector3 vel)
	{
		itemToDrop = toDrop;
		rb.velocity = vel;
	}

	// Update is called once per frame
	void Update () 
	{
		lifeTime -= Time.deltaTime;
		if (lifeTime <= 0) 
		{
			PopDroplet (tr.position);
		}
	}

	void OnCollisionEnter (Collision collision)
	{
		// Pops only on a collision while not rising fast, so contact on the way up is ignored.
		if (rb.velocity.y < .1f && go.activeInHierarchy) 
		{
			Vector3 pos = collision.GetContact (0).point;
			PopDroplet (pos);
		}
	}

	void PopDroplet(Vector3 point)
	{
		// Guard prevents a second pop when the timeout and a collision both happen before
		// deactivation.
		if (!on) {
			return;
		} else {
			NPCItemDropManager.instance.TriggerShatter (point);
			Instantiate (itemToDrop, point, Quaternion.identity);
			go.SetActive (false);
			on = false;
		}
	}
}
